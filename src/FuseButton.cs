/*
 * Drives a fill Image from a look button's progress and switches a group of objects together.
 * Awake subscribes ValueChanged to the button's look-value event, so the image's fillAmount
 * follows each new value, and TurnOn and TurnOff set every entry in Objects active or inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuseButton : MonoBehaviour {
	
	public VRUI.VRUI_LookButton LookButton;
	public Image ChangeImage;
	
	public GameObject[] Objects;
	
	
	void Awake()
	{
		LookButton.OnLookValueChanged.AddListener(ValueChanged);
	}
	
	public void ValueChanged(float NewValue)
	{
		ChangeImage.fillAmount = NewValue;
	}
	
	public void TurnOn()
	{
		foreach (GameObject thing in Objects)
		{
			thing.SetActive(true);
		}
	}
	
	public void TurnOff()
	{
		foreach (GameObject thing in Objects)
		{
			thing.SetActive(false);
		}
	}
	
	
	void Start () {
	}
	
	void Update () {
		
	}
}
