/*
 * Animates spinner images that turn at different speeds and cycle through a gradient, and fades
 * them through a CanvasGroup. Awake gives each spinner a gradient offset, a period whose direction
 * alternates, and a random angle and size. Update animates them only while Active. The fade
 * coroutine sets Active when a fade-in starts and clears it only when a fade-out ends, so spinners
 * keep moving while they fade out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LoadingSpinner : MonoBehaviour {
	
	[HideInInspector]
	public bool Active;
	
	
	[Header("References")]
	[Tooltip("CanvasGroup for fading")]
	public CanvasGroup MyGroup;
	[Tooltip("Individual spinner Images")]
	public UnityEngine.UI.Image[] Spinners;
	
	[Header("Settings")]
	[Tooltip("Colors to use for spinners")]
	public Gradient SpinnerColors;
	[Tooltip("Minimum period that a spinner can have")]
	[Range(0.01f, 5.0f)]
	public float MinSpinPeriod = 0.5f;
	[Tooltip("Maximum period a spinner can have")]
	[Range(0.01f, 5.0f)]
	public float MaxSpinPeriod = 2.0f;
	[Tooltip("Minimum scale a spinner can have")]
	[Range(0.0f, 1.0f)]
	public float MinSpinnerSize = 0.3f;
	[Tooltip("Maximum scale a spinner can have")]
	[Range(0.0f, 1.0f)]
	public float MaxSpinnerSize = 1.0f;
	
	
	
	private float[] SpinPeriods;
	
	private float[] GradientOffsets;
	
	
	private bool Fading;
	
	
	
	
	// Use this for initialization
	void Awake () {
		SpinPeriods = new float[Spinners.Length];
		
		GradientOffsets = new float[Spinners.Length];
		
		for (int i=0; i < Spinners.Length; i++)
		{
			// Spreads offsets evenly from 0 to 1. With 5 spinners they are 0, 0.25, 0.5, 0.75 and
			// 1, and the % 1 maps the last one back to 0.
			GradientOffsets[i] = (float)i/(Spinners.Length-1);
			
			Spinners[i].color = SpinnerColors.Evaluate(GradientOffsets[i] % 1.0f);
			
			// Even indices get negative periods, so neighbouring spinners turn in opposite
			// directions.
			SpinPeriods[i] = ((i%2)==0 ? -1 : 1) * Random.Range(MinSpinPeriod, MaxSpinPeriod);
			
			Spinners[i].transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
			
			Spinners[i].transform.localScale = Vector3.one * Random.Range(MinSpinnerSize, MaxSpinnerSize);
		}
		
		MyGroup.alpha = 0;
	}
	
	
	public void Activate(float FadeTime)
	{
		// A running fade, such as a deactivation, gives way to the activation.
		if (Fading)
			StopAllCoroutines();
		
		StartCoroutine(FadeGroup(0.0f, 1.0f, FadeTime));
	}
	/// <summary>
	/// A fade-out is ignored while any fade is running, whereas Activate cancels the running fade.
	/// </summary>
	public void Deactivate(float FadeTime)
	{
		if (Fading)
			return;
		
		StartCoroutine(FadeGroup(1.0f, 0.0f, FadeTime));
	}
	
	private IEnumerator FadeGroup(float StartAlpha, float EndAlpha, float FadeTime)
	{
		Fading = true;
		
		if (StartAlpha == 0)
			Active = true;
		
		for (float t=0; t < 1; t += (Time.deltaTime / FadeTime))
		{
			MyGroup.alpha = Mathf.Lerp(StartAlpha, EndAlpha, t);
			
			yield return null;
		}
		
		MyGroup.alpha = EndAlpha;
		
		Fading = false;
		
		if (EndAlpha == 0.0f)
			Active = false;
		
	}
	
	
	// Update is called once per frame
	void Update () {
		if (Active)
		{
			for (int i=0; i < Spinners.Length; i++)
			{
				// Turns 360 degrees per SpinPeriod seconds, while the gradient offset completes
				// one full cycle in the same time. Repeat keeps negative offsets within 0 to 1.
				Spinners[i].transform.Rotate(0, 0, 360 * Time.deltaTime / SpinPeriods[i]);
				
				GradientOffsets[i] += Time.deltaTime / SpinPeriods[i];
				
				Spinners[i].color = SpinnerColors.Evaluate(Mathf.Repeat(GradientOffsets[i], 1.0f));
			}
		}
	}
}
