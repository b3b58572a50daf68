/*
 * Loads what a session needs, in one coroutine: the stored script by name, fresh keyframes from
 * the server when online, audio clips from a local asset bundle, and the kaleidoscope setup.
 * Callers run LoadSession, then read Success, ErrorMessage, Script and ScriptAudio. A failed
 * keyframe request sets ErrorMessage, but loading goes on with the stored script. A missing bundle
 * ends the coroutine with Success still false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SessionLoader : MonoBehaviour
{
    public bool Success = false;
    public string ErrorMessage = null;

    [HideInInspector]
    public EntrainmentScript Script;
    public AudioClip[] ScriptAudio;

    public bool LoadFromStreamingAssets = true;

    /// <summary>
    /// A load that reaches the end takes at least 2.5 real seconds because of the wait before
    /// Success is set.
    /// </summary>
    public IEnumerator LoadSession(string name)
    {
        // Real time is used so that the minimum wait does not depend on the time scale.
        float StartTime = Time.realtimeSinceStartup;

        //Get our script
        Script = new EntrainmentScript(Global.GetEntrainmentScriptByName(name));

        // Offline, the keyframe refresh is skipped and the script is used as Global returned it.
        if (Global.HasInternet)
        {
            //Get our data - fetch the keyframes and attempt to get up to date data
            WebRequestResult KeyframeResult = new WebRequestResult();

            Dictionary<string, string> KeyframeFields = new Dictionary<string, string>();
            KeyframeFields.Add("i_session_id", Script.id.ToString());	//Don't include Key

            // The lambda copies the result out, because RunRequest destroys its WebRequest
            // component before it invokes the callback.
            yield return StartCoroutine(WebRequest.RunRequest(gameObject, Global.WebScriptsFolder + "load_keyframes.php", KeyframeFields, (value) =>
            {
                KeyframeResult = value;
            }));

            Debug.Log(KeyframeResult.GetDataDebugString());

            bool success = false;

            // Transport failures, an ERROR header and the server's parsed error section all arrive
            // in this one Errors dictionary.
            if (KeyframeResult.Errors.Count > 0)
            {
                if (KeyframeResult.Errors.ContainsKey("dev_error"))
                {
                    ErrorMessage = KeyframeResult.Errors["user_error"];
                    Debug.LogError("Keyframe Load PHP error: " + KeyframeResult.Errors["dev_error"]);
                }
                else
                {
                    ErrorMessage = "Unexpected error, please try again later";
                    Debug.LogError("Failed loading keyframes");
                }
            }
            else
            {
                //All goood, copy the keyframes into our session
                Debug.Log("Populating session keyframes");

                // AddKeyframes rebuilds the frequency map from the rows and returns false on a bad
                // parse or on fewer than two rows. Global is then updated and saved either way.
                success = Script.AddKeyframes(KeyframeResult.Data);
                Global.AddKeyframeDataToScript(Script, Script.id);
                Global.SerializeScripts();
            }

        }
        //Load our assetbundle from the local file path.
        string AudioURL = "file://" + Global.FileFolder + "/" + Script.local_audio_url;

        Debug.Log(AudioURL);

        UnityWebRequest request = UnityWebRequest.GetAssetBundle(AudioURL);

        request.SendWebRequest();

        while (!request.isDone)
        {
            yield return null;
        }

        AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
        request.Dispose();

        // A bundle that could not be read ends the load here, with Success left false.
        if (bundle == null)
        {
            Debug.LogError("AssetBundle is null");
            ErrorMessage = "Unexpected error initialising audio - please try again later";
            yield break;
        }

        // There is one clip slot per audio piece, so the bundle must hold at least audio_pieces
        // assets.
        AudioClip[] Clips = new AudioClip[Script.audio_pieces];
        string[] AssetNames = bundle.GetAllAssetNames();

        Debug.Log("assets:");
        for(int i = 0; i < AssetNames.Length; i++)
        {
            Debug.Log(AssetNames[i]);
        }
        

        // Clip c is loaded from the c-th name in GetAllAssetNames order, so that order sets the
        // playback sequence EntrainmentAudio follows.
        if (Script.audio_pieces == 1)
        {
            Clips[0] = bundle.LoadAsset<AudioClip>(AssetNames[0]);
        }
        else
        {
            for (int c = 0; c < Clips.Length; c++)
            {
                Clips[c] = bundle.LoadAsset<AudioClip>(AssetNames[c]);
            }
        }

        // The clips stay loaded; the bundle is unloaded so the next load of this session can open it
        // again.
        bundle.Unload(false);



        ScriptAudio = Clips;

        if (ScriptAudio == null)
        {
            Debug.LogError("Failed to get audio clip");
            ErrorMessage = "Unexpected error initialising audio - please try again later";
            yield break;
        }
        else
        {
            Debug.Log("Got audio successfully");
        }

        // The scene must contain a KaleidoscopeJSON, which is built from the script's
        // kaleidoscope_json string.
        KaleidoscopeJSON Kaleido = FindObjectOfType<KaleidoscopeJSON>();

        Kaleido.CreateKaleidoscope(Script.kaleidoscope_json);

        //We wait for 2.5 seconds before letting the user know they're ready
        while (Time.realtimeSinceStartup - StartTime < 2.5f)
        {
            // This keeps the minimum load time: if loading took 1 s, it waits about 1.5 s more.
            yield return null;
        }

        // Success is set last, so it signals that Script, ScriptAudio and the kaleidoscope are all
        // ready.
        Success = true;

        yield break;
    }

    //Take a dictionary, check for errors and populate this script
    bool PopulateSession(Dictionary<string, string> Data, ref EntrainmentScript ScriptToCreate)
    {
        // The constructor leaves Length at 0 when any field fails to parse, which is what this
        // check relies on. A row whose i_length is 0 also gives false.
        ScriptToCreate = new EntrainmentScript(Data);

        if (ScriptToCreate.Length <= 0f)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
