namespace Gvr.Internal
{
    // Provider interface for interacting with the GVR Controller API.
    internal interface IControllerProvider
    {
        // Signals to the provider that the app has been paused.
        void OnPause();

        // Signals to the provider that the app has been resumed.
        void OnResume();

        // True if this provider supports the remote's battery status.
        bool SupportsBatteryStatus { get; }

        // Read the controller state into the provided struct.
        void ReadState(ControllerState outState);
    }
}
