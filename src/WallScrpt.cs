/*
 * Empty MonoBehaviour; it adds no behaviour to the object carrying it.
 */
using UnityEngine;
using DG.Tweening;

public class WallScrpt : MonoBehaviour
{
}
