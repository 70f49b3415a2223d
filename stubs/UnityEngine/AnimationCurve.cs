// Stand-in for the Unity engine: AnimationCurve and Keyframe, evaluated with cubic Hermite tangents as Unity does.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;


    }

    [Serializable]
    public class AnimationCurve
    {
        // The curve's keys, in time order (a serialized field, so hosts set it with JsonUtility as the inspector would).
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }



        // Before the first key and after the last the curve holds the end values (Unity's default Clamp wrap).
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) { return 0f; }
            Keyframe first = keys[0];
            Keyframe last = keys[keys.Length - 1];
            if (keys.Length == 1 || time <= first.time) { return first.value; }
            if (time >= last.time) { return last.value; }

            int i = 1;
            while (i < keys.Length - 1 && keys[i].time < time) { i++; }
            Keyframe k0 = keys[i - 1];
            Keyframe k1 = keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) { return k1.value; }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) { return k0.value; }

            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
        }
    }
}
