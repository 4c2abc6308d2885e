/*
 * Wraps NAudio playback and capture devices for a two-way voice link. Microphone buffers are
 * gain-adjusted, squelched and, when UseSpeexEncoding is on, Speex-encoded before they are handed
 * out through EncodedMicrophoneData. Packets handed in through PushSpeexAudio are decoded into a
 * BufferedWaveProvider that feeds the output device through a volume channel and a meter. Most
 * public calls only append a Signals value to a shared list under _signalLock, and one background
 * thread drains that list about every 10 ms: it creates or tears down devices, decodes the queued
 * packets and then runs AutoBuffering. AutoBuffering pauses and resumes the player based on the
 * averaged buffered duration, the recording state and buffer loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.Compression;
using NAudio.Wave.SampleProviders;
using NAudio.Utils;
using NAudio.CoreAudioApi;

using ObviTix.Codecs;
using NAudio.Mixer;

namespace ObviTix
{
    /// <summary>
    /// Instance state is touched from three places: caller threads that set properties and queue
    /// signals, the signal thread that owns device creation and playback control, and the capture
    /// DataAvailable callback that NAudio raises outside the signal thread.
    /// </summary>
    public class VoipAudioDevice : IDisposable
    {
        /// <summary>
        /// Volatile so the signal thread's loop sees a change made by Dispose. It is set true in
        /// StartSignalListenerThread and set false by Dispose or when the thread's loop throws.
        /// </summary>
        private volatile Boolean isRunning = false;
        /// <summary>
        /// True from just before StartRecording until StopCapturing. While it is false,
        /// _capture_DataAvailable ignores buffers, and IsRecording reports this value.
        /// </summary>
        private bool _recording = false;
        private Boolean _disposed;

        /// <summary>
        /// Used for both encoding and decoding. Its RecordFormat fixes the wave format of both the
        /// playback buffer and the capture device. A fresh NarrowBandSpeexCodec replaces it after a
        /// decode failure (at most once a second) and whenever AutoBuffering pauses at stream end.
        /// </summary>
        private SpeexCodec _codec;
        private IWavePlayer _player;
        private WaveRecorder _playerRecorder;
        /// <summary>
        /// Jitter buffer between decoded packets and the output device. AutoBuffering reads its
        /// BufferedDuration to decide when to play, pause or clear. StopPlaybackStream does not
        /// null it, so it survives until the next CreatePlaybackStream replaces it.
        /// </summary>
        private BufferedWaveProvider _playerProvider;
        /// <summary>
        /// Supplies the Volume property and the pre-volume meter events for playback.
        /// </summary>
        private SampleChannel _playerChannel;
        /// <summary>
        /// Last stage of the playback chain; its StreamVolume event reports levels after volume has
        /// been applied.
        /// </summary>
        private MeteringSampleProvider _playerVolumeMeter;
        private IWaveIn _capture;
        /// <summary>
        /// Lets StopCapturing unsubscribe DataAvailable only when it was subscribed.
        /// </summary>
        private Boolean _captureEventsAttached = false;

        /// <summary>
        /// Set right after _player.Play() is called and cleared once AutoBuffering sees the player
        /// report Playing. While this flag or the pause flag is set, AutoBuffering issues no
        /// further Play or Pause and DoClearBuffer leaves the buffer alone.
        /// </summary>
        private volatile Boolean _playCalledAndWaiting = false;
        /// <summary>
        /// Set right after _player.Pause() is called and cleared once AutoBuffering sees the player
        /// leave Playing. DestroyDevices and a BufferIsLiveAndStreaming change also clear it.
        /// </summary>
        private volatile Boolean _pauseCalledAndWaiting = false;
        /// <summary>
        /// Value of _pauseRecording at the end of the previous AutoBuffering pass. Comparing the
        /// two detects a switch between recording and listening.
        /// </summary>
        private volatile Boolean _lastRecordingState = false;
        /// <summary>
        /// When false (AutoBufferMinDelay below 100 ms), AutoBuffering starts playback as soon as
        /// the stream is live. It also skips the pauses it would otherwise make on recording
        /// changes and on buffer loss.
        /// </summary>
        private Boolean _pausePlayActive = true;

        public string CaptureRecorderFile = "capture.wav";
        public string PlayerRecorderFile = "player.wav";

        /// <summary>
        /// Clearing isRunning first lets the signal thread leave its loop and stop both devices
        /// itself, and Join gives it two seconds to do so. Only if the thread is still alive after
        /// that is it aborted and the devices stopped from the calling thread, capture first and
        /// then playback, with short pauses between.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            isRunning = false;
            if (!_disposed)
            {
                if (_signalThread != null)
                {
                    // Join returns false if the thread has not ended within 2000 ms. The thread's
                    // own exit path sleeps about 200 ms while stopping devices, so a normal
                    // shutdown fits well inside this.
                    if (!_signalThread.Join(2000))
                    {
                        if (_signalThread != null)
                        {
                            _signalThread.Abort();
                            StopCapturing();
                            Thread.Sleep(100);
                            StopPlaybackStream();
                            Thread.Sleep(100);
                        }
                    }
                }
            }
            // From here on _capture_DataAvailable drops buffers, the signal thread raises no
            // DevicesCreated or DevicesDestroyed, and a second Dispose skips the join.
            _disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        ~VoipAudioDevice()
        {
            // Simply call Dispose(false).
            Dispose(false);
        }

        // Implement IDisposable.  Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only repeat the same shutdown, so it is suppressed after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #region Helper Methods

        /// <summary>
        /// Chooses which NAudio output class CreatePlaybackStream builds and how playback device
        /// names are looked up. Capture uses WaveIn for DirectSound and WaveFunc, and WaveInEvent
        /// for WaveEvent. WaveOut has the same value as WaveFunc, so no switch can tell the two
        /// apart.
        /// </summary>
        public enum WaveDeviceType
        {
            DirectSound,
            WaveEvent,
            WaveFunc,
            WaveOut = WaveFunc
        }

        /// <summary>
        /// Raised through OnInfo with the message string as the sender and EventArgs.Empty as the
        /// arguments, from whichever thread produced the message.
        /// </summary>
        public event EventHandler Info;

        private void OnError(string data)
        {
            if (Error != null)
                Error(data, EventArgs.Empty);
        }
        private void OnInfo(string data)
        {
            if (Info != null)
                Info(data, EventArgs.Empty);
        }

        /// <summary>
        /// Raised through OnError with the message string as the sender, the same way Info is.
        /// </summary>
        public event EventHandler Error;
        public event EventHandler DevicesCreated;
        public event EventHandler DevicesDestroyed;
        public event EventHandler DevicesUnplugged;
        /// <summary>
        /// Raised on the capture callback thread for each buffer let through by
        /// _capture_DataAvailable. The payload is a fresh copy: a Speex frame when UseSpeexEncoding
        /// is true, otherwise the raw PCM bytes.
        /// </summary>
        public event EventHandler<VoipAudioDataArgs> EncodedMicrophoneData;
        /// <summary>
        /// The sender is a TimeSpan, not this object. Normally it is the averaged buffered duration
        /// plus DeviceBufferLatency. During the one-second grace after streaming turns on, it is
        /// the grace time still left, sent with StoppedEventArgs.
        /// </summary>
        public event EventHandler BufferedDurationChanged;
        public event EventHandler PacketDurationChanged;
        public event EventHandler JitterDurationChanged;

        /// <summary>
        /// Relayed from SampleChannel before the Volume setting is applied. It fires while the
        /// output device pulls samples.
        /// </summary>
        public event EventHandler<StreamVolumeEventArgs> PreVolumeMeter;
        /// <summary>
        /// Relayed from the MeteringSampleProvider, so the levels include the Volume setting.
        /// </summary>
        public event EventHandler<StreamVolumeEventArgs> PostVolumeMeter;

        /// <summary>
        /// Raised from the capture callback when a buffer's peak first crosses the VoiceGain
        /// threshold.
        /// </summary>
        public event EventHandler VoiceDetected;

        /// <summary>
        /// Checks VoiceDetection at raise time, so switching detection off silences the event at
        /// once even if _voiceActive is still set.
        /// </summary>
        private void OnVoiceDetected()
        {
            if (VoiceDetection && VoiceDetected != null)
                VoiceDetected(this, EventArgs.Empty);
        }

        public event EventHandler VoiceEnded;

        private void OnVoiceEnded()
        {
            if (VoiceDetection && VoiceEnded != null)
                VoiceEnded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Follows WaveType, so under DirectSound it counts DirectSound outputs rather than WaveOut
        /// devices.
        /// </summary>
        public bool HasPlaybackDevice()
        {
            return GetPlaybackDeviceNames().Length > 0;
        }
        /// <summary>
        /// Counts WaveIn devices whatever WaveType is, matching StartCapturing, which opens capture
        /// through WaveIn or WaveInEvent.
        /// </summary>
        public bool HasCaptureDevice() 
        {
            return GetCaptureDeviceNames().Length > 0;
        }
        /// <summary>
        /// The DirectSound case enumerates Devices twice, once to size the array and once to fill
        /// it, and leaves the result null when there are none. The WaveOut cases return an array
        /// indexed by device number, possibly empty, so arrDevices[n] is the name GetWaveOutDevice
        /// maps back to n on an exact match.
        /// </summary>
        public string[] GetPlaybackDeviceNames()
        {
            string[] arrDevices = null;
            
            switch (WaveType)
            {
                case WaveDeviceType.DirectSound:
                    int deviceCount = 0;
                    foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                        ++deviceCount;
                    if (deviceCount > 0)
                    {
                        arrDevices = new string[deviceCount];
                        deviceCount = 0;
                        foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                        {
                            arrDevices[deviceCount] = device.Description;
                            ++deviceCount;
                        }
                    }
                    break;
                case WaveDeviceType.WaveEvent:// WaveOutEvent uses the same device IDs as WaveOut.
                case WaveDeviceType.WaveFunc:
                    arrDevices = new String[WaveOut.DeviceCount];
                    for (int n = 0; n < WaveOut.DeviceCount; n++)
                    {
                        var caps = WaveOut.GetCapabilities(n);
                        arrDevices[n] = caps.ProductName;
                    }
                    break;
            }
            return arrDevices;
        }

        /// <summary>
        /// Indexed by WaveIn device number, so a returned name fed back through GetWaveInDevice
        /// resolves to the same index on the first pass.
        /// </summary>
        public string[] GetCaptureDeviceNames()
        {
            string[] arrDevices = new String[WaveIn.DeviceCount];

            for (int n = 0; n < WaveIn.DeviceCount; n++)
            {
                var caps = WaveIn.GetCapabilities(n);
                arrDevices[n] = caps.ProductName;
            }

            return arrDevices;
        }

        /// <summary>
        /// Tries three passes from strictest to loosest, treating commas as spaces: exact match,
        /// either name a prefix of the other, then either name contained in the other. WinMM
        /// ProductName is limited to 31 characters, so a long name such as "Speakers (High
        /// Definition Audio Device)" matches the truncated "Speakers (High Definition Audio" in the
        /// prefix pass. A device whose capabilities throw is skipped. With a null name or no match
        /// the result is 0, the first device.
        /// </summary>
        public static int GetWaveOutDevice(String name)
        {
            if (name != null)
            {

                for (int n = 0; n < WaveOut.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveOut.GetCapabilities(n);
                        if( caps.ProductName.Replace(',', ' ') == name.Replace(',',' ') )
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }
                
                for (int n = 0; n < WaveOut.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveOut.GetCapabilities(n);
                        if (name.Replace(',', ' ').StartsWith(caps.ProductName.Replace(',', ' ')))
                            return n;
                        if (caps.ProductName.Replace(',', ' ').StartsWith(name.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int n = 0; n < WaveOut.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveOut.GetCapabilities(n);
                        if (name.Contains(caps.ProductName.Replace(',', ' ')))
                            return n;
                        if (caps.ProductName.Replace(',', ' ').Contains(name.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return 0;
        }

        /// <summary>
        /// Same idea as GetWaveOutDevice, but in five passes: exact, product starts with name,
        /// product contains name, name starts with product, name contains product. The first hit in
        /// the earliest pass wins, and the method falls back to device 0.
        /// </summary>
        public static int GetWaveInDevice(String name)
        {
            if (name != null)
            {

                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveIn.GetCapabilities(n);
                        if (caps.ProductName.Replace(',', ' ') == name.Replace(',', ' '))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }
                
                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveIn.GetCapabilities(n);
                        if (caps.ProductName.Replace(',', ' ').StartsWith(name.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveIn.GetCapabilities(n);
                        if (caps.ProductName.Replace(',', ' ').Contains(name.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveIn.GetCapabilities(n);
                        if (name.Replace(',', ' ').StartsWith(caps.ProductName.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int n = 0; n < WaveIn.DeviceCount; n++)
                {
                    try
                    {
                        var caps = WaveIn.GetCapabilities(n);
                        if (name.Contains(caps.ProductName.Replace(',', ' ')))
                            return n;
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return 0;
        }

        /// <summary>
        /// Matches on Description in five passes (exact, prefix, contains, reverse prefix, reverse
        /// contains), comparing case-sensitively and without comma handling. When nothing matches,
        /// it returns DSDEVID_DefaultPlayback so DirectSoundOut opens the system default output.
        /// </summary>
        public static Guid GetDirectSoundDevice(String name)
        {
            if (name != null)
            {
                foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                {
                    if (device.Description == name)
                        return device.Guid;
                }
                foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                {
                    if (device.Description.StartsWith(name))
                        return device.Guid;
                }
                foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                {
                    if (device.Description.Contains(name))
                        return device.Guid;
                }
                foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                {
                    if (name.StartsWith(device.Description))
                        return device.Guid;
                }
                foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                {
                    if (name.Contains(device.Description))
                        return device.Guid;
                }
            }

            return DirectSoundOut.DSDEVID_DefaultPlayback;
        }

        /// <summary>
        /// Fixed by the constructor. It selects both the device classes and the name lookup used
        /// for playback.
        /// </summary>
        public WaveDeviceType WaveType
        {
            get;
            private set;
        }

        #endregion

        #region Configuration Methods/Properties

        /// <summary>
        /// Read only when building WaveOut or WaveOutEvent; DirectSoundOut takes just a latency.
        /// </summary>
        public Int32 NumberOfBuffers
        {
            get;
            set;
        }

        /// <summary>
        /// Used as the output latency for all three player types, as the pause after a Play or
        /// Pause completes, and as the amount added to the reported buffered duration. It is
        /// converted with Int32.Parse of TotalMilliseconds.ToString(), so a fractional millisecond
        /// value fails to parse and the player is left null.
        /// </summary>
        public TimeSpan DeviceBufferLatency
        {
            get;
            set;
        }

        #region Playback

        /// <summary>
        /// Written only by the signal thread. AutoBuffering sets it to the rolling average and then
        /// adds DeviceBufferLatency when it is nonzero, and a ClearBuffer signal resets it to zero.
        /// </summary>
        private TimeSpan _bufferedDuration;

        public TimeSpan BufferedDuration
        {
            get { return _bufferedDuration; }
        }

        /// <summary>
        /// Applies to both directions. When false, microphone PCM is handed out unchanged and
        /// pushed packets are treated as raw PCM in _codec.RecordFormat.
        /// </summary>
        public Boolean UseSpeexEncoding
        {
            get;
            set;
        }

        public Boolean StereoCapture
        {
            get;
            set;
        }

        private bool _voiceDetection = false;
        /// <summary>
        /// When detection is switched either way while voice is active, the active state is ended
        /// first. Because OnVoiceEnded checks the old VoiceDetection value, VoiceEnded fires only
        /// if detection had been on.
        /// </summary>
        public Boolean VoiceDetection
        {
            get { return _voiceDetection; }
            set 
            {
                if (_voiceActive)
                {
                    _voiceActive = false;
                    OnVoiceEnded();
                }
                _voiceDetection = value;
            }
        }

        /// <summary>
        /// Set on the buffer where the peak first reaches the VoiceGain threshold, and cleared once
        /// no buffer has reached it for longer than _voiceDelay.
        /// </summary>
        private bool _voiceActive = false;
        private DateTime _voiceDetectedAt = DateTime.Now;
        /// <summary>
        /// Fraction of full scale a buffer's peak must reach to count as voice. With the default
        /// 0.3 the threshold is 32767 × 0.3, about 9830.
        /// </summary>
        public float VoiceGain
        {
            get;
            set;
        }

        private TimeSpan _voiceDelay = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Milliseconds of quiet after the last loud buffer before VoiceEnded fires. The getter
        /// rounds the stored TimeSpan with Convert.ToInt32.
        /// </summary>
        public Int32 VoiceDelay
        {
            get
            {
                return Convert.ToInt32(_voiceDelay.TotalMilliseconds);
            }
            set
            {
                _voiceDelay = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// While KeepBufferLive is on and the averaged buffer exceeds this, single incoming packets
        /// are dropped, at most one per second and never two in a row.
        /// </summary>
        private TimeSpan _desiredMaxDelay = TimeSpan.FromMilliseconds(500);

        private TimeSpan _autoBufferMinDelay = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Clamped to 80–500 ms. A value under 100 ms also switches off the pause/play cycling and
        /// uses a 100 ms offset; otherwise the offset is 200 ms. Example: setting 150 ms gives
        /// offset 200 and DesiredMaxDelay 350 ms. Setting 80 ms gives 180 ms, which the
        /// DesiredMaxDelay setter raises to its 200 ms floor.
        /// </summary>
        public TimeSpan AutoBufferMinDelay
        {
            get { return _autoBufferMinDelay; }
            set
            {
                if (value < TimeSpan.FromMilliseconds(80))
                {
                    _autoBufferMinDelay = TimeSpan.FromMilliseconds(80);
                }
                else if (value > TimeSpan.FromSeconds(.5))
                {
                    _autoBufferMinDelay = TimeSpan.FromMilliseconds(500);
                }
                else
                {
                    _autoBufferMinDelay = value;
                }

                if (_autoBufferMinDelay.TotalMilliseconds < 100)
                {
                    _pausePlayActive = false;
                    _desiredDelayOffset = TimeSpan.FromMilliseconds(100);
                }
                else
                {
                    _pausePlayActive = true;
                    _desiredDelayOffset = TimeSpan.FromMilliseconds(200);
                }
                DesiredMaxDelay = _autoBufferMinDelay + _desiredDelayOffset;
                // Stored as the baseline that BufferIsLiveAndStreaming, DoClearBuffer(true) and
                // stream end restore after AutoBuffering has widened the minimum by 50 ms steps.
                _origBufferMinDelay = _autoBufferMinDelay;
            }
        }

        private TimeSpan _autoBufferMaxDelay = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Once the averaged buffered duration reaches this, AutoBuffering queues a ClearBuffer. It
        /// is not clamped, and it is also saved as the baseline to restore.
        /// </summary>
        public TimeSpan AutoBufferMaxDelay
        {
            get { return _autoBufferMaxDelay; }
            set
            {
                _autoBufferMaxDelay = value;
                _origBufferMaxDelay = _autoBufferMaxDelay;
            }
        }

        /// <summary>
        /// Baselines restored whenever the stream toggles, ends, is cleared with restore, or the
        /// devices are destroyed.
        /// </summary>
        private TimeSpan _origBufferMinDelay = TimeSpan.FromMilliseconds(100);
        private TimeSpan _origBufferMaxDelay = TimeSpan.FromSeconds(1);
        private TimeSpan _desiredDelayOffset = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Clamped to 200–1500 ms and never below AutoBufferMinDelay plus the current offset.
        /// Example with min 100 ms and offset 200 ms: setting 250 ms gives 300 ms. Setting 2 s
        /// gives 1500 ms. Setting 150 ms goes to the first branch and gives 300 ms, because 300
        /// exceeds 200.
        /// </summary>
        public TimeSpan DesiredMaxDelay
        {
            get { return _desiredMaxDelay; }
            set 
            {
                if (value < TimeSpan.FromMilliseconds(200))
                {
                    if(_autoBufferMinDelay + _desiredDelayOffset > TimeSpan.FromMilliseconds(200) )
                        _desiredMaxDelay = _autoBufferMinDelay + _desiredDelayOffset;
                    else
                        _desiredMaxDelay = TimeSpan.FromMilliseconds(200);
                }
                else if (value > TimeSpan.FromSeconds(1.5))
                {
                    _desiredMaxDelay = TimeSpan.FromMilliseconds(1500);
                }
                else if (value < _autoBufferMinDelay + _desiredDelayOffset)
                {
                    _desiredMaxDelay = _autoBufferMinDelay + _desiredDelayOffset;
                }
                else
                {
                    _desiredMaxDelay = value;
                }
                OnInfo("SetDesiredMaxDelay: " + DesiredMaxDelay.TotalMilliseconds.ToString() + "ms");
            }
        }

        /// <summary>
        /// When true, a buffer loss during listening widens the min and desired delays by 50 ms
        /// each time until desired reaches 1500 ms, and BufferIsLiveAndStreaming copies this flag
        /// into KeepBufferLive.
        /// </summary>
        private Boolean _autoAdjustBufferForLatency = false;
        public Boolean AutoAdjustBufferForLatency
        {
            get
            { 
                return _autoAdjustBufferForLatency;
            }
            set
            {
                _autoAdjustBufferForLatency = value;
            }
        }

        /// <summary>
        /// Set through BufferIsLiveAndStreaming. The ToggledOn flag and time mark a one-second
        /// grace after streaming starts, during which pushed audio is discarded.
        /// </summary>
        private Boolean _bufferIsLiveAndStreaming = false;
        private Boolean _bufferIsLiveAndStreamingToggledOn = false;
        private DateTime _bufferIsLiveAndStreamingChangedAt = DateTime.Now;
        private object _bufferIsLiveAndStreamingLock = new object();
        /// <summary>
        /// Acts only on an actual change, under its own lock. Every change clears the pending
        /// Play/Pause flags and the loss flag and restores the baseline delays. Turning it on also
        /// starts the one-second grace period.
        /// </summary>
        public Boolean BufferIsLiveAndStreaming
        {
            get {
                return _bufferIsLiveAndStreaming;
            }
            set
            {
                lock (_bufferIsLiveAndStreamingLock)
                {
                    if (_bufferIsLiveAndStreaming != value)
                    {
                        _bufferIsLiveAndStreaming = value;
                        if (_bufferIsLiveAndStreaming == true)
                        {
                            _bufferIsLiveAndStreamingToggledOn = true;
                            _bufferIsLiveAndStreamingChangedAt = DateTime.Now;
                        }
                        _bufferLossed = false;
                        _playCalledAndWaiting = false;
                        _pauseCalledAndWaiting = false;
                        _lastBufferedDuration = TimeSpan.Zero;
                        _autoBufferMaxDelay = _origBufferMaxDelay;
                        _autoBufferMinDelay = _origBufferMinDelay;
                        // Uses a fixed 100 ms here rather than the offset, but the DesiredMaxDelay
                        // setter then raises it to at least min plus offset. With min 100 ms and
                        // offset 200 ms the request of 200 ms becomes 300 ms.
                        DesiredMaxDelay = _autoBufferMinDelay + TimeSpan.FromMilliseconds(100);

                        if (AutoAdjustBufferForLatency == true)
                            KeepBufferLive = true;
                        else
                            KeepBufferLive = false;
                    }
                }
            }
        }

        /// <summary>
        /// True after a single packet or half of a batch was dropped. The next single packet is
        /// then always played, so drops never happen back to back.
        /// </summary>
        private Boolean _skippedBuffer = false;
        /// <summary>
        /// Enables the dropping of audio when the buffer grows too large. It also makes
        /// PushPCMAudio keep only the newest monitored block.
        /// </summary>
        public Boolean KeepBufferLive
        {
            get;
            set;
        }


        #endregion Playback 

        #region Capture

        /// <summary>
        /// Passed to WaveIn and WaveInEvent as NumberOfBuffers at capture start.
        /// </summary>
        public Int32 CaptureNumberOfBuffers
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes BufferMilliseconds for capture through Int32.Parse, so it must hold whole
        /// milliseconds.
        /// </summary>
        public TimeSpan CaptureDeviceBufferLatency
        {
            get;
            set;
        }

        #endregion Capture


        /// <summary>
        /// Set by the signal thread in a finally block, so it becomes true after a CreateDevices
        /// signal even when no device could be opened. Audio pushes and AutoBuffering are ignored
        /// while it is false.
        /// </summary>
        public Boolean DevicesActive
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved to a device only when playback is next created. SetDevices re-creates running
        /// devices so a new name takes effect.
        /// </summary>
        public string PlaybackDevice
        {
            get;
            set;
        }

        public string CaptureDevice
        {
            get;
            set;
        }

        public Boolean IsRecording
        {
            get
            {
                return _recording;
            }
        }

        /// <summary>
        /// When true, each captured buffer is also queued as PushPCMAudio so the user hears their
        /// own microphone through the playback buffer. PauseRecording mutes and restores Volume
        /// around recording while this is on.
        /// </summary>
        public Boolean MonitorRecordingWaveForm
        {
            get;
            set;
        }

        #endregion

        #region Audio Device Handling

        /// <summary>
        /// Created once by the constructor. Dispose joins it and, if it does not end in time,
        /// aborts it.
        /// </summary>
        Thread _signalThread;

        /// <summary>
        /// Runs in the background so the thread does not keep the process alive.
        /// </summary>
        private void StartSignalListenerThread()
        {
            if (_signalThread == null)
            {
                _signalThread = new Thread(SignalListenerThread);
                _signalThread.IsBackground = true;
                _signalThread.Name = "VoipAudioDeviceSignalThread";
                _signalThread.Priority = ThreadPriority.Normal;
                // Set before the start, so a Dispose that comes first is not overwritten.
                isRunning = true;
                _signalThread.Start();
            }
        }

        /// <summary>
        /// Loops until isRunning is false. Each pass takes a snapshot of the pending signals,
        /// handles them in order, then runs the grace-period bookkeeping and AutoBuffering, and
        /// sleeps 10 ms. Device creation, teardown, decoding and all Play/Pause calls happen only
        /// here, so they never overlap. On exit, normal or by exception, it stops capture and
        /// playback itself.
        /// </summary>
        private void SignalListenerThread()
        {
            try
            {
                var localIsRunning = true;
                var processingTimedOut = false;
                int n = 0;
                while (localIsRunning)
                {
                    // The continue jumps back to the loop test, which now sees false, so a cleared
                    // isRunning ends the loop without handling more signals.
                    localIsRunning = isRunning;
                    if( !localIsRunning )
                        continue;

                    processingTimedOut = false;
                    // Count is read outside the lock only as a quick check. The copy and clear
                    // happen together under the lock, so signals added by other threads meanwhile
                    // stay queued for the next pass.
                    if (_signals.Count > 0)
                    {
                        Signals[] currentSignals;
                        lock (_signalLock)
                        {
                            currentSignals = new Signals[_signals.Count];
                            _signals.CopyTo(currentSignals);
                            _signals.Clear();
                        }
                        foreach (var signal in currentSignals)
                        {
                            switch (signal)
                            {
                                case Signals.CreateDevices:
                                    // Setting processingTimedOut makes later audio signals and
                                    // ClearBuffer in the same snapshot be skipped, and
                                    // AutoBuffering is not run on this pass.
                                    processingTimedOut = true;

                                    try
                                    {
                                        if (!DevicesActive)
                                        {
                                            // Playback is built before capture, with pauses after
                                            // each step. Both Create methods return early if their
                                            // device already exists.
                                            CreatePlaybackStream();
                                            Thread.Sleep(200);
                                            StartCapturing();
                                            Thread.Sleep(100);
                                        }
                                    }
                                    finally
                                    {
                                        // Runs even if creation threw, so callers waiting on
                                        // DevicesActive are released. The event is suppressed once
                                        // Dispose has begun.
                                        DevicesActive = true;
                                        if (DevicesCreated != null && !_disposed && isRunning)
                                            DevicesCreated(this, EventArgs.Empty);
                                    }

                                    break;
                                case Signals.DestroyDevices:
                                    processingTimedOut = true;
                                    // Resets loss tracking and delay windows so the next session
                                    // starts from the configured baselines.
                                    _bufferLossed = false;
                                    _lastBufferedDuration = TimeSpan.Zero;
                                    _autoBufferMaxDelay = _origBufferMaxDelay;
                                    _autoBufferMinDelay = _origBufferMinDelay;
                                    // The player is about to be disposed and can never report the
                                    // awaited state, so any pending Play or Pause is marked done
                                    // here.
                                    if (_pauseCalledAndWaiting)
                                    {
                                        _pauseCalledAndWaiting = false;
                                        OnInfo("Pause() Done");
                                    }
                                    if (_playCalledAndWaiting)
                                    {
                                        _playCalledAndWaiting = false;
                                        OnInfo("Play() Done");
                                    }

                                    try
                                    {
                                        if (DevicesActive)
                                        {
                                            // Capture is stopped before playback, so monitored
                                            // microphone samples stop arriving before the buffer
                                            // they feed goes away.
                                            StopCapturing();
                                            Thread.Sleep(100);
                                            StopPlaybackStream();
                                            Thread.Sleep(200);
                                        }
                                    }
                                    finally
                                    {
                                        DevicesActive = false;
                                        if (DevicesDestroyed != null && !_disposed && isRunning)
                                            DevicesDestroyed(this, EventArgs.Empty);
                                    }
                                    break;
                                // Every push adds one signal and one packet, but the first
                                // PushSpeexAudio in a snapshot drains all queued packets. Example:
                                // three pushes give signals [Push, Push, Push]; the first copies
                                // three packets, so n is 2, and the other two find none and get n
                                // = −1, so they do nothing.
                                case Signals.PushSpeexAudio:
                                    VoipAudioDataArgs[] arrSpeexBuffers;
                                    lock (_signalLock)
                                    {
                                        arrSpeexBuffers = new VoipAudioDataArgs[_speexpackets.Count];
                                        _speexpackets.CopyTo(arrSpeexBuffers);
                                        n = arrSpeexBuffers.Length - 1;
                                        _speexpackets.Clear();
                                    }
                                    // Packets are discarded when none are left, when a device
                                    // signal came earlier in this snapshot, when devices are
                                    // inactive, when the stream is not live, or during the
                                    // one-second grace after it went live.
                                    if (n >= 0 && !processingTimedOut && DevicesActive && _bufferIsLiveAndStreaming && !_bufferIsLiveAndStreamingToggledOn)
                                    {
                                        if (n > 0)
                                        {
                                            // After a buffer loss, a backlog of four or more
                                            // packets is played at half density. Example: five
                                            // packets (n = 4) play indices 0, 2 and 4 and drop 1
                                            // and 3.
                                            if (n > 2 && KeepBufferLive == true && _bufferLossed)
                                            {
                                                OnInfo("FastForwardingOnPacketRecovery...");
                                                for (int i = 0; i < arrSpeexBuffers.Length; i += 2)
                                                {
                                                    if (!DecodeAndPlay(arrSpeexBuffers[i].Buffer, arrSpeexBuffers[i].Count))
                                                        OnInfo("1DecodeAndPlayFailed!");
                                                }
                                                _fastForwardTime = DateTime.Now;
                                                _skippedBuffer = true;
                                            }
                                            else
                                            {
                                                foreach (var audiodata in arrSpeexBuffers)
                                                    if (!DecodeAndPlay(audiodata.Buffer, audiodata.Count))
                                                        OnInfo("2DecodeAndPlayFailed!");
                                            }
                                        }
                                        else
                                        {
                                            // A lone packet is dropped only when the averaged
                                            // buffer exceeds DesiredMaxDelay, the previous packet
                                            // was not dropped, and the last fast-forward was over
                                            // a second ago.
                                            if (KeepBufferLive == true && _skippedBuffer == false && _bufferedDuration.TotalMilliseconds > _desiredMaxDelay.TotalMilliseconds && (DateTime.Now - _fastForwardTime).TotalSeconds > 1)
                                            {
                                                OnInfo("FastForwardingOnBufferOverDesiredMaxDelay");
                                                _fastForwardTime = DateTime.Now;
                                                _skippedBuffer = true;
                                            }
                                            else
                                            {
                                                _skippedBuffer = false;
                                                if (!DecodeAndPlay(arrSpeexBuffers[n].Buffer, arrSpeexBuffers[n].Count))
                                                    OnInfo("3DecodeAndPlayFailed!");
                                            }
                                        }
                                        // Cleared once the first packets after a loss have
                                        // had their fast-forward check.
                                        _bufferLossed = false;
                                    }
                                    break;
                                case Signals.PushPCMAudio:
                                    VoipAudioDataArgs[] arrPcmBuffers;
                                    lock (_signalLock)
                                    {
                                        arrPcmBuffers = new VoipAudioDataArgs[_micsamples.Count];
                                        _micsamples.CopyTo(arrPcmBuffers);
                                        _micsamples.Clear();
                                    }
                                    // The same gates as for Speex packets apply, so monitored
                                    // audio plays only while the stream is live.
                                    if (!processingTimedOut && DevicesActive && _bufferIsLiveAndStreaming && !_bufferIsLiveAndStreamingToggledOn)
                                    {
                                        n = arrPcmBuffers.Length - 1;
                                        // With KeepBufferLive off, every queued block is played.
                                        // With it on, or with a single block, only the newest
                                        // block is played and older ones are dropped.
                                        if (n > 0 && KeepBufferLive == false)
                                        {
                                            foreach (var audiodata in arrPcmBuffers)
                                                PushPCMAudioBytesToWaveProvider(audiodata.Buffer, 0, audiodata.Count);
                                        }
                                        else if (n >= 0)
                                        {
                                            PushPCMAudioBytesToWaveProvider(arrPcmBuffers[n].Buffer, arrPcmBuffers[n].Offset, arrPcmBuffers[n].Count);
                                        }
                                    }
                                    break;
                                case Signals.ClearBuffer:
                                    // Only the first ClearBuffer in a snapshot acts, and it also
                                    // blocks the audio signals that follow it in the same
                                    // snapshot.
                                    if (!processingTimedOut)
                                    {
                                        processingTimedOut = true;
                                        _bufferedDuration = TimeSpan.Zero;
                                        if (DevicesActive)
                                            DoClearBuffer(_restoreOrigLatency);
                                    }
                                    break;
                            }
                        }
                    }
                    // Runs only on passes where no device or clear signal was handled, and only
                    // while devices are active.
                    if (!processingTimedOut && DevicesActive)
                    {
                        if (_bufferIsLiveAndStreamingToggledOn && DateTime.Now - _bufferIsLiveAndStreamingChangedAt > TimeSpan.FromSeconds(1))
                        {
                            _bufferIsLiveAndStreamingToggledOn = false;
                        }
                        else if (_bufferIsLiveAndStreamingToggledOn)
                        {
                            // During the grace second, about every tenth AutoBuffering pass
                            // reports the remaining grace time through BufferedDurationChanged.
                            if (_autoBufferCount > 9)
                            {
                                _autoBufferCount = 0;
                                var d = TimeSpan.FromSeconds(1) - (DateTime.Now - _bufferIsLiveAndStreamingChangedAt);
                                if (BufferedDurationChanged != null)
                                    BufferedDurationChanged(d, new StoppedEventArgs());
                            }
                        }

                        AutoBuffering();
                    }

                    // Sets the polling rate, at most about 100 passes a second. Any timing in
                    // AutoBuffering counts passes rather than wall time.
                    Thread.Sleep(10);
                    localIsRunning = isRunning;
                }
            }
            catch (Exception)
            {
                // Any exception escaping the loop ends the thread for good. The stop calls below
                // still release the devices.
                isRunning = false;
            }
            StopCapturing();
            Thread.Sleep(100);
            StopPlaybackStream();
            Thread.Sleep(100);
            isRunning = false;
        }

        private Object _volumeLock = new object();
        private Boolean _playerStoppedEventAttached = false;
        private Boolean _sampleProviderEventsAttached = false;

        /// <summary>
        /// Builds the playback chain BufferedWaveProvider → SampleChannel → MeteringSampleProvider
        /// → SampleToWaveProvider → player. It returns false if a player already exists or any step
        /// fails. The player is only initialised here; AutoBuffering starts it with Play once
        /// enough audio is buffered.
        /// </summary>
        private Boolean CreatePlaybackStream()
        {
            if (_player != null)
                return false;
            try
            {
                _playerProvider = null;
                try
                {
                    _playerProvider = new BufferedWaveProvider(_codec.RecordFormat);
                    // A 20-second ceiling. With DiscardOnBufferOverflow set, samples that do not
                    // fit are dropped instead of throwing from AddSamples.
                    _playerProvider.BufferDuration = TimeSpan.FromSeconds(20);
                    _playerProvider.DiscardOnBufferOverflow = true;
                }
                catch (Exception)
                {
                    _playerProvider = null;
                }

                ISampleProvider sampleStream = null;
                if (_playerProvider != null)
                {
                    try
                    {
                        sampleStream = CreatePlayerSampleProvider(_playerProvider);
                    }
                    catch (Exception)
                    {
                        sampleStream = null;
                    }
                }

                if (sampleStream != null)
                {
                    switch (WaveType)
                    {
                        case WaveDeviceType.DirectSound:
                            try
                            {
                                DirectSoundOut dsOut = new DirectSoundOut(
                                    GetDirectSoundDevice(PlaybackDevice),
                                    Int32.Parse(DeviceBufferLatency.TotalMilliseconds.ToString()));
                                if (dsOut != null)
                                    _player = dsOut;
                            }
                            catch (Exception)
                            {
                                _player = null;
                            }
                            break;
                        case WaveDeviceType.WaveFunc:
                            try
                            {
                                // A function callback delivers buffer completions without needing
                                // a window message loop.
                                WaveOut waveOut = new WaveOut(WaveCallbackInfo.FunctionCallback());
                                waveOut.DeviceNumber = GetWaveOutDevice(PlaybackDevice);
                                waveOut.NumberOfBuffers = NumberOfBuffers;
                                waveOut.DesiredLatency = Int32.Parse(DeviceBufferLatency.TotalMilliseconds.ToString());
                                if (waveOut != null)
                                    _player = waveOut;
                            }
                            catch (Exception)
                            {
                                _player = null;
                            }
                            break;
                        case WaveDeviceType.WaveEvent:
                            try
                            {
                                WaveOutEvent waveOut = new WaveOutEvent();
                                waveOut.DeviceNumber = GetWaveOutDevice(PlaybackDevice);
                                waveOut.NumberOfBuffers = NumberOfBuffers;
                                waveOut.DesiredLatency = Int32.Parse(DeviceBufferLatency.TotalMilliseconds.ToString());
                                if (waveOut != null)
                                    _player = waveOut;
                            }
                            catch (Exception)
                            {
                                _player = null;
                            }
                            break;
                        default:
                            return false;
                    }
                    try
                    {
                        if (_player != null)
                        {
                            // Subscribed before Init so a failure is still reported, and flagged
                            // so StopPlaybackStream removes it only once.
                            _player.PlaybackStopped += new EventHandler<StoppedEventArgs>(_player_PlaybackStopped);
                            _playerStoppedEventAttached = true;
                            // If Init throws, _player is set to null and the method returns false,
                            // although the event subscription and the sample chain stay as they
                            // were.
                            _player.Init(new SampleToWaveProvider(sampleStream));
                        }
                    }
                    catch (Exception)
                    {
                        _player = null;
                    }
                }
            }
            catch (Exception)
            {
                _player = null;
            }

            return _player != null;
        }

        /// <summary>
        /// Reports DevicesUnplugged only when playback stopped with exactly a
        /// DirectSoundDeviceMissingException. Other stop reasons and other exception types are
        /// ignored.
        /// </summary>
        void _player_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (DevicesUnplugged != null && e != null && e.Exception != null)
            {
                if (e.Exception.GetType() == typeof(DirectSoundDeviceMissingException))
                    DevicesUnplugged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// SampleChannel is built with forceStereo true, so mono codec output plays on both
        /// channels. The meter wraps the channel, so PostVolumeMeter sees levels after Volume is
        /// applied.
        /// </summary>
        private ISampleProvider CreatePlayerSampleProvider(IWaveProvider waveProvider)
        {
            _playerChannel = new SampleChannel(waveProvider, true);
            _playerChannel.PreVolumeMeter += new EventHandler<StreamVolumeEventArgs>(_playerChannel_PreVolumeMeter);
            _playerVolumeMeter = new MeteringSampleProvider(_playerChannel);
            _playerVolumeMeter.StreamVolume += new EventHandler<StreamVolumeEventArgs>(_playerVolumeMeter_StreamVolume);
            _sampleProviderEventsAttached = true;
            return _playerVolumeMeter;
        }

        void _playerChannel_PreVolumeMeter(object sender, StreamVolumeEventArgs e)
        {
            if (PreVolumeMeter != null)
                PreVolumeMeter(this, e);
        }

        void _playerVolumeMeter_StreamVolume(object sender, StreamVolumeEventArgs e)
        {
            if (PostVolumeMeter != null)
                PostVolumeMeter(this, e);
        }


        /// <summary>
        /// Unsubscribing with new delegate instances works because delegate equality compares
        /// target and method. Failures from Stop and Dispose are swallowed so teardown always
        /// reaches _player = null. _playerProvider is kept.
        /// </summary>
        private void StopPlaybackStream()
        {
            if (_playerRecorder != null)
            {
                _playerRecorder.Dispose();
                _playerRecorder = null;
            }

            if (_player != null)
            {
                if (_sampleProviderEventsAttached)
                {
                    _sampleProviderEventsAttached = false;
                    _playerChannel.PreVolumeMeter -= new EventHandler<StreamVolumeEventArgs>(_playerChannel_PreVolumeMeter);
                    _playerVolumeMeter.StreamVolume -= new EventHandler<StreamVolumeEventArgs>(_playerVolumeMeter_StreamVolume);
                }
                if (_playerStoppedEventAttached)
                {
                    _playerStoppedEventAttached = false;
                    _player.PlaybackStopped -= new EventHandler<StoppedEventArgs>(_player_PlaybackStopped);
                }

                try
                {
                    _player.Stop();
                }
                catch (Exception)
                {
                }

                try
                {
                    _player.Dispose();
                }
                catch (Exception)
                {
                }
                _player = null;
            }
        }

        /// <summary>
        /// Opens the capture device chosen by CaptureDevice in _codec.RecordFormat, so captured PCM
        /// already matches what the encoder expects. It returns false if capture already exists. It
        /// returns true whenever a device object was kept, even if StartRecording then failed and
        /// left _recording false.
        /// </summary>
        private Boolean StartCapturing()
        {
            if (_capture != null)
                return false;

            // Pause before opening capture; the signal thread has already slept after creating
            // playback.
            Thread.Sleep(100);
            try
            {
                switch (WaveType)
                {
                    // DirectSound has no capture path here, so it shares the function-callback
                    // WaveIn used for WaveFunc.
                    case WaveDeviceType.DirectSound:
                    case WaveDeviceType.WaveFunc:
                        try
                        {
                            WaveIn waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback());
                            if (waveIn != null)
                            {
                                try
                                {
                                    waveIn.DeviceNumber = GetWaveInDevice(CaptureDevice);
                                    waveIn.WaveFormat = _codec.RecordFormat;
                                    waveIn.NumberOfBuffers = CaptureNumberOfBuffers;
                                    // Same whole-millisecond parse as playback. A failure drops
                                    // the device, and capture stays absent.
                                    waveIn.BufferMilliseconds = Int32.Parse(CaptureDeviceBufferLatency.TotalMilliseconds.ToString());
                                }
                                catch (Exception)
                                {
                                    waveIn = null;
                                }
                                if (waveIn != null)
                                    _capture = waveIn;
                            }
                        }
                        catch (Exception)
                        {
                            _capture = null;
                        }
                        break;
                    case WaveDeviceType.WaveEvent:
                        try
                        {
                            WaveInEvent waveIn = new WaveInEvent();
                            if (waveIn != null)
                            {
                                try
                                {
                                    waveIn.DeviceNumber = GetWaveInDevice(CaptureDevice);
                                    waveIn.WaveFormat = _codec.RecordFormat;
                                    waveIn.NumberOfBuffers = CaptureNumberOfBuffers;
                                    waveIn.BufferMilliseconds = Int32.Parse(CaptureDeviceBufferLatency.TotalMilliseconds.ToString());
                                }
                                catch (Exception)
                                {
                                    waveIn = null;
                                }
                                if (waveIn != null)
                                    _capture = waveIn;
                            }
                        }
                        catch (Exception)
                        {
                            _capture = null;
                        }
                        break;
                }

                if (_capture != null)
                {
                    // Subscribed before StartRecording so the first buffer is not missed.
                    // _recording is set first because the handler ignores buffers while it is
                    // false.
                    _capture.DataAvailable += new EventHandler<WaveInEventArgs>(_capture_DataAvailable);
                    _captureEventsAttached = true;
                    _recording = true;

                    try
                    {
                        _capture.StartRecording();
                    }
                    catch (Exception)
                    {
                        _recording = false;
                    }
                }
            }
            catch (Exception)
            {
                _capture = null;
            }

            return _capture != null;
        }

        /// <summary>
        /// Runs on the capture thread. PreProcessMicSamples always runs first and may rewrite
        /// e.Buffer in place with gain or silence. While PauseRecording is true, a buffer passes
        /// only when PreProcessMicSamples reports the start of voice; otherwise every buffer
        /// passes.
        /// </summary>
        void _capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (!_disposed && _recording)
            {
                if (PreProcessMicSamples(e.Buffer, e.BytesRecorded) || !_pauseRecording)
                {
                    if (MonitorRecordingWaveForm)
                    {
                        lock (_signalLock)
                        {
                            try
                            {
                                _signals.Add(Signals.PushPCMAudio);
                                // The buffer is cloned because NAudio reuses it for the next
                                // callback. Only BytesRecorded bytes are marked valid.
                                _micsamples.Add(new VoipAudioDataArgs((byte[])e.Buffer.Clone(), 0, e.BytesRecorded));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    try
                    {
                        if (UseSpeexEncoding == true)
                        {
                            if (EncodedMicrophoneData != null)
                            {
                                // The frame is kept in encodedMicrophoneData and a clone is
                                // raised. If EncodeToSpeex returns null, the Clone call throws and
                                // the catch below reports it through Info.
                                encodedMicrophoneData = EncodeToSpeex(e);
                                if (EncodedMicrophoneData != null)
                                    EncodedMicrophoneData(this, new VoipAudioDataArgs((byte[])encodedMicrophoneData.Clone(), 0, encodedMicrophoneData.Length));
                            }
                        }
                        else
                        {
                            if (EncodedMicrophoneData != null)
                                EncodedMicrophoneData(this, new VoipAudioDataArgs((byte[])e.Buffer.Clone(), 0, e.BytesRecorded));
                        }
                    }
                    catch (Exception ex)
                    {
                        OnInfo("Exception processing mic samples. " + ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// The value is clamped to 0–100 for the hardware mixer. On Windows 6 and later it sets
        /// every Volume control on the open capture device's mixer line. On older versions it walks
        /// the mixer's WaveIn destination to its microphone sources. Mixer failures are swallowed,
        /// and the software gain below is then updated from the unclamped value.
        /// </summary>
        public Double MicLevelAdjust
        {
            set
            {
                var percent = Math.Max(Math.Min(value, 100), 0);
                try
                {
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        if (_capture != null)
                        {
                            if (_capture.GetType() == typeof(WaveInEvent))
                            {
                                foreach (var mc in ((WaveInEvent)_capture).GetMixerLine().Controls)
                                {
                                    switch (mc.ControlType)
                                    {
                                        case MixerControlType.Volume:
                                            UnsignedMixerControl umc = (UnsignedMixerControl)mc;
                                            umc.Percent = percent;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (var mc in ((WaveIn)_capture).GetMixerLine().Controls)
                                {
                                    switch (mc.ControlType)
                                    {
                                        case MixerControlType.Volume:
                                            UnsignedMixerControl umc = (UnsignedMixerControl)mc;
                                            umc.Percent = percent;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Mixer mixer = new Mixer(GetWaveInDevice(CaptureDevice));
                        foreach (var dest in mixer.Destinations)
                        {
                            if (dest.ComponentType == MixerLineComponentType.DestinationWaveIn)
                            {
                                foreach (var source in dest.Sources)
                                {
                                    if (source.ComponentType == MixerLineComponentType.SourceMicrophone)
                                    {
                                        foreach (var mc in source.Controls)
                                        {
                                            switch (mc.ControlType)
                                            {
                                                case MixerControlType.Volume:
                                                    UnsignedMixerControl umc = (UnsignedMixerControl)mc;
                                                    umc.Percent = percent;
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Software gain in MicLevelAdj. Above 100 it is (value − 100) / 10 with a floor of
                // 1, so 150 gives 5 and 105 gives 1. Below 10 % it is percent / 10 with a floor of
                // 0.5, so 7 gives 0.7 and 3 gives 0.5. Otherwise it is 1.
                if (value > 100)
                {
                    MicLevelAdj = Math.Max(((float)value - 100f) / 10f, 1);
                }
                else if (percent < 10)
                {
                    MicLevelAdj = Math.Max((float)percent / 10f, .5f);
                }
                else
                {
                    MicLevelAdj = 1;
                }
            }
        }

        /// <summary>
        /// Multiplier applied to each microphone sample in PreProcessMicSamples. At exactly 1 the
        /// samples are left untouched.
        /// </summary>
        public volatile float MicLevelAdj = 1;
        /// <summary>
        /// Maps to SilenceLevel = 300 × value, clamped to 3–900. Example: 0.5 gives 150, 0.005
        /// gives 3 and 5 gives 900. The getter divides back by 300, so the readable range is
        /// 0.01–3.
        /// </summary>
        public float SquelchLevel
        {
            get
            {
                return (float)SilenceLevel / SilenceFactor;
            }
            set
            {
                if (value < 0.01f)
                    SilenceLevel = Convert.ToInt16(Math.Min(3f, short.MaxValue));
                else if (value > 3)
                    SilenceLevel = Convert.ToInt16(Math.Min(900f, short.MaxValue));
                else
                    SilenceLevel = Convert.ToInt16(Math.Min(SilenceFactor * value, short.MaxValue));
            }
        }

        private const short SilenceFactor = 300;
        /// <summary>
        /// Peak sample value below which a microphone buffer is replaced with silence. The default
        /// equals one unit of SquelchLevel.
        /// </summary>
        private short SilenceLevel = SilenceFactor;

        /// <summary>
        /// Reused across callbacks and grown only when a larger buffer arrives, to avoid allocating
        /// on every capture.
        /// </summary>
        private short[] _micProcessBuffer = new short[1];
        private short[] _micProcessBufferEmpty = new short[1];

        /// <summary>
        /// Works only on an even byte count of at least 2, reading the bytes as 16-bit samples. It
        /// applies MicLevelAdj with saturation, zeroes the whole byte buffer when the peak is under
        /// SilenceLevel, and tracks voice activity. It returns true only on the buffer where voice
        /// is first detected.
        /// </summary>
        private Boolean PreProcessMicSamples(byte[] buffer, int length)
        {
            if (length >= 2 && (length % 2) == 0)
            {
                // Sized in samples, two bytes each, with one spare element.
                if (_micProcessBuffer.Length < length / 2)
                    _micProcessBuffer = new short[length / 2 + 1];
                Buffer.BlockCopy(buffer, 0, _micProcessBuffer, 0, length);

                if (MicLevelAdj != 1)
                {
                    for (int i = 0; i < length / 2; i++)
                        _micProcessBuffer[i] = Convert.ToInt16(Math.Max(Math.Min(Math.Floor(_micProcessBuffer[i] * MicLevelAdj), Int16.MaxValue), Int16.MinValue));

                    Buffer.BlockCopy(_micProcessBuffer, 0, buffer, 0, length);
                }

                // The squelch tests the largest value in the sample array, so loud negative
                // excursions alone do not lift it. Only the byte buffer is cleared; the sample
                // array keeps its values for voice detection.
                if (_micProcessBuffer.Max() < SilenceLevel)
                    Array.Clear(buffer, 0, length);

                if (VoiceDetection)
                {
                    // The voice test uses the same peak against 32767 × VoiceGain. Each loud
                    // buffer refreshes _voiceDetectedAt while voice is active.
                    if (_micProcessBuffer.Max() >= Int16.MaxValue * VoiceGain)
                    {
                        if (!_voiceActive)
                        {
                            _voiceActive = true;
                            _voiceDetectedAt = DateTime.Now;
                            OnVoiceDetected();
                            // The true result here is what lets this onset buffer through
                            // _capture_DataAvailable even while recording is paused.
                            return true;
                        }
                        else
                        {
                            _voiceDetectedAt = DateTime.Now;
                        }
                    }
                    else if (_voiceActive && DateTime.Now - _voiceDetectedAt > _voiceDelay)
                    {
                        _voiceActive = false;
                        OnVoiceEnded();
                    }
                }
            }
            return false;
        }

        private Int16 lastRawMax = Int16.MaxValue;
        private DateTime lastRawMaxTime = DateTime.Now;
        private TimeSpan lastRawMaxTimeout = TimeSpan.FromSeconds(.5);

        private void NormalizeMicSamples(byte[] buffer, int length)
        {
            if (_micProcessBuffer.Max() > lastRawMax)
                lastRawMax = _micProcessBuffer.Max();

            if (lastRawMax > 0)
            {
                short newMax = 24000;
                for (int i = 0; i < length / 2; i++)
                    _micProcessBuffer[i] = Convert.ToInt16(Math.Round(Math.Min(_micProcessBuffer[i] * (newMax / lastRawMax), Convert.ToDouble(Int16.MaxValue))));
                
                Buffer.BlockCopy(_micProcessBuffer, 0, buffer, 0, length);
            }
        }


        private void StopCapturing()
        {
            if (_capture != null)
            {
                if (_captureEventsAttached)
                {
                    _captureEventsAttached = false;
                    _capture.DataAvailable -= new EventHandler<WaveInEventArgs>(_capture_DataAvailable);
                }
                // Cleared before StopRecording so any buffer delivered during the stop is ignored
                // by _capture_DataAvailable.
                _recording = false;
                try
                {
                    _capture.StopRecording();
                    _capture.Dispose();
                }
                catch (Exception)
                {
                }
                _capture = null;
            }
        }

        /// <summary>
        /// Encodes the recorded bytes of one capture buffer. It returns null for a null or empty
        /// buffer or when the codec throws.
        /// </summary>
        public Byte[] EncodeToSpeex(WaveInEventArgs e)
        {
            try
            {
                if (e.Buffer != null && e.BytesRecorded > 0)
                    return _codec.Encode(e.Buffer, 0, e.BytesRecorded);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// On a decode exception the codec is replaced, but at most once a second measured from
        /// codecLastCreated, which starts at construction time. The failed packet is dropped by
        /// returning null.
        /// </summary>
        private Byte[] DecodeFromSpeex(Byte[] encodedData, Int32 length)
        {
            try
            {
                return _codec.Decode(encodedData, 0, length);
            }
            catch (Exception)
            {
                if (DateTime.Now - codecLastCreated > TimeSpan.FromSeconds(1))
                {
                    codecLastCreated = DateTime.Now;
                    _codec = new ObviTix.Codecs.NarrowBandSpeexCodec();
                }
                return null;
            }
        }
        private DateTime codecLastCreated = DateTime.Now;

        /// <summary>
        /// Decodes when UseSpeexEncoding is on, otherwise pushes the bytes as PCM. It returns false
        /// for a null buffer, a failed decode, or a missing or failing playback buffer.
        /// </summary>
        private Boolean DecodeAndPlay(Byte[] buffer, int length)
        {
            if (buffer != null)
            {
                if (UseSpeexEncoding == true)
                {
                    Byte[] data = DecodeFromSpeex(buffer, length);
                    if (data != null)
                        return PushPCMAudioBytesToWaveProvider(data, 0, data.Length);
                }
                else
                    return PushPCMAudioBytesToWaveProvider(buffer, 0, length);
            }
            return false;
        }

        /// <summary>
        /// Last duration reported through BufferedDurationChanged, used to report only changes. It
        /// is reset to zero on toggles and teardown.
        /// </summary>
        private TimeSpan _lastBufferedDuration = TimeSpan.FromSeconds(.1);
        /// <summary>
        /// Playback state as AutoBuffering last saw or requested it. It is set ahead of the device
        /// right after Play or Pause so the next pass does not repeat the call.
        /// </summary>
        private PlaybackState _lastPlaybackState = PlaybackState.Stopped;
        TimeSpan ZeroTimeSpan = TimeSpan.Zero;
        /// <summary>
        /// Counts AutoBuffering passes since the last BufferedDurationChanged, throttling the event
        /// to about one every twenty passes.
        /// </summary>
        private int _autoBufferCount = 0;

        /// <summary>
        /// Set when playback was paused because the buffer ran dry. The next packet batch may then
        /// be fast-forwarded, after which it is cleared.
        /// </summary>
        private Boolean _bufferLossed = false;

        /// <summary>
        /// Rolling window of at most 39 raw buffered durations. Averaging them smooths the jitter
        /// of packets arriving in bursts.
        /// </summary>
        private List<TimeSpan> _avgBufferedDuration = new List<TimeSpan>();
        /// <summary>
        /// Appends PCM to the jitter buffer. It returns false when playback was never created or
        /// AddSamples throws.
        /// </summary>
        private Boolean PushPCMAudioBytesToWaveProvider(Byte[] buffer, int offset, int count)
        {
            if (_playerProvider != null)
            {
                try
                {
                    _playerProvider.AddSamples(buffer, offset, count);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The buffer is not cleared while a Play or Pause is pending, so the state change is not
        /// disturbed. With restoreOrginalLatency, the delay window and DesiredMaxDelay go back to
        /// the baselines and the pending restore request is consumed.
        /// </summary>
        private void DoClearBuffer(Boolean restoreOrginalLatency = false)
        {
            try
            {
                if (_playerProvider != null && _playerProvider.BufferedBytes > 0)
                {
                    if (!_playCalledAndWaiting && !_pauseCalledAndWaiting)
                    {
                        OnInfo("ClearBuffer() Called");
                        _playerProvider.ClearBuffer();
                        OnInfo("ClearBuffer() Done");
                    }
                }
                if (restoreOrginalLatency)
                {
                    _restoreOrigLatency = false;
                    _autoBufferMinDelay = _origBufferMinDelay;
                    _autoBufferMaxDelay = _origBufferMaxDelay;
                    DesiredMaxDelay = _autoBufferMinDelay + _desiredDelayOffset;
                    OnInfo("Min Delay Restored: " + _autoBufferMinDelay.TotalMilliseconds.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks that, after recording started, playback has been seen paused, so the monitor
        /// branch may take over.
        /// </summary>
        private Boolean _autoBufferRecordingStarted = false;
        /// <summary>
        /// Counts consecutive passes with an empty buffer. The third one while playing counts as a
        /// buffer loss.
        /// </summary>
        private Int32 _skippedPauses = 0;
        /// <summary>
        /// Called once per idle signal-thread pass. It first settles any pending Play or Pause,
        /// then averages the buffered duration and chooses a branch: not live, live while
        /// listening, or live while recording. Most branches issue at most one Play or Pause and
        /// return at once, leaving the next action to the next pass. It returns false when no
        /// playback exists or something throws.
        /// </summary>
        private Boolean AutoBuffering()
        {
            if (_playerProvider == null || _player == null)
                return false;

            try
            {
                // A state change while a Play or Pause is pending is treated as its completion.
                // The sleep of DeviceBufferLatency gives the device time to settle before the next
                // decision.
                if (_lastPlaybackState != _player.PlaybackState)
                {
                    if (_playCalledAndWaiting || _pauseCalledAndWaiting)
                    {
                        if (_player.PlaybackState != PlaybackState.Playing)
                        {
                            if (_pauseCalledAndWaiting)
                            {
                                _pauseCalledAndWaiting = false;
                                OnInfo("Pause() Done");
                                Thread.Sleep(DeviceBufferLatency);
                            }
                        }
                        else if (_player.PlaybackState == PlaybackState.Playing)
                        {
                            if (_playCalledAndWaiting)
                            {
                                _playCalledAndWaiting = false;
                                OnInfo("Play() Done");
                                Thread.Sleep(DeviceBufferLatency);
                            }
                        }
                        _lastRecordingState = _pauseRecording;
                        return true;
                    }
                }

                // Also completes a pending request when the device was already in the target state
                // without a visible change.
                _lastPlaybackState = _player.PlaybackState;
                if (_lastPlaybackState != PlaybackState.Playing)
                {
                    if (_pauseCalledAndWaiting)
                    {
                        _pauseCalledAndWaiting = false;
                        OnInfo("Pause() Done");
                        Thread.Sleep(DeviceBufferLatency);
                        _lastRecordingState = _pauseRecording;
                        return true;
                    }
                }
                else if (_lastPlaybackState == PlaybackState.Playing)
                {
                    if (_playCalledAndWaiting)
                    {
                        _playCalledAndWaiting = false;
                        OnInfo("Play() Done");
                        Thread.Sleep(DeviceBufferLatency);
                        _lastRecordingState = _pauseRecording;
                        return true;
                    }
                }

                _bufferedDuration = _playerProvider.BufferedDuration;

                _avgBufferedDuration.Add(_bufferedDuration);
                // Keeps at most 39 entries: the 40th Add is followed by dropping the oldest.
                if (_avgBufferedDuration.Count > 39)
                    _avgBufferedDuration.RemoveAt(0);
                _bufferedDuration = GetTimeSpanAverage(_avgBufferedDuration);

                // With no live stream, a playing player is paused and the codec is reset for the
                // next stream, and the delay window goes back to its baselines.
                if (BufferIsLiveAndStreaming == false)
                {
                    if (_skippedPauses != 0)
                        _skippedPauses = 0;

                    if (_lastPlaybackState == PlaybackState.Playing)
                    {
                        if (!_pauseCalledAndWaiting && !_playCalledAndWaiting)
                        {
                            _codec = new NarrowBandSpeexCodec();
                            OnInfo("Pause() on StreamEnd");
                            _player.Pause();
                            OnInfo("Pause() Called");
                            _pauseCalledAndWaiting = true;
                            _lastPlaybackState = PlaybackState.Paused;
                            _lastRecordingState = _pauseRecording;
                            return true;
                        }
                        else
                        {
                            _lastPlaybackState = PlaybackState.Paused;
                        }
                    }
                    if (_autoBufferMaxDelay != _origBufferMaxDelay)
                        _autoBufferMaxDelay = _origBufferMaxDelay;
                    if (_autoBufferMinDelay != _origBufferMinDelay)
                    {
                        _autoBufferMinDelay = _origBufferMinDelay;
                        DesiredMaxDelay = _autoBufferMinDelay + _desiredDelayOffset;
                    }
                }
                else
                {
                    // Live and listening: play from the jitter buffer once enough has built up,
                    // clear it when it grows past the maximum, and pause on buffer loss.
                    if (_pauseRecording)
                    {
                        // On the switch back from recording, the delays are reset, the monitored
                        // audio is cleared, and playback is paused so incoming speech builds up
                        // again before it starts.
                        if (_lastRecordingState != _pauseRecording)
                        {
                            _autoBufferMinDelay = _origBufferMinDelay;
                            _autoBufferMaxDelay = _origBufferMaxDelay;
                            OnInfo("NOW PLAYING");
                            DoClearBuffer();
                            if (_pausePlayActive && _player != null && _lastPlaybackState == PlaybackState.Playing)
                            {
                                if (!_pauseCalledAndWaiting && !_playCalledAndWaiting)
                                {
                                    OnInfo("Pause() on Recording Stopped");
                                    _player.Pause();
                                    OnInfo("Pause() Called");
                                    _pauseCalledAndWaiting = true;
                                    _lastPlaybackState = PlaybackState.Paused;
                                    _lastRecordingState = _pauseRecording;
                                    return true;
                                }
                            }
                        }


                        // With pause/play cycling off, playback starts at once instead of waiting
                        // for AutoBufferMinDelay.
                        if (!_pausePlayActive && !_playCalledAndWaiting && !_pauseCalledAndWaiting && _lastPlaybackState != PlaybackState.Playing)
                        {
                            OnInfo("Play() on StreamBegin");
                            _player.Play();
                            OnInfo("Play() Called");
                            _playCalledAndWaiting = true;
                            _lastPlaybackState = PlaybackState.Playing;
                            _lastRecordingState = _pauseRecording;
                            return true;
                        }

                        _autoBufferRecordingStarted = false;
                        if (_bufferedDuration > _autoBufferMinDelay)
                        {
                            // ClearBuffer only queues a signal; the drop happens on the next
                            // signal-thread pass.
                            if (_playerProvider != null && _bufferedDuration >= _autoBufferMaxDelay && _playerProvider.BufferedBytes > 0)
                            {
                                ClearBuffer();
                            }
                            else if (_player != null && _lastPlaybackState != PlaybackState.Playing && _playerProvider.BufferedBytes > 0)
                            {
                                _avgBufferedDuration.Clear();
                                if (!_playCalledAndWaiting && !_pauseCalledAndWaiting)
                                {
                                    OnInfo("Play() on Buffer " + _bufferedDuration.TotalMilliseconds.ToString() + " > " + _autoBufferMinDelay.TotalMilliseconds.ToString());
                                    _player.Play();
                                    OnInfo("Play() Called");
                                    _playCalledAndWaiting = true;
                                    _lastPlaybackState = PlaybackState.Playing;
                                    _lastRecordingState = _pauseRecording;
                                    return true;
                                }
                            }
                            else if (_lastPlaybackState == PlaybackState.Playing)
                            {
                                _skippedPauses = 0;
                            }
                        }
                        else if (_bufferedDuration <= _autoBufferMinDelay)
                        {
                            if (_player != null && _bufferedDuration == TimeSpan.Zero)
                            {
                                // Takes three consecutive zero passes while playing: the count
                                // goes 0 → 1 → 2, and on the third pass 2 > 1 triggers the pause.
                                if (_skippedPauses > 1 && _lastPlaybackState == PlaybackState.Playing)
                                {
                                    _skippedPauses = 0;
                                    if (_pausePlayActive && !_pauseCalledAndWaiting && !_playCalledAndWaiting)
                                    {
                                        _bufferLossed = true;
                                        OnInfo("Pause() on Buffer Loss");
                                        _player.Pause();
                                        OnInfo("Pause() Called");
                                        _pauseCalledAndWaiting = true;
                                        _lastPlaybackState = PlaybackState.Paused;
                                        _lastRecordingState = _pauseRecording;
                                        // Each loss widens both the desired maximum and the
                                        // minimum by 50 ms until desired reaches 1500 ms. After
                                        // that, fast-forwarding is switched off instead.
                                        if (AutoAdjustBufferForLatency == true)
                                        {
                                            if (_desiredMaxDelay.TotalMilliseconds < 1500)
                                            {
                                                KeepBufferLive = true;
                                                _desiredMaxDelay += TimeSpan.FromMilliseconds(50);
                                                _autoBufferMinDelay += TimeSpan.FromMilliseconds(50);
                                                OnInfo("AutoSetMinDelay: " + _autoBufferMinDelay.TotalMilliseconds.ToString() + "ms");
                                                OnInfo("AutoSetDesiredMaxDelay: " + _desiredMaxDelay.TotalMilliseconds.ToString() + "ms");
                                            }
                                            else
                                            {
                                                KeepBufferLive = false;
                                                OnInfo("AutoFastForwardDisabled");
                                            }
                                        }
                                        return true;
                                    }
                                }
                                else
                                {
                                    _skippedPauses++;
                                }
                            }
                        }
                    }
                    else if (_player != null)
                    {
                        if (_lastRecordingState != _pauseRecording)
                        {
                            OnInfo("NOW RECORDING");
                        }
                        if (!_autoBufferRecordingStarted)
                        {
                            if (_player != null && _lastPlaybackState == PlaybackState.Playing)
                            {
                                if (_pausePlayActive && !_pauseCalledAndWaiting && !_playCalledAndWaiting)
                                {
                                    OnInfo("Pause() on Recording Started");
                                    _player.Pause();
                                    OnInfo("Pause() Called");
                                    _pauseCalledAndWaiting = true;
                                    _lastPlaybackState = PlaybackState.Paused;
                                    _lastRecordingState = _pauseRecording;
                                    return true;
                                }
                            }
                            else if (_lastPlaybackState != PlaybackState.Playing)
                            {
                                _autoBufferRecordingStarted = true;
                                if (_pauseCalledAndWaiting)
                                {
                                    _pauseCalledAndWaiting = false;
                                    OnInfo("Pause() Done");
                                }
                            }
                        }
                        else if (MonitorRecordingWaveForm && BufferIsLiveAndStreaming)
                        {
                            if (_lastPlaybackState != PlaybackState.Playing && _playerProvider.BufferedBytes > 0)
                            {
                                if (!_playCalledAndWaiting && !_pauseCalledAndWaiting)
                                {
                                    OnInfo("Play() on Monitor Recording");
                                    _player.Play();
                                    OnInfo("Play() Called");
                                    _playCalledAndWaiting = true;
                                    _lastPlaybackState = PlaybackState.Playing;
                                    _lastRecordingState = _pauseRecording;
                                    return true;
                                }
                            }
                            else if (_lastPlaybackState == PlaybackState.Playing)
                            {
                                if (_playCalledAndWaiting)
                                {
                                    _playCalledAndWaiting = false;
                                    OnInfo("Play() Done");
                                }
                            }
                        }
                        _skippedPauses = 0;
                    }
                }
                // The reported figure includes the device's own latency, but only after the
                // comparisons above have used the raw average.
                if (_bufferedDuration > TimeSpan.Zero)
                    _bufferedDuration += DeviceBufferLatency;

                if (BufferedDurationChanged != null && (_lastBufferedDuration != _bufferedDuration || _bufferedDuration == TimeSpan.Zero))
                {
                    // A change is reported about every twenty passes, and a drop to zero is
                    // reported at once.
                    if(_autoBufferCount > 19 || (_bufferedDuration == TimeSpan.Zero && _lastBufferedDuration != TimeSpan.Zero))
                    {
                        if(BufferedDurationChanged != null)
                            BufferedDurationChanged(_bufferedDuration, EventArgs.Empty);

                        _lastBufferedDuration = _bufferedDuration;
                        _autoBufferCount = 0;
                    }
                }
                _lastRecordingState = _pauseRecording;

                _autoBufferCount++;
                return true;
            }
            catch (Exception ex)
            {
                OnInfo("AutoBufferException: " + ex.Message);
                return false;
            }
        }

        private TimeSpan GetTimeSpanAverage(List<TimeSpan> sourceList)
        {
            // Average throws on an empty list. AutoBuffering calls this right after Add, so there
            // is always at least one entry.
            long t = Convert.ToInt64(sourceList.Average(timeSpan => timeSpan.Ticks));
            return new TimeSpan(t);
        }

        /// <summary>
        /// True means listening, the default. False means the microphone is being sent and pushed
        /// packets are refused.
        /// </summary>
        private bool _pauseRecording = true;
        /// <summary>
        /// Turning recording on mutes monitored playback, remembering the old Volume, and queues a
        /// ClearBuffer. Turning it off restores the remembered Volume. The flag is stored in
        /// finally, so it changes even if those steps throw.
        /// </summary>
        public Boolean PauseRecording
        {
            get
            {
                return _pauseRecording;
            }
            set
            {
                try
                {
                    if (!value)
                    {
                        if (MonitorRecordingWaveForm && Volume > 0)
                        {
                            _previousVolume = Volume;
                            Volume = 0;
                        }
                        ClearBuffer();
                    }
                    else
                    {
                        if (MonitorRecordingWaveForm && _previousVolume != 0)
                        {
                            Volume = _previousVolume;
                            _previousVolume = 0;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _pauseRecording = value;
                }
            }
        }

        /// <summary>
        /// Only queues the request, at most once per pending batch. DevicesActive and
        /// DevicesCreated report completion later from the signal thread.
        /// </summary>
        public void CreateDevices()
        {
            lock (_signalLock)
            {
                if (!_signals.Contains(Signals.CreateDevices))
                    _signals.Add(Signals.CreateDevices);
            }
        }

        public void DestroyDevices()
        {
            // Recording is paused before the teardown is queued, so capture stops feeding the
            // encoder path and the volume is restored.
            PauseRecording = true;
            lock (_signalLock)
            {
                if (!_signals.Contains(Signals.DestroyDevices))
                    _signals.Add(Signals.DestroyDevices);
            }
        }

        /// <summary>
        /// Packets are accepted only while devices are active and recording is paused. Each one
        /// queues a signal and a packet entry, and the signal thread decodes them in arrival order.
        /// </summary>
        public void PushSpeexAudio(Byte[] buffer, int offset, int count)
        {
            if (DevicesActive)
            {
                if (PauseRecording)
                {
                    lock (_signalLock)
                    {
                        _signals.Add(Signals.PushSpeexAudio);
                        _speexpackets.Add(new VoipAudioDataArgs(buffer, offset, count));
                    }
                }
            }
        }

        public int BufferedBytes
        {
            get
            {
                // Reads the jitter buffer directly, so it needs a playback stream to have been
                // created at least once.
                return _playerProvider.BufferedBytes;
            }
        }

        /// <summary>
        /// Carries the restore request from ClearBuffer to the signal thread. If several calls land
        /// in one batch, the last one wins.
        /// </summary>
        private Boolean _restoreOrigLatency = false;
        /// <summary>
        /// Queues at most one pending ClearBuffer signal. It is skipped if a device signal or
        /// another clear comes earlier in the same batch.
        /// </summary>
        public void ClearBuffer(Boolean restoreOrigLatency = false)
        {
            lock (_signalLock)
            {
                _restoreOrigLatency = restoreOrigLatency;
                if (!_signals.Contains(Signals.ClearBuffer))
                    _signals.Add(Signals.ClearBuffer);
            }
        }

        #endregion

        #region Volume

        /// <summary>
        /// get/set the Volume (1.0 is full volume)
        /// </summary>
        public Single Volume
        {
            get 
            {
                // Reports 0 when no playback chain has been built yet.
                if (_playerChannel != null)
                    return _playerChannel.Volume;
                return 0;
            }
            set 
            {
                if (_playerChannel != null)
                {
                    // Clamped to 0–1. Without a playback chain the value is discarded.
                    _playerChannel.Volume = Math.Max(Math.Min(value, 1f), 0f);
                }
            }
        }

        /// <summary>
        /// Volume saved when recording muted monitored playback. Zero means there is nothing to
        /// restore.
        /// </summary>
        private Single _previousVolume = 0;
        #endregion

        #region ERD Fields

        /// <summary>
        /// Holds the most recent encoded frame. It is overwritten on each capture callback, and the
        /// event receives a clone of it.
        /// </summary>
        byte[] encodedMicrophoneData;

        #endregion

        /// <summary>
        /// Requests handed from public methods and the capture callback to the signal thread.
        /// </summary>
        private enum Signals
        {
            CreateDevices,
            DestroyDevices,
            PushSpeexAudio,
            PushPCMAudio,
            ClearBuffer
        }

        /// <summary>
        /// Guards _signals, _speexpackets and _micsamples between the callers, the capture thread
        /// and the signal thread.
        /// </summary>
        private Object _signalLock = new Object();
        /// <summary>
        /// May contain duplicate push entries, one per packet. The create, destroy and clear
        /// signals are only added when not already pending.
        /// </summary>
        private List<Signals> _signals;
        private List<VoipAudioDataArgs> _speexpackets;
        private List<VoipAudioDataArgs> _micsamples;


        /// <summary>
        /// Applies defaults through the property setters, so their clamps and side effects run: min
        /// delay 100 ms, max delay 5 s, desired delay 1 s, four output buffers of 100 ms, and two
        /// capture buffers of 100 ms. Devices are not opened here; that waits for CreateDevices.
        /// </summary>
        public VoipAudioDevice(
            WaveDeviceType type = WaveDeviceType.WaveFunc)
        {
            WaveType = type;
            StereoCapture = false;

            _codec = new NarrowBandSpeexCodec();
            UseSpeexEncoding = true;

            DevicesActive = false;

            AutoAdjustBufferForLatency = true;
            // The field is already false, so this triggers none of the setter's resets.
            BufferIsLiveAndStreaming = false;

            NumberOfBuffers = 4;
            DeviceBufferLatency = TimeSpan.FromMilliseconds(100);

            AutoBufferMinDelay = TimeSpan.FromMilliseconds(100);
            AutoBufferMaxDelay = TimeSpan.FromSeconds(5);

            VoiceDetection = false;
            VoiceGain = 0.3f;
            VoiceDelay = 500;

            KeepBufferLive = true;

            DesiredMaxDelay = TimeSpan.FromSeconds(1);

            CaptureNumberOfBuffers = 2;
            CaptureDeviceBufferLatency = TimeSpan.FromMilliseconds(100);

            _previousVolume = 0;
            MonitorRecordingWaveForm = true;

            // The lists must exist before the thread starts, because its first pass reads
            // _signals.
            _signals = new List<Signals>();
            _speexpackets = new List<VoipAudioDataArgs>();
            _micsamples = new List<VoipAudioDataArgs>();

            StartSignalListenerThread();
        }

        /// <summary>
        /// Stores the names, which are used the next time devices are created. If devices are
        /// running, it queues a teardown, blocks the caller until DevicesActive falls, polling
        /// every 200 ms, and then queues re-creation. A null capture name keeps the current one.
        /// </summary>
        public void SetDevices(string playback, string capture = null)
        {
            PlaybackDevice = playback;
            if (capture != null)
                CaptureDevice = capture;

            if (DevicesActive)
            {
                DestroyDevices();
                var devicesActive = DevicesActive;
                // Blocks for as long as the signal thread takes to finish the teardown.
                while (devicesActive)
                {
                    devicesActive = DevicesActive;
                    Thread.Sleep(200);
                }
                Thread.Sleep(100);
                CreateDevices();
            }
        }

        /// <summary>
        /// Time of the last fast-forward, keeping single-packet drops at least one second apart.
        /// </summary>
        private DateTime _fastForwardTime = DateTime.Now;
    }
}
