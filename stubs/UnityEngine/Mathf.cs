// Stand-in for the Unity engine (not the engine): Mathf, Random, AnimationCurve/Keyframe and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        /// <summary>0 to 1, both ends included.</summary>
        public static float value => (float)(s_Rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>min to max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>min to max - 1; min when the range is empty. A reversed range gives max + 1 to min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? s_Rng.Next(minInclusive, maxExclusive) : s_Rng.Next(maxExclusive + 1, minInclusive + 1);
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }

        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys { get; set; }

        /// <summary>Linear between keys, held flat before the first key and after the last; 0 without keys.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the project's layers in fixed slots.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Decoration", 8 }, { "NPC", 9 }, { "Merchandise", 10 }, { "Garbage", 11 },
            { "Mask", 12 }, { "Tutorial", 13 }, { "TutorialDynamic", 14 },
        };

        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        /// <summary>The layer's index, or -1 for a name that is not a layer.</summary>
        public static int NameToLayer(string layerName) => layerName != null && s_Layers.TryGetValue(layerName, out int id) ? id : -1;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
