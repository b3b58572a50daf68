/*
 * Inspector-editable animation timing: start and stop indices, easing, and 0–1 fractions.
 */
using UnityEngine;

[System.Serializable]
public struct AnimationLerp {
	public int StartIndex;
	public int StopIndex;
	public MaterialDesign.Easing Easing;
	[Range(0f, 1f)]
	public float LerpTime;
	[Range(0f, 1f)]
	public float DelayedStart;
}
