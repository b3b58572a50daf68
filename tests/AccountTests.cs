/*
 * Drives the "UI" scene through Harness command strings and checks the text that "show" returns,
 * along with the saved-user file and Global's login flags, for registering, logging in and logging
 * out. Each Run continues from the screen the previous one left, and typed text stays in its
 * field, so every step in a test builds on the ones before it.
 */
using System.IO;
using Xunit;

public class AccountTests
{
    [Fact]
    public void RegisterChecksEachFieldThenTheServerAndSavesTheUser()
    {
        // An account the server already holds, used below to reach the duplicate-email answer from
        // register.php.
        string taken = Harness.Account(false);
        string email = Harness.NewEmail();
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("wait 2");

            // Each submit reports only the first check that fails, so the fields are filled one at
            // a time: email, format, password, confirmation, match, then the server.
            Assert.Contains("\"Please enter your email address\"", app.Run("click Register_Submit", "show"));
            Assert.Contains("\"Please enter a valid email address\"", app.Run("type Register_Email not-an-email", "click Register_Submit", "show"));
            Assert.Contains("\"Please enter your password\"", app.Run("type Register_Email " + taken, "click Register_Submit", "show"));
            Assert.Contains("\"Please confirm your password\"", app.Run("type Register_Password secret", "click Register_Submit", "show"));
            // "Secret" against "secret" is expected to fail, so the passwords are compared case
            // sensitively.
            Assert.Contains("\"Passwords do not match\"", app.Run("type Register_PasswordConfirm Secret", "click Register_Submit", "show"));
            // Only the server check needs a wait for its answer to arrive; the local checks above
            // are on screen right after the click.
            Assert.Contains("\"An account with this email address already exists\"", app.Run("type Register_PasswordConfirm secret", "click Register_Submit", "wait 1.5", "show"));

            // Only the email changes here; the password and confirmation typed above are still in
            // their fields.
            string screen = app.Run("type Register_Email " + email, "click Register_Submit", "wait 1.5", "show");

            Assert.Contains("Button Type_Relax", screen);
            Assert.Contains(email, File.ReadAllText(app.DataFolder + "/SavedUser.wavesfm"));
            Assert.True(Global.IsLoggedIn);
        }
    }

    [Fact]
    public void LoginChecksItsFieldsAndTheServerAndLockIconsFollowPremium()
    {
        string email = Harness.Account(false);
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("wait 2", "click GoToLogin", "wait 0.5");

            Assert.Contains("\"Please enter your email address\"", app.Run("click Login_Submit", "show"));
            Assert.Contains("\"Please enter your password\"", app.Run("type Login_Email " + email, "click Login_Submit", "show"));
            // Half a second after submit the request is still pending, so the button is disabled
            // and the spinner shows; the error appears a second later.
            string wrong = app.Run("type Login_Password wrong", "click Login_Submit", "wait 0.5", "show");
            Assert.Contains("Button Login_Submit (not interactable)", wrong);
            Assert.Contains("Image Login_Spinner_1", wrong);
            Assert.Contains("\"Incorrect email address or password\"", app.Run("wait 1", "show"));

            string screen = app.Run("type Login_Password secret", "click Login_Submit", "wait 1.5", "show");

            // A user without premium sees a lock on Focus here, and on the sixty-minute length
            // once Relax is chosen.
            Assert.Contains("Image LockIcon_Focus", screen);
            Assert.Contains("Image LockIcon_Sixty", app.Run("click Type_Relax", "wait 0.5", "show"));
        }
        using (Harness app = new Harness().Start("UI"))
        {
            // A second run with a premium account, where the type screen shows no lock icons at
            // all.
            string screen = app.LogIn(Harness.Account(true));

            Assert.Contains("Button Type_Focus", screen);
            Assert.DoesNotContain("LockIcon", screen);
            Assert.True(Global.IsPremium);
        }
    }

    [Fact]
    public void LogoutDeletesTheSavedUserEmptiesTheFieldsAndReturnsToLogin()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            string email = Harness.Account(false);
            app.LogIn(email);

            string screen = app.Run("click Logout", "wait 1", "show");

            Assert.Contains("InputField Login_Email: \"\"", screen);
            Assert.Contains("InputField Login_Password: \"\"", screen);
            Assert.DoesNotContain("Type_Relax", screen);
            Assert.False(File.Exists(app.DataFolder + "/SavedUser.wavesfm"));
            Assert.False(Global.IsLoggedIn);
            // The same email and password still log in after logout, so logging out leaves the
            // account on the server untouched.
            Assert.Contains("Button Type_Relax", app.Run("type Login_Email " + email, "type Login_Password secret", "click Login_Submit", "wait 1.5", "show"));
        }
    }
}
