// Stand-in for the Google VR SDK types that src/Gvr* names. They are bare: nothing calls them.
public class ControllerState { }

public struct HeadsetState { }

public class KeyboardState { }

public class GvrKeyboard
{
    public delegate void KeyboardCallback();
}

public class GvrBaseArmModel { }
