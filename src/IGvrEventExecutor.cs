using UnityEngine;
using UnityEngine.EventSystems;

/// Interface for class capable of executing event handlers on GameObjects with Colliders.
public interface IGvrEventExecutor {

  // Executes the event handler for the given game object if one is found. This method will call
  // ExecuteEvents.CanHandleEvent<T> for the object first to determine if it can handle the event and
  // return false if no matching handler is found.
  bool Execute<T>(GameObject target, BaseEventData eventData,
                  ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler;

  // Finds an event handler by starting with the given root game object, searching its ancestor tree
  // up until an event handler is found. Returns null if no event handler is found in the ancestor
  // tree.
  GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler;

  // Finds a handler for the given event and executes it. The event handler is searched for in the
  // ancestor tree of the passed in game object. This function returns the game object that the
  // handler was found on, or null if none was found.
  GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData,
                                 ExecuteEvents.EventFunction<T> callbackFunction)
      where T : IEventSystemHandler;
}
