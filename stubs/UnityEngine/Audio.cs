// Stand-in for Unity's AudioClip and AudioSource: no sound, but the play position runs with the clock.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        // Seconds; set by Resources from the WAV header (0 for a blank placeholder).
        [SerializeField] internal float m_Length;
        public float length => m_Length;
    }

    // Playback follows the unscaled clock (audio ignores Time.timeScale), faster or slower with pitch.
    // A clip that is not looped stops at its end and its time returns to 0.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_Loop;

        bool playing;         // Play or PlayDelayed called, not stopped or paused since
        float startPos;       // clip position at clock value startClock
        float startClock;     // later than now while a PlayDelayed waits
        float stoppedPos;     // position kept while not playing (set by time, Pause)
        float oneShotEnd = -1f;

        static float Now => Time.unscaledTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        public float pitch
        {
            get => m_Pitch;
            set
            {
                if (playing && Now > startClock) { startPos = RawPosition(); startClock = Now; }
                m_Pitch = value;
            }
        }

        float Length => m_Clip != null ? m_Clip.length : 0f;
        float RawPosition() => startPos + Math.Max(0f, Now - startClock) * m_Pitch;
        bool ClipRunning => playing && (m_Loop ? Length > 0f : RawPosition() < Length);

        public bool isPlaying => ClipRunning || Now < oneShotEnd;

        // A clip that ran to its end is stopped, at time 0.
        void Settle()
        {
            if (playing && !ClipRunning) { playing = false; stoppedPos = 0f; }
        }

        public float time
        {
            get
            {
                Settle();
                if (!playing) return stoppedPos;
                float p = RawPosition();
                return m_Loop ? p % Length : p;
            }
            set
            {
                stoppedPos = value;
                if (playing) { startPos = value; startClock = Math.Max(startClock, Now); }
            }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            // Starts from the time last set (0 after Stop or the end of the clip).
            Settle();
            playing = true;
            startPos = stoppedPos;
            startClock = Now + Math.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && m_Pitch > 0f) oneShotEnd = Math.Max(oneShotEnd, Now + clip.length / m_Pitch);
        }

        public void Pause()
        {
            if (!playing) return;
            stoppedPos = time;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            stoppedPos = 0f;
            oneShotEnd = -1f;
        }
    }
}
