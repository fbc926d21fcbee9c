using System;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;

// The start: does Unity's part for the scripts in src/. It builds the scene that Unity would load,
// feeds it the clicks read from standard input and prints what the board shows and plays.
public static class SoundBoard
{
    public const float FrameLength = 1f / 60f;

    public static void Main(string[] args)
    {
        var buttons = Build(args.Length > 1 ? int.Parse(args[0]) : 1920, args.Length > 1 ? int.Parse(args[1]) : 1080);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "click")
            {
                Engine.Press(new Vector3(Number(words[1]), Number(words[2]), 0f));
            }
            else if (words.Length == 2 && words[0] == "wait")
            {
                for (var frame = 0; frame < Math.Round(Number(words[1]) / FrameLength); frame++)
                {
                    Engine.RunFrame(FrameLength);
                }

                Console.WriteLine(Describe(buttons));
            }
            else if (words.Length > 0)
            {
                Console.Error.WriteLine($"not understood: {line} (click X Y, or wait S)");
            }
        }
    }

    // Builds the scene afresh for a screen of the given size and gives back the looper, one-off and
    // randomizer buttons.
    public static GameObject[] Build(int width, int height)
    {
        Engine.Reset();
        Screen.width = width;
        Screen.height = height;

        // Buttons come before the camera, so their Update runs before LooperInput's, an order Unity
        // allows, and a one-off's flash shows in the frame of its click.
        var looper = Button<LooperButton>("looper", -3f, new AudioClip("loop", 2f));
        looper.GetComponent<AudioSource>().loop = true;
        var oneOff = Button<OneOffButton>("one-off", 0f, new AudioClip("hit", 0.5f));
        var clips = new[] { new AudioClip("a", 1f), new AudioClip("b", 1.5f), new AudioClip("c", 0.75f) };
        var randomizer = Button<RandomizerButton>("randomizer", 3f, clips[0]);
        var script = randomizer.GetComponent<RandomizerButton>();
        Serialize(script, "clips", clips);
        Serialize(script, "_text", new GameObject("randomizer label").AddComponent<TMP_Text>());

        var camera = new GameObject("camera");
        camera.AddComponent<LooperInput>().config = new LooperConfig { pulseBpm = 120f };
        camera.AddComponent<FOVFitter>();
        return new[] { looper, oneOff, randomizer };
    }

    private static GameObject Button<T>(string name, float x, AudioClip clip) where T : MonoBehaviour, new()
    {
        var button = new GameObject(name);
        button.transform.position = new Vector3(x, 0f, 10f);
        Serialize(button.AddComponent<T>(), "image", new Texture());
        button.GetComponent<AudioSource>().clip = clip;
        button.AddComponent<SphereCollider>().radius = 1f;

        var face = new GameObject(name + " face");
        face.transform.parent = button.transform;
        face.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        face.AddComponent<Light>();
        return button;
    }

    // Sets a private [SerializeField] field, as Unity's scene loading does.
    private static void Serialize(object script, string field, object value)
    {
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }

    // One line of what the board shows and plays now.
    public static string Describe(GameObject[] buttons)
    {
        var line = FormattableString.Invariant($"{Time.realtimeSinceStartup:0.00}s fov {UnityEngine.Object.FindObjectOfType<Camera>().fieldOfView:0.0}");
        foreach (var button in buttons)
        {
            var source = button.GetComponent<AudioSource>();
            var face = button.transform.GetComponentInChildren<MeshRenderer>();
            var material = face.materials[1];
            line += FormattableString.Invariant(
                $" | {button.name} {(source.isPlaying ? "playing " + source.clip.name : "silent")}, light {face.GetComponent<Light>().intensity:0.00}, glow {material.GetFloat("_GlowIntensity"):0.00}, pulse {material.GetFloat("_PulseIntensity"):0.00}, progress {material.GetFloat("_Progress"):0.00}");
            if (button.GetComponent<RandomizerButton>() != null)
            {
                line += $", label \"{UnityEngine.Object.FindObjectOfType<TMP_Text>().text}\"";
            }
        }

        return line;
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
