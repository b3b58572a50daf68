/*
 * Drives the Debug, BundleTest and UI scenes through a Harness and checks the behaviour each scene
 * exposes: audio loading and playback, the tester transforms, oscillator timing and range
 * arithmetic, and screenshots. Each test opens its own Harness in a using block, so the app is
 * disposed when the test ends. Harness.Run takes scripted commands such as waits, key presses and
 * show, and the text that show returns is matched against expected screen output.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DebugTests
{
    [Fact]
    public void TheBundleTestSceneDownloadsTheCubeBundleAndPlaysItsClipToTheEnd()
    {
        using (Harness app = new Harness().Start("BundleTest"))
        {
            string playing = app.Run("wait 0.1", "show");
            Assert.Contains("0%\nDownload complete. Creating audio resource...\nAssigning audio source...\nPlaying audio source...\"", playing);
            // The clip lasts 3 s, so the next two checks bracket its end: at 2.9 s "Done" has not
            // appeared yet, and at 3.1 s it ends the status text.
            Assert.Equal(3f, Harness.Find<AudioSource>("BundleTest").clip.length);

            Assert.DoesNotContain("Done", app.Run("wait 2.8", "show"));
            Assert.EndsWith("Playing audio source...\nDone\"", app.Run("wait 0.2", "show"));
        }
    }

    [Fact]
    public void TestersMirrorTheTargetsRotationAndSitMidwayFacingTheSubject()
    {
        using (Harness app = new Harness().Start("Debug"))
        {
            app.Run("wait 0.1");

            Assert.True(Harness.Find<Tester>("MirrorTester").transform.eulerAngles == new Vector3(0, 150, 0));
            Assert.True(Harness.Find<Tester>("MidpointTester").transform.position == new Vector3(1, 0, 0));
            Assert.True(Harness.Find<Tester>("MidpointTester").transform.forward == new Vector3(-1, 0, 0));
            // No assertion follows, so this step only requires that displaying a 30-second,
            // two-keyframe script does not throw.
            ScriptDebug.DisplayScript(new EntrainmentScript("30\n0,10\n30,4\n"));
        }
    }

    [Fact]
    public void AnOscillatorRunsItsPeriodWithinACentreAmplitudeRange()
    {
        using (Harness app = new Harness().Start("Debug"))
        {
            Light pulse = Harness.Find<Light>("Pulse");
            OscillatorRange range = Harness.Find<Oscillator>("Oscillator").Range;
            Assert.Equal(1f, range.Min);
            Assert.Equal(3f, range.Max);

            // With Min 1 and Max 3 the default shape is linear, with a 4 s period: 2 at 1 s, 3 at
            // 2 s and 1 at 4 s. After the switch to Sine, the next second reaches the maximum
            // again.
            app.Run("wait 1");
            Assert.Equal(2f, pulse.intensity, 2);
            app.Run("wait 1");
            Assert.Equal(3f, pulse.intensity, 1);
            app.Run("wait 2");
            Assert.Equal(1f, pulse.intensity, 1);
            Harness.Find<Oscillator>("Oscillator").Type = FunctionType.Sine;
            app.Run("wait 1");
            Assert.Equal(3f, pulse.intensity, 1);

            // Changing one property keeps the others consistent. Moving Center from 2 to 5 keeps
            // the amplitude at 1, so Min becomes 4. Setting Max to 8 keeps Min at 4, which gives
            // Center (4+8)/2 = 6 and Amplitude 2.
            range.Center = 5;
            Assert.Equal(4f, range.Min);
            range.Max = 8;
            Assert.Equal(6f, range.Center);
            Assert.Equal(2f, range.Amplitude);
        }
    }

    [Fact]
    public void F12SavesAScreenshotNamedByTheDateAndTime()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("key F12", "wait 0.1");

            string[] shots = Directory.GetFiles(app.DataFolder, "*.png");
            Assert.Single(shots);
            // Month, day and time fields may have one or two digits, so the pattern allows both.
            Assert.Matches(@"\d{4}-\d{1,2}-\d{1,2}_\d{1,2}-\d{1,2}-\d{1,2}\.png$", shots[0]);
        }
    }
}
