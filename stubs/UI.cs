// Stand-in for UGUI, TextMeshPro, UnityEvent and the EventSystem: the widgets keep their values, a
// button click and a slider change call their persistent listeners, and the pointer is over UI when
// it lies on a shown button. Canvases are screen-space overlays: a canvas covers the screen and its
// children are placed in pixels from its centre.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The rect and camera are ignored, the point is always taken from the screen centre
            // and true is returned; Unity measures from the given rect's pivot and returns false
            // when the point misses the rect's plane.
            localPoint = screenPoint - new Vector2(Screen.width / 2f, Screen.height / 2f);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
    }

    public class Slider : Behaviour
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged = new();
        public float value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                // Nothing clamps the value here, unlike Unity's Slider, which keeps it within its
                // range (0 to 1 by default) before notifying listeners.
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    // Listeners set in the scene or prefab: an object and a method name, so Instantiate points them at the copy.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new();

        protected void InvokeCalls(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.Where(c => c.target != null))
                call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(call.target, args);
        }
    }

    [Serializable] public class UnityEvent : UnityEventBase { public void Invoke() => InvokeCalls(null); }
    [Serializable] public class UnityEvent<T0> : UnityEventBase { public void Invoke(T0 arg0) => InvokeCalls(new object[] { arg0 }); }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call);
        private static void Add(UnityEventBase unityEvent, Delegate call) =>
            unityEvent.m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.UI;

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        private void OnEnable() => current = this;

        public bool IsPointerOverGameObject()
        {
            Vector2 pointer = Input.mousePosition;
            return FindObjectsByType<Button>(FindObjectsSortMode.None).Any(b =>
            {
                Canvas canvas = b.GetComponentInParent<Canvas>();
                if (!b.enabled || canvas == null || !canvas.enabled || b.transform is not RectTransform rect) return false;
                Vector2 offset = pointer - (Vector2)canvas.transform.InverseTransformPoint(rect.position) - new Vector2(Screen.width / 2f, Screen.height / 2f);
                return MathF.Abs(offset.x) <= rect.sizeDelta.x / 2f && MathF.Abs(offset.y) <= rect.sizeDelta.y / 2f;
            });
        }
    }
}

namespace UnityEngine.UIElements
{
    internal static class NamespaceOnly { }
}
