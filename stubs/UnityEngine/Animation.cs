// Stand-in for Unity's Animator and ParticleSystem: no animation or particles, they keep their state; a playing
// state's clip fires its animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The part of a clip the stand-in plays: its length and events (a state plays the clip of its name).
    [Serializable]
    public class AnimationClip
    {
        public string name;
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    // At `time` seconds into the clip, `functionName` is called on every script of the Animator's object.
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        int stateHash;
        float stateTime;

        static readonly List<Animator> s_Playing = new List<Animator>();

        // the animation update of each frame (after the scripts' updates), where Unity fires animation events
        static Animator()
        {
            EngineLoop.FrameEnded += () => { foreach (var a in s_Playing.ToArray()) a.Advance(); };
            EngineLoop.Resetting += s_Playing.Clear;
        }

        public float speed { get => m_Speed; set => m_Speed = value; }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            stateTime = normalizedTime;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        // moves the state's time on by the frame (scaled by speed) and fires the events it passed; stops at the clip's end
        void Advance()
        {
            AnimationClip clip = Array.Find(m_Clips, c => StringToHash(c.name) == stateHash);
            if (m_Destroyed || clip == null || clip.length <= 0f) { s_Playing.Remove(this); return; }
            if (!isActiveAndEnabled) return;
            float from = stateTime * clip.length, to = from + Time.deltaTime * m_Speed;
            stateTime = to / clip.length;
            bool end = to >= clip.length;
            if (end) s_Playing.Remove(this);
            foreach (var e in clip.events)
                if (e.time >= from && (e.time < to || end))
                    foreach (var mb in m_GameObject.GetComponents<MonoBehaviour>()) Messages.Send(mb, e.functionName);
        }
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);

        // CRC-32 of the name, so a hash is the same in every run.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }

    // A system plays for its duration (in game time times simulationSpeed) and then stops, unless it loops.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        bool playing;
        float elapsedBefore;  // simulated seconds before the last speed change
        float since;          // Time.time of the last start or speed change

        float Elapsed => elapsedBefore + (Time.time - since) * m_SimulationSpeed;

        public bool isPlaying => playing && (m_Looping || Elapsed < m_Duration);
        public bool isStopped => !isPlaying;
        public MainModule main => new MainModule(this);

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            elapsedBefore = 0f;
            since = Time.time;
        }

        public void Stop() { playing = false; }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float simulationSpeed
            {
                get => ps.m_SimulationSpeed;
                set { ps.elapsedBefore = ps.Elapsed; ps.since = Time.time; ps.m_SimulationSpeed = value; }
            }

            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
