/*
 * Draws the oscillator's curve in the Scene view each frame as red segments, with x in seconds and
 * y the value.
 */
using UnityEngine;


public class InnerOscillatorTest : MonoBehaviour
{
    public InnerOscillator Oscillator;

    public float Range = 4;
    public float Steps = 400;

    void Start()
    {


    }

    void Update()
    {
        Vector3 line_start = new Vector3(0, Oscillator.GetValueAtT(0));
        Vector3 line_end = Vector3.zero;
        float line_length = Range / Steps;
        // Range 4 and Steps 400 give 0.01 s segments; dividing by Period converts x to cycles.
        for (float t = line_length; t < Range; t += line_length)
        {
            line_end = new Vector3(t, Oscillator.GetValueAtT(t / Oscillator.Period));
            Debug.DrawLine(line_start, line_end, Color.red);
            line_start = line_end;
        }
    }
}
