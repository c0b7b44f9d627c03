// Plain stand-in for the Unity engine's UI parts (UnityEngine.UI widgets and the pointer events of
// UnityEngine.EventSystems). Nothing is drawn: each widget keeps what a player would see; the host
// delivers taps and drags. Not Unity's code: written here from what the game's scripts call.
namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Button : Behaviour { }
    public class Slider : Behaviour { public float value; }
    public class Image : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>One finger event on a UI control: where it is, in screen pixels.</summary>
    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData() { }
    }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
