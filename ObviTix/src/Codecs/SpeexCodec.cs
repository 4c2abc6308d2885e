/*
 * Wraps NSpeex to turn 16-bit mono PCM byte buffers into Speex frames and back, converting between
 * bytes and short samples with Buffer.BlockCopy in the machine's byte order.
 */
using System;
using NAudio.Wave;
using NSpeex;

namespace ObviTix.Codecs
{
    /// <summary>
    /// Speex Codec. Records 16-bit mono PCM at the mode's sample rate. The encoder and the decoder
    /// keep their state apart, because capture encodes and the worker thread decodes.
    /// </summary>
    public class SpeexCodec
    {
        SpeexEncoder encoder;
        SpeexDecoder decoder;
        WaveFormat recordingFormat;
        string description;

        public SpeexCodec(BandMode mode, int sampleRate, string description, bool _)
        {
            encoder = new SpeexEncoder(mode);
            decoder = new SpeexDecoder(mode);
            recordingFormat = new WaveFormat(sampleRate, 16, 1);
            this.description = description;
        }

        public WaveFormat RecordFormat
        {
            get
            {
                return recordingFormat;
            }
        }

        public byte[] Encode(byte[] data, int offset, int length)
        {
            // Two bytes make one sample, so an odd trailing byte is dropped: a length of 641 gives
            // 320 samples, and 640 bytes are copied.
            var samples = new short[length / 2];
            Buffer.BlockCopy(data, offset, samples, 0, samples.Length * 2);
            // The output buffer is as large as the input, then trimmed to the byte count the
            // encoder returns.
            var encoded = new byte[samples.Length * 2];
            int count = encoder.Encode(samples, 0, samples.Length, encoded, 0);
            Array.Resize(ref encoded, count);
            return encoded;
        }

        public byte[] Decode(byte[] data, int offset, int length)
        {
            // Room for eight samples per input byte: 20 bytes of Speex give space for 160 samples,
            // of which only the decoded count is returned, at two bytes each.
            var samples = new short[length * 8];
            int count = decoder.Decode(data, offset, length, samples, 0);
            var decoded = new byte[count * 2];
            Buffer.BlockCopy(samples, 0, decoded, 0, decoded.Length);
            return decoded;
        }
    }
}
