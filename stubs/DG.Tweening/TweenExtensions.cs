// Stand-in for DOTween's settings and shortcut extension methods: SetUpdate, SetEase, SetLoops, SetLink, OnComplete,
// and the DOFade / DOKill shortcuts of the components the game fades.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // true: runs on unscaled time, so it keeps going while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        // The tween is killed when the GameObject is destroyed.
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            new Tweener(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new Tweener(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration);

        // Kills the tweens made on this target, without calling their OnComplete; returns how many.
        public static int DOKill(this Component target) => TweenRunner.KillTarget(target);
    }
}
