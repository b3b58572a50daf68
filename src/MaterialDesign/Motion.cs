/*
 * Supplies durations and easing curves for UI motion. The static type field picks which duration
 * table Durations returns, so set it before reading. Each table is filled once on first use and
 * then reused. Ease maps an easing name to the control points of a cubic Bezier that runs from
 * (0,0) to (1,1). CubicEase then turns linear progress into eased progress by searching that
 * curve.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MaterialDesign
{
    public enum DeviceType
    {
        Phone,
        Tablet,
        Desktop
    }

    public class Motion
    {
        /// <summary>
        /// Shared by every caller; changing it switches which table later reads of Durations
        /// return.
        /// </summary>
        public static DeviceType type = DeviceType.Phone;

        private static Dictionary<Duration, float> durationsPhone;
        private static Dictionary<Duration, float> durationsTablet;

        /// <summary>
        /// Each table is built on first use. Tablet values are 1.3 times phone, e.g. 300 ms becomes
        /// 390 ms. Desktop uses the phone table.
        /// </summary>
        public static Dictionary<Duration, float> Durations
        {
            get
            {
                if (type.Equals(DeviceType.Phone) || type.Equals(DeviceType.Desktop))
                {
                    if (durationsPhone == null)
                    {
                        durationsPhone = new Dictionary<Duration, float>();
                        durationsPhone.Add(Duration.Standard, 300 * 0.001f);
                        durationsPhone.Add(Duration.Complex, 375 * 0.001f);
                        durationsPhone.Add(Duration.Enter, 225 * 0.001f);
                        durationsPhone.Add(Duration.Leave, 195 * 0.001f);
                        return durationsPhone;
                    }
                    else return durationsPhone;
                }
                else if (type.Equals(DeviceType.Tablet))
                {
                    if (durationsTablet == null)
                    {
                        durationsTablet = new Dictionary<Duration, float>();
                        durationsTablet.Add(Duration.Standard, 390 * 0.001f);
                        durationsTablet.Add(Duration.Complex, 487.5f * 0.001f);
                        durationsTablet.Add(Duration.Enter, 292.5f * 0.001f);
                        durationsTablet.Add(Duration.Leave, 253.5f * 0.001f);
                        return durationsTablet;
                    }
                    else return durationsTablet;
                }
                // Reached only for a type value outside the three named ones; it returns whatever
                // the phone field currently holds.
                return durationsPhone;
            }
        }

        /// <summary>
        /// For each curve the first control point is (a, b) and the second is (c, d); None passes t
        /// through unchanged and an unrecognized value gives 0.
        /// </summary>
        public static float Ease(Easing type, float t)
        {
            switch (type)
            {
                case Easing.Standard:
                    return CubicEase(0.5f, 0, 0.2f, 1, t);
                case Easing.Deceleration:
                    return CubicEase(0f, 0, 0.2f, 1, t);
                case Easing.Acceleration:
                    return CubicEase(0.5f, 0, 1, 1, t);
                case Easing.Sharp:
                    return CubicEase(0.4f, 0, 0.6f, 1, t);
                case Easing.None:
                    return t;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Binary search on the Bezier parameter. It starts at 0.5 and halves the step each pass,
        /// moving down when the curve's x overshoots t and up otherwise; after 15 passes the step
        /// is 0.5/2^15, about 0.000015. For Standard and t = 0.5, x(0.5) = 0.1875 + 0.075 + 0.125 =
        /// 0.3875, which is below 0.5, so time moves up to 0.75. The y at the found parameter is
        /// the eased value.
        /// </summary>
        private static float CubicEase(float a, float b, float c, float d, float t)
        {
            float time = 0.5f;

            float delta = 0.5f;
            for (int i = 0; i < 15; i++)
            {
                float test = cubicBezier_x(a, c, time);
                if (test > t)
                {
                    delta = Mathf.Abs(delta * 0.5f) * -1;
                    time += delta;
                }
                else
                {
                    delta = Mathf.Abs(delta * 0.5f);
                    time += delta;
                }
            }

            return cubicBezier_y(b, d, time);
        }

        /// <summary>
        /// The x coordinate with endpoints fixed at 0 and 1; the search relies on it rising with t,
        /// which holds when a and c lie between 0 and 1.
        /// </summary>
        private static float cubicBezier_x(float a, float c, float t)
        {
            return 3 * t * a * (1f - t) * (1f - t) + 3 * t * t * c * (1 - t) + t * t * t;
        }

        private static float cubicBezier_y(float b, float d, float t)
        {
            return 3 * t * b * (1f - t) * (1f - t) + 3 * t * t * d * (1 - t) + t * t * t;
        }
    }

    
}
