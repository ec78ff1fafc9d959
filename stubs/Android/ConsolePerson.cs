// Part of the Android stand-in: the person at the device is the console. Every dialog is written
// to standard output and its answer is read as one line from standard input; end of input is Cancel.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class ConsolePerson
    {
        static readonly object _lock = new object();
        static BlockingCollection<string> _lines;

        /// <summary>
        /// For a host that runs until the input ends: one reader takes every line, dialogs get them
        /// in order, and EndOfInput is set when standard input is closed.
        /// </summary>
        public static void StartReading()
        {
            if (_lines != null)
                return;
            _lines = new BlockingCollection<string>();
            var reader = Console.In;
            new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    _lines.Add(line);
                _lines.CompleteAdding();
                EndOfInput.Set();
            }) { IsBackground = true, Name = "console person" }.Start();
        }

        public static ManualResetEventSlim EndOfInput { get; } = new ManualResetEventSlim();

        /// <summary>Lines typed that no dialog has taken yet.</summary>
        public static int PendingLines => _lines?.Count ?? 0;

        static string ReadLine()
        {
            if (_lines == null)
                return Console.In.ReadLine();
            return _lines.TryTake(out var line, Timeout.Infinite) ? line : null;
        }

        public static void Say(string text)
        {
            lock (_lock)
                Console.Out.WriteLine(text);
        }

        /// <summary>Shows the prompt and reads one line; null at end of input.</summary>
        public static string Ask(string prompt)
        {
            lock (_lock)
            {
                Console.Out.WriteLine(prompt);
                Console.Out.Flush();
                return ReadLine();
            }
        }

        /// <summary>Yes/no question: y, yes, ok or the accept text mean yes; anything else, or end of input, no.</summary>
        public static bool Confirm(string prompt, string accept = null)
        {
            var answer = Ask($"{prompt} [y/n]")?.Trim();
            if (string.IsNullOrEmpty(answer))
                return false;
            return answer.Equals("y", StringComparison.OrdinalIgnoreCase) || answer.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || answer.Equals("ok", StringComparison.OrdinalIgnoreCase) || (accept != null && answer.Equals(accept, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Lists the options numbered from 1 and reads a number or an option's text; null for none.</summary>
        public static int? Choose(string title, IList<string> options)
        {
            string answer;
            lock (_lock)
            {
                Console.Out.WriteLine(title);
                for (int i = 0; i < options.Count; i++)
                    Console.Out.WriteLine($"  {i + 1}. {options[i]}");
                Console.Out.Flush();
                answer = ReadLine()?.Trim();
            }
            if (string.IsNullOrEmpty(answer))
                return null;
            if (int.TryParse(answer, out var number) && number >= 1 && number <= options.Count)
                return number - 1;
            for (int i = 0; i < options.Count; i++)
                if (string.Equals(options[i], answer, StringComparison.OrdinalIgnoreCase))
                    return i;
            return null;
        }
    }
}
