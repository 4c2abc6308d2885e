using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace IXVALIN
{
    /// <summary>
    /// The keyer of the external paddle: an iambic keyer (left paddle dits, right paddle dahs,
    /// both alternate; a paddle pressed during an element is remembered and sent next) and a
    /// straight key, each with a sidetone through SineWaveOscillator and a Morse decoder that
    /// raises StringDecoded with each character, and with " " at the end of a word.
    /// ElementSent (sender "." or "-"), KeyOn and KeyOff are raised only while KeyEnabled.
    /// </summary>
    public static class CwSideTone
    {
        /// <summary>The keyer's speed in words per minute: a dit lasts 1200 / Wpm ms.</summary>
        private const int Wpm = 20;

        private static readonly Dictionary<string, string> Morse = new Dictionary<string, string>
        {
            { ".-", "A" }, { "-...", "B" }, { "-.-.", "C" }, { "-..", "D" }, { ".", "E" }, { "..-.", "F" },
            { "--.", "G" }, { "....", "H" }, { "..", "I" }, { ".---", "J" }, { "-.-", "K" }, { ".-..", "L" },
            { "--", "M" }, { "-.", "N" }, { "---", "O" }, { ".--.", "P" }, { "--.-", "Q" }, { ".-.", "R" },
            { "...", "S" }, { "-", "T" }, { "..-", "U" }, { "...-", "V" }, { ".--", "W" }, { "-..-", "X" },
            { "-.--", "Y" }, { "--..", "Z" }, { "-----", "0" }, { ".----", "1" }, { "..---", "2" },
            { "...--", "3" }, { "....-", "4" }, { ".....", "5" }, { "-....", "6" }, { "--...", "7" },
            { "---..", "8" }, { "----.", "9" }, { ".-.-.-", "." }, { "--..--", "," }, { "..--..", "?" },
            { "-..-.", "/" }, { "-...-", "=" }
        };

        public static event EventHandler ElementSent;
        public static event EventHandler BeginPaddle;
        public static event EventHandler EndPaddle;
        public static event EventHandler StringDecoded;
        public static event EventHandler KeyOn;
        public static event EventHandler KeyOff;

        private static readonly object _lock = new object();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static Thread _keyer = null;
        private static volatile bool _running = false;
        private static volatile bool _leftPad = false;
        private static volatile bool _rightPad = false;
        private static bool _key = false;
        private static bool _paddling = false;
        private static string _symbol = "";
        private static bool _wordPending = false;
        private static double _idleSince = 0;
        private static double _markStart = 0;
        private static double _keyUnit = 1200.0 / Wpm;
        private static double _spaceUnit = 1200.0 / Wpm;

        public static bool LeftPad { get { return _leftPad; } set { _leftPad = value; } }
        public static bool RightPad { get { return _rightPad; } set { _rightPad = value; } }
        public static bool KeyEnabled { get; set; }
        public static bool StraightKeySideToneEnabled { get; set; } = true;
        /// <summary>Element length over its nominal length; the space after it shrinks to match.</summary>
        public static double CwWeight { get; set; } = 1.05;
        /// <summary>The sidetone's pitch in Hz.</summary>
        public static int Frequency { get; set; } = 620;

        /// <summary>
        /// The straight key. Marks shorter than two dits (of the speed the key is sent at, which
        /// the decoder follows) are dits.
        /// </summary>
        public static bool Key
        {
            get { return _key; }
            set
            {
                lock (_lock)
                {
                    if (value == _key)
                        return;
                    _key = value;
                    double now = _clock.Elapsed.TotalMilliseconds;
                    if (value)
                    {
                        StartPaddle();
                        if (StraightKeySideToneEnabled)
                            SineWaveOscillator.KeySineWave(Frequency, true);
                        if (KeyEnabled)
                            Raise(KeyOn, null);
                        _markStart = now;
                    }
                    else
                    {
                        SineWaveOscillator.KeySineWave(Frequency, false);
                        if (KeyEnabled)
                            Raise(KeyOff, null);
                        double mark = now - _markStart;
                        bool dit = mark < 2 * _keyUnit;
                        _keyUnit = (3 * _keyUnit + (dit ? mark : mark / 3)) / 4;
                        _symbol += dit ? "." : "-";
                        _spaceUnit = _keyUnit;
                        _idleSince = now;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the sidetone's device and starts the keyer.
        /// </summary>
        public static void BeginSideToneGeneration()
        {
            if (_keyer != null)
                return;
            SineWaveOscillator.StartSineWave();
            _running = true;
            _keyer = new Thread(Run);
            _keyer.IsBackground = true;
            _keyer.Start();
        }

        public static void StopSideToneGeneration()
        {
            _running = false;
            if (_keyer != null)
                _keyer.Join(1000);
            _keyer = null;
            SineWaveOscillator.Dispose();
        }

        private static void Run()
        {
            char last = '-';
            char memory = ' ';
            while (_running)
            {
                bool left = _leftPad, right = _rightPad;
                if (left || right || memory != ' ')
                {
                    char element = memory != ' ' ? memory : left && right ? (last == '.' ? '-' : '.') : left ? '.' : '-';
                    memory = SendElement(element);
                    last = element;
                }
                else
                {
                    Decode();
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Keys one element and the space after it. Returns the other element when its paddle
        /// was pressed meanwhile, else ' '.
        /// </summary>
        private static char SendElement(char element)
        {
            double unit = 1200.0 / Wpm;
            double length = element == '.' ? unit : 3 * unit;
            double start = _clock.Elapsed.TotalMilliseconds;
            char other = element == '.' ? '-' : '.';
            char memory = ' ';
            bool enabled = KeyEnabled;

            lock (_lock)
                StartPaddle();
            if (enabled)
            {
                Raise(ElementSent, element.ToString());
                Raise(KeyOn, null);
            }
            SineWaveOscillator.KeySineWave(Frequency, true);
            bool on = true;
            double now;
            while ((now = _clock.Elapsed.TotalMilliseconds - start) < length + unit)
            {
                if (on && now >= length * CwWeight)
                {
                    on = false;
                    SineWaveOscillator.KeySineWave(Frequency, false);
                    if (enabled)
                        Raise(KeyOff, null);
                    lock (_lock)
                    {
                        _symbol += element;
                        _spaceUnit = unit;
                        _idleSince = _clock.Elapsed.TotalMilliseconds;
                    }
                }
                if (other == '.' ? _leftPad : _rightPad)
                    memory = other;
                Thread.Sleep(1);
            }
            return memory;
        }

        /// <summary>
        /// A space of two dits ends a character, one of five a word; the word's end also ends
        /// the paddling.
        /// </summary>
        private static void Decode()
        {
            string text = null;
            bool end = false;
            lock (_lock)
            {
                double space = _key ? 0 : _clock.Elapsed.TotalMilliseconds - _idleSince;
                if (_symbol.Length > 0 && space >= 2 * _spaceUnit)
                {
                    string character;
                    text = Morse.TryGetValue(_symbol, out character) ? character : "";
                    _symbol = "";
                    _wordPending = true;
                }
                else if (_wordPending && space >= 5 * _spaceUnit)
                {
                    text = " ";
                    _wordPending = false;
                }
                if (_paddling && !_key && _symbol.Length == 0 && !_wordPending)
                {
                    _paddling = false;
                    end = true;
                }
            }
            if (!String.IsNullOrEmpty(text))
                Raise(StringDecoded, text);
            if (end)
                Raise(EndPaddle, null);
        }

        private static void StartPaddle()
        {
            if (!_paddling)
            {
                _paddling = true;
                Raise(BeginPaddle, null);
            }
        }

        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }
    }
}
