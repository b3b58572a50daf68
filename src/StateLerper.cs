using UnityEngine;
using System.Collections;
using MaterialDesign;

/// <summary>
/// Snapshot of one RectTransform's layout plus an opacity, used as a preset that StateLerper blends
/// between.
/// </summary>
public class RectTransformState
{
	public Vector2 anchorMax;
	public Vector2 anchorMin;
	public Vector2 sizeDelta;
	public Vector2 offsetMax;
	public Vector2 offsetMin;
	public Vector2 pivot;
	public Quaternion rotation;
	public Vector3 localScale;

	public float opacity;

	//So during initialisation, we can pass a RectTransform component, and store all its info
	public RectTransformState(RectTransform source)
	{
		this.anchorMax = source.anchorMax;
		this.anchorMin = source.anchorMin;

		this.sizeDelta = source.sizeDelta;
		this.offsetMax = source.offsetMax;
		this.offsetMin = source.offsetMin;

		this.pivot = source.pivot;

		this.rotation = source.localRotation;
		this.localScale = source.localScale;

		// Objects without a LerperOpacity count as fully opaque, so a blend from them ends at
		// opacity 1.
		if (source.gameObject.GetComponent<LerperOpacity>() != null)
		{
			this.opacity = source.gameObject.GetComponent<LerperOpacity>().opacity;
		}
		else
		{
			this.opacity = 1;
		}
	}
}

/// <summary>
/// Blends its own RectTransform between the layouts captured from the transforms array, and fades
/// its renderers or CanvasGroup along with it.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class StateLerper : MonoBehaviour
{
	[HideInInspector]
	public bool lerping = false;
	
	public delegate void LerpDelegate(int oldState, int newState);
	public event LerpDelegate OnLerpStart;
	public event LerpDelegate OnLerpEnd; 
	
	Coroutine lerpRoutine;

	//This should be manually populated via the inspector. It contains all the items we want to transform between
	public RectTransform[] transforms;
    public bool setOnStart = false;
    public int startIndex = 0;

	//This should be hidden and autopopulated by scraping through the [transforms] array and storing all the initial rects
	RectTransformState[] states;
	RectTransform myTransform;
	bool initialised = false;
    public bool setOpacityOnStart = true;

    CanvasRenderer[] myRenderers;
    CanvasGroup myGroup;
    
	void Start()
	{
		if (!initialised)
		{
			Initialise();
		}
	}

	void Initialise()
	{
		myTransform = GetComponent<RectTransform>();
        // Collects this object and every descendant recursively, once; renderers added as children
        // later are not faded.
        myRenderers = GetRenderers();
        myGroup = GetComponent<CanvasGroup>();

        //Scrape through the RectTransformArray, and populate the states array with initial values from each one
        states = new RectTransformState[transforms.Length];
		for (int i = 0; i < states.Length; i++)
		{
			states[i] = new RectTransformState(transforms[i]);
		}

        if (setOnStart)
        {
            // Always blends from state 0, so with a factor of 1 this just snaps to startIndex.
            // startIndex must be a valid index into transforms or this throws.
            LerpRectTransformInfo(ref myTransform, states[0], states[startIndex], 1, setOpacityOnStart);
        }
		
		// Set last, so an exception above leaves the lerper uninitialised and Lerp retries
		// Initialise.
		initialised = true;
	}

    CanvasRenderer[] GetRenderers()
    {
        var crList = new System.Collections.Generic.List<CanvasRenderer>();
        AddChildren(this.transform,ref crList);

        return crList.ToArray();
    }

    void AddChildren(Transform target, ref System.Collections.Generic.List<CanvasRenderer> crList)
    {
        if (target.GetComponent<CanvasRenderer>() != null)
            crList.Add(target.GetComponent<CanvasRenderer>());

        for (int i = 0; i < target.childCount; i++)
        {
            AddChildren(target.GetChild(i), ref crList);
        }
    }

	//This is the function we call when we want to lerp, it's quite straightforward
	public void Lerp(int indexOfFirstTransform, int indexOfSecondTransform, Easing type, float time, float delayTime)
	{
		//Initialise if we haven't already done so
		if (!initialised)
		{
			Initialise();
		}
		//We need to do some coroutine management here as this might be called multiple times and we want to keep things under control. 
		//Easier to just schedule stops before starting another one
		if (lerpRoutine != null)
		{
			// A stopped routine never reaches its end, so OnLerpEnd is not raised for it and
			// lerping stays true until the new routine finishes.
			StopCoroutine(lerpRoutine);
		}
		//Start the coroutine that does all the heavy lifting
		lerpRoutine = StartCoroutine(LerpBetweenRoutine(indexOfFirstTransform, indexOfSecondTransform, type, time, delayTime));
	}

    //The meat of the transition behaviour
	IEnumerator LerpBetweenRoutine(int indexOfFirstTransform, int indexOfSecondTransform, Easing type, float time, float delayTime)
	{
		// Bad indices are logged and nothing else happens; OnLerpStart and OnLerpEnd are not
		// raised, and a blend this call stopped no longer counts as lerping.
		if (indexOfFirstTransform < 0 || indexOfSecondTransform < 0 || indexOfFirstTransform >= states.Length || indexOfSecondTransform >= states.Length)
		{
			Debug.LogError("Error - states index out of bounds");
			lerping = false;
			yield break;
		}

		lerping = true;

		if (OnLerpStart != null)
		{
			OnLerpStart(indexOfFirstTransform, indexOfSecondTransform);
		}

		if (delayTime > 0)
		{
			yield return new WaitForSeconds(delayTime);
		}

		// Progress rises by deltaTime / time each frame. For example, time 0.2 at 60 fps gives
		// about 12 frames. A time of 0 makes the step infinite, so the loop body never runs.
		for (float i = 0; i < 1; i += Time.deltaTime / time)
		{
			float lerpFactor = MaterialDesign.Motion.Ease(type, i);
			
			LerpRectTransformInfo(ref myTransform, states[indexOfFirstTransform], states[indexOfSecondTransform], lerpFactor);

			yield return null;
		}
        
        //Set to correct state if it's finished
        LerpRectTransformInfo(ref myTransform, states[indexOfFirstTransform], states[indexOfSecondTransform], 1);
        
        lerping = false;

		if (OnLerpEnd != null)
		{
			OnLerpEnd(indexOfFirstTransform, indexOfSecondTransform);
		}

	}

	//This function copies all the individual properties into the target
	void LerpRectTransformInfo(ref RectTransform Target, RectTransformState FirstState, RectTransformState SecondState, float lerpFactor)
	{
		if (overridden) return;
		
		myTransform.anchorMax = Vector2.Lerp(FirstState.anchorMax, SecondState.anchorMax, lerpFactor);
		myTransform.anchorMin = Vector2.Lerp(FirstState.anchorMin, SecondState.anchorMin, lerpFactor);

		myTransform.sizeDelta = Vector2.Lerp(FirstState.sizeDelta, SecondState.sizeDelta, lerpFactor);
		myTransform.offsetMax = Vector2.Lerp(FirstState.offsetMax, SecondState.offsetMax, lerpFactor);
		myTransform.offsetMin = Vector2.Lerp(FirstState.offsetMin, SecondState.offsetMin, lerpFactor);

		myTransform.pivot = Vector2.Lerp(FirstState.pivot, SecondState.pivot, lerpFactor);
		
		myTransform.localRotation = Quaternion.Lerp(FirstState.rotation, SecondState.rotation, lerpFactor);
		myTransform.localScale = Vector3.Lerp(FirstState.localScale, SecondState.localScale, lerpFactor);

		// Opacity is written only when the two states differ, so blends between equally opaque
		// states leave the current alpha alone.
		if (!BypassOpacity && FirstState.opacity != SecondState.opacity)
		{
            if (myGroup == null)
            {
                for(int i=0; i < myRenderers.Length; i++)
                {
                    myRenderers[i].SetAlpha(Mathf.Lerp(FirstState.opacity, SecondState.opacity, lerpFactor));
                }
            }
            else
            {
                myGroup.alpha = Mathf.Lerp(FirstState.opacity, SecondState.opacity, lerpFactor);
                // A fully transparent group stops catching clicks, so hidden menus don't swallow
                // input.
                myGroup.blocksRaycasts = myGroup.alpha > 0;
            }

			
		}
	}

	/// <summary>
	/// Same as the overload above, but opacity is written whenever ForceOpacityChange is set, even
	/// when both states share the same value.
	/// </summary>
	void LerpRectTransformInfo(ref RectTransform Target, RectTransformState FirstState, RectTransformState SecondState, float lerpFactor, bool ForceOpacityChange)
	{
		if (overridden) return;
		
		myTransform.anchorMax = Vector2.Lerp(FirstState.anchorMax, SecondState.anchorMax, lerpFactor);
		myTransform.anchorMin = Vector2.Lerp(FirstState.anchorMin, SecondState.anchorMin, lerpFactor);
		
		myTransform.sizeDelta = Vector2.Lerp(FirstState.sizeDelta, SecondState.sizeDelta, lerpFactor);
		myTransform.offsetMax = Vector2.Lerp(FirstState.offsetMax, SecondState.offsetMax, lerpFactor);
		myTransform.offsetMin = Vector2.Lerp(FirstState.offsetMin, SecondState.offsetMin, lerpFactor);
		
		myTransform.pivot = Vector2.Lerp(FirstState.pivot, SecondState.pivot, lerpFactor);
		
		myTransform.localRotation = Quaternion.Lerp(FirstState.rotation, SecondState.rotation, lerpFactor);
		myTransform.localScale = Vector3.Lerp(FirstState.localScale, SecondState.localScale, lerpFactor);
		
		if (!BypassOpacity && ForceOpacityChange)
		{
			if (myGroup == null)
			{
				for(int i=0; i < myRenderers.Length; i++)
				{
					myRenderers[i].SetAlpha(Mathf.Lerp(FirstState.opacity, SecondState.opacity, lerpFactor));
				}
			}
			else
			{
				myGroup.alpha = Mathf.Lerp(FirstState.opacity, SecondState.opacity, lerpFactor);
				myGroup.blocksRaycasts = myGroup.alpha > 0;
			}
		}
	}
    [ExecuteInEditMode]
    public void AddLerper(RectTransform newTransform)
    {
        if(transforms == null) transforms = new RectTransform[0];

        var temp = new RectTransform[transforms.Length + 1];
        for(int i=0; i < transforms.Length; i++)
        {
            temp[i] = transforms[i];
        }
        temp[temp.Length - 1] = newTransform;
        transforms = temp;
    }
    public bool overridden = false;
    public bool BypassOpacity = false;
}
