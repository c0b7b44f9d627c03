using UnityEngine;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {

	private RectTransform background;
	private float horizontal;
	private float vertical;

	void Awake () {
		background = GetComponent<RectTransform> ();
	}

	public void OnPointerDown (PointerEventData eventData) {
		OnDrag (eventData);
	}

	//The finger's offset from the stick's centre, as a part of half the stick's size, -1 to 1 on each axis.
	public void OnDrag (PointerEventData eventData) {
		horizontal = Mathf.Clamp ((eventData.position.x - background.position.x) / (background.sizeDelta.x / 2f), -1f, 1f);
		vertical = Mathf.Clamp ((eventData.position.y - background.position.y) / (background.sizeDelta.y / 2f), -1f, 1f);
	}

	//Lifting the finger lets the stick go back to the centre.
	public void OnPointerUp (PointerEventData eventData) {
		horizontal = 0;
		vertical = 0;
	}

	public float Horizontal () {
		return horizontal;
	}

	public float Vertical () {
		return vertical;
	}
}
