/*
 * A toggle button whose AudioSource only starts or stops on a beat boundary. OnClick, reached
 * through the raycast in LooperInput, only queues a change. Update finds the frame where the
 * fractional beat position wraps, and only then does it commit the queued state and play or stop
 * the clip. Every frame it also drives the shader glow, pulse, progress and beat values and the
 * child light from the LooperConfig held by the LooperInput it finds.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LooperButton : MonoBehaviour
{
    /// <summary>
    /// Shader property IDs are looked up once and reused by the per-frame SetFloat calls.
    /// </summary>
    private static readonly int GlowIntensity = Shader.PropertyToID("_GlowIntensity");
    private static readonly int PulseIntensity = Shader.PropertyToID("_PulseIntensity");
    
    [SerializeField]
    private Texture image;
    
    [SerializeField]
    private Color color = Color.cyan;
    
    [SerializeField]
    private Color pulseColor = Color.white;
    
    [SerializeField]
    private State state;
    
    private LooperInput manager;
    
    private Material buttonMaterial;
    private Light buttonLight;
    private AudioSource _audioSource;

    /// <summary>
    /// QueueOff and QueueOn mean a click is registered but the audio switch waits for the next beat
    /// wrap in Update.
    /// </summary>
    private enum State
    {
        Off,
        On,
        QueueOff,
        QueueOn
    }

    private void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        UpdateReferences();
        buttonMaterial.SetTexture("_MainTex", image);
        buttonMaterial.SetColor("_GlowColor", color);
        buttonMaterial.SetColor("_PulseColor", pulseColor);
        buttonLight.color = color;
    }

    private void UpdateReferences()
    {
        if (manager == null)
        {
            manager = FindObjectOfType<LooperInput>();
        }
        
        if (buttonMaterial == null)
        {
            // materials[0] gets the image, and materials[1] is kept as the material that Start and
            // Update drive, so the child renderer needs at least two materials.
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            meshRenderer.materials[0].SetTexture("_MainTex", image);
            buttonMaterial = meshRenderer.materials[1];
        }

        if (buttonLight == null)
        {
            buttonLight = GetComponentInChildren<Light>();
        }
    }

    /// <summary>
    /// A second click before the beat flips the queued target back, e.g. Off to QueueOn, then
    /// QueueOn to QueueOff, which on the beat settles to Off and stops an already silent source.
    /// </summary>
    public void OnClick()
    {
        switch (state)
        {
            case State.Off:
            case State.QueueOff:
                state = State.QueueOn;
                break;
            case State.On:
            case State.QueueOn:
                state = State.QueueOff;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Maps the beat fraction 0..1 to a falling curve: 1 right on the beat, 0.75 at half a beat,
    /// near 0 just before the next.
    /// </summary>
    private static float MapPulse(float t)
    {
        return 1f - (t * t); //-(x^2)+1
    }

    private void Update()
    {
        // Number of total beats that have passed since starting the game
        var totalBeatsPassed = Time.realtimeSinceStartup * manager.config.pulseBpm / 60f;

        // A beat boundary was crossed when the previous frame's fractional beat is larger than the
        // current one. At 120 bpm, 2.49 s gives 4.98 (fraction 0.98) and 2.51 s gives 5.02
        // (fraction 0.02), so 0.98 > 0.02 commits the queued state; with pulseBpm 0 this never
        // fires.
        if ((Time.realtimeSinceStartup - Time.deltaTime) * manager.config.pulseBpm / 60f % 1f > totalBeatsPassed % 1f)
        {
            // Bar was passed
            switch (state)
            {
                case State.QueueOff:
                    state = State.Off;
                    _audioSource.Stop();
                    break;
                case State.QueueOn:
                    state = State.On;
                    _audioSource.Play();
                    break;
            }
        }


        // Logic + feedback for other "switched" states
        switch (state)
        {
            case State.Off:
            case State.QueueOn:
                // Glow and light follow what is audible now, so a queued-on button still looks off
                // until its beat arrives.
                buttonMaterial.SetFloat(GlowIntensity, 0f);
                buttonLight.intensity = manager.config.defaultLightIntensity;
                break;
            case State.On:
            case State.QueueOff:
                buttonMaterial.SetFloat(GlowIntensity, manager.config.glowMaxIntensity);
                buttonLight.intensity = manager.config.lightMaxIntensity;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }


        switch (state)
        {
            case State.Off:
            case State.On:
                // We're playing/not playing in this beat, show beat status
                buttonMaterial.SetFloat(PulseIntensity, MapPulse(totalBeatsPassed % 1f) * manager.config.pulseMaxIntensity);
                break;
            case State.QueueOff:
            case State.QueueOn:
                // We're queued, show beat with different intensity
                buttonMaterial.SetFloat(PulseIntensity, manager.config.queuedPulseIntensity);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Show progress for current playback
        buttonMaterial.SetFloat("_Progress", _audioSource.time / _audioSource.clip.length);
        buttonMaterial.SetFloat("_Beat", totalBeatsPassed % 1f);
    }
}
