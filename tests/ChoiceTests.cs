/*
 * Walks a logged-in user through choosing a type and a length, the payment popup on locked
 * choices, purchases through the UnityPurchasing stub, and audio downloads, reading the screen
 * text after each step. The back end keeps users in memory, so a restart against the same server
 * URL can confirm that premium was stored there.
 */
using System.IO;
using UnityEngine.Purchasing;
using Xunit;

public class ChoiceTests
{
    [Fact]
    public void TypeAndLengthAreChosenWithBackButtonsEscapeAndTabs()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));

            // Two type clicks come in one step; the later one, Relax, is kept, as the
            // ExperienceType check below expects.
            Assert.Contains("Button Time_15", app.Run("click Type_Sleep", "click Type_Relax", "wait 0.5", "show"));
            Assert.Contains("Button Type_Relax", app.Run("click Time_Back", "wait 0.5", "show"));
            // With Relax and fifteen minutes chosen, the mode screen offers VR, and Cardboard_Back
            // returns to the length screen.
            Assert.Contains("Button Mode_VR", app.Run("click Type_Relax", "wait 0.5", "click Time_15", "wait 0.5", "show"));
            Assert.Contains("Button Time_15", app.Run("click Cardboard_Back", "wait 0.5", "show"));
            // Choosing the length again shows the 2D button, and Escape then steps back one screen
            // at a time.
            Assert.Contains("Button Mode_2D", app.Run("click Time_15", "wait 0.5", "show"));
            Assert.Contains("Button Time_15", app.Run("key Escape", "wait 0.5", "show"));
            Assert.Contains("Button Type_Relax", app.Run("key Escape", "wait 0.5", "show"));
            Assert.Equal(ExperienceIntention.Type.Relax, ExperienceIntention.ExperienceType);

            // The Series tab replaces the type buttons, and Singles brings them back.
            string series = app.Run("click Series", "wait 0.5", "show");
            Assert.Contains("Text Series_Title", series);
            Assert.DoesNotContain("Type_Relax", series);
            Assert.Contains("Button Type_Relax", app.Run("click Singles", "wait 0.5", "show"));
        }
    }

    [Fact]
    public void ALockedChoiceOpensThePaymentPopupAndTheUnpaidPurchaseShowsWhy()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));

            // Focus is locked for this user, so clicking it opens the payment popup instead of the
            // length screen; Escape closes the popup.
            Assert.Contains("Button Purchase", app.Run("click Type_Focus", "wait 0.5", "show"));
            Assert.DoesNotContain("Button Purchase", app.Run("key Escape", "wait 0.5", "show"));
            // Thirty minutes is locked too, and its popup shows over the length screen.
            string time = app.Run("click Type_Relax", "wait 0.5", "click Time_30", "wait 0.5", "show");
            Assert.Contains("Button Purchase", time);
            Assert.Contains("Button Time_15", time);

            // The label changes as soon as Purchase is clicked, and the store's answer arrives
            // within 0.1 s.
            Assert.Contains("Text Purchase_Label: \"Please wait...\"", app.Run("click Purchase", "show"));
            string answer = app.Run("wait 0.1", "show");

            // Without ApprovePurchases the purchase is declined; the popup shows the reason, lets
            // the user try again and gives no premium.
            Assert.Contains("Text Payment_Error: \"Purchase failed with reason: PaymentDeclined\"", answer);
            Assert.Contains("Button Purchase", answer);
            Assert.DoesNotContain("Purchase (not interactable)", answer);
            Assert.False(Global.IsPremium);
        }
    }

    [Fact]
    public void AnApprovedPurchaseSetsPremiumOnTheServerAndUnlocks()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            string email = Harness.Account(false);
            app.LogIn(email);
            // Makes the purchasing stub approve, unlike in the previous test.
            UnityPurchasing.ApprovePurchases = true;

            string screen = app.Run("click Type_Focus", "wait 0.5", "click Purchase", "wait 1", "show");

            Assert.DoesNotContain("Button Purchase", screen);
            Assert.DoesNotContain("LockIcon", screen);
            // Exactly one purchase is confirmed, and the current user now has is_premium 1, as the
            // row from set_premium.php carries it.
            Assert.Single(UnityPurchasing.Confirmed);
            Assert.Equal(1, Global.CurrentUser.is_premium);
            // Restarting against the same server keeps its in-memory users, so logging out and in
            // again reads the premium flag back from the server.
            app.Restart(Harness.ServerUrl);
            Assert.DoesNotContain("LockIcon", app.Start("UI").Run("click Logout", "wait 1", "type Login_Email " + email, "type Login_Password secret", "click Login_Submit", "wait 1.5", "show"));
        }
    }

    [Fact]
    public void APremiumUserDownloadsASessionsAudioAndCanCancel()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(true));

            string time = app.Run("click Type_Relax", "wait 0.5", "show");
            // For this premium user, the thirty-minute length shows a download icon and the
            // fifteen-minute length shows none.
            Assert.Contains("Image DownloadIcon_Thirty", time);
            Assert.DoesNotContain("DownloadIcon_Fifteen", time);

            // Only the size shown is changed: 5000000 bytes reads as "5 MB", while the file served
            // keeps its own length.
            Global.GetEntrainmentScriptByName("relax_30").audio_size = 5000000;
            string panel = app.Run("click Time_30", "wait 0.5", "show");
            Assert.Contains("Text Download_Progress: \"Download size: 5 MB\"", panel);
            // Losing the connection brings up the no-internet notice within 0.1 s.
            Global.HasInternet = false;
            Assert.Contains("Text Download_NoInternet", app.Run("wait 0.1", "show"));
            Global.HasInternet = true;
            // The second click cancels the first, so after a second the label reads Download again
            // and no file has been written.
            Assert.Contains("Text Download_Label: \"Download\"", app.Run("click Download", "click Download", "wait 1", "show"));
            Assert.False(File.Exists(app.DataFolder + "/Audio/relax_30.bundle"));

            Assert.Contains("Text Download_Label: \"Cancel\"", app.Run("click Download", "show"));
            // The download finishes within half a second and its icon disappears. The file holds
            // the 14205 bytes the back end serves, not the 5000000 set above.
            string done = app.Run("wait 0.5", "show");
            Assert.Contains("Text Download_Progress: \"Done!\"", done);
            Assert.DoesNotContain("DownloadIcon_Thirty", done);
            Assert.Equal(14205, new FileInfo(app.DataFolder + "/Audio/relax_30.bundle").Length);

            // After 2.5 s more the download panel is gone, and choosing thirty minutes goes
            // straight on to the mode screen.
            Assert.DoesNotContain("Button Download", app.Run("wait 2.5", "show"));
            Assert.Contains("Button Mode_2D", app.Run("click Time_30", "wait 0.5", "show"));

            // The back end answers 404 for a file it does not hold, so this download fails, and
            // the label and icon come back for another try.
            Global.GetEntrainmentScriptByName("relax_60").audio_url = "missing.bundle";
            string failed = app.Run("key Escape", "wait 0.5", "click Time_60", "wait 0.5", "click Download", "wait 0.5", "show");
            Assert.Contains("Text Download_Progress: \"Download failed - please try again later\"", failed);
            Assert.Contains("Text Download_Label: \"Download\"", failed);
            Assert.Contains("Image DownloadIcon_Sixty", failed);
        }
    }
}
