// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and scene
// loading (UnityEngine.SceneManagement), for the members the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>Its alpha, which CrossFadeAlpha tweens in game time.</summary>
    public class CanvasRenderer
    {
        readonly Graphic graphic;
        internal CanvasRenderer(Graphic graphic) { this.graphic = graphic; }
        public void SetAlpha(float value) { graphic.alpha = value; }
        public float GetAlpha() => graphic.alpha;
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        internal float alpha = 1;
        public CanvasRenderer canvasRenderer => new CanvasRenderer(this);
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var r = canvasRenderer;
            float from = r.GetAlpha(), t = 0;
            if (duration <= 0) { r.SetAlpha(alpha); return; }
            Engine.AddTween(() =>
            {
                t += Time.deltaTime;
                r.SetAlpha(Mathf.Lerp(from, alpha, t / duration));
                return t >= duration;
            });
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>A horizontal scroll view under the finger: a drag moves its content one unit a pixel
    /// while it is enabled. onBeginDrag and onEndDrag stand in for the scene's EventTrigger
    /// entries on the same object.</summary>
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public UnityEvent onBeginDrag = new UnityEvent(), onEndDrag = new UnityEvent();
        float lastX;
        bool dragging;

        internal void Pointer()
        {
            float x = Input.mousePosition.x;
            if (Input.GetMouseButtonDown(0)) lastX = x;
            else if (Input.GetMouseButton(0) && x != lastX)
            {
                if (!dragging) { dragging = true; onBeginDrag.Invoke(); }
                if (enabled) content.anchoredPosition += Vector2.right * (x - lastX);
                lastX = x;
            }
            else if (Input.GetMouseButtonUp(0) && dragging) { dragging = false; onEndDrag.Invoke(); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}
