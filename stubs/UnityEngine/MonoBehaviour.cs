// Plain stand-in for the Unity engine (UnityEngine): Behaviour, MonoBehaviour, coroutines (Coroutine, YieldInstruction, WaitForSeconds). No part of the game.
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        // Sends OnEnable / OnDisable when the component is awake on an active object.
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the body at once up to its first yield; the rest runs in the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;       // scaled time to resume at (WaitForSeconds)
        internal int resumeFrame;       // never resumes before this frame
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
