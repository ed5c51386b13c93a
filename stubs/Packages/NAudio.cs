// Stand-in for NAudio's sound devices (NAudio.Wave): the served packages drive Windows' audio DLLs,
// which this machine lacks. One stand-in output device; a PCM WAV's header is read and its playing
// position grows with real time at the file's byte rate. No sound is made.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace NAudio.Wave
{
    public class DirectSoundDeviceInfo
    {
        public Guid Guid { get; set; }
        public string ModuleName { get; set; }
        public string Description { get; set; }
    }

    public static class DirectSoundOut
    {
        public static IEnumerable<DirectSoundDeviceInfo> Devices => new[]
        {
            new DirectSoundDeviceInfo { Guid = Guid.Empty, ModuleName = "", Description = "Primary Sound Driver" },
            new DirectSoundDeviceInfo { Guid = new Guid("6f1d2c3e-58b4-4a8e-9d27-3c0b5e7a9f10"), ModuleName = "standin.out", Description = "Stand-in Output Device" }
        };
    }

    public class AudioFileReader : IDisposable
    {
        /// <summary>The bytes of sound data.</summary>
        public long Length { get; }
        internal int ByteRate { get; }

        public AudioFileReader(string path)
        {
            using var reader = new BinaryReader(File.OpenRead(path));
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") throw new FormatException("Not a WAVE file");
            reader.ReadBytes(8);
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "data") { Length = size; return; }
                var body = reader.ReadBytes(size + size % 2);
                if (chunk == "fmt ") ByteRate = BitConverter.ToInt32(body, 8);
            }
            throw new FormatException("No data in the WAVE file");
        }

        public void Dispose() { }
    }

    public class WaveOutEvent : IDisposable
    {
        AudioFileReader source;
        readonly Stopwatch clock = new Stopwatch();

        public int DeviceNumber { get; set; }
        public void Init(AudioFileReader reader) => source = reader;
        public void Play() => clock.Start();

        /// <summary>The bytes played so far.</summary>
        public long GetPosition() => Math.Min(source.Length, (long)(clock.Elapsed.TotalSeconds * source.ByteRate));

        public void Dispose() => clock.Stop();
    }
}
