// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Audio: nothing is heard;
// a source keeps its clip, volume and whether it plays (a clip that does not loop ends after its length).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 2;
        public int frequency { get; set; } = 44100;
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public class AudioSource : Behaviour
    {
        bool reproduciendo;
        bool enPausa;
        float inicio;      // Time.time when it started (or resumed)
        float posicion;    // seconds played before the last start

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public int priority { get; set; } = 128;

        public float time
        {
            get
            {
                float t = posicion + (reproduciendo ? (Time.time - inicio) * Math.Abs(pitch) : 0f);
                float len = clip != null ? clip.length : 0f;
                if (len > 0f && loop) t %= len;
                return len > 0f && !loop ? Math.Min(t, len) : t;
            }
            set { posicion = value; inicio = Time.time; }
        }

        public bool isPlaying
        {
            get
            {
                if (!reproduciendo || clip == null) return false;
                if (loop) return true;
                return posicion + (Time.time - inicio) * Math.Abs(pitch) < clip.length;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            if (!enPausa) posicion = 0f;
            enPausa = false;
            reproduciendo = true;
            inicio = Time.time;
        }
        /// <summary>
        /// Both delayed plays start at once here, ignoring the delay that Unity would wait.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { reproduciendo = false; enPausa = false; posicion = 0f; }
        public void Pause()
        {
            if (!reproduciendo) return;
            posicion += (Time.time - inicio) * Math.Abs(pitch);
            reproduciendo = false;
            enPausa = true;
        }
        public void UnPause() { if (enPausa) { enPausa = false; reproduciendo = true; inicio = Time.time; } }
        /// <summary>
        /// Nothing is played or tracked here: isPlaying and time stay as they were. Unity plays the
        /// clip once beside the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
