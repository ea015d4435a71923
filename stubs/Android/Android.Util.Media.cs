// Compile-only stand-in for Mono.Android (Android.Util, Android.Media, Android.Media.Audiofx): declarations that 010
// calls; nothing runs.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics() { }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public int HeightPixels { get; set; }
        public int WidthPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue() { }
        public int Data { get; set; }
        public int ResourceId { get; set; }
        /// <summary>
        /// Returns value unchanged and ignores unit and metrics, unlike Android, which converts to
        /// pixels (Dip with Density 2 turns 10 into 20).
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value;
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => data;
    }

    public sealed class Log
    {
        /// <summary>
        /// Every Log method here writes nothing and returns 0, unlike Android, which writes the
        /// message to logcat and returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => 0;
        public static int Info(string tag, string msg) => 0;
        public static int Warn(string tag, string msg) => 0;
        public static int Warn(string tag, Java.Lang.Throwable tr, string msg) => 0;
        public static int Warn(string tag, string msg, Java.Lang.Throwable tr) => 0;
        public static int Error(string tag, string msg) => 0;
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => 0;
        public static int Verbose(string tag, string msg) => 0;
    }
}

namespace Android.Media
{
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, VoiceCommunication = 2, Alarm = 4, Notification = 5 }
    public enum AudioEncoder { Default = 0, AmrNb = 1, AmrWb = 2, Aac = 3, HeAac = 4, AacEld = 5, Vorbis = 6, Opus = 7 }
    public enum AudioSource { Default = 0, Mic = 1, VoiceCommunication = 7 }
    public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2, AacAdts = 6, Ogg = 11 }
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }
    public enum MediaRecorderInfo { Unknown = 1, MaxDurationReached = 800, MaxFilesizeReached = 801 }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        /// <summary>
        /// ContentType and Usage always read Unknown here because Builder drops the values it is
        /// given, unlike Android, whose built attributes keep them.
        /// </summary>
        public AudioContentType ContentType => AudioContentType.Unknown;
        public AudioUsageKind Usage => AudioUsageKind.Unknown;
        public class Builder : Java.Lang.Object
        {
            public Builder() { }
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetUsage(AudioUsageKind usage) => this;
            public Builder SetLegacyStreamType(Stream streamType) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const int OrientationNormal = 1;
        public const int OrientationRotate90 = 6;
        public const int OrientationRotate180 = 3;
        public const int OrientationRotate270 = 8;
        public ExifInterface(string filename) { }
        public ExifInterface(System.IO.Stream inputStream) { }
        /// <summary>
        /// Always returns defaultValue, unlike Android, which reads the tag from the image's EXIF
        /// data.
        /// </summary>
        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
        public string GetAttribute(string tag) => null;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        public MediaPlayer() { }
        public int CurrentPosition => 0;
        public int Duration => 0;
        public bool IsPlaying => false;
        public void Start() { }
        public void Stop() { }
        public void Pause() { }
        public void Reset() { }
        public void Release() { }
        public void Prepare() { }
        public Task PrepareAsync() => throw new NotSupportedException();
        public void SeekTo(int msec) { }
        public void SetAudioAttributes(AudioAttributes attributes) { }
        public void SetAudioStreamType(Stream streamtype) { }
        public void SetDataSource(string path) { }
        public Task SetDataSourceAsync(string path) => throw new NotSupportedException();
        public Task SetDataSourceAsync(Context context, Android.Net.Uri uri) => throw new NotSupportedException();
        public event EventHandler Completion { add { } remove { } }
        public event EventHandler Prepared { add { } remove { } }
    }

    public class MediaRecorder : Java.Lang.Object
    {
        public MediaRecorder() { }
        public MediaRecorder(Context context) { }
        public void SetAudioSource(AudioSource audioSource) { }
        public void SetOutputFormat(OutputFormat outputFormat) { }
        public void SetAudioEncoder(AudioEncoder audioEncoder) { }
        public void SetAudioChannels(int numChannels) { }
        public void SetAudioEncodingBitRate(int bitRate) { }
        public void SetAudioSamplingRate(int samplingRate) { }
        public void SetMaxDuration(int maxDurationMs) { }
        public void SetOutputFile(string path) { }
        public void SetOutputFile(Java.IO.File file) { }
        public void Prepare() { }
        public void Start() { }
        public void Stop() { }
        public void Reset() { }
        public void Release() { }
        /// <summary>
        /// Always 0 here, unlike Android, which returns the peak amplitude sampled since the
        /// previous call.
        /// </summary>
        public int MaxAmplitude => 0;
        public event EventHandler<InfoEventArgs> Info { add { } remove { } }
        public class InfoEventArgs : EventArgs
        {
            public InfoEventArgs(MediaRecorder mr, MediaRecorderInfo what, int extra) { Mr = mr; What = what; Extra = extra; }
            public MediaRecorder Mr { get; }
            public MediaRecorderInfo What { get; }
            public int Extra { get; }
        }
    }
}

namespace Android.Media.Audiofx
{
    public class AudioEffect : Java.Lang.Object { }
}
