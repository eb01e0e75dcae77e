// Stand-in for UnityEngine's AnimationCurve: keys of (time, value) evaluated by straight lines between them, held flat outside.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Vector2> keys = new List<Vector2>();

        public AnimationCurve() { }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var c = new AnimationCurve();
            c.keys.Add(new Vector2(timeStart, valueStart));
            c.keys.Add(new Vector2(timeEnd, valueEnd));
            return c;
        }

        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0f;
            if (time <= keys[0].x) return keys[0].y;
            for (int i = 1; i < keys.Count; i++)
            {
                Vector2 a = keys[i - 1], b = keys[i];
                if (time <= b.x)
                    return b.x > a.x ? a.y + (b.y - a.y) * (time - a.x) / (b.x - a.x) : b.y;
            }
            return keys[keys.Count - 1].y;
        }
    }
}
