// Stand-in for the audio side of the Ozeki VoIP SDK (Ozeki.Media). There is no sound device here: no microphone or
// speaker is found, so nothing is captured or played; the connector keeps which handler feeds which.
using System;
using System.Collections.Generic;
using System.IO;

namespace Ozeki.Media
{
    public abstract class MediaHandler
    {
    }

    public class MediaConnector
    {
        private readonly List<Tuple<MediaHandler, MediaHandler>> _connections = new List<Tuple<MediaHandler, MediaHandler>>();

        public void Connect(MediaHandler source, MediaHandler destination)
        {
            _connections.Add(Tuple.Create(source, destination));
        }

        public void Disconnect(MediaHandler source, MediaHandler destination)
        {
            _connections.Remove(Tuple.Create(source, destination));
        }
    }

    public class AudioDeviceInfo
    {
        public string ProductName { get; }
    }

    public class WaveFormat
    {
        public WaveFormat(int sampleRate, int bitsPerSample, int channels)
        {
        }
    }

    public class AudioData : EventArgs
    {
        public byte[] Data { get; }
    }

    public abstract class AudioDevice : MediaHandler
    {
        public float Volume { get; set; }

        public bool Muted { get; set; }

        public bool Initialized { get; }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }

    public class Microphone : AudioDevice
    {
        private Microphone()
        {
        }

        public event EventHandler<AudioData> MediaDataSent;

        public static List<AudioDeviceInfo> GetDevices() => new List<AudioDeviceInfo>();

        public static Microphone GetDefaultDevice() => null;

        public static Microphone GetDevice(AudioDeviceInfo deviceInfo) => null;

        public void ChangeFormat(WaveFormat format)
        {
        }
    }

    public class Speaker : AudioDevice
    {
        private Speaker()
        {
        }

        public static List<AudioDeviceInfo> GetDevices() => new List<AudioDeviceInfo>();

        public static Speaker GetDefaultDevice() => null;

        public static Speaker GetDevice(AudioDeviceInfo deviceInfo) => null;
    }

    public class AudioMixerMediaHandler : MediaHandler
    {
    }

    public class AudioQualityEnhancer : MediaHandler
    {
        public void SetEchoSource(MediaHandler echoSource)
        {
        }
    }

    public class WaveStreamPlayback : MediaHandler
    {
        public WaveStreamPlayback(Stream waveStream, bool repeat, bool autoStart)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }

    public class WaveStreamRecorder : MediaHandler, IDisposable
    {
        public WaveStreamRecorder(string fileName)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
