// The session scenes as their scene files would hold them: SwapOrientation, which sets the screen
// and XR up between the UI and the session, and KaleidoscopeNative (KaleidoscopeDebug is the same
// with SessionManager.DebugEnabled on), plus the Resources the session loads.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

internal static class SessionScenes
{
    // The Kaleidoscope prefab, a blank mesh for each mesh the session data names, the material.
    internal static void RegisterResources()
    {
        // The prefab is a plain GameObject whose Center, ObjectSource and CopyParent children are
        // wired into the Kaleidoscope before it is registered.
        GameObject prefab = new GameObject("Kaleidoscope");
        Kaleidoscope kaleidoscope = prefab.AddComponent<Kaleidoscope>();
        kaleidoscope.Center = Build.Object("Center", prefab.transform).transform;
        kaleidoscope.ObjectSource = Build.Object("ObjectSource", prefab.transform).transform;
        kaleidoscope.CopyParent = Build.Object("CopyParent", prefab.transform).transform;
        Resources.Register("Kaleidoscope", prefab);
        // Each mesh name is registered under Meshes/ with a blank mesh of the same name, for
        // example Meshes/Shard.
        foreach (string mesh in new[] { "Shard", "Petal" }) Resources.Register("Meshes/" + mesh, new Mesh { name = mesh });
        Resources.Register("Materials/Kaleidoscope", new Material { name = "Kaleidoscope" });
    }

    internal static void CreateSwapOrientation()
    {
        // The MainCamera tag is what lets Camera.main find this camera.
        Build.Object("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Build.Object("OrientationSwap", null, typeof(OrientationSwapScene));
    }

    internal static void CreateSession(bool debug)
    {
        // Viewer: a rig whose first child is the main camera, with the fade quad in front of it
        GameObject rig = Build.Object("CameraRig", null, typeof(EmulateVR), typeof(VROrientation));
        // This camera is tagged MainCamera as well, so Camera.main returns it while it stays
        // enabled.
        GameObject camera = Build.Object("Main Camera", rig.transform, typeof(Camera));
        camera.tag = "MainCamera";
        ViewportController viewport = camera.AddComponent<ViewportController>();
        // The gyro target is a root object of its own, outside the rig.
        viewport.GyroTarget = Build.Object("GyroTarget", null, typeof(NativeGyroTarget)).transform;
        GameObject quad = Build.Object("Fader", camera.transform, typeof(MeshFilter), typeof(MeshRenderer));
        // The quad sits 0.3 units in front of the camera, along the camera's local z axis.
        quad.transform.localPosition = new Vector3(0, 0, 0.3f);
        // The material is assigned as shared; a later read of material would give this renderer
        // its own copy.
        quad.GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "Fade" };
        Fader fader = quad.AddComponent<Fader>();
        fader.Mixer = new AudioMixer { name = "Mixer" };
        GameObject sphere = Build.Object("ViewSphere", null, typeof(SphereCollider));
        // Rig, camera and sphere all stay at the origin, so a ray from the camera starts inside
        // this radius-50 sphere and meets its surface.
        sphere.GetComponent<SphereCollider>().radius = 50;
        // The sphere goes on the layer the viewport names as its major collider layer.
        sphere.layer = viewport.majorColliderLayer;

        // Session
        GameObject session = Build.Object("Session", null);
        SessionManager manager = session.AddComponent<SessionManager>();
        // The loader is a second component on the same Session object.
        manager.Loader = session.AddComponent<SessionLoader>();
        manager.DebugEnabled = debug;
        // The debug kaleidoscope JSON is read from the program's base directory when the scene is
        // built. File.ReadAllText throws if the file is missing, and that stops scene creation.
        session.AddComponent<KaleidoscopeJSON>().DebugKaleido = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DebugKaleido.json")));

        // The entrainment panel and its gaze-started fuse button
        Transform canvas = Build.Rect("Canvas", null);
        GameObject panel = Build.Rect("EntrainmentPanel", canvas).gameObject;
        EntrainmentUI ui = panel.AddComponent<EntrainmentUI>();
        ui.SM = manager;
        ui.Panel = panel;
        ui.Spinner = Build.Spinner("Spinner", panel.transform);
        ui.TitleText = Build.Text("TitleText", panel.transform);
        ui.ErrorText = Build.Text("ErrorText", panel.transform);
        // The copy's CopyText points at the title text.
        Build.Text("TitleCopy", panel.transform).gameObject.AddComponent<CopyText>().Target = ui.TitleText;
        GameObject start = Build.Rect("StartButton", panel.transform).gameObject;
        Image fill = Build.Image("StartFill", start.transform, Color.white);
        // The fill starts empty.
        fill.fillAmount = 0;
        GameObject gaze = Build.Rect("GazeTarget", start.transform).gameObject;
        VRUI.VRUI_LookButton look = gaze.AddComponent<VRUI.VRUI_LookButton>();
        // Completing a look on the gaze target starts the session.
        look.OnLookComplete.AddListener(manager.StartSession);
        // Fill and gaze target start inactive, and the FuseButton receives both as its Objects.
        fill.gameObject.SetActive(false);
        gaze.SetActive(false);
        ui.StartButton = start.AddComponent<FuseButton>();
        ui.StartButton.LookButton = look;
        ui.StartButton.ChangeImage = fill;
        ui.StartButton.Objects = new[] { fill.gameObject, gaze };
        Build.Text("FPS", canvas).gameObject.AddComponent<FPSDisplay>();

        // What the session drives
        Material sky = new Material { name = "Sky" };
        BackgroundPulse background = Build.Object("Sky", null).AddComponent<BackgroundPulse>();
        background.SM = manager;
        background.SkyMat = sky;
        Build.Object("Light", null, typeof(LightPulse)).GetComponent<LightPulse>().Session = manager;
        EntrainmentAudio audio = Build.Object("Audio", null, typeof(EntrainmentAudio)).GetComponent<EntrainmentAudio>();
        audio.SM = manager;
        GameObject particles = Build.Object("Particles", null, typeof(EntrainmentParticles));
        // emission is a small struct that refers back to the system, so setting enabled on this
        // local copy still turns the particle system's emission off.
        ParticleSystem.EmissionModule emission = particles.GetComponent<ParticleSystem>().emission;
        emission.enabled = false;
        EntrainmentParticles particleControl = particles.GetComponent<EntrainmentParticles>();

        // Menu
        RectTransform[] states = Build.States(canvas);
        StateLerper menuPanel = Build.Panel("Menu", canvas, states, true);
        UIAnimationController menuAnimations = menuPanel.gameObject.AddComponent<UIAnimationController>();
        // The menu panel starts shown at index 1. ShowMenu targets the Menu location and moves the
        // panel from 0 to 1, and HideMenu reverses that with an empty location.
        menuAnimations.Animations = new[]
        {
            Build.Animation("ShowMenu", "Menu", (menuPanel, 0, 1)),
            Build.Animation("HideMenu", "", (menuPanel, 1, 0)),
        };
        VRMenu menu = menuPanel.gameObject.AddComponent<VRMenu>();
        menu.controller = menuAnimations;
        menu.fader = fader;
        // The menu stores the close button's GameObject, not the Button; clicking it calls
        // TriggerSceneLeave.
        menu.ViewportCloseButton = Build.Button("CloseButton", menuPanel.transform, menu.TriggerSceneLeave).gameObject;
        // ViewToggle sits inside the menu panel, while MenuButton sits directly on the canvas, so
        // the menu panel's CanvasGroup does not affect MenuButton.
        Build.Button("ViewToggle", menuPanel.transform, viewport.ToggleActive);
        Build.Button("MenuButton", canvas, menu.SwapMenu);

        // Listeners on one event run in the order they were added. On ready, the UI updates before
        // the audio is assigned; on start, the UI runs first, then audio, then particles.
        manager.OnSessionReady.AddListener(ui.HandleReady);
        manager.OnSessionReady.AddListener(audio.AssignAudio);
        manager.OnSessionLoadFail.AddListener(ui.HandleError);
        manager.OnSessionStart.AddListener(ui.HandleStart);
        manager.OnSessionStart.AddListener(audio.Play);
        manager.OnSessionStart.AddListener(particleControl.StartSystem);
        manager.OnSessionEnd.AddListener(audio.Pause);
        manager.OnSessionEnd.AddListener(particleControl.PauseSystem);
    }
}
