/*
 * Every 4 to 6 seconds this spawns a beam object under this transform, placed near a randomly
 * chosen particle of the attached particle system. LateUpdate sizes the particle buffer to the
 * system's maximum count. ShowBeam, started once from Start and looping for the component's life,
 * fills that buffer and samples it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class BeamSpammer : MonoBehaviour
{
    public GameObject beam;

    private ParticleSystem m_System;
    private ParticleSystem.Particle[] m_Particles;

    private void LateUpdate()
    {
        this.InitializeIfNeeded();
    }

    private void InitializeIfNeeded()
    {
        if (m_System == null)
            m_System = GetComponent<ParticleSystem>();

        // The buffer is only replaced when it is too small, so a later lower maximum keeps the
        // larger array.
        if (m_Particles == null || m_Particles.Length < m_System.main.maxParticles)
            m_Particles = new ParticleSystem.Particle[m_System.main.maxParticles];
    }

    /// <summary>
    /// A beam starts from a particle within x -100..200 and y -300..400 with at least 4 s of life left.
    /// </summary>
    private static bool FitsBeam(Vector3 position, float lifetime)
    {
        return position.x >= -100f && position.x <= 200f && position.y >= -300f && position.y <= 400f && lifetime >= 4f;
    }

    private void Start()
    {
        StartCoroutine(ShowBeam());
    }

    private System.Collections.IEnumerator ShowBeam()
    {
        while (true)
        {
            // The wait also gives LateUpdate time to create m_System and the buffer before the
            // first sampling.
            yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 6f));
            // The start position lies outside the allowed area, so the loop always samples at
            // least once.
            Vector3 particlePosition = new Vector3(-600f, 0f,0f);
            float particleLifetime = 0f;
            int i = 0;
            while (!FitsBeam(particlePosition, particleLifetime))
            {
                var curParticleNum = UnityEngine.Random.Range(0, m_System.GetParticles(m_Particles));
                particlePosition = m_Particles[curParticleNum].position;
                particleLifetime = m_Particles[curParticleNum].remainingLifetime;
                i++;
                // At most 10 random particles are tried per round.
                if (i == 10)
                {
                    break;
                }
            }

            // When no try found a fitting particle, no beam is spawned this round.
            if (!FitsBeam(particlePosition, particleLifetime))
                continue;

            GameObject beamInstance = Instantiate(beam);
            beamInstance.transform.SetParent(this.transform, false);
            // The integer Range excludes its upper bound, so x shifts by -40 to 9, y drops by 114
            // to 117, and z is fixed at -10.
            beamInstance.transform.position = new Vector3(particlePosition.x + UnityEngine.Random.Range(-40, 10), particlePosition.y - UnityEngine.Random.Range(114, 118), -10f);
        }
    }
}
