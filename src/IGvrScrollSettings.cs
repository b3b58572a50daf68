using UnityEngine;

/// Implement this interface in a ScrollRect to configure GvrPointerScrollInput smooth scrolling functionality.
///
/// The direct manipulation scrolling built in to Unity's ScrollRect focuses on speed over smoothness. What this
/// means in practice is that the content will accelerate more slowly off, but will stop as soon as your 
/// eyes leave the object.
public interface IGvrScrollSettings {
  /// If true, the scroll will overscroll and bounce back (ala iOS).
  bool InertiaOverride { get; }

  /// Specify a non-zero value to override the default deceleration rates for scrolling.
  float DecelerationRateOverride { get; }
}
