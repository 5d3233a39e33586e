// Stand-in for the Unity engine: Animator, Animation, clips and PlayableDirector; they record what is asked of them and animate
// nothing. A trigger that starts a state of the animator's controller sends the messages of its clip's events at their times.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        // Set by whoever builds the clip (the host or a test); Unity computes it from the curves.
        public float length { get; set; }
        // The messages the clip sends to its animator's object, each at its time.
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        // The clips of the controller's states; here a state is named as the trigger that starts it.
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        int m_stateHash;
        float m_stateTime;

        [SerializeField] RuntimeAnimatorController m_serializedController;
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_serializedController; } set { m_serializedController = value; } }
        public float speed { get; set; } = 1f;

        // FNV-1a over the UTF-8 bytes: one stable id per name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return (int)h;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_stateHash = stateNameHash;
            m_stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }


        // Triggers stay set until reset (nothing here consumes them); GetBool reads them as Unity does.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            m_params[id] = true;
            foreach (AnimationClip clip in runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0])
                if (StringToHash(clip.name) == id)
                    foreach (AnimationEvent e in clip.events)
                        EngineLoop.Schedule(e.time, () => { if (this && isActiveAndEnabled) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver); });
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_params[id] = false; }
        public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_params.TryGetValue(id, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public float GetFloat(string name) { return m_params.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f; }

        // Advances the current state's time by deltaTime (in seconds of the state's clip, when one is known).
        public void Update(float deltaTime) { m_stateTime += deltaTime * speed; }
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip { get; set; }

        public void AddClip(AnimationClip c, string newName) { m_states.RemoveAll(s => s.name == newName); m_states.Add(new AnimationState { name = newName, clip = c }); }
        public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }
        public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() { if (clip == null) return false; if (this[clip.name] == null) AddClip(clip, clip.name); return Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState st = this[animation];
            if (st == null) return false;
            foreach (AnimationState s in m_states) s.enabled = false;
            st.enabled = true; st.time = 0f;
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; } }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
    }

    namespace Playables
    {
        public enum PlayState { Paused, Playing }

        public class PlayableDirector : Behaviour
        {
            public PlayState state { get; private set; }
            public double time { get; set; }
            public void Play() { state = PlayState.Playing; }
            public void Pause() { state = PlayState.Paused; }
            public void Stop() { state = PlayState.Paused; time = 0; }
        }
    }
}
