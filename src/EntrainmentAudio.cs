/*
 * Plays a session's audio clips back to back on one AudioSource. AssignAudio must run after Awake
 * and after SessionManager has filled ScriptAudio, and before Play. Play starts the first clip
 * and, when there are more, a coroutine chain that starts each next clip once the source stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EntrainmentAudio : MonoBehaviour
{
    public SessionManager SM;
    public AudioClip[] Clips;
    AudioSource MySource;

	void Awake ()
    {
        MySource = GetComponent<AudioSource>();
	}

    public void AssignAudio()
    {
        Clips = SM.ScriptAudio;
        MySource.clip = Clips[0];
    }

    public void Play()
    {
        MySource.Play();

        if (Clips.Length > 1)
        {
            StartCoroutine(WaitForClipEnd(0));
        }
    }

    /// <summary>
    /// Plays Clips in order after StartIndex by polling isPlaying; Pause stops this sequence too.
    /// </summary>
    IEnumerator WaitForClipEnd(int StartIndex)
    {
        while (MySource.isPlaying)
        {
            yield return null;
        }

        MySource.clip = Clips[StartIndex + 1];
        MySource.Play();

        // The chain continues only while a further clip exists; with three clips it plays indices
        // 0, 1 then 2 and stops.
        if (Clips.Length > (StartIndex + 2))
        {
            StartCoroutine(WaitForClipEnd(StartIndex + 1));
        }
    }

    public void Pause()
    {
        StopAllCoroutines();
        MySource.Stop();
    }
}
