using System;
using System.IO;
using System.Speech.Synthesis;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// Text to speech for the client. It starts disabled; Say speaks only while enabled, and a
    /// failure of the synthesizer sets SpeechExceptioned and disables it for good.
    /// </summary>
    public class SpeechEngine : IDisposable
    {
        private SpeechSynthesizer _synth = new SpeechSynthesizer();

        public MainApp App { get; set; }

        public bool IsSpeechEnabled { get; private set; }

        public bool SpeechExceptioned { get; private set; }

        public void EnableSpeech()
        {
            try
            {
                _synth.SetOutputToDefaultAudioDevice();
                IsSpeechEnabled = true;
            }
            catch (Exception)
            {
                SpeechExceptioned = true;
            }
        }

        /// <summary>
        /// Stops what is being said and drops what is queued.
        /// </summary>
        public void DisableSpeech()
        {
            IsSpeechEnabled = false;
            _synth.SpeakAsyncCancelAll();
        }

        public void Say(string text)
        {
            PromptBuilder prompt = new PromptBuilder();
            prompt.AppendText(text);
            Speak(prompt);
        }

        /// <summary>
        /// Spells the characters one by one: "USB" is said "U, S, B".
        /// </summary>
        public void Say(char[] text)
        {
            PromptBuilder prompt = new PromptBuilder();
            prompt.AppendTextWithHint(new string(text), SayAs.SpellOut);
            Speak(prompt);
        }

        private void Speak(PromptBuilder prompt)
        {
            if (!IsSpeechEnabled || SpeechExceptioned)
                return;
            try
            {
                // ttsconfig.txt, "rate,volume", as TextToSpeechDialog saves it.
                string[] config = File.Exists(MainApp.TTSConfigFile) ? File.ReadAllText(MainApp.TTSConfigFile).Split(',') : new string[0];
                if (config.Length > 1)
                {
                    _synth.Rate = Numeric.ToInt(config[0]);
                    _synth.Volume = Numeric.ToInt(config[1]);
                }
                _synth.SpeakAsync(prompt);
            }
            catch (Exception)
            {
                SpeechExceptioned = true;
                IsSpeechEnabled = false;
            }
        }

        public void Dispose()
        {
            _synth.SpeakAsyncCancelAll();
            _synth.Dispose();
        }
    }
}
