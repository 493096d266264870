// A stand-in for the Unity engine: vectors, colours, time, randomness and input.
using System.Collections.Generic;

namespace UnityEngine {

    public struct Vector2 {

        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {

        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        // t is clamped to 0..1
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            t = System.Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() {
            return "(" + Engine.Show(x) + ", " + Engine.Show(y) + ", " + Engine.Show(z) + ")";
        }
    }

    public struct Color {

        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white {
            get { return new Color(1, 1, 1, 1); }
        }

        public override string ToString() {
            return "(" + Engine.Show(r) + ", " + Engine.Show(g) + ", " + Engine.Show(b) + ", " + Engine.Show(a) + ")";
        }
    }

    public static class Time {
        public static float deltaTime;
    }

    public static class Random {

        private static readonly System.Random source = new System.Random();

        // max excluded
        public static int Range(int min, int max) {
            return source.Next(min, max);
        }

        public static float Range(float min, float max) {
            // The maximum is never returned here, unlike Unity, whose float Range includes both
            // ends.
            return min + (float)source.NextDouble() * (max - min);
        }
    }

    /// <summary>
    /// Only nine keys, numbered from 0; Unity's KeyCode has many more, with other values (Space is
    /// 32 there).
    /// </summary>
    public enum KeyCode { Space, W, A, S, D, I, J, K, L }

    public static class Input {

        // Keys down in this frame only
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }
    }

    public class WaitForSeconds {

        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
