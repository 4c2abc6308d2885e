/*
 * Searches the installed ACM drivers for an MPEG Layer-3 one. When one is found, it sets up a
 * 16-bit mono recording format at the given sample rate and an input buffer for encoding.
 * IsAvailable reports whether a driver was found, and Dispose releases it.
 */
using System;
using System.Linq;
using NAudio.Wave.Compression;
using NAudio.Wave;

namespace ObviTix.Codecs
{
    /// <summary>
    /// Mp3 Codec.
    /// </summary>
    public class Mp3Codec
    {
        AcmDriver acmDriver;
        WaveFormat recordingFormat;
        WaveBuffer encoderInputBuffer;
        string description;

        public Mp3Codec(int sampleRate, string description)
        {
            // Find Mp3 driver
            var drivers = AcmDriver.EnumerateAcmDrivers();
            foreach (var d in drivers)
            {
                // Every driver is checked, so if several match, the last one enumerated is kept.
                if (d.ShortName.ToUpper().Contains("MPEG LAYER-3"))
                    acmDriver = d;
            }

            if (acmDriver != null)
            {
                recordingFormat = new WaveFormat(sampleRate, 16, 1);
                this.description = description;

                // The buffer holds three seconds of audio. At 8000 Hz, 16-bit mono is 16000 bytes
                // per second, so the buffer is 48000 bytes.
                encoderInputBuffer = new WaveBuffer(recordingFormat.AverageBytesPerSecond * 3);
            }
        }

        public bool IsAvailable
        {
            get
            {
                return acmDriver != null;
            }
        }

        public void Dispose()
        {
            if (acmDriver != null)
                acmDriver.Dispose();
        }
    }
}
