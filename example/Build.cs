// Scene-building helpers for the host: what Unity's scene files would hold, made in code.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal static class Build
{
    /// <summary>
    /// Creates the object with every listed component already attached; a null parent leaves it at
    /// the scene root.
    /// </summary>
    internal static GameObject Object(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    // A RectTransform stretched over its parent.
    internal static RectTransform Rect(string name, Transform parent)
    {
        // The RectTransform passed in becomes the object's transform, and that is why this cast
        // succeeds. Every UI helper below starts from this method.
        var rect = (RectTransform)Object(name, parent, typeof(RectTransform)).transform;
        // Anchors at 0,0 and 1,1 with a zero sizeDelta make the rect cover exactly its parent's
        // area. A caller that wants a fixed size, as the download bar area does, resets these
        // values afterwards.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        return rect;
    }

    internal static Text Text(string name, Transform parent, string text = "")
    {
        Text label = Rect(name, parent).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    internal static Image Image(string name, Transform parent, Color color)
    {
        Image image = Rect(name, parent).gameObject.AddComponent<Image>();
        image.color = color;
        // Each image gets its own sprite, named after the object, rather than sharing one.
        image.sprite = new Sprite { name = name };
        return image;
    }

    internal static InputField Field(string name, Transform parent)
    {
        return Rect(name, parent).gameObject.AddComponent<InputField>();
    }

    internal static Button Button(string name, Transform parent, UnityAction onClick)
    {
        Button button = Rect(name, parent).gameObject.AddComponent<Button>();
        // The callback is added as a runtime listener and runs on every click; lambdas and method
        // groups work alike here.
        button.onClick.AddListener(onClick);
        return button;
    }

    // A panel that a StateLerper moves between a hidden and a shown state.
    internal static StateLerper Panel(string name, Transform parent, RectTransform[] states, bool shown)
    {
        RectTransform rect = Rect(name, parent);
        CanvasGroup group = rect.gameObject.AddComponent<CanvasGroup>();
        // Alpha and raycast blocking are set to the starting state at once, so a hidden panel
        // neither shows nor catches clicks before the lerper first runs.
        group.alpha = shown ? 1 : 0;
        group.blocksRaycasts = shown;
        StateLerper lerper = rect.gameObject.AddComponent<StateLerper>();
        lerper.transforms = states;
        // Index 1 is the shown state and 0 the hidden one, matching the order States returns.
        // setOnStart with startIndex names the state the panel starts in.
        lerper.setOnStart = true;
        lerper.startIndex = shown ? 1 : 0;
        return lerper;
    }

    // The hidden (slid aside, transparent) and shown layouts that panels move between.
    internal static RectTransform[] States(Transform parent)
    {
        RectTransform hidden = Rect("State_Hidden", parent);
        // The hidden state sits 200 units to the right of the shown one, which keeps the stretched
        // default position.
        hidden.anchoredPosition = new Vector2(200, 0);
        hidden.gameObject.AddComponent<LerperOpacity>().opacity = 0;
        RectTransform shown = Rect("State_Shown", parent);
        shown.gameObject.AddComponent<LerperOpacity>().opacity = 1;
        // Both state objects are deactivated, so they only serve as targets for the lerpers and
        // are never drawn themselves.
        hidden.gameObject.SetActive(false);
        shown.gameObject.SetActive(false);
        return new[] { hidden, shown };
    }

    // Each step moves one lerper from state to state.
    internal static UIAnimation Animation(string name, string location, params (StateLerper lerper, int from, int to)[] steps)
    {
        // With no steps the arrays are empty, which is how the UI scene's Splash animation is
        // made.
        var animation = new UIAnimation { Name = name, TargetLocation = location };
        animation.Lerpers = new StateLerper[steps.Length];
        animation.LerpValues = new AnimationLerp[steps.Length];
        for (int i = 0; i < steps.Length; i++)
        {
            animation.Lerpers[i] = steps[i].lerper;
            // Every step uses the Standard easing and a LerpTime of 0.3. from and to are indices
            // into the lerper's states, so (panel, 1, 0) hides a panel built by Panel.
            animation.LerpValues[i] = new AnimationLerp { StartIndex = steps[i].from, StopIndex = steps[i].to, Easing = MaterialDesign.Easing.Standard, LerpTime = 0.3f };
        }
        return animation;
    }

    internal static LoadingSpinner Spinner(string name, Transform parent)
    {
        RectTransform rect = Rect(name, parent);
        LoadingSpinner spinner = rect.gameObject.AddComponent<LoadingSpinner>();
        // The CanvasGroup sits on the spinner's own object, next to the component.
        spinner.MyGroup = rect.gameObject.AddComponent<CanvasGroup>();
        // The colour runs between two keys at times 0 and 1, while alpha stays at 1 across the
        // whole gradient.
        spinner.SpinnerColors.SetKeys(new[] { new GradientColorKey(new Color(0.3f, 0.6f, 1f), 0), new GradientColorKey(new Color(0.6f, 0.4f, 0.9f), 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        // Three white images are made as children of the spinner, named with the suffixes _1 to
        // _3.
        spinner.Spinners = new[] { Image(name + "_1", rect, Color.white), Image(name + "_2", rect, Color.white), Image(name + "_3", rect, Color.white) };
        return spinner;
    }
}
