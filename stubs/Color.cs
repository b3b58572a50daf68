// Stand-in for UnityEngine's Color and Gradient: an RGBA float colour, and a gradient that
// interpolates colour keys and alpha keys linearly by time.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Defines no operators, indexer or conversions, unlike Unity's Color, which supports +, -, *,
    /// / and ==, indexes its channels and converts to and from Vector4.
    /// </summary>
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        // Kept sorted by time.
        [SerializeField] private GradientColorKey[] colors;
        [SerializeField] private GradientAlphaKey[] alphas;

        public Gradient()
        {
            SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        }

        /// <summary>
        /// Takes any number of keys, unlike Unity's Gradient, which allows at most eight colour
        /// keys and eight alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            colors = colorKeys.OrderBy(k => k.time).ToArray();
            alphas = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colors.Length > 0)
            {
                int i = 0;
                while (i < colors.Length && colors[i].time <= time) i++;
                if (i == 0) c = colors[0].color;
                else if (i == colors.Length) c = colors[i - 1].color;
                else
                {
                    GradientColorKey k0 = colors[i - 1], k1 = colors[i];
                    c = Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            float alpha = 1f;
            if (alphas.Length > 0)
            {
                int i = 0;
                while (i < alphas.Length && alphas[i].time <= time) i++;
                if (i == 0) alpha = alphas[0].alpha;
                else if (i == alphas.Length) alpha = alphas[i - 1].alpha;
                else
                {
                    GradientAlphaKey k0 = alphas[i - 1], k1 = alphas[i];
                    alpha = Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            return new Color(c.r, c.g, c.b, alpha);
        }
    }
}
