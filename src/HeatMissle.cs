using UnityEngine;

public class HeatMissle : Photon.MonoBehaviour {
	public float speed; //How fast the missle flies.
	public float damage; //Damage given to the target on reaching it.
	public float lifeTime; //How long it hunts before it is destroyed.

	//The locked tank, the tank that fired and the player who fired.
	private GameObject target;
	private GameObject tank;
	private PhotonPlayer player;
	private float lifeTimer = 0;
	//How close counts as reaching the target.
	private const float hitDistance = 2f;

	void Update () {
		//Only the firing device steers it, the others follow it through OnPhotonSerializeView.
		if (!photonView.isMine) {
			return;
		}
		lifeTimer += Time.deltaTime;
		if (!target || lifeTimer > lifeTime) {
			PhotonNetwork.Destroy (gameObject);
			return;
		}

		//Turns to the target and flies at it, hitting once within reach this frame.
		float step = speed * Time.deltaTime;
		transform.LookAt (target.transform);
		if (Vector3.Distance (transform.position, target.transform.position) <= step + hitDistance) {
			target.GetComponent<PhotonView> ().RPC ("ApplyDamage", PhotonTargets.All, damage, player);
			PhotonNetwork.Instantiate ("Explosion", target.transform.position, Quaternion.identity, 0);
			PhotonNetwork.Destroy (gameObject);
			return;
		}
		transform.position += transform.forward * step;
	}

	public void SetPlayerLock (GameObject target, GameObject tank, PhotonPlayer player) {
		this.target = target;
		this.tank = tank;
		this.player = player;
	}

	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext (transform.position);
			stream.SendNext (transform.rotation);
		} else {
			transform.position = (Vector3)stream.ReceiveNext ();
			transform.rotation = (Quaternion)stream.ReceiveNext ();
		}
	}
}
