using UnityEngine;

// Represents specific error types.
public enum GvrErrorType {
  // No error, everything is operating normally.
  None = 0,

  // Failed to create a controller instance.
  ControllerCreateFailed = 2,

  // No data frame was available.
  NoFrameAavilable = 3,

  // No runtime event was available.
  NoEventAvailable = 1000000,

  // No runtime property was available.
  NoPropertyAvailable = 1000001,
}
