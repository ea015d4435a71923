// Console host: the one reader of the console (standard input), shared by the command
// loop and the dialogs, which stand in for the touch screen. A line is read only when someone asks
// for one, and a waiting dialog gets it before the command loop does, so a file of commands piped
// in is consumed in order: the answers to a dialog follow the command that raised it.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GardeLor.Host
{
    public static class ConsoleInput
    {
        private static readonly object Gate = new object();
        private static readonly Queue<TaskCompletionSource<string?>> DialogWaiters = new();
        private static readonly Queue<TaskCompletionSource<string?>> CommandWaiters = new();
        private static readonly SemaphoreSlim Demand = new(0);
        private static Thread? reader;
        private static bool endOfInput;

        /// <summary>True when the input is a pipe or file: each line read is echoed so the transcript reads like a session.</summary>
        public static bool Echo { get; } = Console.IsInputRedirected;

        /// <summary>True while a dialog waits for its answer.</summary>
        public static bool DialogWaiting
        {
            get { lock (Gate) return DialogWaiters.Count > 0; }
        }

        /// <summary>Counts lines handed to dialogs (the host's "something happened" measure).</summary>
        public static int DialogAnswers { get; private set; }

        /// <summary>Starts reading anew, for a new session on a new input (a test runs several).</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                endOfInput = false;
                reader = null;
                DialogWaiters.Clear();
                CommandWaiters.Clear();
                while (Demand.CurrentCount > 0) Demand.Wait();
            }
        }

        /// <summary>The next command line, or null at the end of the input.</summary>
        public static Task<string?> ReadCommandAsync() => Request(false);

        /// <summary>The answer to a dialog, or null at the end of the input.</summary>
        public static Task<string?> ReadAnswerAsync() => Request(true);

        private static Task<string?> Request(bool dialog)
        {
            var waiter = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Gate)
            {
                if (endOfInput)
                {
                    waiter.SetResult(null);
                    return waiter.Task;
                }
                (dialog ? DialogWaiters : CommandWaiters).Enqueue(waiter);
                if (reader == null)
                {
                    reader = new Thread(ReadLoop) { IsBackground = true, Name = "console input" };
                    reader.Start();
                }
            }
            Demand.Release();
            return waiter.Task;
        }

        private static void ReadLoop()
        {
            while (true)
            {
                Demand.Wait();
                string? line;
                try
                {
                    line = Console.In.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }

                TaskCompletionSource<string?>? waiter = null;
                lock (Gate)
                {
                    if (line == null)
                    {
                        endOfInput = true;
                        foreach (var w in DialogWaiters) w.TrySetResult(null);
                        foreach (var w in CommandWaiters) w.TrySetResult(null);
                        DialogWaiters.Clear();
                        CommandWaiters.Clear();
                        return;
                    }
                    if (DialogWaiters.Count > 0)
                    {
                        waiter = DialogWaiters.Dequeue();
                        DialogAnswers++;
                    }
                    else if (CommandWaiters.Count > 0)
                    {
                        waiter = CommandWaiters.Dequeue();
                    }
                }
                if (Echo) Out.Line(line);
                waiter?.TrySetResult(line);
            }
        }
    }
}
