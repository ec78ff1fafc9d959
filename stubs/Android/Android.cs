// Plain stand-in for the Android types the head uses (Mono.Android / AndroidX). It is not Android:
// activities are created and driven by a launcher through Instrumentation, broadcasts are
// delivered in-process, assets are files in the program's Assets folder, sound is a console line,
// and image work is handed on to SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800,
    }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    using System.Collections.Concurrent;
    using System.Threading;

    public class Bundle : Dictionary<string, object> { }

    /// <summary>
    /// The app's main (UI) thread: one thread that runs what is posted to it in order. Its
    /// SynchronizationContext brings awaits in UI code back to it.
    /// </summary>
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        public static Looper MainLooper { get; } = new Looper();

        Looper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public Thread Thread => _thread;
        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        internal void Post(Action action) => _queue.Add(action);

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        /// <summary>Runs the action on this looper's thread and waits for it.</summary>
        internal void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;
            public LooperSynchronizationContext(Looper looper) { _looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _looper.Send(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler
    {
        readonly Looper _looper;
        public Handler(Looper looper) { _looper = looper; }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }
    }
}

namespace Android.Net
{
    // The head imports this namespace without using a member of it.
    internal static class NamespaceAnchor { }
}

namespace AndroidX.Core.App
{
    // The head imports this namespace without using a member of it.
    internal static class NamespaceAnchor { }
}

namespace Java.IO
{
    public class FileDescriptor
    {
        public FileDescriptor(string path) { Path = path; }
        public string Path { get; }
    }

    public class FileNotFoundException : System.IO.IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.Res
{
    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(string path)
        {
            FileDescriptor = new Java.IO.FileDescriptor(path);
            Length = new FileInfo(path).Length;
        }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset => 0;
        public long Length { get; }
        public void Close() { }
    }

    /// <summary>The app's assets: the Assets folder beside the program.</summary>
    public class AssetManager
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return new AssetFileDescriptor(path);
        }
    }
}

namespace Android.Content
{
    public class Intent
    {
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v : null;
        public bool HasExtra(string name) => _extras.ContainsKey(name);
    }

    public class IntentFilter
    {
        readonly List<string> _actions = new List<string>();
        public IntentFilter(string action) { _actions.Add(action); }
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Context
    {
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly Content.Res.AssetManager _assets = new Content.Res.AssetManager();

        public Content.Res.AssetManager Assets => _assets;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual string PackageName => "BELMEZA.Scan";

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
                _receivers.Add((receiver, filter));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
                _receivers.RemoveAll(r => r.receiver == receiver);
        }

        /// <summary>Delivers the intent in-process, on the main thread, to each receiver whose filter names its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers)
                targets = _receivers.FindAll(r => r.filter.HasAction(intent.Action)).ConvertAll(r => r.receiver);
            foreach (var receiver in targets)
                new OS.Handler(OS.Looper.MainLooper).Post(() => receiver.OnReceive(this, intent));
            DataWedge.Receive(this, intent);
        }
    }

    public class ContentResolver { }

    /// <summary>
    /// The device's DataWedge service: a soft trigger reads the code the scanner sees as one line
    /// from the console and broadcasts it to the app's profile action "&lt;package&gt;.ACTION".
    /// </summary>
    static class DataWedge
    {
        public const string ApiAction = "com.symbol.datawedge.api.ACTION";
        public const string SoftScanTrigger = "com.symbol.datawedge.api.SOFT_SCAN_TRIGGER";

        public static void Receive(Context context, Intent intent)
        {
            if (intent.Action != ApiAction || !intent.HasExtra(SoftScanTrigger) || intent.GetStringExtra(SoftScanTrigger) == "STOP_SCANNING")
                return;
            System.Threading.Tasks.Task.Run(() =>
            {
                var code = Xamarin.Forms.Platform.Android.ConsolePerson.Ask("[scanner] code")?.Trim();
                if (string.IsNullOrEmpty(code))
                    return;
                context.SendBroadcast(new Intent(context.PackageName + ".ACTION")
                    .PutExtra("com.symbol.datawedge.source", "scanner")
                    .PutExtra("com.symbol.datawedge.data_string", code)
                    .PutExtra("com.symbol.datawedge.label_type", "LABEL-TYPE-CODE128"));
            });
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>ANDROID_ID: 16 hex digits, stable for this machine (from its machine id).</summary>
            public static string GetString(Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (var sha = System.Security.Cryptography.SHA256.Create())
                {
                    var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(machineId));
                    return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        public virtual void OnBackPressed() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Content.PM.Permission[] grantResults) { }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
    }

    /// <summary>How the host drives an activity's lifecycle (as Android's Instrumentation does), on the main thread.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => RunOnMainSync(() => activity.PerformCreate(icicle));
        public void CallActivityOnResume(Activity activity) => RunOnMainSync(activity.PerformResume);
        public void CallActivityOnPause(Activity activity) => RunOnMainSync(activity.PerformPause);

        /// <summary>Runs the action on the main thread, as a touch on the screen is, and waits for it.</summary>
        public void RunOnMainSync(Action runner) => Looper.MainLooper.Send(runner);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8,
    }

    /// <summary>Plays by writing the sound's name to standard output.</summary>
    public class MediaPlayer
    {
        string _source;
        public event EventHandler Prepared;
        /// <summary>Raised when the sound has played: at once, as the sound is a console line.</summary>
        public event EventHandler Completion;
        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) => _source = fd.Path;
        public void Prepare() => Prepared?.Invoke(this, EventArgs.Empty);
        public void Start()
        {
            Xamarin.Forms.Platform.Android.ConsolePerson.Say($"[sound] {Path.GetFileName(_source)}");
            Completion?.Invoke(this, EventArgs.Empty);
        }
        public void Release() => _source = null;
    }

    /// <summary>Reads a JPEG's EXIF orientation through SkiaSharp's codec.</summary>
    public class ExifInterface : IDisposable
    {
        public const string TagOrientation = "Orientation";
        readonly int _orientation;

        public ExifInterface(string path)
        {
            using (var codec = SkiaSharp.SKCodec.Create(path))
                _orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }

        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && _orientation > 0 ? _orientation : defaultValue;
        public void Dispose() { }
    }
}
