// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Legacy animation: nothing moves,
// but clips, states, play/stop and the playing time (following Time.time) are kept as Unity keeps them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public Bounds localBounds { get; set; }
    }

    public sealed class AnimationState
    {
        float tiempoBase;   // time at the last change
        float marca;        // Time.time at the last change
        float velocidad = 1f;
        bool activo;
        WrapMode modo;      // Default: the clip's, then the Animation's

        internal AnimationState(Animation animacion, AnimationClip clip, string nombre)
        {
            this.animacion = animacion;
            this.clip = clip;
            name = nombre;
            weight = 1f;
        }

        readonly Animation animacion;
        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        public float length { get { return clip != null ? clip.length : 0f; } }

        public WrapMode wrapMode
        {
            get
            {
                if (modo != WrapMode.Default) return modo;
                if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return animacion != null ? animacion.wrapMode : WrapMode.Default;
            }
            set { modo = value; }
        }

        public bool enabled
        {
            get { Avanzar(); return activo; }
            set { Avanzar(); activo = value; marca = Time.time; }
        }

        public float speed
        {
            get { return velocidad; }
            set { Avanzar(); velocidad = value; }
        }

        public float time
        {
            get { Avanzar(); return tiempoBase; }
            set { tiempoBase = value; marca = Time.time; }
        }

        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        // Brings the time up to Time.time; a clip that plays once stops at its end.
        void Avanzar()
        {
            float ahora = Time.time;
            if (activo)
            {
                tiempoBase += (ahora - marca) * velocidad;
                WrapMode w = wrapMode;
                float l = length;
                if ((w == WrapMode.Once || w == WrapMode.Default) && (velocidad >= 0f ? tiempoBase >= l : tiempoBase <= 0f))
                {
                    activo = false;
                    tiempoBase = 0f;
                }
            }
            marca = ahora;
        }

        internal void Empezar(bool desdeElPrincipio)
        {
            Avanzar();
            if (desdeElPrincipio || !activo) tiempoBase = velocidad >= 0f ? 0f : length;
            activo = true;
            marca = Time.time;
        }

        internal void Parar()
        {
            activo = false;
            tiempoBase = 0f;
            marca = Time.time;
        }
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class Animation : Behaviour, IEnumerable
    {
        // The clips by name in the order they were added (copied by Instantiate); their states are this
        // component's own (readonly: a copy starts with fresh states).
        List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        readonly List<AnimationState> estadosCreados = new List<AnimationState>();
        AnimationClip clipPorDefecto;

        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool animatePhysics { get; set; }

        public AnimationClip clip
        {
            get { return clipPorDefecto; }
            set { clipPorDefecto = value; if (value != null && Buscar(value.name) == null) AddClip(value, value.name); }
        }

        // The states, one per clip, in the clips' order.
        List<AnimationState> estados
        {
            get
            {
                estadosCreados.RemoveAll(s => !clips.Exists(c => c.Key == s.name && c.Value == s.clip));
                List<AnimationState> r = new List<AnimationState>();
                foreach (KeyValuePair<string, AnimationClip> c in clips)
                {
                    AnimationState s = estadosCreados.Find(e => e.name == c.Key);
                    if (s == null)
                    {
                        s = new AnimationState(this, c.Value, c.Key);
                        estadosCreados.Add(s);
                    }
                    r.Add(s);
                }
                return r;
            }
        }

        AnimationState Buscar(string nombre)
        {
            if (nombre == null) return null;
            foreach (AnimationState s in estados) if (s.name == nombre) return s;
            return null;
        }

        public AnimationState this[string name] { get { return Buscar(name); } }

        public int GetClipCount() { return clips.Count; }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Buscar(name);
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            clips.RemoveAll(c => c.Key == newName);
            clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
            if (clipPorDefecto == null) clipPorDefecto = clip;
        }
        /// <summary>
        /// Unity cuts a new clip from the given frame range. Here the frame arguments, and the loop
        /// flag below, are ignored, and the whole clip is added under the new name.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }

        public void RemoveClip(string clipName) { clips.RemoveAll(c => c.Key == clipName); }
        public void RemoveClip(AnimationClip clip) { clips.RemoveAll(c => c.Value == clip); }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in estados) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Buscar(name);
            return s != null && s.enabled;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return clipPorDefecto != null && Play(NombreDe(clipPorDefecto), mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = Buscar(animation);
            if (s == null) return false;
            foreach (AnimationState o in estados)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Parar();
            s.Empezar(!s.enabled);
            return true;
        }

        // No blending: the new clip plays at once, the others stop.
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        /// <summary>
        /// Unity queues a copy of the state to start when the others end. Here a clip that cannot
        /// start at once is never started later, and the clip's own state is returned rather than a
        /// copy.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState s = Buscar(animation);
            if (s != null && (queue == QueueMode.PlayNow || !isPlaying)) Play(animation);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }

        public void Stop() { foreach (AnimationState s in estados) s.Parar(); }
        public void Stop(string name)
        {
            AnimationState s = Buscar(name);
            if (s != null) s.Parar();
        }

        public void Rewind() { foreach (AnimationState s in estados) s.time = 0f; }
        public void Rewind(string name)
        {
            AnimationState s = Buscar(name);
            if (s != null) s.time = 0f;
        }

        /// <summary>
        /// This does nothing here. Unity's Sample applies the current state of every enabled clip
        /// to the object at once.
        /// </summary>
        public void Sample() { }

        /// <summary>
        /// Unity fades the named clip toward the target weight over the fade length. Here all three
        /// overloads do nothing, so the state's weight and playing state stay as they were.
        /// </summary>
        public void Blend(string animation) { }
        public void Blend(string animation, float targetWeight) { }
        public void Blend(string animation, float targetWeight, float fadeLength) { }

        string NombreDe(AnimationClip c)
        {
            foreach (KeyValuePair<string, AnimationClip> k in clips) if (k.Value == c) return k.Key;
            return c.name;
        }

        public IEnumerator GetEnumerator() { return estados.GetEnumerator(); }
    }
}
