// Stand-in for Android's main thread and application framework (no Android here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>
    /// The main thread's message queue. Prepare binds it to the calling thread; Loop runs it until Quit.
    /// </summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        Thread _thread;
        bool _quit;

        public static Looper MainLooper { get; } = new Looper();

        /// <summary>
        /// Runs after each message and each wait: the platform uses it to follow what is on screen.
        /// </summary>
        public event Action Idle;

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public static void Prepare()
        {
            MainLooper._thread = Thread.CurrentThread;
            MainLooper._quit = false;
            SynchronizationContext.SetSynchronizationContext(new LooperContext(MainLooper));
        }

        public void Post(Action action) => _queue.Add(action);

        public static void Loop()
        {
            while (!MainLooper._quit)
            {
                MainLooper.RunOne(Timeout.Infinite);
            }
        }

        public void Quit() => Post(() => _quit = true);

        /// <summary>
        /// Runs messages on the main thread until the condition holds or the time is up.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                var left = timeout - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                RunOne((int)Math.Min(left.TotalMilliseconds, 20));
            }
            return true;
        }

        /// <summary>
        /// Runs messages for the given time.
        /// </summary>
        public void RunFor(TimeSpan time) => RunUntil(() => false, time);

        void RunOne(int waitMilliseconds)
        {
            if (_queue.TryTake(out var action, waitMilliseconds))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"[Android] uncaught exception on the main thread: {e}");
                }
            }
            Idle?.Invoke();
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperContext(Looper looper) => _looper = looper;

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                }
                else
                {
                    using var done = new ManualResetEventSlim();
                    _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }
}

namespace Android.App
{
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : ContextWrapper
    {
        /// <summary>
        /// The application context.
        /// </summary>
        public static Context Context { get; } = new Application();

        internal Android.Content.Res.Resources AppResources { get; private set; } = new Android.Content.Res.Resources(null);

        internal void UseResources(Assembly app) => AppResources = new Android.Content.Res.Resources(app);
    }

    public class Activity : ContextWrapper
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Unhandled back: the activity finishes and the app goes to the background.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Console.WriteLine("[Android] back: the app goes to the background");
            Launcher.Sleep();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>
        /// Asks the user; the user taps Allow, and the answer comes back on the main thread.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Console.WriteLine($"[Android] permission request: {string.Join(", ", permissions)} -> Allow");
            if (permissions.Any(IsLocation))
            {
                Simulator.Phone.Current.LocationGranted = true;
            }
            var grants = permissions.Select(p => CheckSelfPermission(p)).ToArray();
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, grants));
        }

        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Stop() => OnStop();
    }

    /// <summary>
    /// Stand-in for the system's launcher: starts the app's launcher activity on the main thread,
    /// and sends it to the background and back.
    /// </summary>
    public static class Launcher
    {
        static Activity _activity;
        static bool _stopped;

        /// <summary>
        /// Folder for the app's own files (Xamarin.Forms stores its application properties there).
        /// </summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "velromex-android-" + Environment.ProcessId);

        /// <summary>
        /// Creates and starts the activity marked MainLauncher in the given assembly, as the system
        /// does when the user opens the app. Call on the main thread after Looper.Prepare.
        /// </summary>
        public static Activity Start(Assembly app)
        {
            Simulator.Phone.Dispatch = Looper.MainLooper.Post;
            Directory.CreateDirectory(DataDirectory);
            ((Application)Application.Context).UseResources(app);
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _activity = (Activity)Activator.CreateInstance(type);
            _stopped = false;
            _activity.Create();
            _activity.Start();
            return _activity;
        }

        public static void Sleep()
        {
            if (_activity != null && !_stopped)
            {
                _stopped = true;
                _activity.Stop();
            }
        }

        public static void Resume()
        {
            if (_activity != null && _stopped)
            {
                _stopped = false;
                _activity.Start();
            }
        }

        public static void Back() => _activity?.OnBackPressed();
    }
}
