// Stand-in for the Unity engine (UnityEngine): Object.Instantiate. Copies a GameObject tree with its
// components' fields; references inside the copied tree point to the copies, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Instantiator
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, fails this cast in this stub, while Unity's Instantiate copies any
            // Object.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = rotation ?? source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, copies);
            }
            // A body's motion is not part of what Unity copies: clones start still.
            foreach (Rigidbody2D body in copies.Values.OfType<Rigidbody2D>())
            {
                body.velocity = Vector2.zero;
            }
            foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Awaken();
            }
            return copies[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.Attach(copy);
                if (componentCopy is MonoBehaviour behaviour)
                {
                    Engine.Register(behaviour);
                }
                copies[component] = componentCopy;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, copies).transform;
                childCopy.parent = copy.transform;
                childCopy.localPosition = child.localPosition;
                childCopy.localRotation = child.localRotation;
                childCopy.localScale = child.localScale;
            }
            return copy;
        }

        // The fields the component's own classes declare, not the engine's bookkeeping.
        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    Object mapped;
                    if (value is Object reference && copies.TryGetValue(reference, out mapped))
                    {
                        value = mapped;
                    }
                    // Every declared instance field is copied here, including unserialized private
                    // ones, and lists stay shared with the original; Unity copies only serialized
                    // fields and gives the clone its own lists and arrays.
                    field.SetValue(copy, value);
                }
            }
        }
    }
}
