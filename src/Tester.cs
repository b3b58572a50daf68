/*
 * Each frame, mode 0 turns this object into Target's rotation mirrored across Mirror's plane and
 * draws debug axes; any other mode puts it midway between Subject and Target, facing from Target
 * toward Subject.
 */
using UnityEngine;

public class Tester : MonoBehaviour {

	public Transform Target;
	public Transform Subject;
	public int mode = 0;
	public Transform Mirror;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (mode == 0) {
			// Negating the normal does not change the result, because Reflect uses the normal
			// twice and its sign cancels.
			transform.rotation = MirrorRotation(Target.rotation, -Mirror.forward);
			ShowDebug();
		}
		else {
			// Midpoint, e.g. Subject (0,0,0) and Target (2,0,4) give (1,0,2).
			transform.position = Subject.position + ((Target.position - Subject.position) * 0.5f);
			transform.rotation = Quaternion.LookRotation(Subject.position - Target.position);
		}
	}

	// Input: the source rotation to reflect
	// MirrorAxis: the reflection plane axis
	// returns the resulting reflected rotation
	Quaternion MirrorRotation(Quaternion Input, Vector3 MirrorAxis) {
		Matrix4x4 ReflectionMatrix;
		ReflectionMatrix = new Matrix4x4();

		float X = MirrorAxis.x;
		float Y = MirrorAxis.y;
		float Z = MirrorAxis.z;
		ReflectionMatrix.m00 = 1f - 2f * X * X;
		ReflectionMatrix.m01 = -2f * Y;
		ReflectionMatrix.m02 = -2f * X * Z;
		ReflectionMatrix.m03 = 0f;
		ReflectionMatrix.m10 = -2f * X * Y;
		ReflectionMatrix.m11 = 1f - 2f * Y * Y;
		ReflectionMatrix.m12 = -2f * Y * Z;
		ReflectionMatrix.m13 = 0f;
		ReflectionMatrix.m20 = -2f * X * Z;
		ReflectionMatrix.m21 = -2f * Y * Z;
		ReflectionMatrix.m22 = 1f - 2f * Z * Z;
		ReflectionMatrix.m23 = 0f;
		ReflectionMatrix.m30 = ReflectionMatrix.m31 = ReflectionMatrix.m32 = 0f;
		ReflectionMatrix.m33 = 1f;


		// A quaternion cannot hold a reflection, so the forward and up axes are reflected
		// separately and rebuilt into a rotation; e.g. with axis (0,0,1), forward (0,0,1) becomes
		// (0,0,-1) while up stays (0,1,0).
		Vector3 OldForward = Input * Vector3.forward;
		Vector3 OldUp = Input * Vector3.up;
		Vector3 NewForward = Vector3.Reflect(OldForward, MirrorAxis);
		Vector3 NewUp = Vector3.Reflect(OldUp, MirrorAxis);

		return Quaternion.LookRotation(NewForward, NewUp);
	}

	void ShowDebug() {
		Vector3 axis;
		float angle;
		// Each rotation's unit axis is drawn as a one-unit green line from its object's position.
		Target.rotation.ToAngleAxis(out angle, out axis);
		Debug.DrawLine(Target.position, Target.position + axis, Color.green);

		Subject.rotation.ToAngleAxis(out angle, out axis);
		Debug.DrawLine(Subject.position, Subject.position + axis, Color.green);
	}
}
