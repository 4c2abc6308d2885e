/*
 * Presets the Speex codec base to wide band at 16000 Hz, passing false as the last argument.
 */
using NSpeex;

namespace ObviTix.Codecs
{
    /// <summary>
    /// Speex WideBand Codec.
    /// </summary>
    public class WideBandSpeexCodec : SpeexCodec
    {
        public WideBandSpeexCodec()
            : base(BandMode.Wide, 16000, "Speex Wide Band (16kHz)", false)
        {

        }
    }
}
