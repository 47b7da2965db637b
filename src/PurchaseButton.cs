/*
 * Shows the ad-removal purchase button only while adverts are enabled. It hides at Start and again
 * when ManagerGoogle raises OnAdsDisabled, and requests the "admob" purchase when pressed.
 */
using UnityEngine;

public class PurchaseButton : MonoBehaviour

{
	
	//--------------------------------------
	// INITIALIZE
	//--------------------------------------
	
	void Start() { 
		this.gameObject.SetActive( !AdmobManager.Instance.isAdvertsDisabled );
	}
	
	void OnEnable() {
		// Subscribed only while active; hiding the button runs OnDisable, which unsubscribes.
		ManagerGoogle.OnAdsDisabled += DisableButton;
	}
	
	void OnDisable() {
		ManagerGoogle.OnAdsDisabled -= DisableButton;
	}
	
	
	
	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------
	
	public void Action() {
		BillingManager.Instance.Purchase( "admob" );
	}
	
	//--------------------------------------
	// EVENTS
	//--------------------------------------
	
	void DisableButton() {
		this.gameObject.SetActive( false );
	}
	
}
