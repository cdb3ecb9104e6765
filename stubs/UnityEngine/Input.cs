// Stands in for the Unity engine: input, physics queries and the immediate-mode GUI (no device, no physics world, no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        F2 = 283,
        Mouse0 = 323
    }

    // No keyboard or mouse here: a key (Mouse0: the mouse button or a touch, let go) is down only in the frame after
    // the host pressed it (PlayerLoop.PressKey) and the pointer rests at the origin.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Pressed_ = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Pressed_.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Pressed_.Contains(key);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Pressed_.Contains(KeyCode.Mouse0 + button);
        }
    }

    public struct Ray
    {
        Vector3 origin_;
        Vector3 direction_;

        public Ray(Vector3 origin, Vector3 direction)
        {
            origin_ = origin;
            direction_ = direction.normalized;
        }

        public Vector3 origin
        {
            get { return origin_; }
        }

        public Vector3 direction
        {
            get { return direction_; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }

        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; }

        public Collider()
        {
            enabled = true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        public BoxCollider()
        {
            size = Vector3.one;
        }
    }

    // There is no physics world: a ray hits only the model the host pointed at (PlayerLoop.PointAt), once.
    public static class Physics
    {
        internal static GameObject Pointed_;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default(RaycastHit);
            GameObject pointed = Pointed_;
            Pointed_ = null;
            if (pointed == null || (!pointed.IsAsset_ && !pointed.activeInHierarchy))
            {
                return false;
            }
            hitInfo.collider = pointed.GetComponent<Collider>() ?? pointed.AddComponent<Collider>();
            return true;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    // Nothing is drawn. A button or toggle answers a press that the host queued with PlayerLoop.PressGui(text).
    public static class GUI
    {
        public static bool changed { get; set; }
    }

    public static class GUILayout
    {
        internal static readonly List<string> Pressed_ = new List<string>();

        static bool TakePress(string text)
        {
            return Pressed_.Remove(text ?? "");
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static bool Button(string text)
        {
            if (TakePress(text))
            {
                GUI.changed = true;
                return true;
            }
            return false;
        }

        public static bool Toggle(bool value, string text)
        {
            if (TakePress(text))
            {
                GUI.changed = true;
                return !value;
            }
            return value;
        }
    }
}
