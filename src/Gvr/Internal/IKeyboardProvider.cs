namespace Gvr.Internal {
  using UnityEngine;
  using UnityEngine.Events;

  // Provider interface for interacting with the GVR Keyboard API.
  internal interface IKeyboardProvider {
    // Signals to the provider that the app has been paused.
    void OnPause();

    // Signals to the provider that the app has been resumed.
    void OnResume();

    // Retrieves keyboard state from the runtime.
    void ReadState(KeyboardState outState);

    // Sets up the provider with the given callback function.
    bool Create(GvrKeyboard.KeyboardCallback keyboardEvent);

    // The text content of the keyboard editor
    string EditorText { get; set; }

    // Updates keyboard matrix information.
    void UpdateData();

    // Renders the prepared keyboard to the given camera.
    void Render(int eye, Matrix4x4 modelview, Matrix4x4 projection, Rect viewport);

    // Hides the currently showing keyboard.
    void Hide();

    // Shows the keyboard instance based on the current settings.
    void Show(Matrix4x4 controllerMatrix, bool useRecommended, float distance,
            Matrix4x4 model);

    // Sets the GvrKeyboardInputMode to make default or numeric keyboard.
    void SetInputMode(GvrKeyboardInputMode mode);
  }
}
