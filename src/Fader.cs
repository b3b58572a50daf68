/*
 * Fades a full-screen material between a solid and a transparent colour. It can also ramp an audio
 * mixer's volume alongside the fade and load a scene once the screen is opaque. Start sets the
 * first colour and may launch a fade. Each public startFade method launches one coroutine that
 * steps the colour every frame, copies its alpha into a, and holds active true while it runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Fader : MonoBehaviour {
	
	
	[Header("External Objects")]
	[HideInInspector]
	public Material FadeMat;
	public AudioMixer Mixer;
	
	[HideInInspector]
	public bool active;

	[HideInInspector]
	public float a;
	
	[Header("Timing")]
	public FaderMode InitialBehaviour = FaderMode.FadeIn;
	/// <summary>
	/// This limits inspector edits only; the FadeTime overloads accept any value.
	/// </summary>
	[Range(0.01F,5)]
	public float DefaultFadeTime = 2f;
	
	[Header("Colours")]
	public Color SolidColor = new Color(0, 0, 0, 1);
	public Color TransparentColor = new Color(0, 0, 0, 0);

	// Use this for initialization
	void Start() {
		
		// Keeps the device screen from dimming or locking while this runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Renderer.material returns this object's own material instance, so colour changes do not
		// affect other objects sharing the asset.
		FadeMat = this.gameObject.GetComponent<Renderer>().material;
		
		switch (InitialBehaviour)
		{
			case FaderMode.StayTransparent :
			{
				FadeMat.color = TransparentColor;
				a = FadeMat.color.a;
				break;
			}
			case FaderMode.StayOpaque :
			{
				FadeMat.color = SolidColor;
				a = FadeMat.color.a;
				break;
			}
			case FaderMode.FadeIn :
			{
				FadeMat.color = SolidColor;
				a = FadeMat.color.a;
				startFadeIn();
				break;
			}
			case FaderMode.FadeOut :
			{
				FadeMat.color = TransparentColor;
				a = FadeMat.color.a;
				startFadeOut();
				break;
			}
			default :
			{
				// Unlike the other cases, this leaves a unchanged.
				FadeMat.color = TransparentColor;
				break;
			}
		}
	}

	
	public void startFadeIn()
	{
		StartCoroutine(fadeIn(DefaultFadeTime));
	}
	
	public void startFadeIn(float FadeTime)
	{
		StartCoroutine(fadeIn(FadeTime));
	}
	
	public void startFadeIn(Color startCol, Color endCol)
	{
		StartCoroutine(fadeIn(DefaultFadeTime, startCol, endCol));
	}
	
	public void startFadeOut()
	{
		StartCoroutine(fadeOut(DefaultFadeTime));
	}
	
	public void startFadeOut(float FadeTime)
	{
		StartCoroutine(fadeOut(FadeTime));
	}
	
	public void startFadeOut(Color startCol, Color endCol)
	{
		StartCoroutine(fadeOut(DefaultFadeTime, startCol, endCol));
	}
	
	public void startFadeOut(int scene)
	{
		StartCoroutine(fadeOut(DefaultFadeTime, scene));
	}
	
	public void startFadeOut(string scene)
	{
		StartCoroutine(fadeOut(DefaultFadeTime, scene));
	}
	
	
	IEnumerator fadeIn(float FadeTime)
	{
		active = true;
		
		Color startCol = FadeMat.color;
		Color targetCol = TransparentColor;
		
		// Progress grows by frame time over FadeTime. With FadeTime 2 at 60 fps, each step adds
		// about 0.0083, so the fade lasts about 120 frames.
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				// The mixer must expose a parameter named MainVolume. A fade-in raises it from -80 to
				// 0 over the fade, and a fade-out lowers it from 0 to -80.
				Mixer.SetFloat("MainVolume", Mathf.Lerp(-80, 0, i));
			}
			
			yield return null;
		}
		
		// The loop exits before drawing progress 1, so the colour is snapped exactly to the target
		// here.
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
	}
	
	/// <summary>
	/// Blends between whatever colours are given, yet the mixer still rises from -80 to 0.
	/// </summary>
	IEnumerator fadeIn(float FadeTime, Color colA, Color colB)
	{
		active = true;
		
		Color startCol = colA;
		Color targetCol = colB;
		
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				Mixer.SetFloat("MainVolume", Mathf.Lerp(-80, 0, i));
			}
			
			yield return null;
		}
		
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
	}
	
	IEnumerator fadeOut(float FadeTime)
	{
		active = true;
		
		Color startCol = FadeMat.color;
		Color targetCol = SolidColor;
		
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				Mixer.SetFloat("MainVolume", Mathf.Lerp(0, -80, i));
			}
			
			yield return null;
		}
		
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
	}
	
	
	IEnumerator fadeOut(float FadeTime, Color colA, Color colB)
	{
		active = true;
		
		Color startCol = colA;
		Color targetCol = colB;
		
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				Mixer.SetFloat("MainVolume", Mathf.Lerp(0, -80, i));
			}
			
			yield return null;
		}
		
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
	}
	
	IEnumerator fadeOut(float FadeTime, int scene)
	{
		active = true;
		
		Color startCol = FadeMat.color;
		Color targetCol = SolidColor;
		
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				Mixer.SetFloat("MainVolume", Mathf.Lerp(0, -80, i));
			}
			
			yield return null;
		}
		
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
		
		// Runs only after the fade has completed and active has been cleared.
		SceneManager.LoadScene(scene);
	}
	
	IEnumerator fadeOut(float FadeTime, string scene)
	{
		active = true;
		
		Color startCol = FadeMat.color;
		Color targetCol = SolidColor;
		
		for(float i = 0; i < 1; i += Time.deltaTime/FadeTime)
		{
			FadeMat.color = Color.Lerp(startCol, targetCol, i);

			a = FadeMat.color.a;
			
			if (Mixer != null)
			{
				Mixer.SetFloat("MainVolume", Mathf.Lerp(0, -80, i));
			}
			
			yield return null;
		}
		
		FadeMat.color = targetCol;

		a = FadeMat.color.a;
		
		active = false;
		
		SceneManager.LoadScene(scene);
	}
}
