using System;

namespace IXVALIN
{
    /// <summary>
    /// One spot from a DX cluster: the line as received and its parsed fields. Zulu is the
    /// spot's time text, e.g. "1423Z"; Sent is the time it was taken for.
    /// </summary>
    public class DXSpottedEventArgs : EventArgs
    {
        public DXSpottedEventArgs(string rawData, string spotter, string dxCall, string frequency, string notes, string zulu, DateTime sent)
        {
            RawData = rawData;
            Spotter = spotter;
            DXCall = dxCall;
            Frequency = frequency;
            Notes = notes;
            Zulu = zulu;
            Sent = sent;
        }

        public string RawData { get; private set; }
        public string Spotter { get; private set; }
        public string DXCall { get; private set; }
        public string Frequency { get; private set; }
        public string Notes { get; private set; }
        public string Zulu { get; private set; }
        public DateTime Sent { get; private set; }
    }

    public delegate void DXSpottedEventHandler(object sender, DXSpottedEventArgs e);
}
