/*
 * Places one rotated or mirrored copy of a source object in a kaleidoscope and eases it toward the
 * pose the source implies. SetTarget derives a target position, rotation and scale from Source,
 * the Kaleidoscope's rotation at RotationIndex, the radial layer and the two reflection flags.
 * Every CalculationInterval frames, Update recomputes that target, snapshots the current transform
 * as the start, and interpolates across the interval. A random IntervalOffset staggers which
 * frames each piece recomputes on, and ScaleFactor multiplies the final scale and can be animated
 * with LerpScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KaleidoscopePiece : MonoBehaviour
{
	public Kaleidoscope Kaleido;
	public Transform Source;
	
	public int RotationIndex;
	public int RadialIndex;
	public bool Reflected;
	public bool ReflectedZ;
	
	public int IntervalOffset;
	
	
	private Vector3 FromLocalPosition;
	private Quaternion FromLocalRotation;
	private Vector3 FromLocalScale;
	private int FromFrame;
	
	private Vector3 TargetLocalPosition;
	private Quaternion TargetLocalRotation;
	private Vector3 TargetLocalScale;
	private int TargetFrame;
	
	public Vector3 RandomPositionOffset;
	public Quaternion RandomRotationOffset;
	public Vector3 RandomScaleOffset;
	
	public float ScaleFactor;
	
	
	
	private void Start()
	{
		SetTarget();
		
		FromLocalPosition = transform.localPosition;
		FromLocalRotation = transform.localRotation;
		FromLocalScale = transform.localScale;
		
		IntervalOffset = UnityEngine.Random.Range(0, Kaleido.CalculationInterval);
		
		FromFrame = Time.frameCount + IntervalOffset;
	}
	
	
	private void Update()
	{
		if (Kaleido == null || Source == null)
			return;
		
		
		// Example: with CalculationInterval 4 and IntervalOffset 1, recomputes run on frames 3, 7,
		// 11 and so on. At frame 3, FromFrame is 4 and SetTarget sets TargetFrame to 8.
		if ((Time.frameCount + IntervalOffset) % Kaleido.CalculationInterval == 0)
		{
			SetTarget();
			
			FromLocalPosition = transform.localPosition;
			FromLocalRotation = transform.localRotation;
			FromLocalScale = transform.localScale;
			
			FromFrame = Time.frameCount + IntervalOffset;
		}
		
		
		if (Kaleido.CalculationInterval == 1)
		{
			transform.localPosition = TargetLocalPosition;
			transform.localRotation = TargetLocalRotation;
			transform.localScale = ScaleFactor * TargetLocalScale;
		}
		else
		{
			// Progress runs from 0 to 1 over the interval in offset frame units. In the example
			// above, frame 5 gives InverseLerp(4, 8, 6) = 0.5.
			float ProgressThroughInterval = Mathf.InverseLerp(FromFrame, TargetFrame, Time.frameCount + IntervalOffset);
			
			transform.localPosition = Vector3.Lerp(FromLocalPosition, TargetLocalPosition, ProgressThroughInterval);
			transform.localRotation = Quaternion.Lerp(FromLocalRotation, TargetLocalRotation, ProgressThroughInterval);
			transform.localScale = ScaleFactor * Vector3.Lerp(FromLocalScale, TargetLocalScale, ProgressThroughInterval);
		}
	}
	
	
	/// <summary>
	/// Makes the target the new start as well as the current transform, so the next interpolation
	/// begins there instead of from the old pose.
	/// </summary>
	public void SetImmediately()
	{
		SetTarget();
		
		FromLocalPosition = TargetLocalPosition;
		FromLocalRotation = TargetLocalRotation;
		FromLocalScale = TargetLocalScale;
		
		transform.localPosition = TargetLocalPosition;
		transform.localRotation = TargetLocalRotation;
		transform.localScale = ScaleFactor * TargetLocalScale;
	}
	
	
	
	private void SetTarget()
	{
		Vector3 OriginalSourceForward = Source.forward;
		Vector3 OriginalSourceUp = Source.up;
		Vector3 OriginalSourcePosition = Source.localPosition;
		Vector3 OriginalSourceScale = Source.localScale;
		
		// Mirrors the source across the z = 0 plane. Negating scale z flips the mesh's handedness
		// to match.
		if (ReflectedZ)
		{
			OriginalSourceForward = new Vector3(OriginalSourceForward.x, OriginalSourceForward.y, -OriginalSourceForward.z);
			OriginalSourceUp = new Vector3(OriginalSourceUp.x, OriginalSourceUp.y, -OriginalSourceUp.z);
			OriginalSourcePosition = new Vector3(OriginalSourcePosition.x, OriginalSourcePosition.y, -OriginalSourcePosition.z);
			OriginalSourceScale = new Vector3(OriginalSourceScale.x, OriginalSourceScale.y, -OriginalSourceScale.z);
		}
		
		
		
		// CenterRotation turns the source into this piece's segment. Right, the Kaleidoscope's
		// right axis carried into that segment, is the mirror-plane normal for reflected pieces.
		Quaternion CenterRotation = Kaleido.CenterRotations[RotationIndex];
		Vector3 Right = CenterRotation * Kaleido.transform.right;
		
		Vector3 RotatedForward = CenterRotation * OriginalSourceForward;
		Vector3 RotatedUp = CenterRotation * OriginalSourceUp;
		
		
		// Each reflection flips handedness, so scale x is negated exactly when an odd number of
		// reflections is applied. Reflected pieces on odd layers reflect twice and keep the scale.
		// Reflected even and unreflected odd pieces reflect once. Unreflected even pieces reflect
		// none.
		if (Reflected)
		{
			// The position is mirrored across the Right plane and then pushed outward by
			// RadialIndex + 1. Layer 0 stays at the source's distance, and layer 2 is three times
			// as far.
			TargetLocalPosition = Vector3.Reflect(CenterRotation * OriginalSourcePosition, Right) * (RadialIndex + 1);
			
			Vector3 PositionDirection = TargetLocalPosition.normalized;
			if (RadialIndex % 2 == 1)
			{
				Vector3 ReflectedForward = Vector3.Reflect(RotatedForward, Right);
				Vector3 ReflectedUp = Vector3.Reflect(RotatedUp, Right);
				
				TargetLocalRotation = Quaternion.LookRotation(Vector3.Reflect(ReflectedForward, PositionDirection), Vector3.Reflect(ReflectedUp, PositionDirection));
				
				TargetLocalScale = OriginalSourceScale;
			}
			else
			{
				TargetLocalRotation = Quaternion.LookRotation(Vector3.Reflect(RotatedForward, Right), Vector3.Reflect(RotatedUp, Right));
				
				TargetLocalScale = new Vector3(-OriginalSourceScale.x, OriginalSourceScale.y, OriginalSourceScale.z);
			}
		}
		else
		{
			// the center object is euclid's stick, so for each radial layer the sticks slightly translate away from the centre
			// otherwise it will look like stacked planes
			TargetLocalPosition = CenterRotation * OriginalSourcePosition * (RadialIndex + 1);
			
			Vector3 PositionDirection = TargetLocalPosition.normalized;
			if (RadialIndex % 2 == 1)
			{
				TargetLocalRotation = Quaternion.LookRotation(Vector3.Reflect(RotatedForward, PositionDirection), Vector3.Reflect(RotatedUp, PositionDirection));
				
				TargetLocalScale = new Vector3(-OriginalSourceScale.x, OriginalSourceScale.y, OriginalSourceScale.z);
			}
			else
			{
				// A z-mirrored source's localRotation does not include the mirror, so the rotation
				// is rebuilt from the mirrored forward and up vectors instead.
				TargetLocalRotation = ReflectedZ ? Quaternion.LookRotation(RotatedForward, RotatedUp) : CenterRotation * Source.localRotation;
				
				TargetLocalScale = OriginalSourceScale;
			}
		}
		
		
		// Shifts the mirrored copy by twice the Kaleidoscope's world z, expressed in its local z
		// units. A z of 3 with scale z 1 moves it by -6.
		if (ReflectedZ)
		{
			TargetLocalPosition += new Vector3(0, 0, -Kaleido.transform.position.z * 2 / Kaleido.transform.localScale.z);
		}
		
		
		// Applies RadialScaleOffset once per layer, giving RadialScaleOffset to the power
		// RadialIndex. For example, 0.8 at layer 2 gives 0.64.
		for (int i = 0; i < RadialIndex; ++i)
		{
			TargetLocalScale *= Kaleido.RadialScaleOffset;
		}
		
		
		TargetFrame = Time.frameCount + IntervalOffset + Kaleido.CalculationInterval;
	}
	
	
	
	public void LerpScale(float TargetScale, float LerpTime)
	{
		StartCoroutine(LerpScaleRoutine(TargetScale, LerpTime));
	}
	
	
	private IEnumerator LerpScaleRoutine(float TargetScale, float LerpTime)
	{
		float StartScale = ScaleFactor;
		
		// Each frame advances t by the fraction of LerpTime that frame took. Because t usually
		// overshoots 1, the assignment after the loop lands exactly on TargetScale.
		for (float t = 0; t < 1; t += (Time.deltaTime / LerpTime))
		{
			ScaleFactor = Mathf.Lerp(StartScale, TargetScale, t);
			
			yield return null;
		}
		
		ScaleFactor = TargetScale;
	}
}
