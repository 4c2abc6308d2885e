// Stand-in for the NSpeex library (a managed Speex codec), which no package registry serves.
// Only the members ObviTix's SpeexCodec calls; the work is handed on to NAudio's managed
// mu-law codec: one byte a 16-bit sample, so a frame always encodes to the same size.
using NAudio.Codecs;

namespace NSpeex
{
    public enum BandMode
    {
        Narrow,
        Wide,
        UltraWide
    }

    public class SpeexEncoder
    {
        public SpeexEncoder(BandMode mode)
        {
            Mode = mode;
        }

        public BandMode Mode { get; private set; }

        /// <summary>
        /// Encodes count samples from pcm[offset] into output[outOffset]; returns the bytes written.
        /// </summary>
        public int Encode(short[] pcm, int offset, int count, byte[] output, int outOffset)
        {
            for (int i = 0; i < count; i++)
                output[outOffset + i] = MuLawEncoder.LinearToMuLawSample(pcm[offset + i]);
            return count;
        }
    }

    public class SpeexDecoder
    {
        public SpeexDecoder(BandMode mode)
        {
            Mode = mode;
        }

        public BandMode Mode { get; private set; }

        /// <summary>
        /// Decodes count bytes from data[offset] into output[outOffset]; returns the samples written.
        /// </summary>
        public int Decode(byte[] data, int offset, int count, short[] output, int outOffset)
        {
            for (int i = 0; i < count; i++)
                output[outOffset + i] = MuLawDecoder.MuLawToLinearSample(data[offset + i]);
            return count;
        }
    }
}
