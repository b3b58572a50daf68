using UnityEngine;

public class BackgroundPulse : MonoBehaviour
{
    public SessionManager SM;
    public Material SkyMat;

    public Color MinColor = Color.black;
    public Color MaxColor = new Color(0.2f, 0.2f, 0.2f);

	// Use this for initialization
	void Start ()
    {
        SkyMat.SetColor("_Color", MinColor);
	}
	
	// Update is called once per frame
	void Update ()
    {
        // CurrentSessionValue acts as a 0–1 blend; 0.5 gives a colour halfway between MinColor and
        // MaxColor.
        SkyMat.SetColor("_Color", Color.Lerp(MinColor, MaxColor, SM.CurrentSessionValue));
	}
}
