/*
 * Controls an in-scene menu. It shows the close button only outside VR mode and toggles the menu
 * with named animations. On Escape, it fades the screen out before switching scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VRMenu : MonoBehaviour
{
    public UIAnimationController controller;
    private bool menuShowing = true;
    public GameObject ViewportCloseButton;

    public Fader fader;

    // Use this for initialization
    void Start ()
    {
        if (ExperienceIntention.VRMode)
        {
            ViewportCloseButton.SetActive(false);
        }
        else
        {
            ViewportCloseButton.SetActive(true);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // In Unity, the Android back button also arrives as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TriggerSceneLeave();
        }
	}

    public void TriggerSceneLeave()
    {
        StartCoroutine(LeaveScene());
    }

    IEnumerator LeaveScene()
    {
        fader.startFadeOut();

        // Waits for the fader's alpha to reach 1, which happens only if its SolidColor is fully
        // opaque.
        while (fader.a < 1)
        {
            yield return null;
        }

        ExperienceIntention.TargetSceneName = "UI";
        SceneManager.LoadScene("SwapOrientation");
    }

    //UI Buttons on the menu should now call this
    public void SwapMenu()
    {
        // Presses during an animation are ignored, so menuShowing stays in step with the last
        // animation played.
        if (controller.Animating)
        {
            return;
        }

        if (menuShowing)
        {
            controller.Play("HideMenu");
        }
        else
        {
            controller.Play("ShowMenu");
        }

        menuShowing = !menuShowing;
    }
}
