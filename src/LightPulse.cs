using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightPulse : MonoBehaviour
{
    public SessionManager Session;

    public float MinValue;
    public float MaxValue = 2;
    Light MyLight;

    void Awake()
    {
        MyLight = GetComponent<Light>();
    }

	// Use this for initialization
	void Start ()
    {
		
	}

	// Update is called once per frame
	void Update ()
    {
        // Intensity is frozen at its last value while no session is active.
        if (Session.SessionActive)
        {
            MyLight.intensity = Mathf.Lerp(MinValue, MaxValue, Session.CurrentSessionValue);
        }
    }
}
