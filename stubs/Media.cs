// Stand-in for Unity's UnityEngine, not the engine: audio played by simulated time, materials that
// keep their property values, lights, colours and the little maths that src/ calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        // From the clip's start, also when it already plays.
        public void Play()
        {
            time = 0f;
            isPlaying = true;
        }

        public void Stop()
        {
            time = 0f;
            isPlaying = false;
        }

        // Run by the frame loop: at the clip's end playback wraps where loop is set, else it stops.
        internal void Advance(float seconds)
        {
            if (!isPlaying)
            {
                return;
            }

            time += seconds;
            if (time < clip.length)
            {
                return;
            }

            if (loop)
            {
                time %= clip.length;
            }
            else
            {
                Stop();
            }
        }
    }

    // Art is not rebuilt: a texture is a blank placeholder.
    public class Texture : Object
    {
    }

    public class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // One id a name, for the whole run.
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id))
            {
                ids[name] = id = ids.Count;
            }

            return id;
        }
    }

    // Nothing is drawn: a material only keeps the values set on it, by name or by id alike.
    public class Material : Object
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => values[nameID] = value;

        // A property never set reads 0.
        public float GetFloat(string name) => values.TryGetValue(Shader.PropertyToID(name), out var value) ? (float)value : 0f;
    }

    public class MeshRenderer : Component
    {
        public Material[] materials;
    }

    public class Light : Component
    {
        public Color color;
        public float intensity;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color cyan => new Color { g = 1f, b = 1f, a = 1f };

        public static Color white => new Color { r = 1f, g = 1f, b = 1f, a = 1f };
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);

        // t is held to 0..1.
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        // The upper bound is left out.
        public static int Range(int minInclusive, int maxExclusive) => source.Next(minInclusive, maxExclusive);
    }
}
