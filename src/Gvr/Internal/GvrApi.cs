namespace Gvr.Internal
{
    using System;
    using UnityEngine;

    /// @cond
    /// Keep all internal types used in code internal.
    internal enum gvr_feature
    {
        /// <summary>
        /// Values cross into the native runtime, so each must equal its native counterpart.
        /// </summary>
        HeadPose6dof = 3,
    }

    /// <summary>
    /// None asks for a yaw-only recenter, as GvrRecenterFlags.None describes.
    /// </summary>
    internal enum gvr_recenter_flags
    {
        /// GVR_RECENTER_FLAG_NONE
        None = 0,
    }

    /// <summary>
    /// Tags the type of a value exchanged with the native runtime; renumbering breaks that
    /// exchange.
    /// </summary>
    internal enum gvr_value_type
    {
        None = 0,
        Float = 1,
        Double = 2,
        Int = 3,
        Int64 = 4,
        Flags = 5,
        Sizei = 6,
        Recti = 7,
        Rectf = 8,
        Vec2f = 9,
        Vec3f = 10,
        Quat = 11,
        Mat4f = 12,
        ClockTimePoint = 13,
    }

    // Values correspond to phone event in gvr_types.h
    internal enum gvr_property_type
    {
        /// Corresponds to gvr::Phone::kTrackingFloorHeight in gvr_types.h.
        TrackingFloorHeight = 1,

        /// Corresponds to gvr::Phone::kRecenterTransform in gvr_types.h.
        RecenterTransform = 2,

        /// Corresponds to gvr::Phone::kSafetyRegion in gvr_types.h.
        SafetyRegion = 3,

        /// Corresponds to gvr::Phone::kSafetyCylinderInnerRadius in gvr_types.h.
        SafetyCylinderInnerRadius = 4,

        /// Corresponds to gvr::Phone::kSafetyCylinderOuterRadius in gvr_types.h.
        SafetyCylinderOuterRadius = 5,
    }
    /// @endcond
}
