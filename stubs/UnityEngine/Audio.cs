// Stand-in for UnityEngine's audio (Unity can't be had here): AudioSource keeps what the game sets and plays nothing
// (isPlaying is true from Play until Stop; StandInHost.AudioPlayed hears every play); AudioMixer keeps its floats.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float time { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; time = 0; StandInHost.AudioPlayed?.Invoke(this, clip); }
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip clip) => StandInHost.AudioPlayed?.Invoke(this, clip);
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
