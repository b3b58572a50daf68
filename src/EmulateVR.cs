/*
 * Each frame counters its first child's local offset by moving itself the opposite way.
 */
using UnityEngine;

public class EmulateVR : MonoBehaviour
{
	void Start ()
    {
		
	}
	
	void Update ()
    {
        transform.localPosition = -transform.GetChild(0).localPosition;
	}
}
