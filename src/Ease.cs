/// <summary>
/// Easing curves, each mapping 0..1 onto 0..1.
/// </summary>
public static class Ease
{
    public static float QuadraticIn(float t)
    {
        return t * t;
    }

    public static float QuadraticOut(float t)
    {
        // Equals 1 - (1 - t)^2; for example, t = 0.5 gives 0.75.
        return t * (2f - t);
    }

    public static float QuadraticInOut(float t)
    {
        // Both halves give 0.5 at t = 0.5: 2·0.25 on the left and -1 + 3·0.5 on the right.
        return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
    }

    public static float CubicIn(float t)
    {
        return t * t * t;
    }

    public static float CubicOut(float t)
    {
        float u = t - 1f;
        return u * u * u + 1f;
    }

    public static float CubicInOut(float t)
    {
        // At t = 0.5 the second branch gives (-0.5)(-1)(-1) + 1 = 0.5, matching 4·0.125 from the
        // first branch.
        return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
    }
}
