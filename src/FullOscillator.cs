/*
 * Drives a target's local position, rotation and scale from nine single-axis oscillators, one per
 * axis. Each frame Update first copies the target's current local transform into three working
 * vectors. It then advances each oscillator, whose OnValueChanged event (wired up in Start)
 * overwrites its axis in those vectors with the oscillator's value. LateUpdate writes each
 * non-zero vector back through the TransformAccessor, zeroes the vectors and lets each oscillator
 * clear its per-frame value. Axes whose oscillator is disabled keep the target's own value, and
 * the Update-then-LateUpdate order within one frame is what carries a value from event to
 * transform.
 */
using UnityEngine;
using UnityEngine.Events;

public class FullOscillator : MonoBehaviour
{
    /// <summary>
    /// With no target, both Update and LateUpdate return at once, so the oscillators do not advance
    /// their time either.
    /// </summary>
    public TransformAccessor Target;

    public bool[] ActiveToggles;
    public InnerOscillator PositionX;
    public InnerOscillator PositionY;
    public InnerOscillator PositionZ;

    public InnerOscillator RotationX;
    public InnerOscillator RotationY;
    public InnerOscillator RotationZ;

    public InnerOscillator ScaleX;
    public InnerOscillator ScaleY;
    public InnerOscillator ScaleZ;

    //use this for this frame's position and rotation offsets
    private Vector3 PositionOffset;
    private Vector3 RotationOffset;
    private Vector3 ScaleOffset;

    /// <summary>
    /// Fills any axis left unassigned with a default oscillator (period 1, range -0.01 to 0.01), so
    /// Update and LateUpdate can call all nine without null checks.
    /// </summary>
    private void Awake()
    {
        if (PositionX == null)
        {
            PositionX = new InnerOscillator();
        }
        if (PositionY == null)
        {
            PositionY = new InnerOscillator();
        }
        if (PositionZ == null)
        {
            PositionZ = new InnerOscillator();
        }
        if (RotationX == null)
        {
            RotationX = new InnerOscillator();
        }
        if (RotationY == null)
        {
            RotationY = new InnerOscillator();
        }
        if (RotationZ == null)
        {
            RotationZ = new InnerOscillator();
        }
        if (ScaleX == null)
        {
            ScaleX = new InnerOscillator();
        }
        if (ScaleY == null)
        {
            ScaleY = new InnerOscillator();
        }
        if (ScaleZ == null)
        {
            ScaleZ = new InnerOscillator();
        }
    }

    /// <summary>
    /// Each listener writes straight into one component of the working vectors, replacing it rather
    /// than adding to it, so a PositionX with range -0.01 to 0.01 puts the local x itself between
    /// -0.01 and 0.01.
    /// </summary>
    void Start()
    {
        PositionX.OnValueChanged.AddListener(UpdatePositionX);
        PositionY.OnValueChanged.AddListener(UpdatePositionY);
        PositionZ.OnValueChanged.AddListener(UpdatePositionZ);

        RotationX.OnValueChanged.AddListener(UpdateRotationX);
        RotationY.OnValueChanged.AddListener(UpdateRotationY);
        RotationZ.OnValueChanged.AddListener(UpdateRotationZ);

        ScaleX.OnValueChanged.AddListener(UpdateScaleX);
        ScaleY.OnValueChanged.AddListener(UpdateScaleY);
        ScaleZ.OnValueChanged.AddListener(UpdateScaleZ);
    }
    private void UpdatePositionX(float newValue)
    {
        PositionOffset.x = newValue;
    }
    private void UpdatePositionY(float newValue)
    {
        PositionOffset.y = newValue;
    }
    private void UpdatePositionZ(float newValue)
    {
        PositionOffset.z = newValue;
    }
    private void UpdateRotationX(float newValue)
    {
        RotationOffset.x = newValue;
    }
    private void UpdateRotationY(float newValue)
    {
        RotationOffset.y = newValue;
    }
    private void UpdateRotationZ(float newValue)
    {
        RotationOffset.z = newValue;
    }
    private void UpdateScaleX(float newValue)
    {
        ScaleOffset.x = newValue;
    }
    private void UpdateScaleY(float newValue)
    {
        ScaleOffset.y = newValue;
    }
    private void UpdateScaleZ(float newValue)
    {
        ScaleOffset.z = newValue;
    }

    void Update()
    {
        if(Target == null)
        {
            return;
        }
        // Seeding from the current transform means that axes whose oscillator is disabled write
        // their existing values back unchanged in LateUpdate.
        PositionOffset = Target.transform.localPosition;
        RotationOffset = Target.transform.localEulerAngles;
        ScaleOffset = Target.transform.localScale;
        // Each enabled oscillator advances its time and raises OnValueChanged synchronously, so
        // the vectors hold this frame's values once these calls return.
        PositionX.Update();
        PositionY.Update();
        PositionZ.Update();

        RotationX.Update();
        RotationY.Update();
        RotationZ.Update();

        ScaleX.Update();
        ScaleY.Update();
        ScaleZ.Update();

    }
    /// <summary>
    /// Runs after every Update in the frame, so the values written by the listeners are applied
    /// after other scripts' Update calls.
    /// </summary>
    private void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        // A vector equal to Vector3.zero is not written, so, for example, a position of exactly
        // (0,0,0) leaves the transform as it already is.
        if (PositionOffset != Vector3.zero)
        {
            Target.SetLocalPosition(PositionOffset);
        }
        if (RotationOffset != Vector3.zero)
        {
            Target.SetLocalRotation(Quaternion.Euler(RotationOffset));
        }
        if (ScaleOffset != Vector3.zero)
        {
            Target.SetScale(ScaleOffset);
        }
        // The vectors stay zero between frames; the next Update reseeds them before any listener
        // runs.
        PositionOffset = Vector3.zero;
        RotationOffset = Vector3.zero;
        ScaleOffset = Vector3.zero;
        // Oscillator LateUpdate only resets the per-frame value flag, so the next Update computes
        // Value from the advanced time.
        PositionX.LateUpdate();
        PositionY.LateUpdate();
        PositionZ.LateUpdate();

        RotationX.LateUpdate();
        RotationY.LateUpdate();
        RotationZ.LateUpdate();

        ScaleX.LateUpdate();
        ScaleY.LateUpdate();
        ScaleZ.LateUpdate();

    }
}

/// <summary>
/// Single-axis periodic signal: time is counted in periods, and the chosen shape maps the phase
/// within the current period onto Range.
/// </summary>
[System.Serializable]
public class InnerOscillator
{
    public bool Enabled = true;
    public FunctionType Shape;
    public OscillatorRange Range;
    public float Period;

    /// <summary>
    /// Defaults used when FullOscillator creates an axis in Awake: one cycle per second over -0.01
    /// to 0.01.
    /// </summary>
    public InnerOscillator()
    {
        Period = 1;
        Range = new OscillatorRange(-0.01f, 0.01f);
    }

    /// <summary>
    /// Raised from Update once per frame while Enabled, carrying the current Value whether or not
    /// it changed; FullOscillator's listeners turn it into a transform component.
    /// </summary>
    [Space(20)]
    [Tooltip("Called every frame that the button's LookCounter changes. Useful for animating look progress")]
    public UnityFloatEvent OnValueChanged;

    private bool hasValue;
    private float precalculatedValue;
    /// <summary>
    /// While hasValue is false the getter recomputes from t through GetValue, and LateUpdate resets
    /// it to false each frame.
    /// </summary>
    [HideInInspector]
    public float Value
    {
        get
        {
            if (!hasValue)
            {
                precalculatedValue = GetValue();
            }
            return precalculatedValue;
        }
    }

    /// <summary>
    /// Elapsed time in periods, not seconds; it is never reset or wrapped here, and the shapes take
    /// its fractional part.
    /// </summary>
    private float t;
    public void Update()
    {
        // A disabled oscillator neither advances t nor raises its event, so it resumes from the
        // same phase when re-enabled.
        if (Enabled == false)
        {
            return;
        }
        // Dividing by Period converts seconds to cycles: with Period 2, a 0.5 s frame adds 0.25, a
        // quarter cycle.
        t += Time.deltaTime / Period;
        OnValueChanged?.Invoke(Value);

    }
    public void LateUpdate()
    {
        if (Enabled == false)
        {
            return;
        }
        hasValue = false;
    }
    private float GetValue()
    {
        return GetValueAtT(t);
    }

    /// <summary>
    /// Time is in periods (InnerOscillatorTest divides seconds by Period before calling). Most
    /// shapes split the phase time % 1 at 0.5: the first half rises from Min to Max and the second
    /// falls back. Mathf.Lerp clamps its third argument to 0..1.
    /// </summary>
    public float GetValueAtT(float time)
    {
        //returns value of function at time t (as in frame delta time), assuming current time in terms of period is 0
        switch (Shape)
        {
            case FunctionType.Sine:
                // Swings half of Max-Min about the centre, so the output stays within Min..Max.
                return (Range.Max - Range.Min) * 0.5f * Mathf.Sin(time * 2 * Mathf.PI) + (Range.Min + ((Range.Max - Range.Min) * 0.5f));
            // Sawtooth: ramps from Min to Max over the whole period, then jumps back to Min; phase
            // 0.25 lands a quarter of the way from Min.
            case FunctionType.Linear:
                return Mathf.Lerp(Range.Min, Range.Max, time % 1);
            // Eased shapes stretch each half-phase to 0..1 before easing; with phase 0.75 the
            // falling branch eases (0.75 - 0.5) * 2 = 0.5 and lerps from Max toward Min.
            case FunctionType.QuadraticIn:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticIn((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.QuadraticIn(((time % 1) - 0.5f) * 2f));
                }
            case FunctionType.QuadraticOut:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticOut((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.QuadraticOut(((time % 1) - 0.5f) * 2f));
                }
            case FunctionType.QuadraticInOut:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.QuadraticInOut((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.QuadraticInOut(((time % 1) - 0.5f) * 2f));
                }
            case FunctionType.CubicIn:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicIn((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.CubicIn(((time % 1) - 0.5f) * 2f));
                }
            case FunctionType.CubicOut:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicOut((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.CubicOut(((time % 1) - 0.5f) * 2f));
                }
            case FunctionType.CubicInOut:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, Ease.CubicInOut((time % 1) * 2f));
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, Ease.CubicInOut(((time % 1) - 0.5f) * 2f));
                }
            // Linear up, then linear down: phases 0.25 and 0.75 both give the midpoint of Range,
            // and phase 0.5 gives Max.
            case FunctionType.Triangle:
                if (time % 1 < 0.5f)
                {
                    return Mathf.Lerp(Range.Min, Range.Max, (time % 1) * 2);
                }
                else
                {
                    return Mathf.Lerp(Range.Max, Range.Min, ((time % 1) - 0.5f) * 2);
                }
            // Holds Min for the first half period and Max for the second, switching at phase 0.5
            // exactly.
            case FunctionType.Square:
                if (time % 1 < 0.5f)
                {
                    return Range.Min;
                }
                else
                {
                    return Range.Max;
                }
            // Ignores Range and phase, sampling Unity's Perlin noise along the raw time; the
            // values lie near 0..1 and do not repeat each period.
            case FunctionType.Perlin:
                return Mathf.PerlinNoise(time, 0);
            // An unlisted shape yields 0.
            default:
                return 0;
        }
    }
}
