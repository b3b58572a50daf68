using UnityEngine;
using System;

[Serializable]
public class UIAnimation
{
	public string Name;
	public string TargetLocation;
	public StateLerper[] Lerpers;
	public AnimationLerp[] LerpValues;
	
	[HideInInspector]
	public int finishedLerpers;
	
	[HideInInspector]
	public bool lerping;
	
	public UIAnimation(UIAnimation source)
	{
		this.Name = source.Name;
		this.TargetLocation = source.TargetLocation;
		// Shares the arrays with the source instead of copying them. The event subscribers are not
		// copied.
		this.Lerpers = source.Lerpers;
		this.LerpValues = source.LerpValues;
	}
	
	public UIAnimation()
	{
		this.Name = "New Animation";
		this.Lerpers = new StateLerper[0];
		this.LerpValues = new AnimationLerp[0];
	}
	
	public delegate void AnimationDelegate();
	public event AnimationDelegate OnAnimationStart;
	public event AnimationDelegate OnAnimationEnd;
	
	/// <summary>
	/// The parameters match StateLerper.LerpDelegate, so this can be subscribed to OnLerpEnd to
	/// count finished lerpers.
	/// </summary>
	public void IncrementFinishedLerpers(int start, int finish)
	{
		finishedLerpers++;
	}
	
	public void TriggerStart()
	{
		lerping = true;

		// Resetting here keeps counts from an earlier run from leaking into this one.
		finishedLerpers = 0;

		if (OnAnimationStart != null)
		{
			OnAnimationStart();
		}
	}
	
	public void TriggerEnd()
	{
		lerping = false;
		
		if (OnAnimationEnd != null)
		{
			OnAnimationEnd();
		}
	}

	public void AddAnimation()
	{
		StateLerper[] newLerpers = new StateLerper[Lerpers.Length + 1];
		// Sized from Lerpers, not LerpValues, to keep the two arrays the same length.
		AnimationLerp[] newLerps = new AnimationLerp[Lerpers.Length + 1];
		
		//Initialise the new arrays to have all the old values
		for (int i = 0; i < Lerpers.Length; i++)
		{
			newLerpers[i] = Lerpers[i];
			newLerps[i] = CreateAnimationLerp(LerpValues[i]);
		}
		
		//Set the last index of the new arrays to default
		newLerpers[newLerpers.Length - 1] = null;
		// The new slot gets default settings: a 0.2 s blend from state 0 to state 1 with no delay.
		newLerps[newLerpers.Length - 1] = CreateAnimationLerp();
		
		//Assign them to the arrays
		Lerpers = newLerpers;
		LerpValues = newLerps;
	}

	public void RemoveAnimation(int indexOf)
	{
		if (indexOf < 0 || indexOf >= Lerpers.Length)
		{
			return;
		}
		
		if (Lerpers.Length == 0)
		{
			return;
		}
		
		StateLerper[] newLerpers = new StateLerper[Lerpers.Length - 1];
		AnimationLerp[] newLerps = new AnimationLerp[Lerpers.Length - 1];
		
		int offset = 0;

		for(int i=0; i < Lerpers.Length; i++)
		{
			if (indexOf == i)
			{
				// Every entry after the removed one shifts down by one. For example, removing
				// index 1 from [a,b,c] gives [a,c].
				offset = -1;
			}
			//Negative offset means we save this index, but start saving some indeces before it, effectively erasing our target transform
			else
			{
				newLerpers[i + (offset)] = Lerpers[i];
				newLerps[i + (offset)] = CreateAnimationLerp(LerpValues[i]);
			}
		}

		Lerpers = newLerpers;
		LerpValues = newLerps;
	}

	AnimationLerp CreateAnimationLerp()
	{
		AnimationLerp newLerp = new AnimationLerp();
		newLerp.StartIndex = 0;
		newLerp.StopIndex = 1;
		newLerp.Easing = MaterialDesign.Easing.Standard;
		newLerp.LerpTime = 0.2f;
		newLerp.DelayedStart = 0;
		return newLerp;
	}
	
	AnimationLerp CreateAnimationLerp(AnimationLerp source)
	{
		AnimationLerp newLerp= new AnimationLerp();
		newLerp.StartIndex = source.StartIndex;
		newLerp.StopIndex = source.StopIndex;
		newLerp.Easing = source.Easing;
		newLerp.LerpTime = source.LerpTime;
		newLerp.DelayedStart = source.DelayedStart;
		
		return newLerp;
	}
}
