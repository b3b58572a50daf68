/*
 * Sells one consumable product through Unity IAP and grants premium only after the server
 * confirms. Awake registers the product and starts store initialisation. OnInitialized stores the
 * controller, and until that happens InitialisePurchase fails immediately. ProcessPurchase hands
 * off to PremiumSetter and returns Pending. The store is told the purchase is complete only in
 * HandlePremiumSetSuccess, so on failure the purchase stays unconfirmed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;


/* Unity IAPManager class */
public class IAPManager
{   // Constructor
    public IAPManager()
    {
        
    }
    
    /* Add product with name to builder */
    public void AddProduct(string name, ProductType type)
    {   // Create Configuration builder
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Add product to builder
        builder.AddProduct(name, type);
    }
}

public class Purchaser : MonoBehaviour, IStoreListener {
	
	private static string ProductID = "com.gardetra.wavesfm.upgradeaccount";

    [Header("References")]
    public PremiumSetter Setter;

    [Header("Events")]
    public UnityEvent OnPurchaseInitiate;
    public UnityEvent OnPurchaseSuccess;
    public UnityEvent OnPurchaseFailure;

	private IStoreController controller;
	private IExtensionProvider extensions;
	[HideInInspector]
	public IAPManager Manager;

    [HideInInspector]
	public string ErrorMessage;
	
	void Awake()
	{
		var builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance());
		builder.AddProduct(ProductID, ProductType.Consumable);
		
		UnityPurchasing.Initialize(this, builder);
	}
	
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;
	}
	
	public void InitialisePurchase()
	{
		if (controller == null || extensions == null)
		{
			// Keeps any existing message, such as the reason recorded by OnInitializeFailed,
			// rather than replacing it with the generic wait message.
			if (string.IsNullOrEmpty(ErrorMessage))
				ErrorMessage = "Store still initialising, please wait...";
			
			OnPurchaseFailure.Invoke();
			
			return;
		}
		
		OnPurchaseInitiate.Invoke();
		controller.InitiatePurchase(ProductID);
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		ErrorMessage = "Purchase initialisation failed with reason: " + error.ToString();
	}
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// implementation of enabling premium status on product purchase success
		Setter.SetPremium();
		
		// While the result is Pending, Unity IAP treats the transaction as unfinished until
		// ConfirmPendingPurchase is called for the product.
		return PurchaseProcessingResult.Pending; // wait for set completion callback before confirming purchase
    }
    
    public void HandlePremiumSetSuccess()
    {   // Confirm purchase
        controller.ConfirmPendingPurchase(controller.products.WithID(ProductID));
        
        OnPurchaseSuccess.Invoke();
    }
    
    public void HandlePremiumSetFailure()
    {
        // Copies the server's message so that anything reading Purchaser.ErrorMessage can show why
        // the premium set failed.
        ErrorMessage = Setter.ErrorMessage;
        
        OnPurchaseFailure.Invoke();
    }
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		ErrorMessage = "Purchase failed with reason: " + p.ToString();
		
		OnPurchaseFailure.Invoke();
	}
}
