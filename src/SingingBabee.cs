/*
 * Animates a singing character from its audio. While its AudioSource plays, each frame the RMS of
 * the output samples, smoothed into actualRms, drives squash, tilt and Spine attachment swaps.
 * StartSinging starts the clip and the sing animation, and UpdateDefault calls StopSinging once
 * playback ends, restoring idle, scale and rotation. With sound effects disabled, the source is
 * muted instead of played, and a time-offset curve per colour stands in for the audio level.
 * pieceColor picks which attachment names are swapped.
 */
using UnityEngine;
using Fibers;
using VelviNia.Foundation;

public class SingingBabee : MonoBehaviour
{

    public float moveFactor = 0;
    public float rotateFactor = 5;
    public float threshold; // threshold for when to Sing and when to close mouth
    public float highThreshold; // threshold for when to have eyes shut
    private float actualRms; // current computed level
    public float jerky = 10; // how fast to interpolate
    public PieceColor pieceColor; // this component is for this color only
    public SkeletonAnimation anim;
    public Transform squashAndStretch;
    public bool microphone;
    public bool autoStart;
    public ParticleSystem particles;
    public UISprite shadow;

    /// <summary>
    /// Receives the latest 1024 output samples of channel 0 each frame for the RMS sum.
    /// </summary>
    private float[] soundData = new float[1024]; // sound buffer
    private bool isOverThreshold = false; // cache to crossing whethere it is above or below threshold
    private bool isPlaying = false;
    private AnimationCurve singingCurveNoSound;
    /// <summary>
    /// The animated root's original x scale, captured in Start so that squash and reset keep the
    /// authored size.
    /// </summary>
    private float orgScale = 1.0f;

    void StartAll(UIEvent e)
    {
        SingingBabee[] bees = UnityEngine.Object.FindObjectsOfType<SingingBabee>();
        foreach (SingingBabee b in bees)
        {
            b.Start();
        }
    }

    void OnDestroy()
    {
    }

    void Start()
    {
        GetComponent<AudioSource>().spatialBlend = 0; // Fiasco seems to play 3D sounds by default

        orgScale = AnimatableRoot.localScale.x;
    }

    public void StartSinging()
    {
        isPlaying = true;
        anim.state.ClearTrack(0);
        anim.state.SetAnimation(0, "sing", true);
        if (ManagerRepository.Get<UserSettingsManager>().DisableSoundEffects)
        {
            GetComponent<AudioSource>().mute = true;
        }
        else
        {
            GetComponent<AudioSource>().Play();
        }
    }

    public void StopSinging()
    {
        isPlaying = false;
        GetComponent<AudioSource>().Stop();
        anim.state.SetAnimation(0, "idle", true);
        // The animated root returns to its original scale, upright; the object itself to unit
        // scale when a squashAndStretch child is animated instead.
        transform.localScale = Vector3.one;
        AnimatableRoot.localScale = Vector3.one * orgScale;
        AnimatableRoot.localRotation = Quaternion.identity;
    }

    void Update()
    {
          UpdateDefault();
    }

    Transform AnimatableRoot
    {
        get
        {
            // Squash and tilt go to the squashAndStretch child when it is assigned, and otherwise
            // to this object.
            return squashAndStretch != null ? squashAndStretch : transform;
        }
    }


    void UpdateDefault()
    {
        // With sound enabled, a silent source ends singing and skips the rest of the frame; with
        // sound disabled, control falls through to the emulated level.
        if (!GetComponent<AudioSource>().isPlaying)
        {
            if (isPlaying)
            {
                StopSinging();
            }
            if (!ManagerRepository.Get<UserSettingsManager>().DisableSoundEffects)
            {
                return;
            }
        }
        // get sound data
        float rms = 0.0f;
        if (GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().GetOutputData(soundData, 0);
            // get RMS
            foreach (var v in soundData)
            {
                // The sum is not divided by the sample count, so threshold and highThreshold
                // compare against this unnormalised root of summed squares.
                rms += v * v;
            }
            rms = Mathf.Sqrt(rms);
            // Exponential smoothing: with jerky 10 at 60 fps, each frame moves actualRms about a
            // sixth of the way toward rms.
            actualRms += (rms - actualRms) * Time.deltaTime * jerky;
        }
        else if (ManagerRepository.Get<UserSettingsManager>().DisableSoundEffects)
        {
            rms = EmulateSound();
            actualRms += (rms - actualRms) * Time.deltaTime * jerky;
        }
        
        // Blends from unit scale toward 0.8 wide by 1.3 tall as actualRms times moveFactor grows,
        // with Lerp clamping at 1, then reapplies orgScale. With moveFactor 0 the scale stays at
        // orgScale.
        AnimatableRoot.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.8f, 1.3f, 1f), actualRms * moveFactor) * orgScale;
        AnimatableRoot.localRotation = Quaternion.Euler(0, 0, actualRms * rotateFactor);

        // Three bands: above threshold records the crossing, below 0.015 changes nothing, and
        // between them track 0 is cleared so the sing animation stops.
        if (rms > threshold)
        {
            if (!isOverThreshold)
            {
                isOverThreshold = true;
            }
        }
        else if(rms < 0.015f)
        {
            // nearly silent: leave the animation tracks as they are
        }
        else
        {
            anim.state.ClearTrack(0);
            isOverThreshold = false;
        }

        // Each colour's skeleton uses its own slot and attachment names, so each branch swaps its
        // mouth and eye slots by name, and a null attachment hides that slot.
        if (pieceColor == PieceColor.Yellow)
        {
            if (rms > threshold)
            {
                anim.skeleton.SetAttachment("mouth open2", "mouth open");
                anim.skeleton.SetAttachment("mouth closed2", null);
                anim.skeleton.SetAttachment("eyes", "eyes open");
                anim.skeleton.SetAttachment("pupil012", "pupil01");
                anim.skeleton.SetAttachment("pupil022", "pupil02");
            }
            else
            {
                anim.skeleton.SetAttachment("eyes", "eyes open");
                anim.skeleton.SetAttachment("pupil012", "pupil01");
                anim.skeleton.SetAttachment("pupil022", "pupil02");
                anim.skeleton.SetAttachment("mouth open2", null);
                anim.skeleton.SetAttachment("mouth closed2", "mouth closed");
            }
        }
        else if (pieceColor == PieceColor.Pink)
        {
            if (rms > threshold)
            {
                if (rms > highThreshold)
                {
                    // Above highThreshold, all tracks are cleared and the eyes-closed attachment
                    // is shown while the mouth opens.
                    anim.state.ClearTracks();
                    anim.skeleton.SetAttachment("eyes closed", "eyes closed");
                }
                anim.skeleton.SetAttachment("mund_lukket", "mund_open");
            }
            else
            {
                anim.skeleton.SetAttachment("mund_lukket", "mund_lukket");
                anim.skeleton.SetAttachment("eyes closed", null);
            }
        }
        else if(pieceColor == PieceColor.Green)
        {
            anim.skeleton.SetAttachment("eyes_open", "eyes_open");
            anim.skeleton.SetAttachment("eye_closed", null);

            if (rms > threshold)
            {
                anim.skeleton.SetAttachment("mund_open", "mund_open");
                anim.skeleton.SetAttachment("mund_lukket copy", null);
            }
            else
            {
                anim.skeleton.SetAttachment("mund_open", null);
                anim.skeleton.SetAttachment("mund_lukket copy", "mund_lukket copy");
            }
        }
        else if (pieceColor == PieceColor.Red)
        {
            anim.skeleton.SetAttachment("eyes_closed2", "eyes_open");
            if (rms > threshold)
            {
                anim.state.ClearTracks();
                anim.skeleton.SetAttachment("mund012", "mund02");
            }
            else
            {
                anim.skeleton.SetAttachment("mund012", "mund01");
            }
        }
    }

    /// <summary>
    /// Per-colour offsets sample the same curve at shifted times, so the characters sing out of
    /// step; a colour not listed keeps offset 0.
    /// </summary>
    float EmulateSound() // fake sound for emulation
    {
        // simulates some sound
        float rms = 0;
        float offsetTime = 0f;

        switch (pieceColor)
        {
            case PieceColor.Yellow:
                offsetTime = Time.timeSinceLevelLoad + 0.2f;
                break;

            case PieceColor.Red:
                offsetTime = Time.timeSinceLevelLoad;
                break;

            case PieceColor.Pink:
                offsetTime = Time.timeSinceLevelLoad + 0.6f;
                break;

            case PieceColor.Green:
                offsetTime = Time.timeSinceLevelLoad + 0.35f;
                break;
        }

        rms = Database.Curves.SingingCurveNoSound.Evaluate(offsetTime);

        actualRms += (rms - actualRms) * Time.deltaTime * jerky;
        return rms;
    }
}
