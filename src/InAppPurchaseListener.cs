using UnityEngine;

/// <summary>
/// Its public method names are the targets of host callbacks, so renaming one silently drops that
/// callback.
/// </summary>
public class InAppPurchaseListener : MonoBehaviour {
	
	/*
	###########################################################
	# Local Callbacks 						  
	########################################################### 
	*/	
	
	// Called when we get a response from Apple or Google in app purchase queries	
	public void RemoveAds() {
		// Other code reads this key as the string "true", and Save flushes at once so a crash
		// doesn't lose a paid purchase.
		PlayerPrefs.SetString("AdsRemoved", "true");
        PlayerPrefs.Save();			
		// The label is passed to the host as null.
		GameServices.TrackEvent("IAP", "AdsRemoved", null);
	}
	
	// Called when Android fetch all prices
	public void PricesFetched(string msg) {
		Debug.Log ("Prices fetched = " + msg);
	}
	
	// Called when a consumable product purchase is completed
	public void PurchaseCompleted(string product) {
	}	
}
