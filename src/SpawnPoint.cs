using UnityEngine;

public class SpawnPoint : MonoBehaviour {
	//How close a tank must be to take up this spawn point.
	public float radius;

	//True while a tank is on this point, so the next tank goes to a free one.
	public bool CheckCollision () {
		GameObject[] tanks = GameObject.FindGameObjectsWithTag ("Player");
		for (int i = 0; i < tanks.Length; i++) {
			if (Vector3.Distance (transform.position, tanks [i].transform.position) < radius) {
				return true;
			}
		}
		return false;
	}
}
