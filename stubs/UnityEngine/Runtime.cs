// Stand-in for the Unity engine's runtime services: time, application, keyboard input, the log,
// JsonUtility, Random, AnimationCurve, yield instructions and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always 1/60 s in this stub, whereas Unity gives the measured duration of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Always true in this stub, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public enum KeyCode { None, Alpha1, T, LeftShift, RightShift, LeftControl, RightControl }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        /// <summary>
        /// True on every call while the key is in held, unlike Unity, where GetKeyDown is true only
        /// in the frame the key went down; here GetKeyDown and GetKey agree.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode key) && held.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Debug
    {
        static void Write(string level, object message) => Console.Error.WriteLine($"[{level}] {message}");
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message, Object context = null) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception)
        {
            while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            Write("Exception", exception.GetType().Name + ": " + exception.Message);
        }
        public static void Assert(bool condition, string message)
        {
            if (!condition) Write("Assert", message);
        }
    }

    public static class JsonUtility
    {
        /// <summary>Public and [SerializeField] fields only, enums as numbers.</summary>
        class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Interpolates linearly between neighbouring keys, whereas Unity's curves interpolate with
        /// each key's tangents; keys (0,0) and (2,10) give 5 at time 1 here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float time;
        internal float due;
        public WaitForSecondsRealtime(float time) { this.time = time; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
