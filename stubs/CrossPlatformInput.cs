// Plain stand-in for Unity Standard Assets' cross-platform input (not Unity's code): the axes are the
// ones the host sets on the current device, the same that UnityEngine.Input.GetAxis reads.
namespace UnityStandardAssets.CrossPlatformInput {
	public static class CrossPlatformInputManager {
		public static float GetAxis(string name) => UnityEngine.Input.GetAxis(name);
	}
}
