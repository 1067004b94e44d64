// Stand-in for the Unity engine's object lifecycle (UnityEngine): the registry of GameObjects, AddComponent with
// RequireComponent, Awake/OnEnable/OnDisable/OnDestroy, Destroy, messages found by reflection, the serializer's
// filling of null serializable fields and Instantiate's cloning of a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are what Unity's serializer reads

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly List<GameObject> All = new List<GameObject>();
        private static readonly List<Object> PendingDestroy = new List<Object>();

        internal static void Register(GameObject g) => All.Add(g);
        internal static IEnumerable<GameObject> SceneObjects() => All.Where(g => !g._destroyed && !g.Root._isAsset).ToArray();

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type {type}");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = go;
            go._components.Add(c);
            Serialization.FillNulls(c);
            if (go.activeInHierarchy) Awaken(c);
            return c;
        }

        private static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go._transform;
            if (old.GetType() == type) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t._go = go;
            t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
            t._parent = old._parent;
            t._children.AddRange(old._children);
            foreach (Transform child in t._children) child._parent = t;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            go._components[0] = t;
            go._transform = t;
            old._destroyed = true;
            Serialization.FillNulls(t);
            return t;
        }

        // Awake once, then OnEnable when enabled (as Unity does when a component becomes active).
        internal static void Awaken(Component c)
        {
            if (c._destroyed || !c._go.activeInHierarchy) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Send(c, "Awake");
            }
            if (c is Behaviour b && b._enabled && !b._enableSent && !b._destroyed && b._go.activeInHierarchy)
            {
                b._enableSent = true;
                Messages.Send(b, "OnEnable");
            }
        }

        internal static void Disable(Component c, bool deactivated)
        {
            if (deactivated && c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c is Behaviour b && b._enableSent)
            {
                b._enableSent = false;
                Messages.Send(b, "OnDisable");
            }
        }

        // Runs a change of active state or parent and sends the activation messages it causes.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var before = root.Subtree().Select(g => (g, g.activeInHierarchy)).ToList();
            change();
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in g._components.ToArray())
                    if (now) Awaken(c); else Disable(c, true);
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (!immediate && EngineHost.InFrame)
            {
                if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
                return;
            }
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj._destroyed = true;
        }

        internal static void FlushDestroy()
        {
            while (PendingDestroy.Count > 0)
            {
                Object o = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                Destroy(o, true);
            }
        }

        private static void DestroyComponent(Component c)
        {
            Disable(c, true);
            if (c._awoken) Messages.Send(c, "OnDestroy");
            c._destroyed = true;
            c._go._components.Remove(c);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var tree = go.Subtree().ToList();
            if (go.activeInHierarchy)
                foreach (GameObject g in tree) foreach (Component c in g._components.ToArray()) Disable(c, true);
            foreach (GameObject g in tree)
                foreach (Component c in g._components.ToArray())
                {
                    if (c._awoken && !c._destroyed) Messages.Send(c, "OnDestroy");
                    c._destroyed = true;
                }
            go._transform._parent?._children.Remove(go._transform);
            go._transform._parent = null;
            foreach (GameObject g in tree)
            {
                g._destroyed = true;
                All.Remove(g);
            }
        }

        internal static void Reset()
        {
            PendingDestroy.Clear();
            foreach (GameObject g in All.Where(g => g._transform._parent == null).ToArray())
                if (!g._destroyed) DestroyGameObject(g);
            All.Clear();
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo Find(Type type, string name)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(Flags).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) break;
                }
                return Cache[(type, name)] = m;
            }
        }

        internal static void Send(object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            SynchronizationContext previous = SynchronizationContext.Current;
            if (previous != EngineHost.MainContext) SynchronizationContext.SetSynchronizationContext(EngineHost.MainContext);
            try
            {
                int n = m.GetParameters().Length;
                if (n > args.Length) return;
                object result = m.Invoke(target, n == 0 ? null : args.Take(n).ToArray());
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            finally
            {
                if (previous != EngineHost.MainContext) SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }

    internal static class Serialization
    {
        private static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        private static bool IsPlainSerializable(Type t)
            => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // As Unity's serializer: null serialized fields of serializable types get empty instances.
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (IsPlainSerializable(ft))
                    {
                        value = Activator.CreateInstance(ft, true);
                        FillNulls(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
        }

        internal static bool IsDeepCopied(Type t)
            => t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0
               && t.Assembly != typeof(object).Assembly && t != typeof(string);
    }

    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?._go;
            if (source == null)
            {
                var copy = (Object)MemberwiseCloneMethod.Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject clone = Shell(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            Transform ct = clone._transform, st = source._transform;
            if (parent != null)
            {
                ct._parent = parent;
                parent._children.Add(ct);
                if (worldPositionStays && position == null) { ct.position = st.position; ct.rotation = st.rotation; }
            }
            else if (position == null) { ct._localPosition = st.position; ct._localRotation = st.rotation; }
            if (position != null) { ct.position = position.Value; ct.rotation = rotation.Value; }
            List<GameObject> tree = clone.Subtree().ToList();
            foreach (GameObject g in tree) Lifecycle.Register(g);
            foreach (var (_, dst) in pairs) Serialization.FillNulls(dst);
            foreach (GameObject g in tree)
                foreach (Component c in g._components.ToArray()) Lifecycle.Awaken(c);
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject Shell(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, false, src._transform.GetType()) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf };
            map[src] = g;
            map[src._transform] = g._transform;
            pairs.Add((src._transform, g._transform));
            foreach (Component c in src._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = g;
                g._components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src._transform._children)
            {
                GameObject cg = Shell(child._go, map, pairs);
                cg._transform._parent = g._transform;
                g._transform._children.Add(cg._transform);
            }
            return g;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            if (src is Transform st && dst is Transform dt)
            {
                dt._localPosition = st._localPosition; dt._localRotation = st._localRotation; dt._localScale = st._localScale;
            }
            if (src is Behaviour sb && dst is Behaviour db) db._enabled = sb._enabled;
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map, visited));
        }

        // As the serializer: the engine's own state, and public or [SerializeField] fields of scripts; never readonly,
        // [NonSerialized] or delegate fields.
        private static bool Serialized(FieldInfo f)
            => !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
               && (f.DeclaringType.Assembly == typeof(Object).Assembly
                   || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)));

        private static object CloneValue(object v, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object m) ? m : o;
                case string _: return v;
                case Delegate _: return v;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (visited.TryGetValue(v, out object seen)) return seen;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                visited[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, visited), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                visited[v] = copy;
                foreach (object item in (IList)v) copy.Add(CloneValue(item, map, visited));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                visited[v] = copy;
                foreach (DictionaryEntry e in (IDictionary)v) copy[CloneValue(e.Key, map, visited)] = CloneValue(e.Value, map, visited);
                return copy;
            }
            if (Serialization.IsDeepCopied(t))
            {
                object copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                visited[v] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(Flags))
                        if (Serialized(f)) f.SetValue(copy, CloneValue(f.GetValue(v), map, visited));
                return copy;
            }
            return v;
        }
    }
}
