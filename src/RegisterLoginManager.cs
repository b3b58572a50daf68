/*
 * Runs the login and register forms. A submit checks the fields and either shows an error or
 * starts a coroutine that posts the email and password to a server script through
 * WebRequest.RunRequest. Both coroutines disable the button, show a spinner, wait for the request,
 * and keep the spinner up for at least one second. They then either show the server's error and
 * enable the button again, or store the returned user in Global and fire the matching UnityEvent.
 * Global.CurrentUser, IsLoggedIn and IsPremium are the shared state: set on success, cleared by
 * Logout.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class RegisterLoginManager : MonoBehaviour 
{
	public UI_Choreography Choreography;

	[Header("Login Objects")]
	public InputField Login_Email;
	public InputField Login_Password;
	public Text Login_Error;
	public Button Login_Submit;
	public LoadingSpinner Login_Spinner;

	[Header("Regsiter Objects")]
	public InputField Register_Email;
	public InputField Register_Password;
	public InputField Register_PasswordConfirm;
	public Text Register_Error;
	public Button Register_Submit;
	public LoadingSpinner Register_Spinner;
	
	[Header("Events")]
	public UnityEvent OnLoginSuccess;
	public UnityEvent OnRegisterSuccess;
	public UnityEvent OnLogout;

	public void ClearLoginError()
	{
		Login_Error.text = string.Empty;
	}
	
	public void ClearRegisterError()
	{
		Register_Error.text = string.Empty;
	}

	/// <summary>
	/// A false result is ignored. A true one only fires OnLoginSuccess, leaving Global user state
	/// and the premium UI unchanged.
	/// </summary>
	public void DoFacebookLogin(bool success)
	{
		if (!success)
			return;
		
		if (OnLoginSuccess != null)
			OnLoginSuccess.Invoke();
	}
	
	/// <summary>
	/// Checks email, then password, and stops at the first empty field, so only one message shows
	/// at a time.
	/// </summary>
	public void SubmitLogin()
	{
		if (string.IsNullOrEmpty(Login_Email.text))
		{
			Login_Error.text = "Please enter your email address";
			return;
		}
		
		if (string.IsNullOrEmpty(Login_Password.text))
		{
			Login_Error.text = "Please enter your password";
			return;
		}
		
		StartCoroutine(RunLoginRoutine());
	}
	
	IEnumerator RunLoginRoutine()
	{
		// Taken before the request so the one second minimum below includes the request's own
		// time.
		float startTime = Time.realtimeSinceStartup;
		
		// Submit stays disabled while the request runs, so a second click cannot start a parallel
		// login. It is enabled again on error, and after a successful login only by Logout.
		Login_Submit.interactable = false;
		Login_Spinner.Activate(0.2f);
		
		// Replaced by the callback's value once RunRequest finishes.
		WebRequestResult LoginResult = new WebRequestResult();

		Dictionary<string, string> WebRequestFields = new Dictionary<string, string>();
		WebRequestFields.Add("s_email", Login_Email.text);
		WebRequestFields.Add("s_password", Login_Password.text);

		// Yielding the started coroutine suspends this routine until the request coroutine has
		// finished.
		yield return StartCoroutine( WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "login.php", WebRequestFields, (value) => { LoginResult = value; } ) );
		
		// Keeps the spinner up for at least one second of real time: if the request takes 0.3 s,
		// this yields frames for about 0.7 s more, and a request longer than 1 s adds no wait.
		while (Time.realtimeSinceStartup - startTime < 1f)
			yield return null;
		
		// Any error entry counts as failure: dev_error goes only to the log, and user_error is
		// shown to the user, with a generic message when it is absent.
		if (LoginResult.Errors.Count > 0)
		{
			if (LoginResult.Errors.ContainsKey("dev_error"))
				Debug.LogError("Login PHP error: " + LoginResult.Errors["dev_error"]);
			
			if (LoginResult.Errors.ContainsKey("user_error"))
				Login_Error.text = LoginResult.Errors["user_error"];
			else
				Login_Error.text = "Unspecified error. Please try again later";
			
			Login_Submit.interactable = true;
			Login_Spinner.Deactivate(0.2f);
		}
		else
		{
			// The first record in Data becomes the current user and is passed to User.Serialize.
			Global.CurrentUser = new User(LoginResult.Data[0]);
			User.Serialize(Global.CurrentUser);
			
			Global.IsLoggedIn = true;
			// Only an is_premium value of exactly 1 counts as premium.
			Global.IsPremium = (Global.CurrentUser.is_premium == 1);
			
			// The premium UI is refreshed before OnLoginSuccess listeners run.
			Choreography.SetPremiumUI();

			if (OnLoginSuccess != null)
				OnLoginSuccess.Invoke();
			
			Login_Spinner.Deactivate(0.2f);
		}
	}
	
	public void SubmitRegister()
	{
		if (string.IsNullOrEmpty(Register_Email.text))
		{
			Register_Error.text = "Please enter your email address";
			return;
		}
		
		// Case is ignored, but the regex has no anchors, so IsMatch passes if any substring fits the
		// pattern.
		Regex regex = new Regex(@"(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*|""(?:[\x01-\x08\x0b\x0c\x0e-\x1f!#-\x5b\x5d-\x7f]|\\[\x01-\t\x0b\x0c\x0e-\x7f])*"")@(?:(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?|\[(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?|[a-z0-9-]*[a-z0-9]:(?:[\x01-\x08\x0b\x0c\x0e-\x1f!-ZS-\x7f]|\\[\x01-\t\x0b\x0c\x0e-\x7f])+)\])", RegexOptions.IgnoreCase);
		// The email is checked for a pattern match before either password field is looked at.
		if (!regex.IsMatch(Register_Email.text))
		{
			Register_Error.text = "Please enter a valid email address";
			return;
		}

		if (string.IsNullOrEmpty(Register_Password.text))
		{
			Register_Error.text = "Please enter your password";
			return;
		}
		
		if (string.IsNullOrEmpty(Register_PasswordConfirm.text))
		{
			Register_Error.text = "Please confirm your password";
			return;
		}
		
		// Ordinal, case-sensitive comparison of the two fields.
		if (!Register_PasswordConfirm.text.Equals(Register_Password.text))
		{
			Register_Error.text = "Passwords do not match";
			return;
		}
		
		StartCoroutine(RunRegisterRoutine());
	}
	
	/// <summary>
	/// Follows the same steps and timing as RunLoginRoutine but posts to register.php and reports
	/// errors on the register form.
	/// </summary>
	IEnumerator RunRegisterRoutine()
	{
		float startTime = Time.realtimeSinceStartup;
		
		Register_Submit.interactable = false;
		Register_Spinner.Activate(0.2f);
		
		WebRequestResult RegisterResult = new WebRequestResult();

		Dictionary<string, string> WebRequestFields = new Dictionary<string, string>();
		WebRequestFields.Add("s_email", Register_Email.text);
		WebRequestFields.Add("s_password", Register_Password.text);

		yield return StartCoroutine( WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "register.php", WebRequestFields, (value) => { RegisterResult = value; } ) );
		
		while (Time.realtimeSinceStartup - startTime < 1f)
			yield return null;
		
		if (RegisterResult.Errors.Count > 0)
		{
			if (RegisterResult.Errors.ContainsKey("dev_error"))
				Debug.LogError("Register PHP error: " + RegisterResult.Errors["dev_error"]);
			
			if (RegisterResult.Errors.ContainsKey("user_error"))
				Register_Error.text = RegisterResult.Errors["user_error"];
			else
				Register_Error.text = "Unspecified error. Please try again later";
			
			Register_Submit.interactable = true;
			Register_Spinner.Deactivate(0.2f);
		}
		else
		{
			// Unlike login, this does not refresh the premium UI. That is left to OnRegisterSuccess
			// listeners.
			Global.CurrentUser = new User(RegisterResult.Data[0]);
			User.Serialize(Global.CurrentUser);
			
			Global.IsLoggedIn = true;
			Global.IsPremium = (Global.CurrentUser.is_premium == 1);
			
			if (OnRegisterSuccess != null)
				OnRegisterSuccess.Invoke();
			
			Register_Spinner.Deactivate(0.2f);
		}
	}
	
	/// <summary>
	/// Clears the login flags before User.Logout, empties every field and enables both submit
	/// buttons again, so a new sign-in starts blank.
	/// </summary>
	public void Logout()
	{
		Global.IsLoggedIn = false;
		Global.IsPremium = false;

		User.Logout();
		
		Register_Email.text = string.Empty;
		Register_Password.text = string.Empty;
		Register_PasswordConfirm.text = string.Empty;

		Login_Email.text = string.Empty;
		Login_Password.text = string.Empty;

		Login_Submit.interactable = true;
		Register_Submit.interactable = true;

		// Invoked last, after the fields and buttons have been reset.
		OnLogout.Invoke();
	}
}
