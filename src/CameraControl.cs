/*
 * Turns this object about its Y axis from horizontal touch drags. This happens only after
 * ControlCheck(true), and only while the first touch lies between viewport y 0.21 and 0.82 with x
 * at least 0.2.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

	public float pcDragSpeed;
	public float androidDragSpeed;

	private bool controlable;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (controlable && Input.touchCount > 0) {
			Touch touch = Input.GetTouch (0);

			if (Camera.main.ScreenToViewportPoint (touch.position).y <= 0.82 && Camera.main.ScreenToViewportPoint (touch.position).y >= 0.21 && Camera.main.ScreenToViewportPoint (touch.position).x >= 0.2) {
				// Each frame's yaw step is deltaTime * androidDragSpeed * the touch's x movement
				// in pixels.
				transform.Rotate (new Vector3 (0, Time.deltaTime*androidDragSpeed*touch.deltaPosition.x, 0));
			}
		}
	}

	public void ControlCheck(bool check)
	{
		controlable = check;
	}
}
