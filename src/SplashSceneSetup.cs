using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LitJson;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashSceneSetup : MonoBehaviour {

	public Text ErrorText;
	public bool RetryingConnection;

	public UnityEvent OnSetupComplete;

	public string WebScriptsFolder = "http://www.server.example/php/";
	public string WebFilesFolder = "http://www.server.example/files/";
	public string ErrorMessage = string.Empty;
	public bool TempPremium = true;

	public int MaxConnectionAttempts = 5;
	public int CurrentConnectionAttempt = 1;

	void Awake() {
		Global.WebScriptsFolder = WebScriptsFolder;
		Global.WebFilesFolder = WebFilesFolder;
	}

	void Start() {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		StartCoroutine(DoSetup());
	}

	IEnumerator DoSetup() {

		Screen.orientation = ScreenOrientation.LandscapeLeft;

		if (Global.IsSetup && Global.HasInternet) {
			OnSetupComplete.Invoke();
			yield break;
		}
		bool Success;
		Global.CurrentUser = User.Deserialize(out Success);
		Global.IsLoggedIn = Success;

		yield return StartCoroutine(CheckConnection());

		// Retry handling
		if(!string.IsNullOrEmpty(ErrorMessage) || RetryingConnection) {
			Global.HasInternet = false;
			if (!Global.IsLoggedIn) {
				if (RetryingConnection) {
					yield return RetryConnectionRoutine();
				}
				else {
					// No retry, but error message present, so let's show our error
					ErrorText.text = ErrorMessage;
					yield break;
				}
				if (RetryingConnection) {
					// If we're still retrying, it means we exhausted our attempts, let's show an error and exit
					ErrorText.text = "Could not reach server. Please try again later.";
					yield break;
				}
			}
		}
		else {
			Global.HasInternet = true;
		}
		Debug.Log("has internet: " + Global.HasInternet);

		// We can see a server so load the sessions
		if(Global.HasInternet) {
			yield return StartCoroutine(LoadEntrainmentScripts());
			if(!string.IsNullOrEmpty(ErrorMessage)) {
				ErrorText.text = ErrorMessage;
				yield break;
			}

			Global.SerializeScripts();

		}
		// We can't see a server so deserialize saved sessions
		else {
			bool SavedScriptsSuccess = false;
			Global.Scripts = Global.DeserializeScripts(out SavedScriptsSuccess);
			if (!SavedScriptsSuccess) {
				ErrorMessage = "Error retreiving saved binaural sessions. Please try again later.";
				ErrorText.text = ErrorMessage;
				yield break;
			}
		}		

		if(!Global.IsLoggedIn) {
			Global.IsPremium = false;
		}
		else {
			Global.IsPremium = Global.CurrentUser.is_premium == 1;
		}

		yield return StartCoroutine(CheckInitialSessionsMoved());

		// All good! It means the sessions are loaded
		Global.IsSetup = true;
		OnSetupComplete.Invoke();
		
	}

	// Check internet connection
	IEnumerator CheckConnection() {
		WebRequestResult SessionResult = new WebRequestResult();
		Dictionary<string, string> WebRequestFields = new Dictionary<string, string> { };

		yield return StartCoroutine(WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "check_connection.php", WebRequestFields, (WebRequestResult value) => {
			SessionResult = value;
		}));

		// ERROR!
		// We have an error from the php page we ran
		if (SessionResult.Errors.Count > 0) {
			Global.HasInternet = false;
			if (SessionResult.Errors.ContainsKey("dev_error")) {
				Debug.LogError("Session Load PHP error: " + SessionResult.Errors["dev_error"]);
			}
			else {
				foreach (KeyValuePair<string, string> element in SessionResult.Errors) {
					Debug.Log(element.Value);
					break;
				}
			}
			if (SessionResult.Errors.ContainsKey("user_error")) {
				ErrorMessage = SessionResult.Errors["user_error"];
				// No internet connection, retry to see if it went through this time
				if (ErrorMessage == "Cannot resolve destination host") {
					RetryingConnection = true;
				}
			}
			else {
				foreach (KeyValuePair<string, string> element in SessionResult.Errors) {
					ErrorMessage = element.Value;
					break;
				}
				if (ErrorMessage == "Cannot resolve destination host") {
					RetryingConnection = true;
				}
			}
		}
		else {
			Global.HasInternet = true;
			RetryingConnection = false;
		}
	}

	// Give 5 attempts, with a timeout between each. If connection is successful, return.
	IEnumerator RetryConnectionRoutine() {
		for (int CurrentAttempt = CurrentConnectionAttempt; CurrentAttempt <= MaxConnectionAttempts; CurrentAttempt++) {
			for (int i = 3; i > 0; i--) {
				ErrorText.text = "Could not reach server. Please check your internet connection.\nRetrying (" + CurrentAttempt + "/" + MaxConnectionAttempts + ") in ";
				ErrorText.text = ErrorText.text + i + "...";
				yield return new WaitForSeconds(1.0f);
			}
			yield return StartCoroutine(CheckConnection());
			if (RetryingConnection == false) {
				ErrorMessage = string.Empty;
				ErrorText.text = string.Empty;
				yield break;
			}
		}
	}

	// Tries to get latest sessions from server
	IEnumerator LoadEntrainmentScripts() {
		float StartTime = Time.realtimeSinceStartup;

		WebRequestResult SessionResult = new WebRequestResult();
		Dictionary<string, string> WebRequestFields = new Dictionary<string, string> { { "s_name", name } };

		yield return StartCoroutine(WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "load_sessions.php", WebRequestFields, (WebRequestResult value) => {
			SessionResult = value;
		}));

		// We have an error from the php page we ran
		if (SessionResult.Errors.Count > 0) {
			if (SessionResult.Errors.ContainsKey("dev_error")) {
				Debug.LogError("Session Load PHP error: " + SessionResult.Errors["dev_error"]);
			}
			else {
				foreach (KeyValuePair<string, string> element in SessionResult.Errors) {
					Debug.Log(element.Value);
					break;
				}
			}
			if (SessionResult.Errors.ContainsKey("user_error")) {
				ErrorMessage = SessionResult.Errors["user_error"];
			}
			else {
				foreach (KeyValuePair<string, string> element in SessionResult.Errors) {
					ErrorMessage = element.Value;
					break;
				}
			}
		}
		else {
			// Load scripts
			Global.Scripts = new EntrainmentScript[SessionResult.Data.Length];
			for (int i = 0; i < SessionResult.Data.Length; i++) {
				Global.Scripts[i] = new EntrainmentScript(SessionResult.Data[i]);
			}					
		}
	}

	IEnumerator CheckInitialSessionsMoved() {
		EntrainmentScript[] LocalScripts = new EntrainmentScript[] {
			Global.GetSingleScript("relax", 15), // relax 15 min
		};
		for (int i = 0; i < LocalScripts.Length; i++) {
			if (LocalScripts[i] == null) {
				Debug.LogError("Error - local script " + i + " not found in streaming assets");
				yield break;
			}
			if(!File.Exists(Global.FileFolder + "/" + LocalScripts[i].local_audio_url)) {
				string PlatformName = string.Empty;
#if UNITY_ANDROID
				PlatformName = "Android/";
#elif UNITY_IOS
				PlatformName = "iOS/";
#elif UNITY_STANDALONE_WIN
				PlatformName = "Windows/";
#endif
				string DownloadPath = (Application.streamingAssetsPath.Contains("://") ? string.Empty : "file://") + Application.streamingAssetsPath + "/" + PlatformName + LocalScripts[i].local_audio_url;
				WWW Downloader = new WWW(DownloadPath);
				yield return Downloader;

				if (!string.IsNullOrEmpty(Downloader.error)) {
					if (Downloader.error.Substring(0, 3) == "404") {
						Debug.LogError(Downloader.error + " at path " + DownloadPath);
					}
					else {
						Debug.LogError(Downloader.error);
					}
					// Nothing is written, so the copy is tried again at the next start.
					Downloader.Dispose();
					continue;
				}
				
				string Directory = Global.FileFolder + "/" + LocalScripts[i].local_audio_url.Substring(0, LocalScripts[i].local_audio_url.LastIndexOf("/"));
				System.IO.Directory.CreateDirectory(Directory);
				Debug.Log("Writing file - length is " + Downloader.bytes.Length);
				File.WriteAllBytes(Global.FileFolder + "/" + LocalScripts[i].local_audio_url, Downloader.bytes);
				Downloader.Dispose();

				
			}
		}
		

	}
}

[System.Serializable]
public class User
{
	public int id;
	public string email;
	public int is_fb;
	public int is_premium;
	public long modified;
	public long created;
	public User(Dictionary<string, string> data)
	{
		bool success = true;
		success = success && DBHelper.CustomParseInt(data, "i_id", out this.id);
		success = success && DBHelper.CustomParseString(data, "s_email", out this.email);
		success = success && DBHelper.CustomParseInt(data, "b_is_fb", out this.is_fb);
		success = success && DBHelper.CustomParseInt(data, "b_is_premium", out this.is_premium);
		success = success && DBHelper.CustomParseDate(data, "d_modified", out this.modified);
		success = success && DBHelper.CustomParseDate(data, "d_created", out this.created);
	}

	public static bool Serialize(User UserToSerialize) {
		try {
			File.WriteAllText(Global.DataFolder + "/SavedUser.wavesfm", JsonUtility.ToJson(UserToSerialize));
			return true;
		}
		catch(System.Exception e) {
			Debug.LogError("Failed to save user with error message " + e.Message);
			return false;
		}
	}

	public static User Deserialize(out bool success) {

		if (File.Exists(Global.DataFolder + "/SavedUser.wavesfm")) {
			try {
				string Json = File.ReadAllText(Global.DataFolder + "/SavedUser.wavesfm");
				User User = JsonUtility.FromJson<User>(Json);
				success = User != null;
				return User;
			}
			catch(System.Exception e) {
				Debug.LogError("Retreiving saved user failed with error message " + e.Message);
				success = false;
			}
		}
		else {
			success = false;
		}
		return null;
	}

	public static bool Logout() {
		if (File.Exists(Global.DataFolder + "/SavedUser.wavesfm")) {
			File.Delete(Global.DataFolder + "/SavedUser.wavesfm");
			return true;
		}
		return false;
	}
}
