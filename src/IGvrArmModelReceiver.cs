/// Interface for the GvrControllerInput.OnArmModelChanged event receivers.
public interface IGvrArmModelReceiver {
  /// Arm model setter.
  ///
  /// This will be called to update the arm model.
  GvrBaseArmModel ArmModel { get; set; }
}
