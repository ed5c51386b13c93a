// Stand-in for the patient platform's SDK (a host program, not rebuilt): the parameters file that
// the platform would hand over, the device settings, its keyboard helper and a pair of force plates.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>Global, as the scripts reach it (Solvira.PatientManager is a namespace).</summary>
public static class PatientManager
{
    static JObject parameters = new JObject();
    static string file;

    internal static void Reset()
    {
        parameters = new JObject();
        file = null;
        Communication.CommunicationEtablished = false;
        Communication.OnInitialization = new UnityEvent();
    }

    public static class Communication
    {
        public static UnityEvent OnInitialization { get; internal set; } = new UnityEvent();
        public static bool CommunicationEtablished { get; internal set; }

        /// <summary>Reads the parameters file (a JSON object), then the link is up.</summary>
        public static void Connect(string path)
        {
            try
            {
                parameters = JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogError($"Platform: cannot read the parameters file {path}: {e.Message}");
                return;
            }
            file = path;
            CommunicationEtablished = true;
            OnInitialization.Invoke();
        }

        /// <summary>Writes every parameter back to the file while connected.</summary>
        public static void UpdateParameters(string name)
        {
            if (CommunicationEtablished) File.WriteAllText(file, parameters.ToString());
        }
    }

    public static class GPv3
    {
        /// <summary>Throws for a missing name; for object, a value whose ToString() is its JSON.</summary>
        public static T GetParameter<T>(string name)
        {
            var token = parameters[name] ?? throw new KeyNotFoundException($"Parameter {name} not found");
            return typeof(T) == typeof(object) ? (T)(object)token : token.ToObject<T>();
        }

        public static void SetParameter<T>(string name, T value) =>
            parameters[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
    }
}

namespace Solvira
{
    public static class SolviraColor
    {
        public static Color Red => new Color(0.85f, 0.16f, 0.16f);
    }
}

namespace Solvira.PatientManager.Settings
{
    public class DeviceSettings
    {
        internal static string File => Path.Combine(AppContext.BaseDirectory, "DeviceSettings.json");
        static DeviceSettings singleton;

        public Research research = new Research();

        public class Research
        {
            public string researchImpulsionDevice;
        }

        /// <summary>Loaded from DeviceSettings.json beside the program when present.</summary>
        public static DeviceSettings Singleton => singleton ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<DeviceSettings>(System.IO.File.ReadAllText(File)) : new DeviceSettings();

        internal static void Reset() => singleton = null;
    }
}

namespace Solvira.PatientManager
{
    public static class FileLoader
    {
        public static void SaveDeviceSettings() =>
            File.WriteAllText(Settings.DeviceSettings.File, JsonConvert.SerializeObject(Settings.DeviceSettings.Singleton, Formatting.Indented));
    }
}

namespace Solvira.Utility.Inputs
{
    public class UnblockingInput
    {
        public bool IsControlPressed() => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        public bool IsShiftPressed() => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        public bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
    }
}

namespace Solvira.Device.Platform
{
    public enum PlatformWeightFlag { TopLeft, TopRight, BottomRight, BottomLeft }
}

namespace Solvira.Device.Platform.Internal
{
    /// <summary>A device: a pair of plates with a person of 70 kg standing evenly on them.</summary>
    public class ForcePlateDevice_KFORCEPlates
    {
        const float Person = 70f;
        public float GetLeftPlatformWeight(PlatformWeightFlag corner) => Person / 8;
        public float GetRightPlatformWeight(PlatformWeightFlag corner) => Person / 8;
    }
}

namespace Solvira.Device.Platform.Internal.StaticVR
{
    public static class StaticVR_Manager
    {
        public static ForcePlateDevice_KFORCEPlates CurrentForcePlateDevice { get; } = new ForcePlateDevice_KFORCEPlates();
    }
}
