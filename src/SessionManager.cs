/*
 * Loads a named session at start, then runs it as a timed signal. Start either builds a
 * kaleidoscope for debugging, or picks the session name (DebugSessionName overriding the shared
 * intention) and starts the loading coroutine, which fires OnSessionReady or OnSessionLoadFail.
 * StartSession, called from outside or by F1, sets the clock from Script.Length and grows every
 * Kaleidoscope to full scale. While SessionActive, each Update advances a sine phase at the
 * script's current frequency, maps it to a 0..1 value and ends the session once its length is
 * reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/*
 * SessionManager: Manages the lifecycle of a session
 * 
 * Initialises session,
 * Manages firing of events
 */
public class SessionManager : MonoBehaviour
{
    [Header("Only for testing kaleidoscope parameters")]
    public bool DebugEnabled = false;
    [Header("Events")]
    public UnityEvent OnSessionReady;
    public UnityEvent OnSessionLoadFail;
    public UnityEvent OnSessionStart;
    public UnityEvent OnSessionEnd;
    public UnityEvent OnSessionPause;
    public UnityEvent OnSessionResume;
    public string ErrorMessage = "No Errors :)";
    [Header("Downloading")]
    public SessionLoader Loader;
    public string DebugSessionName;

    public EntrainmentScript Script;
    public AudioClip[] ScriptAudio;
    [Header("Status")]
    public bool SessionActive = false;
    public float SessionStartTime = 0;
    public float SessionEndTime = 0;
    public float CurrentSessionTime = 0;
    [Range(0, 200)]
    public float CurrentSessionFrequency = 0;
    [Range(0, 1)]
    public float CurrentSessionValue = 0;
    private float CurrentSessionT = 0;
    [Header("Debug")]
    public bool UseDebugFrequency = false;
    public float DebugFrequency = 16;

    private void Start()
    {
        if(DebugEnabled)
        {
            FindObjectOfType<KaleidoscopeJSON>().CreateKaleidoscope();
            Kaleidoscope[] Kaleidoscopes = FindObjectsOfType<Kaleidoscope>();
            foreach (Kaleidoscope K in Kaleidoscopes)
            {
                K.ScaleAllToFull();
            }
            FindObjectOfType<EntrainmentUI>().HandleStart();
        }
        else
        {
            if (!string.IsNullOrEmpty(DebugSessionName))
            {
                ExperienceIntention.IntendedSessionName = DebugSessionName;
            }
            StartCoroutine(LoadSession(ExperienceIntention.IntendedSessionName));
        }
    }

    private IEnumerator LoadSession(string name)
    {
        Debug.Log("Initialising session " + name);
        // Waits for the loader to finish before reading its results; Loader.Success decides which
        // event fires and whether Script and ScriptAudio are filled.
        yield return StartCoroutine(Loader.LoadSession(name));
        if (!Loader.Success)
        {
            ErrorMessage = Loader.ErrorMessage;
            OnSessionLoadFail?.Invoke();
            yield break;
        }

        Script = Loader.Script;
        ScriptAudio = Loader.ScriptAudio;
        OnSessionReady?.Invoke();
        yield break;
    }

    public void StartSession()
    {
        SessionStartTime = Time.time;
        // Script.Length is added to Time.time, so it is in seconds; SessionEndTime -
        // SessionStartTime later serves as the duration.
        SessionEndTime = SessionStartTime + Script.Length;
        CurrentSessionTime = 0;
        CurrentSessionFrequency = Script.GetFrequencyAtTime(0);
        CurrentSessionT = 0;
        CurrentSessionValue = 0;
        SessionActive = true;
        OnSessionStart?.Invoke();

        Kaleidoscope[] ScaleKaleidoscopes = FindObjectsOfType<Kaleidoscope>();
        Debug.Log("Found " + ScaleKaleidoscopes.Length + " Kaleidoscopes");
        foreach (Kaleidoscope K in ScaleKaleidoscopes)
        {
            K.ScaleAllToFull();
        }
    }
    private void Update()
    {
        // F1 restarts from zero even while a session is running, since StartSession does not check
        // SessionActive.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            StartSession();
        }
        if(SessionActive)
        {
            UpdateSession();
        }
    }

    private void EndSession()
    {
        // Makes OnSessionEnd fire once per session.
        if (SessionActive == false)
        {
            return;
        }

        SessionActive = false;
        OnSessionEnd?.Invoke();
    }
    private void UpdateSession()
    {
        if (SessionActive == false)
        {
            return;
        }
        // Ends when the next elapsed time would reach the duration; for a 900 s script that is the
        // frame where CurrentSessionTime + deltaTime >= 900. The rest of this method still runs on
        // that frame.
        if (CurrentSessionTime + Time.deltaTime >= SessionEndTime - SessionStartTime)
        {
            EndSession();
        }
        CurrentSessionTime = Time.time - SessionStartTime;
        CurrentSessionFrequency = Script.GetFrequencyAtTime(CurrentSessionTime);
        if (UseDebugFrequency)
        {
            CurrentSessionFrequency = DebugFrequency;
        }
        // Accumulating phase, rather than taking the sine of frequency times time, keeps the wave
        // continuous when the frequency changes; at 10 Hz and 0.02 s per frame the phase advances
        // 0.4π, a fifth of a cycle. Wrapping to 0..2π keeps the float small.
        CurrentSessionT += 2 * Mathf.PI * CurrentSessionFrequency * Time.deltaTime;
        CurrentSessionT %= 2 * Mathf.PI;
        // Maps the sine's -1..1 onto 0..1: phase π/2 gives 1 and 3π/2 gives 0.
        CurrentSessionValue = (Mathf.Sin(CurrentSessionT) + 1) * 0.5f;
    }
}
