using UnityEngine;

/// <summary>
/// Lets an oscillator drive a transform's local position, rotation and scale through one target.
/// </summary>
public class TransformAccessor : MonoBehaviour
{
    public void SetLocalPosition(Vector3 newPosition)
    {
        transform.localPosition = newPosition;
    }

    public void SetLocalRotation(Quaternion newRotation)
    {
        transform.localRotation = newRotation;
    }

    public void SetScale(Vector3 newScale)
    {
        transform.localScale = newScale;
    }
}
