using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour {
	//The scene this loading screen opens.
	public string sceneName;

	void Start () {
		SceneManager.LoadScene (sceneName);
	}
}
