using UnityEngine;

public class TripMine : Photon.MonoBehaviour {

    private PunTeams.Team team;
    private PhotonPlayer player; 
    private GameObject[] tanks;

    private bool sentPoints;

    //Refresh intervals and timers for tank detection
    private float checkTimer;
    public float checkTime;

	// Use this for initialization
	void Start () {
        tanks = GameObject.FindGameObjectsWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {

        // checkTimer starts at 0, so the first frame refreshes the tank list, and it refreshes
        // again every checkTime seconds after that.
        checkTimer -= Time.deltaTime;
        if (checkTimer <= 0)
        {
            //Getting new list of tanks to decrease false positives
            tanks = GameObject.FindGameObjectsWithTag("Player");
            checkTimer = checkTime;
        }

        //Our mine do stuff please
		if (photonView.isMine)
        {
            for (int i = 0; i < tanks.Length; i++)
            {
                //Checking if tank is in a certain distance and the teams aren't the same
                if (tanks[i] && Vector3.Distance(transform.position, tanks[i].transform.position) < 10 && tanks[i].GetComponent<PhotonView>().owner.GetTeam() != this.team && tanks[i].GetComponent<PhotonView>().owner != player)
                {
                    PhotonNetwork.Instantiate("Explosion", transform.position, transform.rotation, 0);

                    //Scoring points but only does this once
                    if (!sentPoints)
                    {
                        // The sentPoints flag ensures damage is sent at most once, even before the
                        // networked destroy completes.
                        tanks[i].GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.All, 100f, player);
                        sentPoints = true;
                    }
                    PhotonNetwork.Destroy(gameObject);
                    // Stops after the first trigger, so one mine never hits two tanks.
                    break;
                }
            }
        }
	}

    /// <summary>
    /// Until this runs, team and player keep their default values.
    /// </summary>
    [PunRPC]
    public void SetData(PunTeams.Team t, PhotonPlayer p)
    {
        team = t;
        player = p;
    }

    void OnPhotonPlayerConnected ()
    {
        tanks = GameObject.FindGameObjectsWithTag("Player");
    }

    void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
    {

    }
}
