using UnityEngine;

//A pickup dropped by a killed tank for its killer: health, money or osleurium.
public class Pickup : Photon.MonoBehaviour {
	public string rpcName; //The tank RPC that gives the pickup (AddHealth, AddPoints, AddOsleurium).
	public int amount; //What it gives, 0 sends the RPC with no argument.
	public float radius; //How close the killer's tank must come to collect it.

	//The player who may collect it.
	private PhotonPlayer owner;
	private bool ownerSet;

	void Update () {
		//Only the device that dropped it hands it out, so it is collected once.
		if (!photonView.isMine || !ownerSet) {
			return;
		}
		GameObject[] tanks = GameObject.FindGameObjectsWithTag ("Player");
		for (int i = 0; i < tanks.Length; i++) {
			PhotonView view = tanks [i].GetComponent<PhotonView> ();
			if (view && view.owner == owner && Vector3.Distance (transform.position, tanks [i].transform.position) < radius) {
				if (amount != 0) {
					view.RPC (rpcName, PhotonTargets.All, amount);
				} else {
					view.RPC (rpcName, PhotonTargets.All);
				}
				ownerSet = false;
				PhotonNetwork.Destroy (gameObject);
				return;
			}
		}
	}

	[PunRPC]
	public void SetOwner (PhotonPlayer player) {
		owner = player;
		ownerSet = true;
	}
}
