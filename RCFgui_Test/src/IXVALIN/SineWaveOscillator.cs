using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace IXVALIN
{
    /// <summary>
    /// The sidetone's tone: a sine wave played on the chosen device, silent until keyed. The level
    /// ramps over 5 ms at each key change, so the tone starts and stops without clicks.
    /// </summary>
    public static class SineWaveOscillator
    {
        private const int SampleRate = 8000;
        private static readonly object _lock = new object();
        private static IWavePlayer _player = null;
        private static Tone _tone = new Tone();

        public static bool UseDirectSound { get; set; }
        public static Guid PlaybackDevice { get; set; }
        public static int DeviceNumber { get; set; }
        public static bool LowLatencySideTone { get; set; }

        /// <summary>
        /// Opens the playback device (with the settings above) if it isn't open, and plays.
        /// </summary>
        internal static void StartSineWave()
        {
            lock (_lock)
            {
                if (_player == null)
                {
                    int latency = LowLatencySideTone ? 40 : 150;
                    if (UseDirectSound)
                    {
                        _player = new DirectSoundOut(PlaybackDevice, latency);
                    }
                    else
                    {
                        WaveOut waveOut = new WaveOut(WaveCallbackInfo.FunctionCallback());
                        waveOut.DeviceNumber = DeviceNumber;
                        waveOut.NumberOfBuffers = 2;
                        waveOut.DesiredLatency = latency;
                        _player = waveOut;
                    }
                    _player.Init(new SampleToWaveProvider16(_tone));
                }
                _player.Play();
            }
        }

        /// <summary>
        /// Sounds the tone at the frequency (on) or silences it, starting the device if need be.
        /// </summary>
        internal static void KeySineWave(int frequency, bool on)
        {
            _tone.Frequency = frequency;
            _tone.On = on;
            if (on && (_player == null || _player.PlaybackState != PlaybackState.Playing))
                StartSineWave();
        }

        public static void StopSineWave()
        {
            lock (_lock)
            {
                _tone.On = false;
                if (_player != null)
                    _player.Stop();
            }
        }

        public static void Dispose()
        {
            lock (_lock)
            {
                StopSineWave();
                if (_player != null)
                    _player.Dispose();
                _player = null;
            }
        }

        private class Tone : ISampleProvider
        {
            public volatile int Frequency = 620;
            public volatile bool On = false;
            private double _phase = 0;
            private double _level = 0;

            public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 1);

            public int Read(float[] buffer, int offset, int count)
            {
                double ramp = 1.0 / (0.005 * SampleRate);
                for (int i = 0; i < count; i++)
                {
                    _level = On ? Math.Min(1, _level + ramp) : Math.Max(0, _level - ramp);
                    buffer[offset + i] = (float)(0.5 * _level * Math.Sin(_phase));
                    _phase = (_phase + 2 * Math.PI * Frequency / SampleRate) % (2 * Math.PI);
                }
                return count;
            }
        }
    }
}
