// Stand-in for the game engine's Instantiate: clones a GameObject with its children. Each component
// of the clone is a new instance with its public and [SerializeField] fields copied; references to
// objects inside the cloned hierarchy point to the clone's counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Returns the counterpart of the object passed in, so cloning a component yields the cloned
    /// component.
    /// </summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);

            if (parent != null)
            {
                copy.transform.SetParentOnly(parent);
            }
            else
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            Engine.WakeClone(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, map).transform.SetParentOnly(to);
            // Behaviours join the player loop in the same order as the original's.
            foreach (Component c in copy.components)
                if (c is MonoBehaviour b) Engine.Register(b);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object counterpart) ? counterpart : o;
                case UnityEvent e:
                    UnityEvent copy = (UnityEvent)Activator.CreateInstance(e.GetType());
                    foreach (UnityAction a in e.listeners)
                        copy.listeners.Add(a.Target is Object target && map.TryGetValue(target, out Object t)
                            ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), t, a.Method)
                            : a);
                    return copy;
                case Array array:
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < newArray.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                // Any other value, such as a [Serializable] class object or a dictionary, is
                // shared with the original; Unity gives a clone its own copy of such serializable
                // objects and leaves fields of types it cannot serialize at their initial value.
                default:
                    return value;
            }
        }
    }
}
