// Plain stand-in for the Unity engine (UnityEngine): legacy Animation, AnimationClip, AnimationState, AnimationEvent. No part of the game.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // A function name sent to the Animation's GameObject when playback passes `time` (seconds).
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    // A clip is only a name, a length and its events; it moves nothing.
    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        // Host-side: a clip as a scene would have it.
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
        }
    }

    public class AnimationState
    {
        bool mPlaying;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; }
        float mTime;
        bool mTimeSet;      // a script set the time since the state last started or stopped

        public float time {
            get { return mTime; }
            set { mTime = value; mTimeSet = true; }
        }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip != null ? clip.length : 0f;

        public float normalizedTime {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        // A state is enabled while it plays.
        public bool enabled {
            get { return mPlaying; }
        }

        public void AddMixingTransform(Transform mix) {}

        // Starts playing; a stopped state resting at the end it moves towards starts from the other,
        // unless a script put its time there (then it plays from there, as in the engine).
        internal void Start()
        {
            if (!mPlaying && !mTimeSet) {
                if (speed > 0f && mTime >= length) mTime = 0f;
                else if (speed < 0f && mTime <= 0f) mTime = length;
            }
            mPlaying = true;
            mTimeSet = false;
        }

        internal void Stop(bool rewind)
        {
            mPlaying = false;
            mTimeSet = false;
            if (rewind) mTime = 0f;
        }

        // One frame: moves the time, clamps it at either end (and stops there), then sends the
        // events passed on the way, unless one of them stops the state or moves its time.
        internal void Advance(float dt, GameObject target)
        {
            if (!mPlaying) return;
            float from = time, to = time + speed * dt;
            bool ended = false;
            if (to >= length && speed > 0f) { to = length; ended = true; }
            else if (to <= 0f && speed < 0f) { to = 0f; ended = true; }
            mTime = to;
            if (ended) mPlaying = false;
            if (clip == null || from == to) return;

            var passed = new List<AnimationEvent>();
            foreach (AnimationEvent e in clip.events) {
                bool hit = from < to
                    ? (e.time >= from && e.time < to) || (ended && e.time == to)
                    : (e.time <= from && e.time > to) || (ended && e.time == to);
                if (hit) passed.Add(e);
            }
            if (passed.Count == 0) return;
            passed.Sort((a, b) => from < to ? a.time.CompareTo(b.time) : b.time.CompareTo(a.time));
            bool playing = mPlaying;
            foreach (AnimationEvent e in passed) {
                if (target == null) return;
                target.SendMessage(e.functionName);
                if (mPlaying != playing || time != to) return;
            }
        }
    }

    // Legacy Animation: named states over clips, played one per layer, no blending, no looping.
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> mStates = new List<AnimationState>();
        AnimationClip mClip;

        public bool playAutomatically { get; set; } = true;

        // The default clip; setting one the Animation lacks also adds a state for it.
        public AnimationClip clip {
            get { return mClip; }
            set {
                mClip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        public bool isPlaying {
            get {
                foreach (AnimationState s in mStates)
                    if (s.enabled) return true;
                return false;
            }
        }

        // null for a missing name
        public AnimationState this[string name] {
            get {
                foreach (AnimationState s in mStates)
                    if (s.name == name) return s;
                return null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(mStates).GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null) mStates.Remove(old);
            mStates.Add(new AnimationState(newName, clip));
        }

        public bool Play()
        {
            return mClip != null && Play(mClip.name);
        }

        // Stops the other states of the same layer where they are (no rewind); a playing state goes
        // on from where it is.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in mStates)
                if (s != state && s.layer == state.layer) s.Stop(false);
            state.Start();
            return true;
        }

        // No blending here: the same as Play(animation).
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        // Stopping also rewinds (time 0), as the engine does.
        public void Stop()
        {
            foreach (AnimationState s in mStates) s.Stop(true);
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.Stop(true);
        }

        internal override void EngineEnable()
        {
            if (playAutomatically && mClip != null) Play();
        }

        internal override void EngineFrame(float dt, float unscaledDt)
        {
            if (!enabled) return;
            foreach (AnimationState s in new List<AnimationState>(mStates)) s.Advance(dt, gameObject);
        }

        // The clip list, as the engine serializes it; the clone's states start fresh.
        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var a = (Animation)source;
            mStates.Clear();
            foreach (AnimationState s in a.mStates) mStates.Add(new AnimationState(s.name, s.clip));
            mClip = a.mClip;
            playAutomatically = a.playAutomatically;
        }
    }
}
