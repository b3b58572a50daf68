namespace Gvr.Internal
{
    using UnityEngine;

    // Provider interface for interacting with Daydream headsets. Methods in this interface
    // generally mirror the gvr_* methods in gvr.h and gvr_private.h.
    internal interface IHeadsetProvider
    {
        // True if this provider supports position tracking.
        bool SupportsPositionalTracking { get; }

        // Polls for headset events. Returns missing state when no event is available.
        void PollEventState(ref HeadsetState outState);

        // Attempts to retrieve the floor height using this provider.
        bool TryGetFloorHeight(ref float floorHeight);

        // Attempts to retrieve the recenter transform using this provider.
        bool TryGetRecenterTransform(ref Vector3 position, ref Quaternion rotation);

        // Attempts to retrieve the safety region type using this provider.
        bool TryGetSafetyRegionType(ref GvrSafetyRegionType safetyType);

        // Attempts to retrieve the safety cylinder inner radius using this provider.
        bool TryGetSafetyCylinderInnerRadius(ref float innerRadius);

        // Attempts to retrieve the safety cylinder outer radius using this provider.
        bool TryGetSafetyCylinderOuterRadius(ref float outerRadius);
    }
}
