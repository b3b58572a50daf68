using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Copies the centre-eye rotation from the XR input every frame. ViewportController can use this
/// object as its GyroTarget.
/// </summary>
public class NativeGyroTarget : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.localRotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
	}
}
