using UnityEngine;

public class MissleAudio : Photon.MonoBehaviour {
	//An audio script created for the missle as a particle does not count as a physical object in a sense that can emit audio.
	public float destroyTime; //How long the missle stays around for, after that it is destroyed.
	public AudioSource audioSource; //The audiosource of the missle to play and variate the volume.

	//Time counter before destroying the particle.
	private float destroyTimer = 0;

	void Start () {	
		//So we don't get the sounds all over the place and to minimise the amount of volume of other tanks firing, while increasing the clients.
		if(!photonView.isMine) {
			audioSource.volume = 0.5f;
		}
	}

	void Update () {
		//Controls the destruction time
		destroyTimer += Time.deltaTime;
		// Only the owner may call PhotonNetwork.Destroy. Remote copies are removed when the
		// owner's destroy reaches them.
		if(destroyTimer > destroyTime && photonView.isMine) {
			//Makes sure this is only controlled by the owner and destroys it.
			PhotonNetwork.Destroy(gameObject);
		}
	}
		
	private void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		
	}
	
}
