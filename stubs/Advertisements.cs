// Stands in for the ad SDK (UnityEngine.Advertisements) that adManager calls: showing an ad prints it.
namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static void Show () {
			Device.Log ("video ad shown");
		}
	}
}
