/*
 * Toggles emission on this object's particle system; disabling it stops new particles without
 * clearing ones already alive.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EntrainmentParticles : MonoBehaviour
{
    ParticleSystem MySystem;

	// Use this for initialization
	void Awake ()
    {
        MySystem = GetComponent<ParticleSystem>();
	}

    public void StartSystem()
    {
        // Changes made through this module copy still apply to the system.
        ParticleSystem.EmissionModule EM = MySystem.emission;
        EM.enabled = true;
    }

    public void PauseSystem()
    {
        ParticleSystem.EmissionModule EM = MySystem.emission;
        EM.enabled = false;
    }
}
