using System;
using UnityEngine;

// Type of runtime events.
public enum GvrEventType {
  // Invalid event type. This value will be retuned if poll event is called while the queue is
  // empty.
  Invalid = -1,

  // Recenter event. Signals a change in recentering state. See GvrRecenterEventData for more
  // information.
  Recenter = 1,

  // Safety region exit. Indicates the headset left the safety region, within which the user should
  // remain for an optimal and safe experience.
  SafetyRegionExit = 2,

  // Safety region entry. This event is fired after recovering from an exit event to let the
  // application know that the user has returned within the allowed region.
  SafetyRegionEnter = 3,
}

// Signifies which type of recenter event occurred.
public enum GvrRecenterEventType {
  // Invalid event type. Typically indicates a data marshalling error.
  Invalid = -1,

  // A restart event indicates that the application is beginning to recenter.
  RecenterEventRestart = 1,

  // An aligned event indicates that the recentering operation has completed.
  RecenterEventAligned = 2,
}

// Flags that modify the behavior of a recentering operation.
public enum GvrRecenterFlags {
  // No special flags. Recenter by rotating only in the yaw axis.
  None = 0,
}

/// SafetyRegionType defines mechanisms for keeping content use hygienic
public enum GvrSafetyRegionType {
  // No safety region will be computed and should be provided for an experience
  None = 0,

  // Cylindrical safety region. This region has a inner and outer radius either of which may be
  // specified to create a ring or complete cylinder.
  Cylinder = 1
}
