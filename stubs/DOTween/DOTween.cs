// Stand-in for DOTween (DG.Tweening): linear tweens moved each frame by a runner object kept across scene loads.
using System.Collections.Generic;
using UnityEngine;
namespace DG.Tweening
{
    public class Tween
    {
        internal Object target;
        internal bool hasTarget, isIndependentUpdate;
        internal float duration, elapsed;
        internal System.Action<float> apply;
        // One frame; false once finished or when its target was destroyed.
        internal bool Step()
        {
            if (hasTarget && target == null) return false;
            elapsed += isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            // Progress is linear here, while DOTween's default ease is OutQuad, so stub motion
            // runs at even speed where the library starts fast and slows down.
            float t = duration > 0 ? Mathf.Min(elapsed / duration, 1f) : 1f;
            apply(t);
            return t < 1f;
        }
    }
    public class Tweener : Tween { }
    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
    }
    public static class DOTween
    {
        public static Tweener To(System.Func<float> getter, System.Action<float> setter, float endValue, float duration)
        {
            float a = getter();
            return TweenRunner.Add(null, duration, t => setter(Lerp(a, endValue, t)));
        }
        // t == 1 gives the end value exactly.
        internal static float Lerp(float a, float b, float t) => t >= 1f ? b : a + (b - a) * t;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => t >= 1f ? b : a + (b - a) * t;
    }
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float a = target.alpha;
            return TweenRunner.Add(target, duration, t => target.alpha = DOTween.Lerp(a, endValue, t));
        }
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = target.position;
            return TweenRunner.Add(target, duration, t => target.position = DOTween.Lerp(a, endValue, t));
        }
        // Each angle turns the short way, as DOTween's default rotate mode does.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = target.rotation.eulerAngles;
            Vector3 b = a + new Vector3(Turn(a.x, endValue.x), Turn(a.y, endValue.y), Turn(a.z, endValue.z));
            return TweenRunner.Add(target, duration, t => target.rotation = Quaternion.Euler(t >= 1f ? endValue : DOTween.Lerp(a, b, t)));
        }
        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            float a = target.fieldOfView;
            return TweenRunner.Add(target, duration, t => target.fieldOfView = DOTween.Lerp(a, endValue, t));
        }
        static float Turn(float from, float to) => ((to - from) % 360f + 540f) % 360f - 180f;
    }
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tween> tweens = new List<Tween>();
        internal static Tweener Add(Object target, float duration, System.Action<float> apply)
        {
            // Made again after Engine.Reset destroyed it; its tweens went with it.
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            var tween = new Tweener { target = target, hasTarget = (object)target != null, duration = duration, apply = apply };
            runner.tweens.Add(tween);
            return tween;
        }
        void Update()
        {
            foreach (var tween in tweens.ToArray())
                if (!tween.Step()) tweens.Remove(tween);
        }
    }
}
