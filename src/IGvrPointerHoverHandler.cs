using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Deriving from IEventSystemHandler lets ExecuteEvents find and call implementers on a target
/// GameObject.
/// </summary>
public interface IGvrPointerHoverHandler : IEventSystemHandler {
  // Hover handler for the |GvrPointerInputModule|. This function will be called on every Update
  // when the pointer remains over the target object. This callback is similar to OnPointerStay,
  // in that it will be called every Update when the Pointer (Gaze or Controller) remains over the
  // target object.
  /// @param eventData Event data associated with this pointer event.
  void OnGvrPointerHover(PointerEventData eventData);
}
