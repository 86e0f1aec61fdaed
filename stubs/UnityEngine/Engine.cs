// Stand-in for the Unity engine's player loop, static services and maths, with only the members the
// game's scripts call. The host calls Engine.Frame once a frame and registers the scenes' loaders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static Dictionary<string, Action> ml_Loaders = new Dictionary<string, Action>();
        internal static List<GameObject> ml_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> ml_Behaviours = new List<MonoBehaviour>();
        internal static List<GameObject> ml_Destroyed = new List<GameObject>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> ml_Routines = new List<(MonoBehaviour, IEnumerator)>();
        internal static KeyCode[] ml_Keys = new KeyCode[0];
        internal static double mTime;
        internal static string mLevel;

        // Start, then Update, on each enabled behaviour of an active object made before this frame,
        // then the coroutines (and invokes) started before it, then destroys, then a level load.
        public static void Frame(float deltaTime, params KeyCode[] keysDown)
        {
            // Any frame time is taken as given here, even 10 s, whereas Unity caps Time.deltaTime
            // at Time.maximumDeltaTime.
            Time.deltaTime = deltaTime;
            mTime += deltaTime;
            ml_Keys = keysDown;
            var routines = ml_Routines.ToArray();
            MonoBehaviour[] behaviours = ml_Behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.mStarted))
            {
                behaviour.mStarted = true;
                behaviour.f_Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                behaviour.f_Call("Update");
            }
            // Coroutines here keep stepping while their object is inactive, whereas Unity stops a
            // GameObject's coroutines when it is deactivated.
            foreach (var routine in routines)
            {
                if (!routine.routine.MoveNext())
                {
                    ml_Routines.Remove(routine);
                }
            }
            foreach (GameObject destroyed in ml_Destroyed.ToArray())
            {
                destroyed.f_Remove();
            }
            ml_Destroyed.Clear();
            if (mLevel != null)
            {
                string level = mLevel;
                mLevel = null;
                ml_Objects.Clear();
                ml_Behaviours.Clear();
                ml_Routines.Clear();
                ml_Loaders[level]();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        L,
        P
    }

    public static class Input
    {
        /// <summary>
        /// A key counts as pressed in every frame whose array holds it, so the same key in
        /// consecutive frames counts as a new press each time; Unity's GetKeyDown needs the key
        /// released first.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Engine.ml_Keys.Contains(key);
    }

    // Read once from a small text file in the working folder, a line a key, and written on each set.
    public static class PlayerPrefs
    {
        const string mPath = "PlayerPrefs.txt";
        static Dictionary<string, int> ml_Prefs;

        static Dictionary<string, int> f_Load() => ml_Prefs ??= File.Exists(mPath) ? File.ReadAllLines(mPath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        public static int GetInt(string key) => f_Load().GetValueOrDefault(key);

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = f_Load();
            prefs[key] = value;
            File.WriteAllLines(mPath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        // The scene is cleared and the loader run at the end of the frame.
        public static void LoadLevel(string name) => Engine.mLevel = name;
    }

    public static class Screen
    {
        /// <summary>
        /// Only a stored value here, whereas Unity's setter also changes when the device's screen
        /// may sleep.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing in this stub, whereas Unity's frees assets that nothing references and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, unlike Unity, which writes to its log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 delta = target - current;
            float distance = (float)Math.Sqrt(delta.x * delta.x + delta.y * delta.y + delta.z * delta.z);
            return distance <= maxDistanceDelta ? target : current + delta * (maxDistanceDelta / distance);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    // Kept in doubles, so that quarter turns land on whole cells once stored back in a Vector3.
    public struct Quaternion
    {
        double mX, mY, mZ, mW;

        Quaternion(double x, double y, double z, double w)
        {
            mX = x;
            mY = y;
            mZ = z;
            mW = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.mX, -q.mY, -q.mZ, q.mW);

        // Turns around z, then x, then y, as Unity does.
        public static Quaternion Euler(Vector3 euler) => f_Axis(0, 1, 0, euler.y) * f_Axis(1, 0, 0, euler.x) * f_Axis(0, 0, 1, euler.z);

        static Quaternion f_Axis(double x, double y, double z, double degrees)
        {
            double sin = Math.Sin(degrees * Math.PI / 360);
            return new Quaternion(x * sin, y * sin, z * sin, Math.Cos(degrees * Math.PI / 360));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.mW * b.mX + a.mX * b.mW + a.mY * b.mZ - a.mZ * b.mY,
            a.mW * b.mY - a.mX * b.mZ + a.mY * b.mW + a.mZ * b.mX,
            a.mW * b.mZ + a.mX * b.mY - a.mY * b.mX + a.mZ * b.mW,
            a.mW * b.mW - a.mX * b.mX - a.mY * b.mY - a.mZ * b.mZ);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double tx = 2 * (q.mY * v.z - q.mZ * v.y);
            double ty = 2 * (q.mZ * v.x - q.mX * v.z);
            double tz = 2 * (q.mX * v.y - q.mY * v.x);
            return new Vector3(
                (float)(v.x + q.mW * tx + q.mY * tz - q.mZ * ty),
                (float)(v.y + q.mW * ty + q.mZ * tx - q.mX * tz),
                (float)(v.z + q.mW * tz + q.mX * ty - q.mY * tx));
        }
    }

    public static class Mathf
    {
        // Halves round to the even number, as Unity does.
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        static System.Random mGenerator = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max) => mGenerator.Next(min, max);
    }
}
