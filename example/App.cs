// The host's part of start-up: the player's paths and inspector settings, the Resources the
// scripts load, and the scenes, registered in build order.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class App
{
    // server: the back end's base address (scripts under php/, files under files/), or null to
    // keep the addresses the code gives; dataFolder: Application.persistentDataPath.
    public static void Boot(string server, string dataFolder)
    {
        Player.Reset();
        if (server != null && !server.EndsWith("/")) server += "/";
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = Path.GetFullPath(dataFolder);
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        SessionScenes.RegisterResources();
        SceneManager.Register("UI", () => UIScene.Create(server, Application.persistentDataPath));
        SceneManager.Register("SwapOrientation", SessionScenes.CreateSwapOrientation);
        SceneManager.Register("KaleidoscopeNative", () => SessionScenes.CreateSession(false));
        SceneManager.Register("KaleidoscopeDebug", () => SessionScenes.CreateSession(true));
        SceneManager.Register("BundleTest", () => DebugScenes.CreateBundleTest(server));
        SceneManager.Register("Debug", DebugScenes.CreateDebug);
    }
}
