// Stand-in for the Unity player as a person uses it: loads a scene, then runs frames at a fixed
// simulated step on typed commands (wait, click, type, key, turn, touch, gyro, look, show,
// inspect, quit). Time only moves in wait and look, so a run is repeatable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class Player
    {
        static string gazeName;
        static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        // Empties the engine: objects, scenes, assets, loaded bundles, clock, input, screen and store.
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Clear();
            Resources.Clear();
            AssetBundle.Loaded.Clear();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            XRSettings.Reset();
            InputTracking.HeadRotation = Quaternion.identity;
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            UnityPurchasing.ApprovePurchases = false;
            UnityPurchasing.Confirmed.Clear();
            gazeName = null;
        }

        public static void Start(string scene) { SceneManager.Load(scene); }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.step);
            for (int i = 0; i < frames; i++) Engine.Step();
        }

        // The gaze pointer calls the hover handlers of the object it rests on, once a frame.
        internal static void Hover()
        {
            if (gazeName == null) return;
            GameObject target = Find(gazeName, true);
            if (target == null) return;
            foreach (Component c in target.components.ToArray())
            {
                if (c.GetType().GetInterface("IGvrPointerHoverHandler") == null || !((Behaviour)c).enabled) continue;
                try { c.GetType().GetMethod("OnGvrPointerHover").Invoke(c, new object[] { new PointerEventData(null) }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                string result = Execute(line);
                if (result.Length > 0) output.WriteLine(result);
            }
        }

        // Runs one command; returns what it shows (empty for most).
        public static string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : string.Empty;
            string name = words.Length > 1 ? words[1] : string.Empty;
            string[] numbers = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
            try
            {
                switch (verb)
                {
                    case "wait":
                        Wait(float.Parse(name, invariant));
                        return string.Empty;
                    case "click":
                        return Click(name);
                    case "type":
                        GameObject field = Find(name, true);
                        if (field == null || field.GetComponent<InputField>() == null) return "no input field named " + name;
                        field.GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                        return string.Empty;
                    case "key":
                        Input.PendingKeys.Add((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
                        return string.Empty;
                    case "turn":
                        Input.deviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), name, true);
                        return string.Empty;
                    case "touch":
                        var phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), name, true);
                        Input.PendingTouch = new Touch { phase = phase, position = new Vector2(float.Parse(numbers[1], invariant), float.Parse(numbers[2], invariant)) };
                        return string.Empty;
                    case "gyro":
                        InputTracking.HeadRotation = Quaternion.Euler(float.Parse(numbers[0], invariant), float.Parse(numbers[1], invariant), float.Parse(numbers[2], invariant));
                        return string.Empty;
                    case "look":
                        gazeName = name;
                        Wait(float.Parse(numbers[1], invariant));
                        gazeName = null;
                        return string.Empty;
                    case "show":
                        return Show();
                    case "inspect":
                        return Inspect(line.Trim().Substring(verb.Length).Trim());
                    default:
                        return "unknown command: " + verb;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                return "can't read command: " + line;
            }
        }

        /// <summary>
        /// Unlike Unity's GameObject.Find, which returns only active objects, this falls back to
        /// the first inactive object with the name when activeOnly is false, and an active match
        /// always wins over an earlier inactive one.
        /// </summary>
        static GameObject Find(string name, bool activeOnly)
        {
            GameObject inactive = null;
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go.name != name) continue;
                if (go.activeInHierarchy) return go;
                if (inactive == null) inactive = go;
            }
            return activeOnly ? null : inactive;
        }

        // Seen: active, with no CanvasGroup or CanvasRenderer at alpha 0 on it or above it.
        static bool Visible(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                CanvasRenderer renderer = t.GetComponent<CanvasRenderer>();
                if ((group != null && group.alpha <= 0) || (renderer != null && renderer.GetAlpha() <= 0)) return false;
            }
            return true;
        }

        /// <summary>
        /// No raycast is made, so a button covered by another element is still clicked, whereas
        /// Unity's event system sends the click to the topmost raycast target; and a button at
        /// alpha 0 is refused here, though Unity still lets it take the click while its CanvasGroup
        /// blocks raycasts.
        /// </summary>
        static string Click(string name)
        {
            GameObject go = Find(name, true);
            Button button = go == null ? null : go.GetComponent<Button>();
            if (button == null) return "no active button named " + name;
            if (!button.interactable || !Visible(go)) return name + " can't be clicked now";
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return name + " can't be clicked now";
            }
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            return string.Empty;
        }

        static IEnumerable<GameObject> Hierarchy(Transform t)
        {
            yield return t.gameObject;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (GameObject go in Hierarchy(child)) yield return go;
            }
        }

        static string Show()
        {
            var text = new StringBuilder();
            text.Append("scene " + SceneManager.GetActiveScene().name + " | " + Screen.orientation + " " + Screen.width + "x" + Screen.height);
            text.Append(" | XR " + (XRSettings.loadedDeviceName.Length > 0 ? XRSettings.loadedDeviceName + " " : string.Empty) + (XRSettings.enabled ? "on" : "off"));
            foreach (GameObject root in Engine.SceneObjects.Where(g => g.transform.parent == null).ToArray())
            {
                foreach (GameObject go in Hierarchy(root.transform))
                {
                    if (!Visible(go)) continue;
                    foreach (Component c in go.components)
                    {
                        if (c is Text label && label.text.Length > 0) text.Append("\nText " + go.name + ": \"" + label.text + "\"");
                        else if (c is InputField input) text.Append("\nInputField " + go.name + ": \"" + input.text + "\"");
                        else if (c is Button button) text.Append("\nButton " + go.name + (button.interactable ? string.Empty : " (not interactable)"));
                        else if (c is Image image && image.fillAmount > 0 && image.color.a > 0)
                        {
                            text.Append("\nImage " + go.name);
                            if (image.fillAmount < 1) text.Append(" fill " + Math.Round(image.fillAmount * 100) + "%");
                            if (image.color.a < 1) text.Append(" alpha " + image.color.a.ToString("0.00", invariant));
                        }
                    }
                }
            }
            return text.ToString();
        }

        static readonly string[] hiddenProperties = { "name", "gameObject", "transform", "rectTransform", "material", "mesh", "tag" };

        /// <summary>
        /// Unlike Unity's inspector, which lists serialized fields only, this also lists public
        /// properties declared on types in the same assembly as Object, and it labels an m_ field
        /// with the prefix dropped and the next letter lowered, so m_Enabled shows as enabled.
        /// </summary>
        static string Inspect(string name)
        {
            GameObject go = Find(name, false);
            if (go == null) return "no object named " + name;
            Transform t = go.transform;
            var text = new StringBuilder(go.name + (go.activeInHierarchy ? " (active)" : " (inactive)") + " layer " + go.layer + " tag " + go.tag);
            text.Append("\n  Transform position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale);
            foreach (Component c in go.components)
            {
                if (c.GetType() == typeof(Transform)) continue;
                text.Append("\n  " + c.GetType().Name);
                var shown = new HashSet<string>();
                for (Type type = c.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        string label = f.Name.StartsWith("m_") ? char.ToLowerInvariant(f.Name[2]) + f.Name.Substring(3) : f.Name;
                        if (shown.Add(label)) text.Append("\n    " + label + " = " + Format(f.GetValue(c), 0));
                    }
                    if (type.Assembly != typeof(Object).Assembly) continue;
                    foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (p.GetIndexParameters().Length > 0 || hiddenProperties.Contains(p.Name) || p.PropertyType.IsNested) continue;
                        if (shown.Add(p.Name)) text.Append("\n    " + p.Name + " = " + Format(p.GetValue(c), 0));
                    }
                }
            }
            return text.ToString();
        }

        static string Format(object value, int depth)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "\"" + (depth > 0 && s.Length > 40 ? s.Substring(0, 40) + "..." : s) + "\"";
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString("0.###", invariant);
                case double d: return d.ToString("0.###", invariant);
                case Quaternion q: return q.eulerAngles.ToString();
                case Object o: return o == null ? "null" : o.ToString();
                case IDictionary dictionary:
                    return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => k + ": " + Format(dictionary[k], depth + 1))) + "}";
                case IList list:
                    IEnumerable<string> items = list.Cast<object>().Take(8).Select(item => Format(item, depth + 1));
                    return "[" + string.Join(", ", items) + (list.Count > 8 ? ", ... (" + list.Count + ")" : string.Empty) + "]";
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is Events.UnityEventBase || type.Assembly == typeof(Object).Assembly) return Convert.ToString(value, invariant);
            if (depth > 0) return type.Name;
            IEnumerable<string> fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Format(f.GetValue(value), depth + 1));
            return type.Name + " {" + string.Join(", ", fields) + "}";
        }
    }
}
