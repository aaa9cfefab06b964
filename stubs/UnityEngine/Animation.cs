// Stand-in for Unity's Animator and ParticleSystem: no animation or particles, they keep their state.
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        int stateHash;
        float stateTime;

        public float speed { get => m_Speed; set => m_Speed = value; }

        public void Play(int stateNameHash, int layer, float normalizedTime) { stateHash = stateNameHash; stateTime = normalizedTime; }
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
