// Stand-in for DOTween (DG.Tweening): tweens from the value at their start to the end value, eased linearly,
// moving with the Unity stand-in's frames on an object kept across scene loads, as DOTween's own is.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration;
        internal Func<Action<float>> begin;
        internal Action complete;
        private Action<float> apply;
        private float elapsed;

        internal bool Step()
        {
            apply ??= begin();
            elapsed += Time.deltaTime;
            var t = Math.Min(1, elapsed / duration);
            apply(t);
            if (t < 1)
                return false;
            complete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new();
        private static DOTweenComponent runner;

        private class DOTweenComponent : MonoBehaviour
        {
            private void Awake() => DontDestroyOnLoad(gameObject);

            private void Update()
            {
                foreach (var tween in tweens.ToArray())
                    if (tween.Step())
                        tweens.Remove(tween);
            }

            private void OnDestroy()
            {
                tweens.Clear();
                runner = null;
            }
        }

        internal static Tween Add(float duration, Func<Action<float>> begin)
        {
            runner ??= new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            var tween = new Tween { duration = duration, begin = begin };
            tweens.Add(tween);
            return tween;
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Add(duration, () =>
            {
                var from = getter();
                // Progress grows in step with time, where DOTween by default eases with OutQuad.
                return t => setter(from + (endValue - from) * t);
            });

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.complete = action;
            return tween;
        }

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Add(duration, () =>
            {
                var from = target.localRotation;
                return t => target.localRotation = Quaternion.Lerp(from, Quaternion.Euler(endValue), t);
            });

        public static Tween DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            To(() => target.localPosition.z, z => target.localPosition.z = z, endValue, duration);

        public static Tween DOFade(this Image target, float endValue, float duration) =>
            To(() => target.color.a, a => target.color.a = a, endValue, duration);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, Action callback) => DOTween.Add(delay, () => t => { }).OnComplete(callback);
    }
}
