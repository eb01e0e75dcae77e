// Stand-in for DOTween's DOTween and DOVirtual entry points: making sequences and delayed calls.
namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class DOVirtual
    {
        // As in DOTween, a delayed call ignores Time.timeScale unless told otherwise.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = new Sequence().AppendInterval(delay);
            s.onComplete = callback;
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }
    }
}
