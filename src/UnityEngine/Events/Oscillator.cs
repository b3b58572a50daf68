/*
 * Produces a periodic value each frame from a chosen wave shape and sends it through
 * OnValueChanged. Update advances the phase t by one unit per Period seconds. Value evaluates the
 * wave at that phase within an OscillatorRange, which keeps its min-max and center-amplitude forms
 * in step. LateUpdate clears hasValue after each frame, so the next read of Value is worked out
 * from the current t.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


namespace UnityEngine.Events
{
	/// <summary>
	/// A serializable subclass, so a float-carrying event can be shown and wired in the inspector.
	/// </summary>
	[Serializable]
	public class UnityFloatEvent : UnityEvent<float> { }
}


public class Oscillator : MonoBehaviour {
    
	public FunctionType Type;
	public bool Enabled =  true;
	
	[SerializeField]
	private float period;
	
	[SerializeField]
	private float frequency;
	
	[Space(10)]
	public OscillatorRange Range = new OscillatorRange();
	
	
	[Space(20)]
	[Tooltip("Called every frame that the button's LookCounter changes. Useful for animating look progress")]
	public UnityFloatEvent OnValueChanged;
	
	
	/// <summary>
	/// Period and Frequency are reciprocals, and setting either rewrites both. For example, Period
	/// 2 gives Frequency 0.5.
	/// </summary>
	public float Period {
		get {
			return period;
		}
		set {
			period = value;
			frequency = 1 / period;
		}
	}
	
	
	public float Frequency {
		get {
			return frequency;
		}
		set {
			frequency = value;
			period = 1 / frequency;
		}
	}
	
	
	private bool hasValue = false;
	private float precalculatedValue;
	
	[HideInInspector]
	public float Value {
		get {
			if (!hasValue) {
				precalculatedValue = GetValue ();
			}
			return precalculatedValue;
		}
	}
	
	private float t;


    void Update () {
		if (!Enabled) return;
		
		
		// update starting point of function
		t += Time.deltaTime / Period;
		
		if (OnValueChanged != null)
			OnValueChanged.Invoke (Value);
    }
	
	
	private void LateUpdate()
	{
		if (!Enabled) return;
		
		
		// value will be calculated the next time it is queried
		hasValue = false;
	}
	
	
	// calculate value now
	private float GetValue() {
		switch (Type) {
			case FunctionType.Sine:
				// Sine uses Center and Amplitude rather than Min and Max. At t = 0.25 it returns
				// Center + Amplitude.
				return Range.Center + Range.Amplitude * Mathf.Sin(t * 2 * Mathf.PI);
				
			case FunctionType.Linear:
				// t % 1 is the phase within the current cycle, so these shapes repeat every
				// Period.
				return Mathf.Lerp(Range.Min, Range.Max, t % 1.0f);
				
			case FunctionType.QuadraticIn:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticIn(t % 1));
				
			case FunctionType.QuadraticOut:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticOut(t % 1));
				
			case FunctionType.QuadraticInOut:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticInOut(t % 1));
				
			case FunctionType.CubicIn:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicIn(t % 1));
				
			case FunctionType.CubicOut:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicOut(t % 1));
				
			case FunctionType.CubicInOut:
				return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicInOut(t % 1));
				
			case FunctionType.Triangle:
				// Triangle rises from Min to Max in the first half-cycle and falls back in the
				// second. A phase of 0.75 gives the midpoint.
				if ((t % 1) < 0.5f) {
					return Mathf.Lerp(Range.Min, Range.Max, (t % 1) * 2);
				} else {
					return Mathf.Lerp(Range.Max, Range.Min, ((t % 1) - 0.5f) * 2);
				}
				
			case FunctionType.Square:
				if ((t % 1) < 0.5f) {
					return Range.Min;
				} else {
					return Range.Max;
				}
				
			case FunctionType.Perlin:
				// Perlin noise reads t directly and is not scaled by Range.
				return Mathf.PerlinNoise(t, 0);
				
			default:
				return 0;
		}
	}
}


/// <summary>
/// Keeps min, max, center and amplitude consistent, because each setter recomputes the other pair.
/// For example, starting from the default -1 to 1, setting Max to 3 gives Amplitude 2 and Center 1.
/// </summary>
[Serializable]
public class OscillatorRange {

	[SerializeField]	
    private float min;
	[SerializeField]
    private float max;
	[SerializeField]
    private float center;
	[SerializeField]
    private float amplitude;
	
	// init new range
	public OscillatorRange() {
		this.min = -1.0f;
		this.max = 1.0f;
		this.center = 0.0f;
		this.amplitude = 1.0f;
	}
	
	// init new range
	public OscillatorRange(float InitialMin, float InitialMax) {
		this.min = InitialMin;
		this.max = InitialMax;
		this.amplitude = (InitialMax - InitialMin) / 2;
		this.center = min + this.amplitude;
	}
	
	// init new center-amplitude range
	public OscillatorRange(float InitialCenter, float InitialAmplitude, bool InitialiseWithCenterAmplitude) {
		// The bool parameter only selects this overload, and its value is not read.
		this.center = InitialCenter;
		this.amplitude = InitialAmplitude;
		this.min = center - this.amplitude;
		this.max = center + this.amplitude;
	}
	
	// allow editing of min-max range
	public float Min {
		get {
			return min;
		}
		set {
			min = value;
			amplitude = (max - min) / 2;
			center = min + amplitude;
		}
	}
	
	public float Max {
		get {
			return max;
		}
		set {
			max = value;
			amplitude = (max - min) / 2;
			center = max - amplitude;
		}
	}
	
	// allow editing of center-amplitude range
	public float Center {
		get {
			return center;
		}
		// Setting Center or Amplitude keeps the other fixed and moves Min and Max around it.
		set {
			center = value;
			min = center - amplitude;
			max = center + amplitude;
		}
	}
	
	public float Amplitude {
		get {
			return amplitude;
		}
		set {
			amplitude = value;
			min = center - amplitude;
			max = center + amplitude;
		}
	}
}
