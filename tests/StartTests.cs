/*
 * Checks start-up: the splash screen, loading the session list, copying bundled audio into the
 * data folder, choosing the first screen from a saved user, and how server failures are reported
 * and retried. Harness.Restart with a server URL starts the app again over the same data folder.
 * This lets tests check what a previous run left behind, such as copied audio, the script cache
 * and the saved user.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpLoadsTheSessionsCopiesTheBundledAudioAndOpensRegister()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            Assert.Contains("Text Splash_Title", app.Run("show"));

            string screen = app.Run("wait 2", "show");

            Assert.Contains("InputField Register_PasswordConfirm", screen);
            Assert.DoesNotContain("Splash_Title", screen);
            Assert.Equal(9, Global.Scripts.Length);
            Assert.True(File.Exists(app.DataFolder + "/Audio/relax_15.bundle"));
            Assert.True(File.Exists(app.DataFolder + "/SavedScripts.wavesfm"));
        }
    }

    [Fact]
    public void BundledAudioThatCantBeReadIsNotWrittenAndIsCopiedAtTheNextStart()
    {
        using (Harness app = new Harness())
        {
            // Pointing the streaming assets at a missing folder means the bundle cannot be read.
            // No empty file is left behind, and the next start copies a non-empty one.
            Application.streamingAssetsPath = app.DataFolder + "/NoAssets";
            app.Start("UI").Run("wait 2");
            Assert.False(File.Exists(app.DataFolder + "/Audio/relax_15.bundle"));

            app.Restart(Harness.ServerUrl);
            app.Start("UI").Run("wait 2");
            Assert.True(new FileInfo(app.DataFolder + "/Audio/relax_15.bundle").Length > 0);
        }
    }

    [Fact]
    public void ASavedUserStartsAtTheSessionChoiceAndOfflineFromTheCachedSessions()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("wait 2");
            User.Serialize(JsonUtility.FromJson<User>("{\"id\":1,\"email\":\"a@mail.example\"}"));

            app.Restart(Harness.ServerUrl);
            // A saved user skips registration and starts at the session choice.
            Assert.Contains("Button Type_Relax", app.Start("UI").Run("wait 2", "show"));

            app.Restart(Harness.RefusedUrl);
            // With the server refused, the saved user still reaches the choice, HasInternet is
            // false, and all 9 scripts come from the cache.
            string offline = app.Start("UI").Run("wait 2", "show");

            Assert.Contains("Button Type_Relax", offline);
            Assert.False(Global.HasInternet);
            Assert.Equal(9, Global.Scripts.Length);
        }
    }

    [Fact]
    public void AnUnreachableServerShowsItsErrorWithoutASavedUser()
    {
        using (Harness app = new Harness(Harness.RefusedUrl).Start("UI"))
        {
            Assert.Contains("Text Splash_Error: \"Cannot connect to destination host\"", app.Run("wait 1", "show"));
        }
    }

    [Fact]
    public void AnUnresolvableHostIsRetriedFiveTimesWithACountdownAndRetryReloads()
    {
        using (Harness app = new Harness("http://nohost.invalid/").Start("UI"))
        {
            // Each of the 5 attempts counts down 3 s. At 14.1 s the fifth attempt, which started
            // at 12 s, shows "in 1". After 15 s the error appears, and Retry starts again from
            // 1/5.
            Assert.Contains("Retrying (1/5) in 3...", app.Run("wait 0.1", "show"));
            Assert.Contains("Retrying (1/5) in 2...", app.Run("wait 1", "show"));
            Assert.Contains("Retrying (5/5) in 1...", app.Run("wait 13", "show"));

            Assert.Contains("Could not reach server. Please try again later.", app.Run("wait 1.5", "show"));
            Assert.Contains("Retrying (1/5) in 3...", app.Run("click Retry", "wait 0.1", "show"));
        }
    }
}
