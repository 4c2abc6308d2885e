using NSpeex;

namespace ObviTix.Codecs
{
    /// <summary>
    /// Speex Ultra WideBand Codec.
    /// </summary>
    public class UltraWideBandSpeexCodec : SpeexCodec
    {
        /// <summary>
        /// Speex ultra-wide band mode at a 32000 Hz sample rate.
        /// </summary>
        public UltraWideBandSpeexCodec()
            : base(BandMode.UltraWide, 32000, "Speex Ultra Wide Band (32kHz)", false)
        {

        }
    }
}
