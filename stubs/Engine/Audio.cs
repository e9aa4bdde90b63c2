// Stand-in for Unity's sound: AudioClip holds real float samples (placeholder clips have none),
// AudioSource plays nothing but prints "Sound <clip>" when it starts a clip, and AudioListener keeps
// the master volume.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        /// <summary>Copies interleaved samples from offsetSamples on, as many as fit in data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int from = offsetSamples * channels;
            Array.Copy(this.data, from, data, 0, Math.Min(data.Length, this.data.Length - from));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int at = offsetSamples * channels;
            Array.Copy(data, 0, this.data, at, Math.Min(data.Length, this.data.Length - at));
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    /// <summary>Plays by the clock: a clip that does not loop stops playing after its length.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startedAt;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public float spatialBlend;

        public bool isPlaying
        {
            get { return playing && clip != null && isActiveAndEnabled && (loop || Time.time - startedAt < clip.length / Math.Abs(pitch)); }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            playing = true;
            startedAt = Time.time;
            Heard(clip);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && isActiveAndEnabled)
            {
                Heard(clip);
            }
        }

        private void Heard(AudioClip played)
        {
            if (!mute && AudioListener.volume > 0f)
            {
                Host.Print("Sound " + played.name);
            }
        }
    }
}
