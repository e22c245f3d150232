// The start: plays Android for the app. Reads the phone/headset JSON file, starts MainActivity as the
// launcher would, prints the screen after every change and reads a user's commands from standard input.
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Simulator;
using Velromex.HpApp.Droid;

namespace Velromex.Example
{
    /// <summary>
    /// Main turns its own thread into the main looper. The command reader thread and the redraw
    /// timer only post work to it, so app code, commands and redraws run one at a time on that
    /// thread.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Printed once at start, and again for any command that is not understood, including "tap"
        /// or "bluetooth" without a valid argument.
        /// </summary>
        const string Help = "commands: tap N | tap TEXT | back | sleep | resume | bluetooth on|off | drop (the headset's BLE link is lost) | quit";

        static int Main(string[] args)
        {
            // Exits with code 2 and a usage line when no phone file is given or the path does not
            // exist.
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- PHONE.json [DATA_FOLDER]");
                return 2;
            }
            Phone.Load(args[0]);
            // Without a second argument the data folder is "velromex-data" under the current
            // directory, made absolute before the app starts.
            Launcher.DataDirectory = Path.GetFullPath(args.Length > 1 ? args[1] : "velromex-data");
            // When VELROMEX_LOG names a file, trace output, including the app's Log lines, is also
            // written there. It is flushed after every write, so the file stays current while the
            // app runs.
            if (Environment.GetEnvironmentVariable("VELROMEX_LOG") is string log)
            {
                System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(log));
                System.Diagnostics.Trace.AutoFlush = true;
            }
            Console.WriteLine(Help);

            // Prepare comes before anything posts to the main looper. Loop below blocks this
            // thread running posted work until ReadCommands calls Quit.
            Looper.Prepare();
            var screen = new Screen();
            Launcher.Start(typeof(MainActivity).Assembly);
            // The reader is a background thread, so it does not keep the process alive after Main
            // returns.
            new Thread(() => ReadCommands(screen)) { IsBackground = true }.Start();
            // A redraw is posted every 100 ms, so changes the app makes on its own, such as
            // delayed Bluetooth events, are printed too. The timer is disposed when Main leaves.
            using var timer = new Timer(_ => Looper.MainLooper.Post(screen.Refresh), null, 100, 100);
            Looper.Loop();
            return 0;
        }

        /// <summary>
        /// Each command waits until the screen has settled, so a piped script runs as a person would.
        /// </summary>
        static void ReadCommands(Screen screen)
        {
            string line;
            // End of input ends the session the same way as "quit".
            while ((line = Console.ReadLine()) != null)
            {
                // Waiting before every line, skipped ones included, lets each command start only
                // after the previous one's effects have stopped changing the screen.
                screen.WaitSettled();
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine($"> {line}");
                if (line == "quit")
                {
                    break;
                }
                // line is declared outside the loop and reassigned, so the posted lambda gets its
                // own copy; otherwise it could run with a later line.
                var command = line;
                Looper.MainLooper.Post(() => Run(screen, command));
            }
            // Lets the last command's output print before Quit makes Loop return in Main.
            screen.WaitSettled();
            Looper.MainLooper.Quit();
        }

        static void Run(Screen screen, string line)
        {
            // Splitting into at most two parts keeps "tap Connect headset" as one text argument
            // with its spaces. The trimmed line is not empty, so words[0] always exists.
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "tap" when words.Length == 2:
                    if (!screen.Tap(words[1]))
                    {
                        Console.WriteLine($"nothing to tap: {words[1]}");
                    }
                    break;
                case "back":
                    Launcher.Back();
                    break;
                case "sleep":
                    Launcher.Sleep();
                    break;
                case "resume":
                    Launcher.Resume();
                    break;
                case "bluetooth" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                    Phone.Current.SetBluetooth(words[1] == "on");
                    break;
                case "drop":
                    // Does nothing when the phone has no headset.
                    Phone.Current.Headset?.DropBle();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
    }
}
