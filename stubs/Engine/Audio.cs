// Stand-in for the engine's audio (UnityEngine, UnityEngine.Audio): sources play their clips for the clip's length in game time; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A blank placeholder clip is silent and lasts no time.
        internal AudioClip() { }

        public float length { get; internal set; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startTime;
        private float pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Playing lasts the clip's length, scaled by pitch.
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (paused) return false;
                return (Time.time - startTime) * System.Math.Abs(pitch) < clip.length;
            }
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            startTime = Time.time;
        }

        public void Stop() { playing = false; paused = false; }

        public void Pause()
        {
            if (!playing || paused) return;
            paused = true;
            pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startTime += Time.time - pausedAt;
        }

        // Plays a clip on a temporary object that is destroyed when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject();
            go.name = "One shot audio";
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.Play();
            Destroy(go, clip != null ? clip.length : 0f);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}
