// Stand-in for the Unity engine (not the engine): Instantiate's copy of a tree. Fields are copied as Unity's
// serializer would (public or [SerializeField] fields of the scripts, every field of the stand-in's own
// components), and references to objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const int MaxCopyDepth = 10;

        internal static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src == null)
            {
                Object copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<object, Object> pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);

            Transform rt = root.m_transform;
            if (parent == null)
            {
                rt.localPosition = src.m_transform.position;
                rt.localRotation = src.m_transform.rotation;
            }
            else
            {
                rt.m_parent = parent;
                parent.m_children.Add(rt);
            }
            if (!root.m_isAsset && root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, Object> map)
        {
            var go = new GameObject(src.name, src.m_transform.GetType());
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            Transform t = go.m_transform;
            t.localPosition = src.m_transform.localPosition;
            t.localRotation = src.m_transform.localRotation;
            t.localScale = src.m_transform.localScale;
            map[src] = go;
            map[src.m_transform] = t;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                if (copy is MonoBehaviour mb) s_behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in src.m_transform.m_children) CloneTree(child.m_gameObject, t, map);
            return go;
        }

        static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
        }

        static bool OwnType(Type t) { return t.Assembly == typeof(EngineHost).Assembly; }

        static void CopyFields(object src, object dst, Dictionary<object, Object> map, int depth)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !OwnType(t) && !f.IsDefined(typeof(SerializeField))) continue;
                    if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out object value)) f.SetValue(dst, value);
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            // Jagged arrays pass here because only the outer array's rank is checked, so an
            // int[][] field is copied; Unity does not serialize jagged arrays or other nested
            // containers, so it would not copy such a field.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // For the same reason a List<List<int>> or List<int[]> field is copied here, although
            // Unity does not serialize nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return OwnType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The copy of a serialized value; false when Unity would not serialize the field (it keeps its initial value).</summary>
        static bool TryCopy(object v, Type declared, Dictionary<object, Object> map, int depth, out object result)
        {
            result = null;
            if (typeof(Object).IsAssignableFrom(declared))
            {
                result = v != null && map.TryGetValue(v, out Object mapped) ? mapped : v;
                return true;
            }
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared.IsValueType)
            {
                result = v;
                return true;
            }
            // The copy follows the runtime type of the value, so a derived instance stays derived;
            // Unity's plain field serialization uses the declared field type and drops the derived
            // part.
            Type type = v?.GetType() ?? declared;
            if (!Serializable(type) || depth >= MaxCopyDepth) return false;
            // A null value stays null in the copy; Unity's serializer instead gives a null field
            // of a serializable class a new default instance.
            if (v == null) return true;
            if (type.IsArray)
            {
                var arr = (Array)v;
                Type elem = type.GetElementType();
                Array copy = Array.CreateInstance(elem, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopy(arr.GetValue(i), elem, map, depth + 1, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (v is IList list && type.IsGenericType)
            {
                Type elem = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(TryCopy(item, elem, map, depth + 1, out object e) ? e : null);
                result = copy;
                return true;
            }
            result = NewInstance(type);
            CopyFields(v, result, map, depth + 1);
            return true;
        }
    }
}
