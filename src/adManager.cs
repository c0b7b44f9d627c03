using UnityEngine;
using UnityEngine.Advertisements;

public class adManager : MonoBehaviour {

	//Shows a video ad, owed when the player took the ad respawn.
	public void ShowVideoAd () {
		Advertisement.Show ();
	}
}
