// Replacement for Xamarin.Essentials (its served netstandard build throws off-platform), with only
// the members the app calls. Folders come from the BELMEZA_DATA_DIR setting (default: a per-user
// folder); preferences persist per store name as JSON files there; the person at the console
// supplies photos (a file path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing here, whereas Xamarin.Essentials keeps the activity it is given for its
        /// later calls.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        /// <summary>
        /// Ignores the result, whereas Xamarin.Essentials uses it to finish pending permission
        /// requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class FileSystem
    {
        /// <summary>BELMEZA_DATA_DIR, else a folder in the user's local application data.</summary>
        static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("BELMEZA_DATA_DIR");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BELMEZA.Scan");
                return root;
            }
        }

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Root, "files")).FullName;
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;
    }

    /// <summary>Typed key/value stores, one JSON file per store name.</summary>
    public static class Preferences
    {
        static readonly object _lock = new object();

        static string StoreFile(string sharedName) => Path.Combine(FileSystem.AppDataDirectory, "shared_prefs", sharedName + ".json");

        static JObject Load(string sharedName)
        {
            var file = StoreFile(sharedName);
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        static void Save(string sharedName, JObject store)
        {
            var file = StoreFile(sharedName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, store.ToString(Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue, string sharedName)
        {
            lock (_lock)
            {
                var token = Load(sharedName)[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        static void Set(string key, JToken value, string sharedName)
        {
            lock (_lock)
            {
                var store = Load(sharedName);
                if (value.Type == JTokenType.Null)
                    store.Remove(key);
                else
                    store[key] = value;
                Save(sharedName, store);
            }
        }

        public static bool Get(string key, bool defaultValue, string sharedName) => Get<bool>(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName) => Get<int>(key, defaultValue, sharedName);
        public static string Get(string key, string defaultValue, string sharedName) => Get<string>(key, defaultValue, sharedName);
        public static void Set(string key, bool value, string sharedName) => Set(key, new JValue(value), sharedName);
        public static void Set(string key, int value, string sharedName) => Set(key, new JValue(value), sharedName);
        public static void Set(string key, string value, string sharedName) => Set(key, value == null ? JValue.CreateNull() : new JValue(value), sharedName);

        public static void Remove(string key, string sharedName)
        {
            lock (_lock)
            {
                var store = Load(sharedName);
                if (store.Remove(key))
                    Save(sharedName, store);
            }
        }

        public static void Clear(string sharedName)
        {
            lock (_lock)
            {
                var file = StoreFile(sharedName);
                if (File.Exists(file))
                    File.Delete(file);
            }
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>Internet when an interface other than loopback is up, Local with loopback only.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                // Any non-loopback interface that is up counts as Internet, with no check that the
                // internet can be reached. Xamarin.Essentials on Android asks the system's
                // connectivity service instead.
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback).ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }

    public static class DeviceInfo
    {
        /// <summary>BELMEZA_DEVICE_MANUFACTURER, else this machine's vendor.</summary>
        public static string Manufacturer
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("BELMEZA_DEVICE_MANUFACTURER");
                if (!string.IsNullOrEmpty(setting))
                    return setting;
                const string vendorFile = "/sys/class/dmi/id/sys_vendor";
                return File.Exists(vendorFile) ? File.ReadAllText(vendorFile).Trim() : "unknown";
            }
        }
    }

    public static class AppInfo
    {
        static Version Version => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version;
        /// <summary>
        /// Gives only the major and minor parts of the assembly version, for example 5.4 for
        /// 5.4.0.0. On Android, Xamarin.Essentials gives the package's version name, and the
        /// version code as the build.
        /// </summary>
        public static string VersionString => $"{Version.Major}.{Version.Minor}";
        public static string BuildString => Version.Build.ToString();
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// The address is only written to the console and the launch mode is ignored, so nothing is
        /// opened.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            ConsolePerson.Say($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; set; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>The camera and the gallery are the console: the person types the photo's file path.</summary>
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Read("[camera] photo file"));
        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Read("[gallery] photo file"));

        static FileResult Read(string prompt)
        {
            var path = ConsolePerson.Ask(prompt)?.Trim();
            if (string.IsNullOrEmpty(path))
                return null;
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return new FileResult(Path.GetFullPath(path));
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Flashlight : BasePermission { }

        /// <summary>
        /// Both report Granted at once for any permission without asking, unlike
        /// Xamarin.Essentials.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }
}
