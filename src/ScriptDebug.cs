/*
 * Draws an entrainment script's frequency curve as debug lines lasting 100 seconds: a white time
 * axis with ticks every 10 units, then red segments joining the frequencies sampled at each whole
 * second.
 */
using UnityEngine;

public class ScriptDebug : MonoBehaviour
{
	public static void DisplayScript(EntrainmentScript Source)
    {
        Debug.DrawLine(new Vector3(0, 0, 0), new Vector3(Source.Length, 0, 0), Color.white, 100f);

        //Every 10 seconds, draw a tick
        for (int t = 0; t < Source.Length; t += 10)
        {
            Debug.DrawLine(new Vector3(t, 0, 0), new Vector3(t, 10, 0), Color.white, 100f);
        }

        Vector3 previous_point = new Vector3(0, Source.GetFrequencyAtTime(0), 0);

        for (int t = 1; t < Source.Length; t++)
        {
            Debug.DrawLine(previous_point, new Vector3(t, Source.GetFrequencyAtTime(t), 0), Color.red, 100f);
            previous_point = new Vector3(t, Source.GetFrequencyAtTime(t), 0);
        }
	}
}
