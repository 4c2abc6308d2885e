/*
 * Presets the Speex codec base to narrow band at 8000 Hz, passing false as the last argument.
 */
using NSpeex;

namespace ObviTix.Codecs
{
    /// <summary>
    /// Speex NarrowBand Codec.
    /// </summary>
    public class NarrowBandSpeexCodec : SpeexCodec
    {
        public NarrowBandSpeexCodec()
            : base(BandMode.Narrow, 8000, "Speex Narrow Band", false)
        {

        }
    }
}
