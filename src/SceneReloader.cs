/*
 * Restarts the current scene by loading the active scene again by its name.
 */
using UnityEngine;

using UnityEngine.SceneManagement;


public class SceneReloader : MonoBehaviour {

	public void RefreshPage()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
