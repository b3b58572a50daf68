using System;
using UnityEngine;

// Type of GVR keyboard events.
public enum GvrKeyboardEvent {
  // Enum value should be in sync with gvr_keyboard_error_type_info in
  // gvr/gvr_keyboard_types.h
  GVR_KEYBOARD_ERROR_UNKNOWN,
  /// <summary>
  /// Implicit values run UNKNOWN 0, then 1, 2, 3; keeping this order keeps them equal to the
  /// matching GvrKeyboardError values.
  /// </summary>
  GVR_KEYBOARD_ERROR_SERVICE_NOT_CONNECTED,
  GVR_KEYBOARD_ERROR_NO_LOCALES_FOUND,
  GVR_KEYBOARD_ERROR_SDK_LOAD_FAILED,

  // Enum value should be in sync with gvr_keyboard_event_info in
  // gvr/gvr_keyboard_types.h
  GVR_KEYBOARD_SHOWN,
  /// <summary>
  /// Events continue the same count: SHOWN is 4, HIDDEN 5, TEXT_UPDATED 6, TEXT_COMMITTED 7.
  /// Inserting any member shifts every later value.
  /// </summary>
  GVR_KEYBOARD_HIDDEN,
  GVR_KEYBOARD_TEXT_UPDATED,
  GVR_KEYBOARD_TEXT_COMMITTED,
}

// Type of GVR keyboard input types.
public enum GvrKeyboardInputMode {
  // Enum value should be in sync with gvr_keyboard_input_mode in
  // gvr/gvr_keyboard_types.h
  DEFAULT,  // Full keyboard
  /// <summary>
  /// Implicit values: DEFAULT is 0, NUMERIC is 1.
  /// </summary>
  NUMERIC,  // Numeric keyboard
}

// Represents errors encountered when initializing or updating the keyboard.
public enum GvrKeyboardError {
  // The first event callback value must be the error callback with value GVR_KEYBOARD_ERROR_UNKNOWN (0).
  // Generic failures that are not covered by other specific error enums. If this type of error is
  // received, the user can simply hide the keyboard to unblock regular app interaction, or retry the operation.
  UNKNOWN = 0,
  // When received, the user can wait for the service returned by
  // |GvrKeyboardUiManager.BindServiceIfNeeded()| to be re/connected, then retry the previous operation.
  SERVICE_NOT_CONNECTED = 1,
  // When received, the user can download/prepare a valid EditorLocale then retry the previous operation.
  NO_LOCALES_FOUND = 2,
  // When received, to properly use GVR Keyboard, the user needs to upgrade to a keyboard service
  // app version with the required library.
  SDK_LOAD_FAILED = 3
}
