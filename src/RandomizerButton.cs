/*
 * The same beat-quantized toggle as LooperButton, but each switch to On picks a random clip from
 * clips, shows its name in _text and plays it. When a clip ends on its own while On, Update queues
 * it again, so another random clip starts on the next beat. _playing marks clips this component
 * started, so an ended clip can be told apart from one that never began. Glow, light, pulse and
 * progress feedback match LooperButton.
 */
using System;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomizerButton : MonoBehaviour
{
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
    
    [SerializeField]
    private TMP_Text _text;
    
    private LooperInput manager;
    
    private Material buttonMaterial;
    private Light buttonLight;
    private AudioSource _audioSource;

    /// <summary>
    /// Must hold at least one clip, since the On transition indexes into it.
    /// </summary>
    [SerializeField] private AudioClip[] clips;

    /// <summary>
    /// True from the beat that starts a clip until the beat that stops it.
    /// </summary>
    private bool _playing;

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
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            meshRenderer.materials[0].SetTexture("_MainTex", image);
            buttonMaterial = meshRenderer.materials[1];
        }

        if (buttonLight == null)
        {
            buttonLight = GetComponentInChildren<Light>();
        }
    }

    public void OnClick()
    {
        switch (state)
        {
            // Clicking while queued flips the queued target, so two quick clicks cancel a pending
            // change.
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
    /// 1 on the beat, 0.75 at half a beat, near 0 just before the next.
    /// </summary>
    private static float MapPulse(float t)
    {
        return 1f - (t * t); //-(x^2)+1
    }

    private void Update()
    {
        // A clip that ended on its own is queued again, so a new random clip starts on the next
        // beat and playback keeps looping. Only when On: a queued change, stop or start, stays.
        if (_playing && !_audioSource.isPlaying && state == State.On)
        {
            // This runs before the beat check, so a clip ending in the very frame the beat wraps
            // is replaced in that same frame.
            state = State.QueueOn;
        }
        
        // Number of total beats that have passed since starting the game
        var totalBeatsPassed = Time.realtimeSinceStartup * manager.config.pulseBpm / 60f;

        // At 90 bpm (1.5 beats per second), 1.32 s gives fraction 0.98 and 1.34 s gives 0.01, so
        // the wrap is detected and the queued state commits.
        if ((Time.realtimeSinceStartup - Time.deltaTime) * manager.config.pulseBpm / 60f % 1f > totalBeatsPassed % 1f)
        {
            // Bar was passed
            switch (state)
            {
                case State.QueueOff:
                    state = State.Off;
                    _audioSource.Stop();
                    // Clearing _playing keeps the ended-clip check off while the button is Off.
                    _playing = false;
                    break;
                case State.QueueOn:
                    state = State.On;
                    // The integer Random.Range excludes its upper bound, so with 3 clips it picks
                    // index 0, 1 or 2, and the same clip can come up twice in a row.
                    _audioSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                    _text.text = _audioSource.clip.name;
                    _audioSource.Play();
                    _playing = true;
                    break;
            }
        }


        // Logic + feedback for other "switched" states
        switch (state)
        {
            case State.Off:
            case State.QueueOn:
                // Visuals reflect the audible state, not the queued one.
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
