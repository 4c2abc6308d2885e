// Stands in for System.Speech.Synthesis (Windows only, not part of Mono): the members SpeechEngine calls, speaking through Debian's espeak-ng. With RCF_SPEECH_OUT set, speech is appended to that WAV file instead of the default output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;

namespace System.Speech.Synthesis
{
    public enum SayAs
    {
        SpellOut
    }

    /// <summary>Text to speak, kept as SSML.</summary>
    public class PromptBuilder
    {
        private string _ssml = "";

        public void AppendText(string text)
        {
            _ssml += SecurityElement.Escape(text);
        }

        /// <summary>
        /// The sayAs argument is ignored in this stub: every hint is spoken as characters, while
        /// System.Speech gives each SayAs value its own interpretation.
        /// </summary>
        public void AppendTextWithHint(string text, SayAs sayAs)
        {
            _ssml += "<say-as interpret-as=\"characters\">" + SecurityElement.Escape(text) + "</say-as>";
        }

        public string ToXml()
        {
            return "<speak>" + _ssml + "</speak>";
        }
    }

    /// <summary>Speaks queued prompts one after another on its own thread.</summary>
    public class SpeechSynthesizer : IDisposable
    {
        private Queue<string> _queue = new Queue<string>();
        private Process _speaking = null;
        private bool _disposed = false;

        public SpeechSynthesizer()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>-10 (slowest) to 10 (fastest).</summary>
        public int Rate { get; set; }

        /// <summary>0 to 100.</summary>
        public int Volume { get; set; } = 100;

        /// <summary>
        /// Empty in this stub, unlike System.Speech, which switches output to the default device;
        /// here the output is chosen from the environment for each prompt.
        /// </summary>
        public void SetOutputToDefaultAudioDevice()
        {
        }

        /// <summary>
        /// Returns nothing in this stub, while System.Speech returns the queued Prompt.
        /// </summary>
        public void SpeakAsync(PromptBuilder prompt)
        {
            lock (_queue)
            {
                _queue.Enqueue(prompt.ToXml());
                Monitor.Pulse(_queue);
            }
        }

        public void SpeakAsyncCancelAll()
        {
            lock (_queue)
            {
                _queue.Clear();
                try
                {
                    if (_speaking != null && !_speaking.HasExited)
                        _speaking.Kill();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            SpeakAsyncCancelAll();
            lock (_queue)
            {
                _disposed = true;
                Monitor.Pulse(_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                string ssml;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !_disposed)
                        Monitor.Wait(_queue);
                    if (_disposed)
                        return;
                    ssml = _queue.Dequeue();
                }
                string output = Environment.GetEnvironmentVariable("RCF_SPEECH_OUT");
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo("espeak-ng", "-m --stdin -s " + (175 + 15 * Rate) + " -a " + Volume + (String.IsNullOrEmpty(output) ? "" : " --stdout"));
                    info.UseShellExecute = false;
                    info.RedirectStandardInput = true;
                    info.RedirectStandardOutput = true;
                    lock (_queue)
                        _speaking = Process.Start(info);
                    _speaking.StandardInput.Write(ssml);
                    _speaking.StandardInput.Close();
                    MemoryStream wav = new MemoryStream();
                    _speaking.StandardOutput.BaseStream.CopyTo(wav);
                    _speaking.WaitForExit();
                    if (_speaking.ExitCode == 0 && wav.Length > 44)
                        Append(output, wav.ToArray());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Appends the sound of a WAV (espeak-ng's 44-byte header) to the file.</summary>
        private static void Append(string path, byte[] wav)
        {
            using (FileStream file = new FileStream(path, FileMode.OpenOrCreate))
            {
                if (file.Length == 0)
                    file.Write(wav, 0, 44);
                file.Seek(0, SeekOrigin.End);
                file.Write(wav, 44, wav.Length - 44);
                file.Seek(4, SeekOrigin.Begin);
                file.Write(BitConverter.GetBytes((int)file.Length - 8), 0, 4);
                file.Seek(40, SeekOrigin.Begin);
                file.Write(BitConverter.GetBytes((int)file.Length - 44), 0, 4);
            }
        }
    }
}
