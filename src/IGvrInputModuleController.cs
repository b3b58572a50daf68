using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

/// Controller class/interface for GVR InputModules.
public interface IGvrInputModuleController {
  /// Returns the EventSystem this input module is processing events for.
  EventSystem eventSystem { get; }

  /// A cached list of raycast results.
  ///
  /// This is list is populated in the CastRayFromGaze() when a raycast is executed.
  List<RaycastResult> RaycastResultCache { get; }

  /// Should the module be enabled?
  bool ShouldActivate();

  /// Called when the module is deactivated. Override to provide custom Deactivate behavior.
  void Deactivate();

  /// Finds a common ancestor for two gameobjects.
  GameObject FindCommonRoot(GameObject g1, GameObject g2);

  /// Returns the current BaseEventData instance used to raise events.
  BaseEventData GetBaseEventData();

  /// Returns the first non-null entry in the given list of results.
  RaycastResult FindFirstRaycast(List<RaycastResult> candidates);
}
