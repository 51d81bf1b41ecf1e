// Stand-in for the Unity engine: audio clips and sources keep their settings and play nothing (a clip "plays" for its length).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Blank clips have no samples: length 0.</summary>
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        /// <summary>True from Play until Stop; a clip that does not loop ends after its length (pitch-scaled).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (loop) return true;
                float len = clip == null ? 0f : clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
                return Time.time - m_StartTime < len;
            }
        }

        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() { m_Playing = false; }
        /// <summary>Nothing plays: the samples are silence.</summary>
        public void GetOutputData(float[] samples, int channel) { if (samples != null) System.Array.Clear(samples, 0, samples.Length); }
    }
}
