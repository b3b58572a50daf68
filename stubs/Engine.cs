// Stand-in for the Unity player's inner loop: object registry, Awake/OnEnable/Start/Update/
// LateUpdate/OnDisable/OnDestroy messages, coroutines, deferred Destroy, Instantiate, scene loads,
// and the serializer that fills and copies a component's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Action> NextFrame = new List<Action>();
        internal static readonly List<WebFetch> Fetches = new List<WebFetch>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // While a scene (or an asset) is being built, Awake waits until the build is complete.
        internal static bool Building = true;
        internal static string PendingScene;

        internal static void Reset()
        {
            foreach (GameObject go in SceneObjects.ToArray()) DestroyNow(go);
            SceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            NextFrame.Clear();
            Fetches.Clear();
            Building = true;
            PendingScene = null;
        }

        internal static void Register(GameObject go) { SceneObjects.Add(go); }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!Building && mb.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        // Takes a built hierarchy out of the scene, so it is an asset that only Instantiate copies.
        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (GameObject member in Tree(go))
            {
                SceneObjects.Remove(member);
                foreach (Component c in member.components) if (c is MonoBehaviour mb) behaviours.Remove(mb);
            }
        }

        static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
            }
            return list;
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        // Runs Awake and OnEnable on every active object once a scene has been built.
        internal static void AwakeAll(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in new List<GameObject>(objects))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) Awaken(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Building) return;
            foreach (GameObject member in Tree(go))
            {
                foreach (Component c in member.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (nowActive && member.activeInHierarchy) Awaken(mb);
                    else if (!nowActive)
                    {
                        Disable(mb);
                        StopCoroutinesOf(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (Building || !mb.awoken) return;
            if (enabled) Awaken(mb);
            else Disable(mb);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo method = Message(mb.GetType(), name);
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, null);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake included, although Unity's documentation states that Awake cannot act as a
                // coroutine.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static Action Bind(MonoBehaviour mb, string name)
        {
            MethodInfo method = Message(mb.GetType(), name);
            return method == null || method.ReturnType != typeof(void) ? null : (Action)method.CreateDelegate(typeof(Action), mb);
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        // One frame: web transfers and queued callbacks, Start, Update, coroutines, LateUpdate,
        // then deferred destroys and a pending scene load.
        internal static void Step()
        {
            Time.Advance();
            foreach (WebFetch fetch in Fetches.ToArray()) fetch.Advance(Time.deltaTime);
            Fetches.RemoveAll(f => f.isDone);
            Action[] queued = NextFrame.ToArray();
            NextFrame.Clear();
            foreach (Action action in queued) Guard(action);
            Input.BeginFrame();
            Player.Hover();

            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (Runnable(mb) && !mb.started)
                {
                    mb.started = true;
                    mb.update = Bind(mb, "Update");
                    mb.lateUpdate = Bind(mb, "LateUpdate");
                    Call(mb, "Start");
                }
            }
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.update != null && mb.started && Runnable(mb)) Guard(mb.update);
            }
            RunCoroutines();
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.lateUpdate != null && mb.started && Runnable(mb)) Guard(mb.lateUpdate);
            }
            EndOfFrame();
            Input.EndFrame();
        }

        static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
            behaviours.RemoveAll(b => b.destroyed);
            if (PendingScene != null)
            {
                string scene = PendingScene;
                PendingScene = null;
                SceneManagement.SceneManager.Load(scene);
            }
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.Clear();
            toDestroy.Clear();
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            co.waitingOn = null;
            while (true)
            {
                if (co.stopped || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine child)
                {
                    if (child.done) continue;
                    child.waiters.Add(co);
                }
                else if (yielded is WWW www && www.isDone)
                {
                    continue;
                }
                else if (yielded is WaitForSeconds wait)
                {
                    co.resumeTime = Time.timeExact + wait.seconds;
                }
                co.waitingOn = yielded;
                co.yieldFrame = Time.frameCount;
                return;
            }
        }

        // A coroutine that runs to its end resumes the coroutines that yielded it.
        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine waiter in co.waiters.ToArray())
            {
                if (!waiter.done && waiter.waitingOn == co) Resume(waiter);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case Coroutine _: return false;
                case WaitForSeconds _: return Time.timeExact >= co.resumeTime;
                case WWW www: return www.isDone;
                // Every yield value not named above, null included, waits for the coroutine pass
                // of a later frame. Unity resumes WaitForEndOfFrame at the end of the same frame
                // and WaitForFixedUpdate after the physics step, but this switch does not tell
                // them apart.
                default: return Time.frameCount > co.yieldFrame;
            }
        }

        static void RunCoroutines()
        {
            int count = coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine co = coroutines[i];
                if (co.done) continue;
                if (co.stopped || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (Ready(co)) Resume(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.stopped = true;
        }

        // ---- Destroy and Instantiate ----

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || toDestroy.Contains(obj)) return;
            toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                SceneObjects.Remove(go);
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Component component)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                if (component is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                    StopCoroutinesOf(mb);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static Object Instantiate(Object original)
        {
            if (original is Material material) return new Material(material) { name = original.name + "(Clone)" };
            // Only a Material or a GameObject can be copied in this stub. Any other Object, a
            // component included, fails this cast. Unity's Instantiate also accepts a component:
            // it copies that component's whole GameObject and returns the matching component of
            // the copy.
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool wasBuilding = Building;
            Building = true;
            GameObject root = CloneTree(source, null, map, pairs);
            foreach ((Component from, Component to) in pairs) Serializer.Copy(from, to, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            Building = wasBuilding;
            if (!Building) AwakeAll(Tree(root));
            return root;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            if (parent != null) copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source.transform, copy.transform));
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
                pairs.Add((c, clone));
                Added(clone);
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map, pairs);
            copy.SetActive(source.activeSelf);
            return copy;
        }
    }

    // Unity's serializer as the scripts lean on it: public and [SerializeField] fields of
    // serializable types; plain [Serializable] classes are built (Fill) and copied (Copy) whole.
    internal static class Serializer
    {
        /// <summary>
        /// Nesting of plain serializable classes is cut short here. Fill leaves objects deeper than
        /// level 7 unfilled, and CopyValue gives null from level 7. Unity's serializer instead
        /// stops at a depth limit of 10.
        /// </summary>
        const int MaxDepth = 7;

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (Serializable(f.FieldType)) yield return f;
                }
            }
        }

        static bool PlainClass(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool Serializable(Type t)
        {
            // Here every value type counts as serializable, and the array and List tests also
            // accept arrays of arrays or lists of arrays. Unity serializes only its built-in value
            // types and structs marked [Serializable], and it never serializes nested arrays or
            // nested lists.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || PlainClass(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
        }

        internal static void Fill(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) value = string.Empty;
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && !t.IsAbstract) value = Activator.CreateInstance(t);
                    else if (PlainClass(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        value = Activator.CreateInstance(t, true);
                        Fill(value, depth + 1);
                    }
                    f.SetValue(target, value);
                }
                else if (PlainClass(t) && !(value is Object))
                {
                    Fill(value, depth + 1);
                }
            }
        }

        internal static void Copy(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            Type t = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            // Listeners added at run time are not serialized, so a copied event starts empty.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(t, true);
            if (depth >= MaxDepth) return null;
            object result = RuntimeHelpers.GetUninitializedObject(t);
            Copy(value, result, map, depth + 1);
            return result;
        }
    }
}
