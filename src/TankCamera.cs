/*
 * Turns this object toward the player who scored a kill, then removes it: Dead hides the Canvas
 * child and starts the timer, and Update acts on that state.
 */
using UnityEngine;

public class TankCamera : MonoBehaviour 
{
	private bool dead;
	private float deadTimer;
	private GameObject currentAttacker;
	private GameObject canvas;

	// Use this for initialization
	private void Start () 
	{
		dead = false;
		canvas = transform.Find("Canvas").gameObject;
	}
	// Update is called once per frame
	private void Update () 
	{
		if (dead) {
			deadTimer += Time.deltaTime;
			if (currentAttacker) {
				transform.LookAt (currentAttacker.transform);
			} else { // attacker left room
				deadTimer = 0;
				Destroy(gameObject);
			}
			if (deadTimer >= 5) {
				deadTimer = 0;
				Destroy(gameObject);
			}
		}
	}

	public void Dead(PhotonPlayer attacker)
	{
		canvas.SetActive (false);
		dead = true;
		// GameObject.Find returns null if no object has that nickname, so the next Update destroys
		// this object at once.
		currentAttacker = GameObject.Find (attacker.NickName);
	}
}
