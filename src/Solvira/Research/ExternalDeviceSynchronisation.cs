/*
 * Lets the user pick an audio output device from the NAudio DirectSound device list and plays a
 * fixed impulse WAV file on it. OnEnable fills the dropdown and preselects the device whose Guid
 * was saved in DeviceSettings, and the dropdown's listener then keeps selectedDropdownValue in
 * step with the user's choice. SendAudioImpulse saves the chosen device's Guid, then PlaySound
 * starts a coroutine that plays the file through WaveOutEvent and waits frame by frame until it
 * ends. Update activates the Interface object on the Control, Shift and 1 key combination.
 */
using Solvira.PatientManager;
using Solvira.PatientManager.Settings;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NAudio.Wave;

using Solvira.Utility.Inputs;

namespace Solvira.Research
{
    public class ExternalDeviceSynchronisation : MonoBehaviour
    {
        public GameObject Interface;
        public Dropdown AudioDeviceDropdown;
        /// <summary>
        /// Index into the list from GetAudioDevices, which is also used, shifted by one, as the
        /// WaveOutEvent device number. It stays -1 when no saved device matched and the dropdown is
        /// empty.
        /// </summary>
        private int selectedDropdownValue;

        private UnblockingInput UnblockingInput;

        public bool Verbose;

        public void Start()
        {
            UnblockingInput = new UnblockingInput();
            if (Verbose)
                Debug.Log("[ExtDevSync] " + this.GetAudioDeviceListToString());
        }

        private void OnEnable()
        {
            AudioDeviceDropdown.ClearOptions();
            List<AudioDevice> availableDevices = this.GetAudioDevices();
            // Clearing listeners first stops repeated enables from stacking handlers. The new
            // handler is attached only after the preselection has been written.
            AudioDeviceDropdown.onValueChanged.RemoveAllListeners();
            
            AudioDeviceDropdown.AddOptions(availableDevices.Select(x => x.ToString()).ToList());
            DeviceSettings settings = DeviceSettings.Singleton;

            // FindIndex gives -1 when no Guid matches or when the settings or their research
            // section is null. The clamp below turns that into the first entry.
            selectedDropdownValue = availableDevices.FindIndex(x => x.Guid.ToString() == settings?.research?.researchImpulsionDevice);

            if (AudioDeviceDropdown.options.Count > 0)
            {
                selectedDropdownValue = Mathf.Clamp(selectedDropdownValue, 0, AudioDeviceDropdown.options.Count - 1);
                AudioDeviceDropdown.value = selectedDropdownValue;
            }

            AudioDeviceDropdown.onValueChanged.AddListener(delegate (int value) { selectedDropdownValue = value; });
        } 

        private void Update()
        {
            if(UnblockingInput.IsControlPressed() && UnblockingInput.IsShiftPressed() && UnblockingInput.GetKeyDown(KeyCode.Alpha1))
                Interface.SetActive(true);
        }


        public void SendAudioImpulse()
        {
            // The device list is fetched again here; an index that no longer names a device gives
            // null.
            AudioDevice device = this.GetAudioDevices().ElementAtOrDefault(selectedDropdownValue);
            if (device == null)
            {
                if (this.Verbose)
                    Debug.LogError($"[ExtDevSync] Can't find device {selectedDropdownValue}: Null reference exception.\n{GetAudioDeviceListToString()}");
                return;
            }
            
            DeviceSettings.Singleton.research.researchImpulsionDevice = device.Guid.ToString();
            FileLoader.SaveDeviceSettings();
            
            PlaySound();
        }

        [Serializable]
        public class AudioDevice
        {
            /// <summary>
            /// Position in the device list minus one, so the first listed device gets -1.
            /// </summary>
            public int ID;
            public Guid Guid;
            public string ModuleName;
            public string Description;

            public AudioDevice(int ID, DirectSoundDeviceInfo device)
            {
                this.ID = ID;
                Guid = device.Guid;
                ModuleName = device.ModuleName;
                Description = device.Description;
            }

            public override string ToString() => Description;
        }

        /// <summary>
        /// Creates one entry per DirectSoundOut device, in enumeration order, so list indices line
        /// up with the dropdown options built from the same call.
        /// </summary>
        internal List<AudioDevice> GetAudioDevices()
        {
            List<AudioDevice> devices = new List<AudioDevice>();
            List<DirectSoundDeviceInfo> directSoundOutList = DirectSoundOut.Devices.ToList();

            for (int i = 0; i < directSoundOutList.Count; i++)
            {
                devices.Add(new AudioDevice(i - 1, directSoundOutList[i]));
            }

            Debug.Assert(devices.Count == directSoundOutList.Count, "Devices & DirectSoundDeviceInfo list different size.");

            return devices;
        }

        internal string GetAudioDeviceListToString()
        {
            string context = "Audio device found on the computer:";
            List<AudioDevice> devices = GetAudioDevices();
            foreach (AudioDevice device in devices)
            {
                context += "\n  " + device.ToString();
            }
            return context;
        }


        internal void PlaySound()
        {
            string inputSoundFile = Application.streamingAssetsPath + "/ExternalDeviceSynchronisation/impulse.wav";

            // A missing file ends the call without playing anything, and it is logged only when
            // Verbose is set.
            if (!File.Exists(inputSoundFile))
            {
                if (this.Verbose)
                    Debug.LogError("[ExtDevSync] Can't find file " + inputSoundFile);
                return;
            }

            StartCoroutine(_PlaySoundOnDevice(inputSoundFile));
        }


        /// <summary>
        /// The using blocks keep the reader and player alive across the yields, then dispose both
        /// once playback has finished.
        /// </summary>
        internal IEnumerator _PlaySoundOnDevice(string audioFilePath)
        {
            //Use using syntax to block end of the function.
            using (AudioFileReader audioFileReader = new AudioFileReader(audioFilePath))
            {
                using (WaveOutEvent audioPlayer = new WaveOutEvent())
                {
                    // Applies the same shift by one that AudioDevice.ID uses.
                    audioPlayer.DeviceNumber = selectedDropdownValue - 1;
                    audioPlayer.Init(audioFileReader);
                    audioPlayer.Play();

                    List<AudioDevice> devices = this.GetAudioDevices();
                    if(Verbose)
                        Debug.Log($"[ExtDevSync] Play audio file on device {devices[selectedDropdownValue].ToString()}");

                    // Length and GetPosition are both byte counts, so the loop below checks once
                    // per frame until playback reaches the end of the file.
                    long duration = audioFileReader.Length;

                    while(audioPlayer.GetPosition() < duration)
                        yield return new WaitForEndOfFrame();

                    if (Verbose)
                        Debug.Log($"[ExtDevSync] Audio file played !");
                }
            }
            yield return null;
        }
    }

}
