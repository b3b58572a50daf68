/*
 * Saves a screenshot when Key is pressed, at SuperSize times the screen resolution. The file goes
 * into DefaultPath under a name built from the current date and time, with fields not zero-padded,
 * so 9:05:07 becomes 9-5-7.
 */
using UnityEngine;


public class ScreenShotter : MonoBehaviour {
	public string DefaultPath = "C:/Users/DemoUser/Documents/RawScreenshots/";
	public int SuperSize = 2;
	public KeyCode Key = KeyCode.F12;
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(Key))
		{
			ScreenCapture.CaptureScreenshot(DefaultPath + System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + "_" + System.DateTime.Now.Hour + "-" + System.DateTime.Now.Minute + "-" + System.DateTime.Now.Second + ".png", SuperSize);
		}
	}
}
