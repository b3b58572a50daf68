// The two debug scenes as their scene files would hold them: BundleTest (downloads the cube
// bundle and plays its clip) and Debug (Tester in both modes, InnerOscillatorTest, an Oscillator).
using UnityEngine;
using UnityEngine.UI;

internal static class DebugScenes
{
    /// <summary>
    /// server is joined to the path as it is, so it needs its trailing slash: a server of "S/"
    /// gives "S/files/cube". With null, the URL keeps the component's own value.
    /// </summary>
    internal static void CreateBundleTest(string server)
    {
        GameObject tester = Build.Object("BundleTest", null, typeof(AudioSource));
        iOS_BundleTest bundleTest = tester.AddComponent<iOS_BundleTest>();
        bundleTest.Audio = tester.GetComponent<AudioSource>();
        // The output text sits under a bare stretched RectTransform named Canvas at the scene
        // root.
        bundleTest.OutputText = Build.Text("Output", Build.Rect("Canvas", null));
        if (server != null) bundleTest.AssetBundleURL = server + "files/cube";
    }

    internal static void CreateDebug()
    {
        Transform target = Build.Object("Target", null).transform;
        // The target is moved 2 units along x and turned 30 degrees about y, so it differs from
        // the untouched Subject and Mirror.
        target.position = new Vector3(2, 0, 0);
        target.rotation = Quaternion.Euler(0, 30, 0);
        Transform subject = Build.Object("Subject", null).transform;
        Transform mirror = Build.Object("Mirror", null).transform;

        // The two testers share the same three transforms and differ only in mode, 0 and 1.
        Tester mirrored = Build.Object("MirrorTester", null, typeof(Tester)).GetComponent<Tester>();
        mirrored.mode = 0;
        mirrored.Target = target;
        mirrored.Subject = subject;
        mirrored.Mirror = mirror;
        Tester midpoint = Build.Object("MidpointTester", null, typeof(Tester)).GetComponent<Tester>();
        midpoint.mode = 1;
        midpoint.Target = target;
        midpoint.Subject = subject;
        midpoint.Mirror = mirror;

        InnerOscillatorTest curve = Build.Object("OscillatorCurve", null, typeof(InnerOscillatorTest)).GetComponent<InnerOscillatorTest>();
        curve.Oscillator.Shape = FunctionType.CubicInOut;
        curve.Oscillator.Period = 2;

        Light pulse = Build.Object("Pulse", null, typeof(Light)).GetComponent<Light>();
        Oscillator oscillator = Build.Object("Oscillator", null, typeof(Oscillator)).GetComponent<Oscillator>();
        oscillator.Type = FunctionType.Triangle;
        oscillator.Period = 4;
        oscillator.Range = new OscillatorRange(2, 1, true);
        // Every value the oscillator reports becomes the light's intensity.
        oscillator.OnValueChanged.AddListener(value => pulse.intensity = value);
    }
}
