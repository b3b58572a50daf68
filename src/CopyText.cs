/*
 * Mirrors another Text: every Update copies Target's string into the Text on this object, which
 * Awake looks up once.
 */
using UnityEngine;

using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class CopyText : MonoBehaviour {

	private Text MyText;
	public Text Target;
	
	// Use this for initialization
	void Awake () {
		MyText = GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update () {
		MyText.text = Target.text;
	}
}
