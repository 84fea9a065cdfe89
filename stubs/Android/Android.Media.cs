// Stand-in for Mono.Android's Android.Media: audio attributes, the default ringtone and the tone
// generator. The device has no speaker: tones are written to its log.
using AndroidHost.Device;

namespace Android.Media
{
    public enum AudioContentType
    {
        Sonification = 4,
    }

    public enum AudioUsageKind
    {
        Notification = 5,
    }

    public class AudioAttributes : Java.Lang.Object
    {
        AudioAttributes(AudioContentType contentType, AudioUsageKind usage)
        {
            ContentType = contentType;
            Usage = usage;
        }

        public AudioContentType ContentType { get; }

        public AudioUsageKind Usage { get; }

        public class Builder : Java.Lang.Object
        {
            AudioContentType _contentType;
            AudioUsageKind _usage;

            public Builder SetContentType(AudioContentType contentType)
            {
                _contentType = contentType;
                return this;
            }

            public Builder SetUsage(AudioUsageKind usage)
            {
                _usage = usage;
                return this;
            }

            public AudioAttributes Build() => new AudioAttributes(_contentType, _usage);
        }
    }

    public enum RingtoneType
    {
        Notification = 2,
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// The type is ignored, so every type gets the notification sound URI, unlike Android,
        /// which gives a different default URI for each type.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public enum Stream
    {
        Notification = 5,
    }

    public enum Tone
    {
        PropBeep = 24,
    }

    public class ToneGenerator : Java.Lang.Object
    {
        readonly Stream _stream;
        readonly int _volume;

        public ToneGenerator(Stream streamType, int volume)
        {
            _stream = streamType;
            _volume = volume;
        }

        public bool StartTone(Tone toneType)
        {
            // Only logs the tone and reports success, while Android's startTone plays the tone and
            // returns false when it cannot start it.
            DeviceScreen.Log("ToneGenerator", $"{toneType} on {_stream} at volume {_volume}");
            return true;
        }
    }
}
