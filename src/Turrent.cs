using UnityEngine;

//Not really used anymore variable damage on turrent
//Support turret script not in full use anymore!
public class Turrent : MonoBehaviour {

    private GameObject[] Tanks;
    private PhotonView photonView;
    private GameObject targetTank;
    public float damage;

    private GameObject bulletPoint;

    private GameObject gun;

    private PhotonPlayer owner;
    private bool ownerSet;

    private float findTimer;
    private float fireTimer;
    private float destroyTimer;

    private Ray ray;
    private RaycastHit hit;

    private GameObject laserInstantiate0;
    private GameObject laserInstantiate1;

    private void Awake()
    {
        Tanks = GameObject.FindGameObjectsWithTag("Player");
        photonView = gameObject.GetComponent<PhotonView>();
        gun = transform.Find("Gun").gameObject;
        bulletPoint = transform.Find("Gun/bulletPoint").gameObject;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        //Destroy after certain time
        if (destroyTimer >= 15 && photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }

        else
        {
            destroyTimer += Time.deltaTime;
        }

        //find Tanks if none are found!
        if (findTimer >= 5 && targetTank == null)
        {
            Tanks = GameObject.FindGameObjectsWithTag("Player");
            findTimer = 0;
        }

        else
        {
            findTimer += Time.deltaTime;
        }

        //Logic to find enemy tanks
        if (targetTank == null)
        {
            // The loop does not break, so the last matching tank in the array becomes the target.
            for (int i = 0; i < Tanks.Length; i++)
            {
                // Reads owner's team, so SetOwner is expected to have run already.
                if (Tanks[i] && Tanks[i].GetComponent<PhotonView>() && Tanks[i].GetComponent<PhotonView>().owner.GetTeam() != owner.GetTeam())
                {
                    targetTank = Tanks[i];
                }
            }
        }

        //Firing Logic
        if (fireTimer >= 1 && ownerSet && targetTank != null && photonView.isMine)
        {
            Fire();

            fireTimer = 0;
        }

        else
        {
            fireTimer += Time.deltaTime;
        }

        //Looking at target tank
        if (targetTank != null)
        {
            // Keeps the gun aimed at the current target every frame.
            gun.transform.LookAt(targetTank.transform);
        }
	}

    //Firing logic is very similar to tank old but it has a raycast that checks out to infinity rather than to a limit
    private void Fire()
    {
        ray = new Ray(bulletPoint.transform.position, bulletPoint.transform.forward);

        // Unlike the tank's shot, the ray has no distance limit.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            if (hit.collider)
            {
                if (hit.rigidbody)
                {
                    hit.rigidbody.AddForceAtPosition(bulletPoint.transform.forward * 100, hit.point);
                }

                //Spawning lasers
                laserInstantiate0 = PhotonNetwork.Instantiate("Laser", bulletPoint.transform.position, Quaternion.LookRotation(ray.direction), 0);
                laserInstantiate0.GetComponent<Laser>().SetOwner(gameObject);

                // Damage is sent only to objects with a PhotonView whose owner's team differs from
                // the local client's team.
                if (hit.collider.GetComponent<PhotonView>() && hit.collider.GetComponent<PhotonView>().owner.GetTeam() != PhotonNetwork.player.GetTeam())
                {
                    // Passes the turret owner along with the damage amount.
                    hit.collider.GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.All, damage, owner);
                }
            }
        }
    }

    //Basic setting up of the turret
    [PunRPC]
    public void SetOwner(PhotonPlayer player)
    {
        owner = player;
        // Firing stays disabled until this flag is set.
        ownerSet = true;
    }
}
