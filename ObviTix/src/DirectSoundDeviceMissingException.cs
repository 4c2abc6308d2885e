using System;

namespace ObviTix
{
    /// <summary>
    /// The DirectSound playback device went away; a player that stops with it raises
    /// VoipAudioDevice.DevicesUnplugged.
    /// </summary>
    public class DirectSoundDeviceMissingException : Exception
    {
    }
}
