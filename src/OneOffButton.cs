/*
 * Plays its clip on each click and flashes its child light. OnClick sets the light to
 * lightMaxIntensity and restarts a short timer, and Update fades the light linearly back to
 * defaultLightIntensity as the timer runs down.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OneOffButton : MonoBehaviour
{
    
    [SerializeField]
    private Texture image;
    
    [SerializeField]
    private Color color = Color.cyan;
    
    private LooperInput manager;
    
    private Material buttonMaterial;
    private Light buttonLight;
    private AudioSource _audioSource;
    private float flashDuration = 0.15f;
    private float flashTimer;


    private void Start()
    {
        // manager must be found before its config is read for the light below.
        if (manager == null)
        {
            manager = FindObjectOfType<LooperInput>();
        }

        _audioSource = GetComponent<AudioSource>();
        buttonLight = GetComponentInChildren<Light>();
        buttonLight.color = color;
        buttonLight.intensity = manager.config.defaultLightIntensity;

        if (buttonMaterial == null)
        {
            MeshRenderer meshRenderer = GetComponentInChildren<MeshRenderer>();
            meshRenderer.materials[0].SetTexture("_MainTex", image);
            buttonMaterial = meshRenderer.materials[1];
        }
        
        buttonMaterial.SetTexture("_MainTex", image);
    }

    private void Update()
    {
        flashTimer = Mathf.Max(0f, flashTimer - Time.deltaTime);

        // t runs from 1 at the click down to 0 after 0.15 s; halfway, at 0.075 s with the defaults
        // 1 and 3, the light is at 2, and once the timer is clamped to 0 it rests at the default.
        var t = flashTimer / flashDuration;
        
        buttonLight.intensity = Mathf.Lerp(manager.config.defaultLightIntensity, manager.config.lightMaxIntensity, t);
    }

    public void OnClick()
    {
        _audioSource.Play();
        buttonLight.intensity = manager.config.lightMaxIntensity;
        flashTimer = flashDuration;
    }
}
