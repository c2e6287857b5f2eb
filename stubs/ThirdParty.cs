// Stand-ins for the TGSDK ad network, the anti-cheat toolkit's ObscuredInt and the device file
// picker. Not those libraries: plain replacements written from the game's calls.
using System;

namespace Together
{
    /// <summary>No ad network here: no ad can be shown, so no callback ever fires on its own.</summary>
    public static class TGSDK
    {
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        private static string appId;

        public static void Initialize(string appid) { appId = appid; }
        public static void PreloadAd() { UnityEngine.Debug.Log("TGSDK: no ad network here, nothing to preload for " + appId); }
        public static bool CouldShowAd(string scene) { return false; }
        public static void ShowAd(string scene) { UnityEngine.Debug.Log("TGSDK: no ad to show for " + scene); }
    }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Holds a plain int.</summary>
    public struct ObscuredInt
    {
        private readonly int value;
        private ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        public override string ToString() { return value.ToString(); }
    }
}

/// <summary>
/// Device file picker: never busy, permission granted; PickFile answers at once with the path in
/// NATIVE_FILE_PICKER_PATH, or null (cancelled) when it is unset.
/// </summary>
public static class NativeFilePicker
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void FilePickedCallback(string path);

    public static bool IsFilePickerBusy() { return false; }
    public static Permission CheckPermission(bool readPermissionOnly = false) { return Permission.Granted; }
    public static Permission RequestPermission(bool readPermissionOnly = false) { return Permission.Granted; }
    public static string ConvertExtensionToFileType(string extension) { return extension; }

    public static Permission PickFile(FilePickedCallback callback, string[] allowedFileTypes)
    {
        string path = Environment.GetEnvironmentVariable("NATIVE_FILE_PICKER_PATH");
        callback(string.IsNullOrEmpty(path) ? null : path);
        return Permission.Granted;
    }
}
