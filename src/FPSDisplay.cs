/*
 * Shows the frame rate, computed from the last frame's duration, on this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    Text MyText;

	void Awake ()
    {
        MyText = GetComponent<Text>();
	}
	void Start ()
    {
		
	}

	void Update ()
    {
        MyText.text = Mathf.RoundToInt(1f / Time.deltaTime) + " FPS";
	}
}
