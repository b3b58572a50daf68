/*
 * Sets screen orientation and the XR device for ExperienceIntention.TargetSceneName, then loads
 * that scene. The "UI" scene gets portrait with XR unloaded and disabled. Any other scene gets
 * landscape with the "cardboard" device, and XR is enabled only when VRMode is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class OrientationSwapScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(SwapOrientation ());
	}
	
	IEnumerator SwapOrientation () {
		Debug.Log ("Changing orientation...");
		
		yield return null;
		
		if (ExperienceIntention.TargetSceneName == "UI") {
			Screen.orientation = ScreenOrientation.Portrait;
		}
		else {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		
		yield return null;
		
		if (ExperienceIntention.TargetSceneName == "UI") {
			XRSettings.LoadDeviceByName ("");
			// The device change completes on a later frame, so the wait lets it finish before XR
			// is toggled and the camera's aspect is reset to the new screen.
			yield return new WaitForSeconds (1f);
			
			XRSettings.enabled = false;
			Camera.main.ResetAspect ();
		}
		else {
			XRSettings.LoadDeviceByName ("cardboard");
			yield return new WaitForSeconds (1f);
			
			XRSettings.enabled = ExperienceIntention.VRMode;
			Camera.main.ResetAspect ();
		}
		
		Debug.Log ("Changing to scene " + ExperienceIntention.TargetSceneName);
		SceneManager.LoadScene (ExperienceIntention.TargetSceneName);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
