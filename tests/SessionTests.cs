/*
 * Walks the UI flow from login, through the relax/15-minute choice, into the KaleidoscopeNative
 * session scene, and checks what happens there. The Mode_VR path waits for a landscape turn and
 * passes through SwapOrientation with XR cardboard on. Mode_2D followed by F1 goes straight in
 * with XR off. Inside the session, SessionLoader fetches keyframes and audio and builds the
 * kaleidoscope. Gazing at GazeTarget starts SessionManager, which then drives audio parts,
 * particles, sky colour and light intensity from CurrentSessionValue until the script's Length has
 * run out. ViewTests covers the camera and the menu or fader exit in the same scene.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.XR;
using Xunit;

public class SessionTests
{
    // From start-up through the relax/15 choice into the session scene, loaded.
    static string EnterSession(Harness app, string mode)
    {
        app.LogIn(Harness.Account(false));
        // The 5 s wait after turning is long enough for the fade, the orientation scene and the
        // session load, so callers start at "Gaze to begin".
        return app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click " + mode, "turn LandscapeLeft", "wait 5", "show");
    }

    [Fact]
    public void TurningToLandscapeFadesIntoTheOrientationSceneAndThenTheSession()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));
            app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_VR", "turn Portrait");

            // While the device is still in portrait nothing fades. The turn starts the fade, which
            // is at alpha 0.48 after 0.5 s.
            Assert.DoesNotContain("Image Fader", app.Run("wait 1", "show"));
            Assert.Contains("Image Fader alpha 0.48", app.Run("turn LandscapeLeft", "wait 0.5", "show"));
            Assert.StartsWith("scene SwapOrientation | LandscapeLeft", app.Run("wait 0.6", "show"));
            Assert.StartsWith("scene KaleidoscopeNative | LandscapeLeft 1920x1080 | XR cardboard on", app.Run("wait 1.1", "show"));
            Assert.Equal("relax_15", ExperienceIntention.IntendedSessionName);
        }
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));

            // With Mode_2D no turn is needed. F1 moves on directly, and the session opens with XR
            // off.
            string screen = app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 2.2", "show");

            Assert.StartsWith("scene KaleidoscopeNative | LandscapeLeft 1920x1080 | XR cardboard off", screen);
        }
    }

    [Fact]
    public void LoadingFetchesAndCachesKeyframesAndBuildsTheSessionsKaleidoscope()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));
            string loading = app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 2.5", "show");
            Assert.Contains("Text TitleText: \"Loading session relax_15\"", loading);
            Assert.Contains("Image Spinner_1", loading);

            string ready = app.Run("wait 2.5", "show");

            Assert.Contains("Text TitleText: \"Gaze to begin\"", ready);
            Assert.Contains("Text TitleCopy: \"Gaze to begin\"", ready);
            Assert.Contains("Image StartFill", app.Run("look GazeTarget 0.2", "show"));
            // The 15-minute script gives 900 one-second entries, both in Global and in the cache
            // file it has just written.
            Assert.Equal(900, Global.GetEntrainmentScriptByName("relax_15").FrequencyMap.Length);
            Assert.Equal(900, Global.DeserializeScripts(out bool _)[0].FrequencyMap.Length);
            Assert.Equal(2, Harness.Find<SessionManager>("Session").ScriptAudio.Length);
            Assert.Equal(96, Object.FindObjectOfType<Kaleidoscope>().TotalObjectCount);
            Assert.Equal(96, Object.FindObjectsOfType<KaleidoscopePiece>().Length);

            // After a restart against a refused server the same session still loads from the
            // cache, with a full map and Success set.
            app.Restart(Harness.RefusedUrl);
            app.Start("UI").Run("wait 2", "click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 5");

            Assert.Equal(900, Harness.Find<SessionManager>("Session").Script.FrequencyMap.Length);
            Assert.True(Harness.Find<SessionLoader>("Session").Success);
        }
    }

    [Fact]
    public void AMissingAudioBundleFailsTheLoadWithTheLoadersMessage()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));
            // Removing the copied audio bundle makes the load fail with the loader's audio
            // message. The gaze target then never starts filling.
            File.Delete(app.DataFolder + "/Audio/relax_15.bundle");

            string screen = app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 5", "show");

            Assert.Contains("Text TitleText: \"Uh oh\"", screen);
            Assert.Contains("Text ErrorText: \"Unexpected error initialising audio - please try again later\"", screen);
            Assert.DoesNotContain("StartFill", app.Run("look GazeTarget 2.5", "show"));
        }
    }

    [Fact]
    public void GazeStartsTheSessionWhichDrivesAudioParticlesSkyAndLightUntilItsEnd()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            EnterSession(app, "Mode_2D");
            SessionManager session = Harness.Find<SessionManager>("Session");
            AudioSource audio = Harness.Find<AudioSource>("Audio");

            // One second of gaze fills StartFill to 50%, so 2 s are needed. The extra 1.1 s
            // completes it.
            Assert.Contains("Image StartFill fill 50%", app.Run("look GazeTarget 1", "show"));
            string started = app.Run("look GazeTarget 1.1", "wait 0.5", "show");

            Assert.DoesNotContain("TitleText", started);
            Assert.True(session.SessionActive);
            Assert.Equal("relax_15_part1", audio.clip.name);
            Assert.True(audio.isPlaying);
            Assert.True(Harness.Find<ParticleSystem>("Particles").emission.enabled);
            Assert.Equal(1f, Object.FindObjectOfType<KaleidoscopePiece>().ScaleFactor);
            // Light intensity and sky colour are both interpolated by CurrentSessionValue, from 0
            // to 2 and from black to 0.2 grey.
            Assert.Equal(Mathf.Lerp(0, 2, session.CurrentSessionValue), Harness.Find<Light>("Light").intensity, 4);
            Assert.Equal(Color.Lerp(Color.black, new Color(0.2f, 0.2f, 0.2f), session.CurrentSessionValue), Harness.Find<BackgroundPulse>("Sky").SkyMat.color);
            Assert.Equal(12f, session.CurrentSessionFrequency, 0);

            // The 15-minute audio is split into two parts, and part 2 is playing 450 s in.
            app.Run("wait 450");
            Assert.Equal("relax_15_part2", audio.clip.name);
            Assert.True(audio.isPlaying);

            // At about 899.5 s the session is still active, and by 900 s it has ended and stopped
            // the particles.
            app.Run("wait 449");
            Assert.True(session.SessionActive);
            app.Run("wait 0.5");
            Assert.False(session.SessionActive);
            Assert.False(Harness.Find<ParticleSystem>("Particles").emission.enabled);

            // Shortening Length to 60 and pressing F1 restarts the session, which then ends, with
            // its audio, after 60 s.
            session.Script.Length = 60;
            app.Run("key F1", "wait 1");
            Assert.True(session.SessionActive);
            Assert.True(audio.isPlaying);
            app.Run("wait 60");
            Assert.False(session.SessionActive);
            Assert.False(audio.isPlaying);
        }
    }
}

public class ViewTests
{
    /// <summary>
    /// Opens the UI and goes through 2D mode into a session, returning after the 2.2 s wait.
    /// </summary>
    static Harness Session()
    {
        Harness app = new Harness().Start("UI");
        app.LogIn(Harness.Account(false));
        app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 2.2");
        return app;
    }

    [Fact]
    public void TheCameraFollowsTheGyroUntilATouchOnTheViewSphereSwitchesToDragWithMomentum()
    {
        using (Harness app = Session())
        {
            ViewportController viewport = Harness.Find<ViewportController>("Main Camera");
            app.Run("gyro 0 90 0", "wait 1");
            // In gyro mode the camera yaw follows the gyro directly, so 90.
            Assert.Equal(90f, viewport.transform.eulerAngles.y, 1);

            app.Run("touch began 960 540", "wait 0.1");
            Assert.True(viewport.TouchModeOn);
            app.Run("gyro 0 0 0", "touch moved 1152 540", "wait 0.1");
            // Touch mode ignores the gyro. The camera keeps its 90° heading, and a 192-pixel drag
            // adds 9°, giving 99.
            Assert.Equal(99f, viewport.transform.eulerAngles.y, 1);

            app.Run("touch ended 1248 540", "wait 0.02");
            float released = viewport.transform.eulerAngles.y;
            app.Run("wait 2");
            float coasted = viewport.transform.eulerAngles.y;
            app.Run("wait 1");

            // Momentum after release carries the view more than 30° within 2 s. After that it has
            // stopped, since the extra second changes nothing.
            Assert.True(coasted > released + 30);
            Assert.Equal(coasted, viewport.transform.eulerAngles.y, 1);

            app.Run("click ViewToggle", "wait 0.1");
            Assert.False(viewport.TouchModeOn);
            app.Run("gyro 0 10 0", "wait 1");
            // Returning to gyro mode keeps the heading reached by dragging as an offset, so gyro
            // 10 gives coasted + 10.
            Assert.Equal(10 + coasted, viewport.transform.eulerAngles.y, 0);

            // The same drag, released just past 180°, coasts as far.
            float coast = coasted - released;
            // The gyro is set so the heading is 170°, and the same drag is repeated. The release
            // then lands near 180°, and the distance is measured modulo 360 so wrapping past 360
            // does not change it.
            app.Run("gyro 0 " + (170 - coasted).ToString(CultureInfo.InvariantCulture) + " 0", "wait 1", "touch began 960 540", "wait 0.1", "touch moved 1152 540", "wait 0.1", "touch ended 1248 540", "wait 0.02");
            released = viewport.transform.eulerAngles.y;
            app.Run("wait 2");
            Assert.Equal(coast, (viewport.transform.eulerAngles.y - released + 360) % 360, 1);
        }
    }

    [Fact]
    public void TheSceneFadesInAndTheMenuHidesShowsAndLeavesWithAFadeOutToTheSessionChoice()
    {
        using (Harness app = Session())
        {
            Fader fader = Harness.Find<Fader>("Fader");
            // The fade-in starts almost opaque and is clear after about 2 s, with MainVolume at 0
            // dB.
            Assert.True(fader.a > 0.9f);
            app.Run("wait 2.1");
            fader.Mixer.GetFloat("MainVolume", out float volume);
            Assert.Equal(0f, fader.a);
            Assert.Equal(0f, volume, 3);

            // MenuButton toggles the menu: the first click hides the close button, the second
            // shows it.
            Assert.DoesNotContain("CloseButton", app.Run("click MenuButton", "wait 0.5", "show"));
            Assert.Contains("Button CloseButton", app.Run("click MenuButton", "wait 0.5", "show"));

            app.Run("click CloseButton", "wait 1");
            fader.Mixer.GetFloat("MainVolume", out volume);
            // Closing fades out. After 1 s alpha is about 0.5 and MainVolume is −40 dB, and the
            // app then returns through SwapOrientation to portrait and the session choice.
            Assert.Equal(0.5f, fader.a, 1);
            Assert.Equal(-40f, volume, 0);
            Assert.StartsWith("scene SwapOrientation | Portrait 1080x1920 | XR off", app.Run("wait 1.1", "show"));
            Assert.Contains("Button Type_Relax", app.Run("wait 2", "show"));
            string again = app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "click Mode_2D", "key F1", "wait 5", "show");
            Assert.Contains("Text TitleText: \"Gaze to begin\"", again);
        }
        using (Harness app = Session())
        {
            // Escape leaves the session the same way as CloseButton.
            Assert.StartsWith("scene SwapOrientation", app.Run("key Escape", "wait 2.1", "show"));
        }
    }
}
