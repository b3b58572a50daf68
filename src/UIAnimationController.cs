/*
 * Plays named UI animations, each a set of lerpers moved between indexed states in parallel. Play
 * finds the first entry with the given name and starts PlayRoutine. PlayRoutine validates the
 * entry, starts every lerper and waits until the entry's finishedLerpers count reaches the lerper
 * count. It then raises OnAnimationEnd and records lastPlayedAnimation and currentLocation, which
 * other scripts read to decide what to play next. The progress dictionary holds, for each
 * animation name, 0 at start, 0.5 while running and 1 when done. The methods at the end edit the
 * Animations array for an editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnimationController : MonoBehaviour
{
    public delegate void UIAnimationControllerDelegate(string name);

    public event UIAnimationControllerDelegate OnAnimationStart;
    public event UIAnimationControllerDelegate OnAnimationEnd;

    /// <summary>
    /// Selects the entry whose name and target location seed lastPlayedAnimation and
    /// currentLocation in Start; it must be a valid index into a non-empty Animations array.
    /// </summary>
    public int defaultStartIndex = 0;
    public bool Animating = false;
    public string lastPlayedAnimation;
    public string currentLocation;

    public UIAnimation[] Animations;
    public Dictionary<string, float> progress = null;

    void Start()
    {
        lastPlayedAnimation = Animations[defaultStartIndex].Name;
        currentLocation = Animations[defaultStartIndex].TargetLocation;

        // Play builds the same table if it runs before Start; names must be unique, since
        // Dictionary.Add throws on a repeated key.
        if (progress == null)
        {
            // Initialize
            progress = new Dictionary<string, float>();
            for (int i = 0; i < Animations.Length; i++)
            {
                progress.Add(Animations[i].Name, 0);
            }
        }
    }


    // Generalized listeners
    public void Back()
    {
        // Any place where you can get to by going "Forwards," must be able to get "Backwards" from

        // A listing of lastPlayedAnim states that the method will recognize

        if (lastPlayedAnimation.Equals("LoginToRegister")
            || lastPlayedAnimation.Equals("RegisterBack"))
        {
            // Both going to Register and stepping back inside it return to Login; a
            // lastPlayedAnimation not listed here makes Back do nothing.
            Play("RegisterToLogin");
        }
        else if (lastPlayedAnimation.Equals("RegisterNext"))
        {
            Play("RegisterBack");
        }
        else if (lastPlayedAnimation.Equals("LoginToReset")
            || lastPlayedAnimation.Equals("ResetBack"))
        {
            Play("ResetToLogin");
        }
        else if (lastPlayedAnimation.Equals("ResetNext"))
        {
            Play("ResetBack");
        }
        
    }
    

    /// <summary>
    /// Play does not check Animating, so calling it during another animation runs both coroutines
    /// at once.
    /// </summary>
    public void Play(string name)
    {
        if (progress == null)
        {
            // Initialize
            progress = new Dictionary<string, float>();
            for (int i = 0; i < Animations.Length; i++)
            {
                progress.Add(Animations[i].Name, 0);
            }
        }

        int TargetIndex = -1;

        // Find anim
        for (int i = 0; i < Animations.Length; i++)
        {
            // If names repeat, the first entry with a matching name wins.
            if (Animations[i].Name.Equals(name))
            {
                TargetIndex = i;
                break;
            }
        }


        // Confirm
        if (TargetIndex == -1)
        {
            Debug.LogError("Didn't find animation name " + name + " in list of Animations");
            return;
        }

        // Actual play
        StartCoroutine(PlayRoutine(Animations[TargetIndex]));

    }

    IEnumerator PlayRoutine(UIAnimation UIAnim)
    {
        // Checked first so the validation loop can index LerpValues by each lerper's position.
        if (UIAnim.Lerpers.Length != UIAnim.LerpValues.Length)
        {
            Debug.LogError("Mismatch between length of Lerpers and LerpValues in UIAnimation");
            yield break;
        }

        // Validate inputs
        bool valid = true;
        for (int i = 0; i < UIAnim.Lerpers.Length; i++)
        {
            // A null lerper stops the scan at once, while every bad index is logged before the
            // routine returns.
            if (UIAnim.Lerpers[i] == null)
            {
                Debug.LogError("Error - Lerper " + i + " is null on object " + gameObject.name);
                valid = false;
                break;
            }

            // Start and stop must both index into that lerper's transforms; with 3 transforms, 0
            // to 2 pass and 3 fails.
            if (UIAnim.LerpValues[i].StartIndex < 0 ||
                UIAnim.LerpValues[i].StartIndex >= UIAnim.Lerpers[i].transforms.Length ||
                UIAnim.LerpValues[i].StopIndex < 0 ||
                UIAnim.LerpValues[i].StopIndex >= UIAnim.Lerpers[i].transforms.Length)
            {
                Debug.LogError("State Lerper [" + i + "] Index out of bounds (Attempted going from index " + UIAnim.LerpValues[i].StartIndex + " to " + UIAnim.LerpValues[i].StopIndex + " with length " + UIAnim.Lerpers[i].transforms.Length + ")");
                valid = false;
            }
        }

        if (!valid)
            yield break;

        UIAnim.TriggerStart();
        if (OnAnimationStart != null)
            OnAnimationStart(UIAnim.Name);

        progress[UIAnim.Name] = 0f;
        Animating = true;

        for (int i = 0; i < UIAnim.Lerpers.Length; i++)
        {
            // The end handler is removed again once the animation ends, so a replay counts each
            // lerper's end once.
            UIAnim.Lerpers[i].OnLerpEnd += UIAnim.IncrementFinishedLerpers;
            UIAnim.Lerpers[i].Lerp(UIAnim.LerpValues[i].StartIndex, UIAnim.LerpValues[i].StopIndex, UIAnim.LerpValues[i].Easing, UIAnim.LerpValues[i].LerpTime, UIAnim.LerpValues[i].DelayedStart);
        }

        // The loop ends once finishedLerpers, which the OnLerpEnd handlers added above feed,
        // reaches the lerper count; progress reads 0.5 meanwhile.
        while (UIAnim.finishedLerpers < UIAnim.Lerpers.Length)
        {
            progress[UIAnim.Name] = 0.5f;
            yield return null;
        }

        for (int i = 0; i < UIAnim.Lerpers.Length; i++)
        {
            UIAnim.Lerpers[i].OnLerpEnd -= UIAnim.IncrementFinishedLerpers;
        }

        // End handlers run before lastPlayedAnimation and currentLocation change, so they still
        // see the previous values, and Animating is still true.
        UIAnim.TriggerEnd();
        if (OnAnimationEnd != null)
            OnAnimationEnd(UIAnim.Name);

        lastPlayedAnimation = UIAnim.Name;

        // An animation with no target location leaves currentLocation as it was.
        if (!string.IsNullOrEmpty(UIAnim.TargetLocation))
            currentLocation = UIAnim.TargetLocation;

        progress[UIAnim.Name] = 1f;
        Animating = false;
    }
    









    /*
     * 
     *              BELOW IS FOR CUSTOM EDITOR USE 
     * 
     */

    public void AddAnimation()
    {
        // Every existing entry is copied through the copy constructor, and a default entry is
        // appended at the end.
        UIAnimation[] CopyArray = new UIAnimation[Animations.Length + 1];
        for (int i = 0; i < Animations.Length; i++)
        {
            CopyArray[i] = new UIAnimation(Animations[i]);
        }

        CopyArray[CopyArray.Length - 1] = new UIAnimation();

        Animations = CopyArray;
    }

    public void AddAnimation(int sourceIndex)
    {
        if (sourceIndex < 0 || sourceIndex >= Animations.Length)
        {
            Debug.LogError("Error - can't duplicate animation with source index " + sourceIndex + ": out of bounds");
            return;
        }

        // The duplicate goes right after its source: [A, B, C] with source 1 becomes [A, B, B',
        // C], and offset shifts later entries by one.
        UIAnimation[] CopyArray = new UIAnimation[Animations.Length + 1];
        int offset = 0;

        for (int i = 0; i < Animations.Length; i++)
        {
            CopyArray[i + offset] = new UIAnimation(Animations[i]);

            if (i == sourceIndex)
            {
                offset++;
                CopyArray[i + offset] = new UIAnimation(Animations[i]);
            }
        }

        Animations = CopyArray;
    }

    public void RemoveAnimation(int indexOf)
    {
        // Out-of-range indices are ignored without a message.
        if (indexOf < 0 || indexOf >= Animations.Length)
            return;

        // Removing index 1 from [A, B, C] gives [A, C]; offset moves every later entry back one
        // slot.
        UIAnimation[] CopyArray = new UIAnimation[Animations.Length - 1];

        int offset = 0;
        for (int i = 0; i < Animations.Length; i++)
        {
            if (indexOf == i)
            {
                offset = -1;
                continue;
            }

            CopyArray[i + offset] = new UIAnimation(Animations[i]);
        }

        Animations = CopyArray;

        // A removed default falls back to 0; removing an earlier entry moves the index down with
        // its animation.
        if (defaultStartIndex == indexOf)
            defaultStartIndex = 0;
        else if (defaultStartIndex > indexOf)
            defaultStartIndex--;
    }

    /// <summary>
    /// Forwards to the given UIAnimation's own AddAnimation.
    /// </summary>
    public void AddLerper(UIAnimation source)
    {
        source.AddAnimation();
    }

    /// <summary>
    /// Forwards to the given UIAnimation's RemoveAnimation with the same index.
    /// </summary>
    public void RemoveLerper(UIAnimation source, int index)
    {
        source.RemoveAnimation(index);
    }
}
