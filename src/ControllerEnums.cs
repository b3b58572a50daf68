using UnityEngine;

// Represents a controller API status.
public enum GvrControllerApiStatus {
  // Error state, initialization or connection failure of some kind.
  Error = -1,
  // The controller API is initialized and ready to use.
  Ok = 0,
  // The controller not supported
  Unsupported = 1,
  // The controller is not authorized, try restarting the GVR Services app.
  NotAuthorized = 2,
  // The controller API is currently unavailable, try restarting the GVR Services app.
  Unavailable = 3,
  // The controller service is obsolete, please update your GVR Services app.
  ApiServiceObsolete = 4,
  // The client API is obsolete, add update your GVR Services app.
  ApiClientObsolete = 5,
  // The controller api encountered a malfunction, try restarting the GVR Services app.
  ApiMalfunction = 6,
}

// Represents the possible connection states of the controller.
public enum GvrConnectionState {
  // An error occurred during initialization or scanning.
  Error = -1,
  // The controller is disconnected.
  Disconnected = 0,
  // The controller is scanning for a paired device.
  Scanning = 1,
  // The controller is in the process of connecting to a device.
  Connecting = 2,
  // The controller is connected to a device.
  Connected = 3,
}

// Represents the possible battery statuses of the remote controller.
public enum GvrControllerBatteryLevel {
  // Error
  Error = -1,
  // We don't know the battery level (yet).
  Unknown = 0,
  // Battery has critically low charge.
  CriticalLow = 1,
  // Battery has low charge.
  Low = 2,
  // Battery has medium charge.
  Medium = 3,
  // Battery has almost-full charge.
  AlmostFull = 4,
  // Battery has full charge.
  Full = 5,
}
