/*
 * Downloads an asset bundle from a fixed URL, plays its audio clip named CUBE, and reports each
 * step on screen. The coroutine appends status lines to a shared list, and Update rebuilds the
 * Text from that list every frame, joining the lines with newlines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class iOS_BundleTest : MonoBehaviour
{
    public AudioSource Audio;
    public Text OutputText;

    public string AssetBundleURL = "http://www.bundlehost.example/wavesfm/files/cube";

    List<string> Lines;

	// Use this for initialization
	void Start ()
    {
        Lines = new List<string>();

        StartCoroutine(LoadAssetBundle());
	}

    IEnumerator LoadAssetBundle()
    {
        Lines.Add("Downloading asset bundle...");

        UnityWebRequest request = UnityWebRequest.GetAssetBundle(AssetBundleURL);

        // This entry, at index 1, is overwritten with the percentage during download; progress
        // 0.456 shows as 46%.
        Lines.Add("0%");
        request.SendWebRequest();

        while (!request.isDone)
        {
            Lines[1] = Mathf.RoundToInt(request.downloadProgress * 100).ToString() + "%";
            yield return null;
        }

        Lines.Add("Download complete. Creating audio resource...");

        AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
        request.Dispose();

        // A null bundle means the download or decode failed, so playback is never attempted.
        if (bundle == null)
        {
            Lines.Add("Download failed");
            yield break;
        }

        AudioClip CubeClip = bundle.LoadAsset<AudioClip>("CUBE");

        Lines.Add("Assigning audio source...");

        Audio.clip = CubeClip;

        Lines.Add("Playing audio source...");

        Audio.Play();

        // Waits for playback to end before reporting Done.
        while (Audio.isPlaying)
        {
            yield return null;
        }

        Lines.Add("Done");
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Rebuilt from scratch each frame so the overwritten percentage entry always shows current
        // progress.
        OutputText.text = string.Empty;

        for (int l = 0; l < Lines.Count; l++)
        {
            OutputText.text += (l == 0 ? string.Empty : "\n") + Lines[l];
        }
	}
}
