/*
 * Runs a popup panel that downloads one session's audio file and saves it locally.
 * SetDownloadTarget picks the script from the type and length choices, and it must run before a
 * download starts because DoDownload reads DownloadTarget. DownloadOrCancel starts or stops the
 * DoDownload coroutine, which feeds the WWW request's progress into the bar and label each frame.
 * When the request ends, DoDownload writes the bytes under Global.FileFolder and raises
 * OnDownloadComplete. Popup and Popdown play animations on the sibling UIAnimationController, and
 * the Lerping flag blocks another one until EndLerping runs at the animation end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SessionAudioDownloader : MonoBehaviour
{
    
    UIAnimationController MyAnimController;

    // Downloading complete notifier
    public delegate void EntrainmentDelegate(EntrainmentScript script);
    [Tooltip("Fires when downloading is completed")]
    public EntrainmentDelegate OnDownloadComplete;


    [Header("Status")]
    public bool Up = false;
    public bool Lerping = false;
    public bool Downloading = false;
    public int TotalSizeMB = 0;
    public EntrainmentScript DownloadTarget = null;
    public float Progress = 0;

    [Header("References")]
    public Image DownloadBar;
    public Text DownloadButtonText;
    public Text ProgressText;
    public GameObject NoInternetPanel;
    /// <summary>
    /// Offsets of the bar at progress 0 and at progress 1, filled by Awake from
    /// CalculateDownloadBarBounds and blended by SetDownloadBar.
    /// </summary>
    Vector2 MinBoundsZero;
    Vector2 MinBoundsOne;
    Vector2 MaxBoundsZero;
    Vector2 MaxBoundsOne;

    Coroutine DownloadRoutine;
    /// <summary>
    /// Created by DoDownload; Cancel and DoDownload dispose it.
    /// </summary>
    WWW Downloader;


    private void Awake()
    {
        // The bar bounds use the parent's width as it is at Awake, so a later resize of the panel
        // is not reflected.
        MyAnimController = GetComponent<UIAnimationController>();

        Vector2[] Bounds = CalculateDownloadBarBounds();
        MinBoundsZero = Bounds[0];
        MinBoundsOne = Bounds[1];
        MaxBoundsZero = Bounds[2];
        MaxBoundsOne = Bounds[3];

        Progress = 0;
        SetDownloadBar(Progress);
    }

    private void Update()
    {
        // Re-evaluated every frame, so the panel tracks connection changes while it is open.
        NoInternetPanel.SetActive(!Global.HasInternet);
    }

    public void Popup()
    {
        // Pre-emptive cases
        if (Lerping)
            return;

        // Do the popup; EndLerping removes its handler again, so each animation end calls it once.
        Lerping = true;
        MyAnimController.Play("Popup");
        MyAnimController.OnAnimationEnd += EndLerping;
    }

    public void Popdown()
    {
        // Pre-emptive cases
        if (Lerping)
            return;

        // The panel stays up while a download runs; DoDownload calls Popdown itself once it
        // finishes.
        if (Downloading)
            return;
        
        // Do the popdown
        Lerping = true;
        MyAnimController.Play("Popdown");
        MyAnimController.OnAnimationEnd += EndLerping;
    }

    void EndLerping(string NewLocation)
    {
        Lerping = false;
        MyAnimController.OnAnimationEnd -= EndLerping;

        // Up depends only on the name the controller passes in, which is the finished animation's
        // name.
        if (NewLocation == "Up")
            Up = true;
        else
            Up = false;
    }

    /// <summary>
    /// At progress 0 the bar's right offset is minus the parent width, so the bar has zero width;
    /// at 1 every offset is zero and the bar fills the parent. With a 400-wide parent and progress
    /// 0.25, offsetMax.x is -300.
    /// </summary>
    Vector2[] CalculateDownloadBarBounds()
    {
        float PanelWidth = DownloadBar.rectTransform.parent.GetComponent<RectTransform>().rect.width;
        return new Vector2[]
        {
            new Vector2(0, 0),
            new Vector2(0, 0),
            new Vector2(-PanelWidth, 0),
            new Vector2(0, 0)
        };
    }

    void SetDownloadBar(float Progress)
    {
        // The parameter hides the field, so clamping here leaves the stored Progress unchanged.
        Progress = Mathf.Clamp01(Progress);

        DownloadBar.rectTransform.offsetMin = Vector2.Lerp(MinBoundsZero, MinBoundsOne, Progress);
        DownloadBar.rectTransform.offsetMax = Vector2.Lerp(MaxBoundsZero, MaxBoundsOne, Progress);

        // With progress 0.5 and a 12 MB target, the label reads 6/12 MB.
        ProgressText.text = Mathf.RoundToInt(Progress * TotalSizeMB) + "/" + TotalSizeMB + " MB";
    }

    public void SetDownloadTarget(int TypeChoice, int TimeChoice)
    {
        string TargetType = string.Empty;
        int TargetTime = 0;

        // Unknown type choices fall back to relax and unknown time choices to 30 minutes, so any
        // pair of integers yields a lookup.
        switch (TypeChoice)
        {
            case 0:
                TargetType = "relax";
                break;
            case 1:
                TargetType = "focus";
                break;
            case 2:
                TargetType = "sleep";
                break;
            default:
                TargetType = "relax";
                break;
        }

        switch (TimeChoice)
        {
            case 0: 
                TargetTime = 15;
                break;
            case 1:
                TargetTime = 30;
                break;
            case 2:
                TargetTime = 60; 
                break;
            default: 
                TargetTime = 30; 
                break;
        }

        DownloadTarget = Global.GetSingleScript(TargetType, TargetTime);
        // Divided in floating point before rounding, so 5,000,000 bytes gives 5 MB.
        TotalSizeMB = DownloadTarget == null ? 0 : Mathf.RoundToInt(DownloadTarget.audio_size / 1024f / 1024f);

        Progress = 0;
        Debug.Log("Progress = " + Progress);
        SetDownloadBar(Progress);
        // Overwrites the ratio text SetDownloadBar just wrote, so before a download the label
        // shows only the size.
        ProgressText.text = "Download size: " + TotalSizeMB + " MB";

        // A missing script is only logged; DownloadTarget stays null and TotalSizeMB stays 0.
        if (DownloadTarget == null)
        {
            Debug.LogError("Error getting entrainment script with type: " + TargetType + " and time " + TargetTime + " (from choices " + TypeChoice + " -> " + TimeChoice + ")");
        }
    }

    public void DownloadOrCancel()
    {
        if (Downloading)
        {
            Cancel();
        }
        else
        {
            StartDownload();
        }
    }

    /// <summary>
    /// Expects StartDownload and DoDownload to have set DownloadRoutine and Downloader.
    /// </summary>
    void Cancel()
    {
        // Stops the coroutine and disposes its WWW request, which ends the transfer.
        StopCoroutine(DownloadRoutine);
        Downloader.Dispose();
        Downloading = false;
        DownloadButtonText.text = "Download";
    }

    void StartDownload()
    {
        // StartCoroutine runs DoDownload up to its first yield before returning, so Downloader
        // already exists when the flag is set below.
        DownloadRoutine = StartCoroutine(DoDownload());

        DownloadButtonText.text = "Cancel";
        Downloading = true;
    }

    IEnumerator DoDownload()
    {
        string PlatformName = string.Empty;

        // The platform folder is fixed, so every fetch comes from the Android subfolder of
        // Global.WebFilesFolder.
        PlatformName = "Android/";

        Downloader = new WWW(Global.WebFilesFolder + PlatformName + DownloadTarget.audio_url);
        Debug.Log("Downloading at " + Global.WebFilesFolder + PlatformName + DownloadTarget.audio_url);

        while (!Downloader.isDone)
        {
            // Update download bar and text
            if (Downloader.progress != 1 || Downloader.isDone)
            {
                Progress = Downloader.progress;
            }
            SetDownloadBar(Progress);

            yield return null;
        }

        // Finished Downloading
        SetDownloadBar(1);

        // An empty error string means success, and only then is the file written. On failure the
        // label shows it, the button offers the download again and the complete event does not fire.
        if (string.IsNullOrEmpty(Downloader.error))
        {

                
            ProgressText.text = "Saving...";

            // Can't save a file unless the directory exists
            System.IO.Directory.CreateDirectory(Global.FileFolder + "/" + DownloadTarget.local_audio_url.Substring(0, DownloadTarget.local_audio_url.LastIndexOf("/")));

            // The file is written at FileFolder plus local_audio_url. The folder created above is
            // that path cut at its last '/', so a/b/c.mp3 gives a/b, and the URL needs at least
            // one '/'.
            System.IO.FileStream stream = System.IO.File.Create(Global.FileFolder + "/" + DownloadTarget.local_audio_url);
            stream.Write(Downloader.bytes, 0, Downloader.bytes.Length);
            stream.Close();
                
        }
        else
        {
            Debug.LogError(Downloader.error);
            Downloader.Dispose();
            ProgressText.text = "Download failed - please try again later";
            DownloadButtonText.text = "Download";
            Downloading = false;
            yield break;
        }

        // Reached only on success; the failure branch has already disposed the request and left.
        Downloader.Dispose();
        ProgressText.text = "Done!";
        Downloading = false;

        // Fire off the completed event and wait for popdown
        if (OnDownloadComplete != null)
            OnDownloadComplete(DownloadTarget);

        // The two-second pause keeps the Done label visible; Popdown does nothing if an animation
        // is still running.
        yield return new WaitForSeconds(2);
        Popdown();
    }


    
}//CLASS
