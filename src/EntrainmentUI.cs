/*
 * Drives the session start panel: it shows a loading title and spinner on Awake, then switches to
 * a gaze prompt with the start button on ready, hides the panel on start, or shows an error.
 */
using UnityEngine.UI;
using UnityEngine;

public class EntrainmentUI : MonoBehaviour
{
    public SessionManager SM;
    public GameObject Panel;
    public LoadingSpinner Spinner;
    public FuseButton StartButton;
    public Text TitleText;
    public Text ErrorText;

    void Awake()
    {
        TitleText.text = "Loading session " + ExperienceIntention.GetExperienceName();
        Spinner.Activate(0.01f);
    }

    public void HandleReady()
    {
        Spinner.Deactivate(0.5f);
        TitleText.text = "Gaze to begin";
        StartButton.TurnOn();
    }

    public void HandleStart()
    {
        Panel.SetActive(false);
    }

    public void HandleError()
    {
        Spinner.Deactivate(0.5f);
        // Uses a generic message when SessionManager's ErrorMessage is null or empty.
        ErrorText.text = string.IsNullOrEmpty(SM.ErrorMessage) ? "Unexpected error. Please try again later." : SM.ErrorMessage;
        TitleText.text = "Uh oh";
    }
}
