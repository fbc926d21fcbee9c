/*
 * Holds the LooperConfig shared by the buttons. On each left mouse press it casts a ray from this
 * camera through the cursor and calls OnClick on any LooperButton, OneOffButton or
 * RandomizerButton on the object hit.
 */
using UnityEngine;

/// <summary>
/// pulseBpm sets the beat clock of LooperButton and RandomizerButton; the intensity fields feed
/// their shader and light values and the OneOffButton flash.
/// </summary>
[System.Serializable]
public class LooperConfig {
    [SerializeField]
    public float pulseBpm;
    
    [SerializeField]
    public float pulseMaxIntensity = 1f;
    
    [SerializeField]
    public float queuedPulseIntensity = 1f;
    
    [SerializeField]
    public float glowMaxIntensity = 1f;

    [SerializeField]
    public float lightMaxIntensity = 3f;
    
    [SerializeField]
    public float defaultLightIntensity = 1f;

}

[RequireComponent(typeof(Camera))]
public class LooperInput : MonoBehaviour
{

    public LooperConfig config;

    private Camera _camera;
    
    private void Start()
    {
        _camera = GetComponent<Camera>();
    }

    private void Update()
    {
        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }

        var ray = _camera.ScreenPointToRay(Input.mousePosition);

        if (!Physics.Raycast(ray, out var hit))
        {
            return;
        }


        // The three checks are independent, so an object carrying several button types has each of
        // them clicked.
        var looperButton = hit.transform.GetComponent<LooperButton>();
        if (looperButton != null)
        {
            looperButton.OnClick();
        }
        
        var oneOffButton = hit.transform.GetComponent<OneOffButton>();
        if (oneOffButton != null)
        {
            oneOffButton.OnClick();
        }
        
        var randomizerButton = hit.transform.GetComponent<RandomizerButton>();
        if (randomizerButton != null)
        {
            randomizerButton.OnClick();
        }
    }
}
