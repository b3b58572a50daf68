using UnityEngine;

/// <summary>
/// Enumerations based on the Material Design guidelines.
/// http://www.google.com/design/spec/
/// </summary>
namespace MaterialDesign {
    public enum Duration {
        Standard,
        Complex,
        Enter,
        Leave
    }

    /// <summary>
    /// AnimationLerp serializes this enum, so reordering members changes saved easings; appending
    /// does not.
    /// </summary>
    public enum Easing {
        Standard,
        Deceleration,
        Acceleration,
        Sharp,
        None
    }
}
