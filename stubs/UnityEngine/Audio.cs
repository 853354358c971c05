// Plain stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource, AudioListener (silent; only time is kept). No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Host-side: a clip as the project's assets would have it.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    // Plays nothing; keeps the playback time, in unscaled time, so scripts can wait on it.
    public class AudioSource : Behaviour
    {
        AudioClip mClip;
        float mTime;
        bool mPlaying;
        bool mPaused;
        readonly List<float> mOneShots = new List<float>();   // time left of each one-shot

        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float maxDistance { get; set; } = 500f;

        // A different clip stops the source and rewinds it.
        public AudioClip clip {
            get { return mClip; }
            set {
                if (ReferenceEquals(value, mClip)) return;
                mClip = value;
                mPlaying = mPaused = false;
                mTime = 0f;
            }
        }

        // The playback position in seconds; it stays at the clip's length after a clip ends.
        public float time {
            get { return mTime; }
            set { mTime = mClip != null ? Mathf.Clamp(value, 0f, mClip.length) : 0f; }
        }

        // false while paused
        public bool isPlaying => !mPaused && (mPlaying || mOneShots.Count > 0);

        // Goes on from `time` (where Pause left it, or where a script put it); restarts from 0 when
        // already playing or at the clip's end.
        public void Play()
        {
            if (mClip == null) return;
            if (mTime >= mClip.length || (mPlaying && !mPaused)) mTime = 0f;
            mPlaying = true;
            mPaused = false;
        }

        public void Stop()
        {
            mPlaying = mPaused = false;
            mTime = 0f;
            mOneShots.Clear();
        }

        public void Pause()
        {
            if (!mPlaying && mOneShots.Count == 0) return;
            mPaused = true;
        }

        // Counts in isPlaying while it lasts; leaves clip and time alone.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            mPaused = false;
            mOneShots.Add(clip.length);
        }

        internal override void EngineEnable()
        {
            if (playOnAwake && mClip != null) Play();
        }

        internal override void EngineFrame(float dt, float unscaledDt)
        {
            if (!enabled || mPaused) return;
            for (int i = mOneShots.Count - 1; i >= 0; i--) {
                mOneShots[i] -= unscaledDt;
                if (mOneShots[i] <= 0f) mOneShots.RemoveAt(i);
            }
            if (!mPlaying) return;
            if (mClip == null) { mPlaying = false; return; }
            mTime += unscaledDt;
            if (mTime < mClip.length) return;
            if (loop && mClip.length > 0f) mTime %= mClip.length;
            else {
                mTime = mClip.length;
                mPlaying = false;
            }
        }

        internal override void EngineCopyFrom(Component source, System.Func<Object, Object> remap)
        {
            var a = (AudioSource)source;
            mClip = a.mClip;
            volume = a.volume;
            mute = a.mute;
            loop = a.loop;
            playOnAwake = a.playOnAwake;
            rolloffMode = a.rolloffMode;
            maxDistance = a.maxDistance;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
