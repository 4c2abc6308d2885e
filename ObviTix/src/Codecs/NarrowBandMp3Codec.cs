namespace ObviTix.Codecs
{
    /// <summary>
    /// Mp3 NarrowBand Codec.
    /// </summary>
    public class NarrowBandMp3Codec : Mp3Codec
    {
        /// <summary>
        /// 8 kHz mono MP3. Check IsAvailable first, because an MP3 ACM driver may be absent.
        /// </summary>
        public NarrowBandMp3Codec()
            : base(8000, "Mp3 Narrow Band (8kHz)")
        {

        }
    }
}
