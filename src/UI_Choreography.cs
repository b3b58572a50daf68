/*
 * Drives the session-choice menu by turning button presses and the Escape key into named
 * animations on one shared UIAnimationController. The screens advance from type to time to viewing
 * mode, and each choice is stored in ExperienceIntention. Premium-only choices open a payment
 * popup for free users, and a premium choice without a local audio file goes to the
 * SessionAudioDownloader. After the viewing mode is picked, GoToNext waits for a landscape device,
 * and FadeOutAndChangeScene fades to black and loads the next scene. The controller's
 * lastPlayedAnimation and currentLocation decide what Escape does, and clearing GoingToNextScene
 * stops the wait for landscape.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class UI_Choreography : MonoBehaviour
{

    [Header("Major References")]
    public UIAnimationController Controller;
    public RegisterLoginManager RegisterLogin;
    public SessionAudioDownloader AudioDownloader;

    [Header("Main Icons")]
    public Image Feature_Icon;
    Color Feature_Color;
    Sprite Feature_Sprite;

    [Space(5)]
    public Image TypeIcon_Relax;
    public Image TypeIcon_Focus;
    public Image TypeIcon_Sleep;

    [Space(5)]
    public Image TimeIcon_Fifteen;
    public Image TimeIcon_Thirty;
    public Image TimeIcon_Sixty;

    [Space(5)]
    public Image LockIcon_Relax;
    public Image LockIcon_Focus;
    public Image LockIcon_Sleep;

    [Space(5)]
    public Image LockIcon_Fifteen;
    public Image LockIcon_Thirty;
    public Image LockIcon_Sixty;

    [Space(5)]
    public Image DownloadIcon_Fifteen = null;
    public Image DownloadIcon_Thirty = null;
    public Image DownloadIcon_Sixty = null;

    [Header("Lock Icons")]
    public Color ErrorColor = new Color(1, 0, 0);
    [Range(1, 3)]
    public float ErrorSizeMultiplier = 1.5f;
    [Range(0, 1)]
    public float ErrorPulseTime = 0.5f;
    /// <summary>
    /// Guards PulseLockIconRoutine so only one pulse runs at a time.
    /// </summary>
    bool PulsingLockIcon = false;
    

    /// <summary>
    /// Tracks whether the singles or the series view is shown, so each switch plays only from the
    /// other view.
    /// </summary>
    bool CurrentlyAtSingles = true;

    [Header("Misc Stuff")]
    public bool PaymentPopup = false;


    // Session vars
    public int CurrentSelectedType = -1;
    /// <summary>
    /// Lower-case name matching the chosen type index, used as the category in script lookups and
    /// compared with a finished download's category; empty means no type is chosen.
    /// </summary>
    public string CurrentSelectedTypeName = string.Empty;
    public int CurrentSelectedTime = -1;

    
    [Header("Next Scene Stuff")]
    public bool GoingToNextScene = false;
    public Image Fader;
    public float FadeTime = 1;


    // Start is called before the first frame update
    void Start()
    {
        Feature_Color = Feature_Icon.color;
        Feature_Sprite = Feature_Icon.sprite;

        // The downloader calls back here so the matching download badge hides as soon as its file
        // is saved.
        AudioDownloader.OnDownloadComplete += HandleDownloadComplete;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Checked first, so Escape closes an open payment popup before it changes any screen.
            if (Controller.lastPlayedAnimation == "ShowPaymentPopup")
            {
                HidePaymentPopup();
            }
            else if (Controller.currentLocation == "Register")
            {
                Controller.Play("RegisterToLogin");
            }
            else if (Controller.currentLocation == "Time")
            {
                Controller.Play("TimeToType");
                // Clearing the flag ends a running GoToNext wait on its next frame.
                GoingToNextScene = false;
            }
            else if (Controller.currentLocation == "Cardboard")
            {
                Controller.Play("CardboardToTime");
                GoingToNextScene = false;
            }
        }
    }

    public void EndSplashScene()
    {
        // Lock badges are set before either route, so the next screen already shows the right lock
        // state.
        SetPremiumUI();

        // If we're logged in, go to the session choice
        // Otherwise, open the register/login
        if (Global.IsLoggedIn)
            StartCoroutine(SplashToSessionRoutine());
        else
            StartCoroutine(SplashToRegisterRoutine());
    }

    public void SetPremiumUI()
    {
        // Relax and the fifteen-minute length get no lock toggle, since free users may pick them.
        LockIcon_Focus.gameObject.SetActive(!Global.IsPremium);
        LockIcon_Sleep.gameObject.SetActive(!Global.IsPremium);
        LockIcon_Thirty.gameObject.SetActive(!Global.IsPremium);
        LockIcon_Sixty.gameObject.SetActive(!Global.IsPremium);
    }

    public void Logout()
    {
        // Play does not wait, so both animations start in the same frame and run side by side.
        Controller.Play("SessionToRegister");
        Controller.Play("RegisterToLogin");
    }

    IEnumerator SplashToSessionRoutine()
    {
        yield return new WaitForSeconds(1);
        Controller.Play("SplashToSession");
    }

    IEnumerator SplashToLoginRoutine()
    {
        yield return new WaitForSeconds(1);
        Controller.Play("SplashToLogin");
    }

    IEnumerator SplashToRegisterRoutine()
    {
        yield return new WaitForSeconds(1);
        Controller.Play("SplashToRegister");
    }

    public void LoginToRegister()
    {
        Controller.Play("LoginToRegister");
        // Clears the login form so it is empty and shows no old error when the user comes back to
        // it.
        RegisterLogin.ClearLoginError();
        RegisterLogin.Login_Email.text = string.Empty;
        RegisterLogin.Login_Password.text = string.Empty;
    }

    public void RegisterToLogin()
    {
        Controller.Play("RegisterToLogin");
        RegisterLogin.ClearRegisterError();
        RegisterLogin.Register_Email.text = string.Empty;
        RegisterLogin.Register_Password.text = string.Empty;
        RegisterLogin.Register_PasswordConfirm.text = string.Empty;
    }

    public void LoginToSession()
    {
        Controller.Play("LoginToSession");
    }

    public void RegisterToSession()
    {
        Controller.Play("RegisterToSession");
    }

    public void SwitchToSeries()
    {
        if (!CurrentlyAtSingles)
            return;

        Controller.Play("TempToSeries");
        CurrentlyAtSingles = !CurrentlyAtSingles;
    }

    public void SwitchToSingles()
    {
        if (CurrentlyAtSingles)
            return;

        Controller.Play("TempToSingles");
        CurrentlyAtSingles = !CurrentlyAtSingles;
    }

    // Payment popup
    public void HidePaymentPopup()
    {
        Controller.Play("HidePaymentPopup");
        // SetPaymentOpenStatus removes itself at the next animation end of any name, so this
        // subscription lasts for one animation.
        Controller.OnAnimationEnd += SetPaymentOpenStatus;
    }

    void SetPaymentOpenStatus(string TargetState)
    {
        // The argument is the finished animation's name; any other name leaves PaymentPopup as it
        // was but still unsubscribes.
        if (TargetState == "HidePaymentPopup")
            PaymentPopup = false;
        else if (TargetState == "ShowPaymentPopup")
            PaymentPopup = true;
        Controller.OnAnimationEnd -= SetPaymentOpenStatus;
    }

    public void ChooseSingleType(int type)
    {
        // Free users may pick only type 0; any other type shows the payment popup and leaves the
        // current selection unchanged.
        if (!Global.IsPremium && type != 0)
        {
            Controller.Play("ShowPaymentPopup");
            Controller.OnAnimationEnd += SetPaymentOpenStatus;
            return;
        }

        if (type == 0)
        {
            ExperienceIntention.ExperienceType = ExperienceIntention.Type.Relax;

            // The three time buttons take the chosen type's colour, and the feature icon takes its
            // colour and sprite.
            TimeIcon_Fifteen.color = TimeIcon_Sixty.color = TimeIcon_Thirty.color = TypeIcon_Relax.color;
            Feature_Icon.color = TypeIcon_Relax.color;
            Feature_Icon.sprite = TypeIcon_Relax.sprite;
        }
        else if (type == 1)
        {
            ExperienceIntention.ExperienceType = ExperienceIntention.Type.Focus;

            TimeIcon_Fifteen.color = TimeIcon_Sixty.color = TimeIcon_Thirty.color = TypeIcon_Focus.color;
            Feature_Icon.color = TypeIcon_Focus.color;
            Feature_Icon.sprite = TypeIcon_Focus.sprite;
        }
        else if (type == 2)
        {
            ExperienceIntention.ExperienceType = ExperienceIntention.Type.Sleep;

            TimeIcon_Fifteen.color = TimeIcon_Sixty.color = TimeIcon_Thirty.color = TypeIcon_Sleep.color;
            Feature_Icon.color = TypeIcon_Sleep.color;
            Feature_Icon.sprite = TypeIcon_Sleep.sprite;
        }

        CurrentSelectedType = type;
        switch (type)
        {
            case 0:
                CurrentSelectedTypeName = "relax";
                break;
            case 1:
                CurrentSelectedTypeName = "focus";
                break;
            case 2:
                CurrentSelectedTypeName = "sleep";
                break;
            default:
                CurrentSelectedTypeName = string.Empty;
                break;
        }

        // The fifteen-minute badge shows whenever its file is missing, while the thirty and sixty
        // badges show only for premium users, who alone can pick them.
        DownloadIcon_Fifteen.gameObject.SetActive(!Global.GetSingleScript(CurrentSelectedTypeName, 15).HasLocalFile);
        DownloadIcon_Thirty.gameObject.SetActive(Global.IsPremium && !Global.GetSingleScript(CurrentSelectedTypeName, 30).HasLocalFile);
        DownloadIcon_Sixty.gameObject.SetActive(Global.IsPremium && !Global.GetSingleScript(CurrentSelectedTypeName, 60).HasLocalFile);

        Controller.Play("TypeToTime");
    }

    public void ChooseSingleTime(int time)
    {
        if (!Global.IsPremium && time != 0)
        {
            Controller.Play("ShowPaymentPopup");
            Controller.OnAnimationEnd += SetPaymentOpenStatus;
            return;
        }

        // Index 0 maps to 15 minutes and 1 to 30; 2 and any other index give 60.
        int TranslatedTime = time == 0 ? 15 : (time == 1 ? 30 : 60);
        // Only premium users get the local file check. A missing file opens the downloader and
        // keeps the user on the time screen. SetDownloadTarget receives the time index, not the
        // minutes, because it maps indices itself.
        if (Global.IsPremium && !Global.GetSingleScript(CurrentSelectedTypeName, TranslatedTime).HasLocalFile)
        {
            AudioDownloader.SetDownloadTarget(CurrentSelectedType, time);
            AudioDownloader.Popup();
            return;
        }

        // Indices outside 0 to 2 leave ExperienceLength as it was, but they are still stored
        // below.
        if (time == 0)
        {
            ExperienceIntention.ExperienceLength = ExperienceIntention.Length.Fifteen;
        }
        if (time == 1)
        {
            ExperienceIntention.ExperienceLength = ExperienceIntention.Length.Thirty;
        }
        if (time == 2)
        {
            ExperienceIntention.ExperienceLength = ExperienceIntention.Length.Sixty;
        }

        CurrentSelectedTime = time;
        Controller.Play("TimeToCardboard");
    }

    public void SingleBack()
    {
        // -1 and the empty name mark that no type is chosen, matching the initial values.
        CurrentSelectedType = -1;
        CurrentSelectedTypeName = string.Empty;
        Controller.Play("TimeToType");
    }

    
    public void ChooseCardboard(int UsingCardboard)
    {
        // 0 selects 2D; any other value selects VR.
        if (UsingCardboard == 0)
        {
            // We're in 2D mode
            ExperienceIntention.VRMode = false;
            GoingToNextScene = true;
            Controller.Play("CardboardTo2D");

            StartCoroutine(GoToNext());
        }
        else
        {
            // We want to throw on cardboard mode
            ExperienceIntention.VRMode = true;
            GoingToNextScene = true;
            Controller.Play("CardboardToVR");

            StartCoroutine(GoToNext());
        }
    }

    IEnumerator GoToNext()
    {
        // Checked once per frame until a landscape orientation or F1 is seen, or until Escape or
        // CardboardBack clears GoingToNextScene.
        while (GoingToNextScene)
        {
            // Wait for the device to be turned to landscape
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight || Input.GetKeyDown(KeyCode.F1))
            {
                ExperienceIntention.IntendedSessionName = ExperienceIntention.GetExperienceName();
                StartCoroutine(FadeOutAndChangeScene());
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator FadeOutAndChangeScene()
    {
        Debug.Log("Changing scene...");

        Color StartCol = new Color(0, 0, 0, 0);
        Color EndCol = new Color(0, 0, 0, 1);

        // i rises by deltaTime / FadeTime each frame, so with FadeTime 1 at 60 frames per second
        // the fade takes about 60 frames. The loop stops short of 1, which is why the colour is
        // set to EndCol afterwards.
        for (float i = 0; i < 1; i += Time.deltaTime / FadeTime)
        {
            Fader.color = Color.Lerp(StartCol, EndCol, i);
            yield return null;
        }

        Fader.color = EndCol;
        // The target scene name is stored in ExperienceIntention; the scene loaded now is
        // SwapOrientation.
        ExperienceIntention.TargetSceneName = "KaleidoscopeNative";
        SceneManager.LoadScene("SwapOrientation");
    }
    

    public void CardboardBack()
    {
        // Stops any GoToNext wait that ChooseCardboard started.
        GoingToNextScene = false;
        CurrentSelectedTime = -1;
        Controller.Play("CardboardToTime");
    }




    void PulseLockIcon(Image LockIcon)
    {
        // A pulse requested while another is running is dropped, not queued.
        if (!PulsingLockIcon)
            StartCoroutine(PulseLockIconRoutine(LockIcon));
    }

    IEnumerator PulseLockIconRoutine(Image LockIcon)
    {
        PulsingLockIcon = true;

        Color LockColorStart = LockIcon.color;
        Color LockColorEnd = ErrorColor;

        // Only the x scale is read, and the whole scale is set from it, so a non-uniform scale
        // becomes uniform during and after the pulse.
        float LockSizeStart = LockIcon.transform.localScale.x;
        float LockSizeEnd = LockSizeStart * ErrorSizeMultiplier;

        for (float i = 0; i < 1; i += Time.deltaTime / ErrorPulseTime)
        {
            // A raised cosine that goes 0, 1, 0 over one pass: i = 0.25 gives 0.5 and i = 0.5
            // gives 1, so the icon is largest and closest to ErrorColor halfway through.
            float LerpFactor = Mathf.Cos(i * Mathf.PI * 2) * -0.5f + 0.5f;
            LockIcon.transform.localScale = Vector3.one * Mathf.Lerp(LockSizeStart, LockSizeEnd, LerpFactor);
            LockIcon.color = Color.Lerp(LockColorStart, LockColorEnd, LerpFactor);
            yield return null;
        }

        // Restores the starting scale and colour, since the loop ends at an i near 1 but not at
        // it.
        LockIcon.transform.localScale = Vector3.one * LockSizeStart;
        LockIcon.color = LockColorStart;

        PulsingLockIcon = false;
    }


    void HandleDownloadComplete(EntrainmentScript script)
    {
        // Only a download for the type now shown changes the badges. Length is in seconds, so 900
        // is fifteen minutes, 1800 thirty and 3600 sixty.
        if (CurrentSelectedTypeName == script.category)
        {
            if (script.length == 15 * 60)
            {
                DownloadIcon_Fifteen.gameObject.SetActive(false);
            }
            else if (script.length == 30 * 60)
            {
                DownloadIcon_Thirty.gameObject.SetActive(false);
            }
            else if (script.length == 60 * 60)
            {
                DownloadIcon_Sixty.gameObject.SetActive(false);
            }
        }
    }
}
