using UnityEngine;

public class Laser : Photon.MonoBehaviour {
	public float speed; //How fast the bolt flies.
	public float destroyTime; //How long the bolt stays around for, after that it is destroyed.

	//The tank or turret that fired it.
	private GameObject owner;
	private float destroyTimer = 0;

	void Update () {
		//Flies straight on the way it was fired, on every device.
		transform.position += transform.forward * speed * Time.deltaTime;

		//Only the owner removes it, the others lose their copy with it.
		destroyTimer += Time.deltaTime;
		if (destroyTimer > destroyTime && photonView.isMine) {
			PhotonNetwork.Destroy (gameObject);
		}
	}

	public void SetOwner (GameObject owner) {
		this.owner = owner;
	}
}
