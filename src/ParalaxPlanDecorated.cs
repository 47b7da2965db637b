/*
 * Adds random decoration objects to each parallax tile whenever the base class lays out or
 * recycles that tile. Each tile keeps its own list of spawned objects, which are destroyed when
 * the tile is refilled or on Release. Slot positions come from BackgroundDecPos for the current
 * sprite index. A slot can get a prefab tied to that sprite and slot in DecPrefabFixed, or else
 * one drawn from DecPrefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParalaxPlanDecorated : ParalaxPlan
{
    /// <summary>
    /// One inner list per tile index, holding that tile's live decorations.
    /// </summary>
    private List<List<GameObject>> DecObjects = new List<List<GameObject>>();

    public GameObject[] DecPrefab;
    public float[] DecWeights;
    private float[] DecLookups;
    [Range(0f, 1f)]
    public float emptyDecorationChance;

    public List<BackDecorPos> BackgroundDecPos;
    [System.Serializable]
    public struct BackDecorPos
    {
        public Vector2[] Positions;
        public BackDecorPos(Vector2[] _Positions)
        {
            Positions = _Positions;
        }
    }

    public BackDecorFixed[] DecPrefabFixed;
    [Range(0f, 1f)]
    public float DecFixedChance;

    [System.Serializable]
    public struct BackDecorFixedPos
    {
        public int Pos;
        public GameObject[] Prefab;
        public BackDecorFixedPos(int _pos, GameObject[] _prefab)
        {
            Pos = _pos;
            Prefab = _prefab;
        }
    }

    [System.Serializable]
    public struct BackDecorFixed
    {
        public int ActiveSprite;
        public BackDecorFixedPos[] Data;
        public BackDecorFixed(int _activeSprite, BackDecorFixedPos[] _data)
        {
            ActiveSprite = _activeSprite;
            Data = _data;
        }
    }

    public float dec_z_offset = 0.01f;

    public override void Release()
    {
        // Destroys every tile's decorations and drops the lists, so the next SpawnDecoration
        // rebuilds them.
        foreach (List<GameObject> objs in DecObjects)
        {
            foreach (GameObject o in objs)
                Destroy(o);
        }
        DecObjects.Clear();

        base.Release();
    }

    public override void SpawnDecoration(int background = -1)
    {
        // The default -1 means the tile the base class is recycling; it calls this before
        // advancing ActiveBackground.
        if (background < 0)
            background = ActiveBackground;

        // The lists only grow to match the tile count. On the first calls from Init this branch
        // just adds empty lists and destroys nothing.
        if (DecObjects.Count != BacksT.Length)
        {
            for (int i = DecObjects.Count; i < BacksT.Length; i++)
                DecObjects.Add(new List<GameObject>());
        } else
        {
            foreach (GameObject obj in DecObjects[background])
                Destroy(obj);
        }
        DecObjects[background].Clear();

        // Positions are chosen by the ActiveSprite index, so a sprite index with no entry gets no
        // decorations.
        if (BackgroundDecPos != null && BackgroundDecPos.Count > ActiveSprite)
        {
            if (BackgroundDecPos[ActiveSprite].Positions.Length > 0)
            {
                for (int p = 0; p < BackgroundDecPos[ActiveSprite].Positions.Length; p++)
                {
                    // A slot is filled only when Random.value exceeds emptyDecorationChance. A
                    // value of 0.25 leaves about a quarter of the slots empty.
                    if (Random.value > emptyDecorationChance)
                    {
                        GameObject decPref = null;
                        if (DecPrefabFixed.Length > 0)
                        {
                            foreach (BackDecorFixed dec in DecPrefabFixed)
                            {
                                // Because of the decPref check, the first fixed entry that yields
                                // a prefab wins. Within one entry, the first data item for slot p
                                // ends the search whether or not a prefab was picked.
                                if (dec.ActiveSprite == ActiveSprite && decPref == null)
                                {
                                    foreach (BackDecorFixedPos data in dec.Data)
                                    {
                                        if (data.Pos == p)
                                        {
                                            // The fixed prefab is used only when this roll beats
                                            // DecFixedChance; otherwise the slot falls back to
                                            // DecPrefab below.
                                            if (Random.value > DecFixedChance)
                                            {
                                                if (data.Prefab.Length > 0)
                                                    decPref = data.Prefab[Random.Range(0, data.Prefab.Length)];

                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Without a fixed prefab the slot takes a random one from DecPrefab.
                        if (decPref == null && DecPrefab.Length > 0)
                            decPref = DecPrefab[Random.Range(0, DecPrefab.Length)];
                        if (decPref != null)
                            DecObjects[background].Add(CreateDecoration(decPref, BackgroundDecPos[ActiveSprite].Positions[p], background));
                    }
                }
            }
        }
    }

    public GameObject CreateDecoration(GameObject target, Vector3 pos, int background)
    {
        // Parenting to the tile makes the decoration travel with it when the tile is recycled.
        GameObject obj = Instantiate(target, BacksT[background].position, Quaternion.identity);
        obj.transform.SetParent(BacksT[background]);
        // The slot position becomes the local position, with z replaced by dec_z_offset.
        pos.z = dec_z_offset;
        obj.transform.localPosition = pos;

        return obj;
    }

}
