/*
 * Records a premium upgrade for the current user, first on the server and then locally.
 * SetPremiumRoutine posts the user id to set_premium.php and waits for the request coroutine to
 * finish. On error it reports through OnSetFailure. Otherwise it marks the user premium, saves the
 * user, and updates the UI before raising OnSetComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PremiumSetter : MonoBehaviour {
	
	public UI_Choreography Choreography;
	
	public UnityEvent OnSetComplete;
	public UnityEvent OnSetFailure;
	
	
	[HideInInspector]
	public string ErrorMessage;
	
	
	public void SetPremium()
	{
		StartCoroutine(SetPremiumRoutine());
	}
	
	
	private IEnumerator SetPremiumRoutine()
	{
		WebRequestResult SetResult = new WebRequestResult();
        
        Dictionary<string, string> WebRequestFields = new Dictionary<string, string>();
        WebRequestFields.Add("i_id", Global.CurrentUser.id.ToString());
        
        yield return StartCoroutine(WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "set_premium.php", WebRequestFields, delegate(WebRequestResult NewResult) {
            SetResult = NewResult;
        })); // request && wait for finish
        
        // Any error fails the set. dev_error is only logged, while user_error, or a generic
        // fallback, becomes ErrorMessage for listeners to show.
        if (SetResult.Errors.Count > 0) {
            if (SetResult.Errors.ContainsKey("dev_error"))
                Debug.LogError("Login PHP error: " + SetResult.Errors["dev_error"]);
            
            if (SetResult.Errors.ContainsKey("user_error"))
                ErrorMessage = SetResult.Errors["user_error"];
            else
                ErrorMessage = "Unspecified error. Please try again later";
            
            OnSetFailure.Invoke();
        }
        else
        {
			// now we update the user resource
			Global.IsPremium = true;
			Global.CurrentUser.is_premium = 1;
			User.Serialize(Global.CurrentUser);
			
			Choreography.SetPremiumUI();
			
			OnSetComplete.Invoke();
        }
	}
}
