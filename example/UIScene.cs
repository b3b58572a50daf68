// The UI scene as its scene file would hold it: one object with the app's managers, the panels
// (Splash, Login, Register, Type, Time, Cardboard, PaymentPopup, the downloader), the animations
// between them, and the inspector's references and event wiring.
using UnityEngine;
using UnityEngine.UI;

internal static class UIScene
{
    /// <summary>
    /// A given server must end in a slash, because php/ and files/ are appended to it directly;
    /// with null, the setup keeps its own folders. dataFolder gets a slash added for the screenshot
    /// path.
    /// </summary>
    internal static void Create(string server, string dataFolder)
    {
        // All the managers live on this one object; the references and listeners set at the end
        // tie them together.
        GameObject ui = new GameObject("UI");
        SplashSceneSetup setup = ui.AddComponent<SplashSceneSetup>();
        UI_Choreography choreography = ui.AddComponent<UI_Choreography>();
        UIAnimationController controller = ui.AddComponent<UIAnimationController>();
        RegisterLoginManager registerLogin = ui.AddComponent<RegisterLoginManager>();
        PremiumSetter premium = ui.AddComponent<PremiumSetter>();
        Purchaser purchaser = ui.AddComponent<Purchaser>();
        PaymentPopup payment = ui.AddComponent<PaymentPopup>();
        SceneReloader reloader = ui.AddComponent<SceneReloader>();
        ui.AddComponent<ScreenShotter>().DefaultPath = dataFolder + "/";
        if (server != null)
        {
            setup.WebScriptsFolder = server + "php/";
            setup.WebFilesFolder = server + "files/";
        }

        Transform canvas = Build.Rect("Canvas", null);
        // One pair of state templates serves every panel here, including the two tabs nested in
        // Type, so all of them slide the same 200 units and fade the same way.
        RectTransform[] states = Build.States(canvas);

        // Splash
        StateLerper splash = Build.Panel("Splash", canvas, states, true);
        // Splash is the only top-level panel that starts shown; every other panel starts hidden.
        Build.Text("Splash_Title", splash.transform, "Loading...");
        setup.ErrorText = Build.Text("Splash_Error", splash.transform);
        // Retry reloads through the SceneReloader.
        Build.Button("Retry", splash.transform, reloader.RefreshPage);

        // Login
        StateLerper login = Build.Panel("Login", canvas, states, false);
        // Each form field, error text, submit button and spinner is stored on the
        // RegisterLoginManager, whose submit methods the buttons call.
        registerLogin.Login_Email = Build.Field("Login_Email", login.transform);
        registerLogin.Login_Password = Build.Field("Login_Password", login.transform);
        registerLogin.Login_Error = Build.Text("Login_Error", login.transform);
        registerLogin.Login_Submit = Build.Button("Login_Submit", login.transform, registerLogin.SubmitLogin);
        registerLogin.Login_Spinner = Build.Spinner("Login_Spinner", login.transform);
        // Switching between the forms goes through the choreography rather than straight to the
        // animation controller.
        Build.Button("GoToRegister", login.transform, choreography.LoginToRegister);

        // Register
        StateLerper register = Build.Panel("Register", canvas, states, false);
        registerLogin.Register_Email = Build.Field("Register_Email", register.transform);
        registerLogin.Register_Password = Build.Field("Register_Password", register.transform);
        registerLogin.Register_PasswordConfirm = Build.Field("Register_PasswordConfirm", register.transform);
        registerLogin.Register_Error = Build.Text("Register_Error", register.transform);
        registerLogin.Register_Submit = Build.Button("Register_Submit", register.transform, registerLogin.SubmitRegister);
        registerLogin.Register_Spinner = Build.Spinner("Register_Spinner", register.transform);
        Build.Button("GoToLogin", register.transform, choreography.RegisterToLogin);
        // Back calls the controller's own method, not the choreography's.
        Build.Button("Back", register.transform, controller.Back);

        // Type, with the singles and series tabs
        StateLerper type = Build.Panel("Type", canvas, states, false);
        choreography.Feature_Icon = Build.Image("Feature_Icon", type.transform, Color.white);
        Build.Button("Singles", type.transform, choreography.SwitchToSingles);
        Build.Button("Series", type.transform, choreography.SwitchToSeries);
        Build.Button("Logout", type.transform, registerLogin.Logout);
        // The tabs are panels inside Type: Singles starts shown and Series starts hidden, and the
        // TempToSeries and TempToSingles animations swap them.
        StateLerper singles = Build.Panel("SinglesTab", type.transform, states, true);
        StateLerper series = Build.Panel("SeriesTab", type.transform, states, false);
        Build.Text("Series_Title", series.transform, "Series");
        string[] typeNames = { "Relax", "Focus", "Sleep" };
        Color[] typeColors = { new Color(0.3f, 0.6f, 1f), new Color(1f, 0.6f, 0.2f), new Color(0.6f, 0.4f, 0.9f) };
        var typeIcons = new Image[3];
        var typeLocks = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            // Copying i gives each lambda its own value. All iterations of a for loop share one i,
            // so capturing i directly would pass 3 to every button.
            int choice = i;
            // Button i chooses single type i: 0 is Relax, 1 is Focus and 2 is Sleep, the same
            // order as the icon and lock arrays.
            Button button = Build.Button("Type_" + typeNames[i], singles.transform, () => choreography.ChooseSingleType(choice));
            typeIcons[i] = Build.Image("TypeIcon_" + typeNames[i], button.transform, typeColors[i]);
            // Each button holds its coloured type icon and a white lock image as children.
            typeLocks[i] = Build.Image("LockIcon_" + typeNames[i], button.transform, Color.white);
        }
        choreography.TypeIcon_Relax = typeIcons[0];
        choreography.TypeIcon_Focus = typeIcons[1];
        choreography.TypeIcon_Sleep = typeIcons[2];
        choreography.LockIcon_Relax = typeLocks[0];
        choreography.LockIcon_Focus = typeLocks[1];
        choreography.LockIcon_Sleep = typeLocks[2];
        // Only the Relax lock starts hidden; Focus and Sleep start with their locks showing.
        typeLocks[0].gameObject.SetActive(false);

        // Time
        StateLerper time = Build.Panel("Time", canvas, states, false);
        // timeNames feed the child object names and minutes feed the button names, index for
        // index, so index 0 gives TimeIcon_Fifteen under Time_15.
        string[] timeNames = { "Fifteen", "Thirty", "Sixty" };
        string[] minutes = { "15", "30", "60" };
        var timeIcons = new Image[3];
        var timeLocks = new Image[3];
        var downloadIcons = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            int choice = i;
            Button button = Build.Button("Time_" + minutes[i], time.transform, () => choreography.ChooseSingleTime(choice));
            timeIcons[i] = Build.Image("TimeIcon_" + timeNames[i], button.transform, Color.white);
            timeLocks[i] = Build.Image("LockIcon_" + timeNames[i], button.transform, Color.white);
            // Each time button holds a time icon, a lock and a download icon.
            downloadIcons[i] = Build.Image("DownloadIcon_" + timeNames[i], button.transform, Color.white);
        }
        choreography.TimeIcon_Fifteen = timeIcons[0];
        choreography.TimeIcon_Thirty = timeIcons[1];
        choreography.TimeIcon_Sixty = timeIcons[2];
        choreography.LockIcon_Fifteen = timeLocks[0];
        choreography.LockIcon_Thirty = timeLocks[1];
        choreography.LockIcon_Sixty = timeLocks[2];
        choreography.DownloadIcon_Fifteen = downloadIcons[0];
        choreography.DownloadIcon_Thirty = downloadIcons[1];
        choreography.DownloadIcon_Sixty = downloadIcons[2];
        // Only the Fifteen lock starts hidden.
        timeLocks[0].gameObject.SetActive(false);
        Build.Button("Time_Back", time.transform, choreography.SingleBack);

        // Cardboard (2D or VR)
        StateLerper cardboard = Build.Panel("Cardboard", canvas, states, false);
        // Mode 0 chooses 2D and mode 1 chooses VR.
        Build.Button("Mode_2D", cardboard.transform, () => choreography.ChooseCardboard(0));
        Build.Button("Mode_VR", cardboard.transform, () => choreography.ChooseCardboard(1));
        Build.Button("Cardboard_Back", cardboard.transform, choreography.CardboardBack);

        // Payment popup
        StateLerper popup = Build.Panel("PaymentPopup", canvas, states, false);
        // The purchase button calls InitialisePurchase, and its label is made as a child of the
        // button.
        payment.PurchaseButton = Build.Button("Purchase", popup.transform, purchaser.InitialisePurchase);
        payment.ButtonText = Build.Text("Purchase_Label", payment.PurchaseButton.transform, "Upgrade to premium");
        payment.ErrorText = Build.Text("Payment_Error", popup.transform);
        // The no-internet notice is a text object, and the popup stores its GameObject.
        payment.NoInternetPopup = Build.Text("Payment_NoInternet", popup.transform, "No internet connection").gameObject;
        Build.Button("ClosePayment", popup.transform, choreography.HidePaymentPopup);
        payment.choreography = choreography;
        payment.purchaser = purchaser;

        // Session audio downloader, with its own Popup and Popdown
        StateLerper downloaderPanel = Build.Panel("Downloader", canvas, states, false);
        // The downloader gets its own animation controller with a Popup and a Popdown animation,
        // separate from the main controller on the UI object.
        UIAnimationController downloaderAnimations = downloaderPanel.gameObject.AddComponent<UIAnimationController>();
        downloaderAnimations.Animations = new[]
        {
            Build.Animation("Popdown", "", (downloaderPanel, 1, 0)),
            Build.Animation("Popup", "", (downloaderPanel, 0, 1)),
        };
        SessionAudioDownloader downloader = downloaderPanel.gameObject.AddComponent<SessionAudioDownloader>();
        RectTransform barArea = Build.Rect("Download_BarArea", downloaderPanel.transform);
        // Setting both anchors to the centre with a sizeDelta of 800 by 40 turns the default
        // stretched rect into a fixed 800 by 40 area, and the bar image inside it stretches over
        // that area.
        barArea.anchorMin = barArea.anchorMax = new Vector2(0.5f, 0.5f);
        barArea.sizeDelta = new Vector2(800, 40);
        downloader.DownloadBar = Build.Image("Download_Bar", barArea, Color.white);
        // One button both starts and cancels a download, and its label text is handed to the
        // downloader.
        Button download = Build.Button("Download", downloaderPanel.transform, downloader.DownloadOrCancel);
        downloader.DownloadButtonText = Build.Text("Download_Label", download.transform, "Download");
        downloader.ProgressText = Build.Text("Download_Progress", downloaderPanel.transform);
        downloader.NoInternetPanel = Build.Text("Download_NoInternet", downloaderPanel.transform, "No internet connection").gameObject;
        // Closing calls the downloader's own Popdown.
        Build.Button("CloseDownload", downloaderPanel.transform, downloader.Popdown);

        // Full-screen fader, on top of everything
        choreography.Fader = Build.Image("Fader", canvas, new Color(0, 0, 0, 0));

        // Each transition moves the old panel from shown (1) to hidden (0) and the new one from
        // hidden to shown, and the second argument names where it leads; LoginToSession, for
        // example, ends at Type. Splash has no steps, CardboardTo2D and CardboardToVR only hide
        // Cardboard, and the payment popup shows and hides without moving the panel beneath it.
        controller.Animations = new[]
        {
            Build.Animation("Splash", "Splash"),
            Build.Animation("SplashToSession", "Type", (splash, 1, 0), (type, 0, 1)),
            Build.Animation("SplashToLogin", "Login", (splash, 1, 0), (login, 0, 1)),
            Build.Animation("SplashToRegister", "Register", (splash, 1, 0), (register, 0, 1)),
            Build.Animation("LoginToRegister", "Register", (login, 1, 0), (register, 0, 1)),
            Build.Animation("RegisterToLogin", "Login", (register, 1, 0), (login, 0, 1)),
            Build.Animation("LoginToSession", "Type", (login, 1, 0), (type, 0, 1)),
            Build.Animation("RegisterToSession", "Type", (register, 1, 0), (type, 0, 1)),
            Build.Animation("SessionToRegister", "Register", (type, 1, 0), (register, 0, 1)),
            Build.Animation("TypeToTime", "Time", (type, 1, 0), (time, 0, 1)),
            Build.Animation("TimeToType", "Type", (time, 1, 0), (type, 0, 1)),
            Build.Animation("TimeToCardboard", "Cardboard", (time, 1, 0), (cardboard, 0, 1)),
            Build.Animation("CardboardToTime", "Time", (cardboard, 1, 0), (time, 0, 1)),
            Build.Animation("CardboardTo2D", "", (cardboard, 1, 0)),
            Build.Animation("CardboardToVR", "", (cardboard, 1, 0)),
            Build.Animation("ShowPaymentPopup", "", (popup, 0, 1)),
            Build.Animation("HidePaymentPopup", "", (popup, 1, 0)),
            Build.Animation("TempToSeries", "", (singles, 1, 0), (series, 0, 1)),
            Build.Animation("TempToSingles", "", (series, 1, 0), (singles, 0, 1)),
        };

        // Choreography and RegisterLoginManager point at each other, and the premium setter and
        // purchaser are linked here too.
        choreography.Controller = controller;
        choreography.RegisterLogin = registerLogin;
        choreography.AudioDownloader = downloader;
        registerLogin.Choreography = choreography;
        premium.Choreography = choreography;
        purchaser.Setter = premium;

        // Finishing setup ends the splash; login and register success each lead into the session
        // panels, and logout returns through the choreography.
        setup.OnSetupComplete.AddListener(choreography.EndSplashScene);
        registerLogin.OnLoginSuccess.AddListener(choreography.LoginToSession);
        registerLogin.OnRegisterSuccess.AddListener(choreography.RegisterToSession);
        registerLogin.OnLogout.AddListener(choreography.Logout);
        // The purchaser reports start, success and failure to the payment popup, and the premium
        // setter reports its own result back to the purchaser, which holds it as Setter.
        purchaser.OnPurchaseInitiate.AddListener(payment.HandlePurchaseBegin);
        purchaser.OnPurchaseSuccess.AddListener(payment.HandleSuccess);
        purchaser.OnPurchaseFailure.AddListener(payment.HandleError);
        premium.OnSetComplete.AddListener(purchaser.HandlePremiumSetSuccess);
        premium.OnSetFailure.AddListener(purchaser.HandlePremiumSetFailure);
    }
}
