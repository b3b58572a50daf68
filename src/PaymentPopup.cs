/*
 * Reflects purchase progress in a payment popup. HandlePurchaseBegin locks the button, HandleError
 * shows purchaser.ErrorMessage and unlocks it, and HandleSuccess keeps the button locked and hides
 * the popup through the choreography.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaymentPopup : MonoBehaviour {
	
	public Button PurchaseButton;
	public UI_Choreography choreography;
	public Text ButtonText;
	public Text ErrorText;
	
	public Purchaser purchaser;
	
	public GameObject NoInternetPopup;
	
	
	public void HandlePurchaseBegin()
	{
		PurchaseButton.interactable = false;
		ButtonText.text = "Please wait...";
	}
	
	
	public void HandleError()
	{
		ErrorText.text = purchaser.ErrorMessage;
		
		PurchaseButton.interactable = true;
	}
	
	public void HandleSuccess()
	{
		PurchaseButton.interactable = false;
		ButtonText.text = "Success";
		
		choreography.HidePaymentPopup();
		
	}

	// Use this for initialization
	void Start () {
		if (Global.IsPremium)
			ButtonText.text = "No need!";
	}
	
	// Update is called once per frame
	void Update () {
		// Re-evaluated every frame so the no-internet overlay follows Global.HasInternet as it
		// changes.
		NoInternetPopup.SetActive(!Global.HasInternet);
	}
}
