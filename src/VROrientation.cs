/*
 * Forces landscape-left screen orientation when the object starts.
 */
using UnityEngine;

public class VROrientation : MonoBehaviour {
	
	void Start () {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
}
