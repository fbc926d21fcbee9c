using TMPro;
using UnityEngine;
using Xunit;

// Each test runs on a fresh scene that example/ builds, with clicks as screen points at 1920x1080;
// at 120 bpm a beat falls every half second. The stand-in is static, so the tests share one class
// and run one at a time.
public class SoundBoardTests
{
    private readonly GameObject[] buttons = SoundBoard.Build(1920, 1080);

    private static void Click(float x)
    {
        Engine.Press(new Vector3(x, 540f, 0f));
        Engine.RunFrame(SoundBoard.FrameLength);
    }

    private static void WaitUntil(float seconds)
    {
        while (Time.realtimeSinceStartup < seconds)
        {
            Engine.RunFrame(SoundBoard.FrameLength);
        }
    }

    private static bool Playing(GameObject button) => button.GetComponent<AudioSource>().isPlaying;

    private static float LightIntensity(GameObject button) => button.transform.GetComponentInChildren<Light>().intensity;

    private static float Glow(GameObject button) =>
        button.transform.GetComponentInChildren<MeshRenderer>().materials[1].GetFloat("_GlowIntensity");

    [Fact]
    public void FOVFitterKeepsLandscapeAndWidensPortrait()
    {
        Engine.RunFrame(SoundBoard.FrameLength);
        Assert.Equal(60f, Object.FindObjectOfType<Camera>().fieldOfView);

        SoundBoard.Build(1080, 1920);
        Engine.RunFrame(SoundBoard.FrameLength);
        Assert.Equal(60f / 0.5625f, Object.FindObjectOfType<Camera>().fieldOfView, 3);
    }

    [Fact]
    public void LooperInputHandsAClickOnlyToTheButtonHit()
    {
        Click(100f);
        WaitUntil(0.6f);
        Assert.DoesNotContain(buttons, Playing);

        Click(680f);
        WaitUntil(1.1f);
        Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(buttons, Playing));
    }

    [Fact]
    public void LooperButtonSwitchesOnlyOnTheBeat()
    {
        var looper = buttons[0];
        WaitUntil(0.1f);
        Click(680f);
        WaitUntil(0.45f);
        Assert.False(Playing(looper));
        Assert.Equal(0f, Glow(looper));

        WaitUntil(0.55f);
        Assert.True(Playing(looper));
        Assert.Equal(1f, Glow(looper));
        Assert.Equal(3f, LightIntensity(looper));

        Click(680f);
        WaitUntil(0.95f);
        Assert.True(Playing(looper));
        WaitUntil(1.05f);
        Assert.False(Playing(looper));
        Assert.Equal(1f, LightIntensity(looper));
    }

    [Fact]
    public void LooperButtonSecondClickBeforeTheBeatCancels()
    {
        WaitUntil(0.1f);
        Click(680f);
        Click(680f);
        WaitUntil(0.55f);
        Assert.False(Playing(buttons[0]));
        Assert.Equal(0f, Glow(buttons[0]));
    }

    [Fact]
    public void OneOffButtonPlaysAtOnceAndFlashes()
    {
        var oneOff = buttons[1];
        var source = oneOff.GetComponent<AudioSource>();
        WaitUntil(0.1f);
        Click(960f);
        Assert.True(Playing(oneOff));
        Assert.Equal(3f, LightIntensity(oneOff));
        Engine.RunFrame(SoundBoard.FrameLength);
        Assert.InRange(LightIntensity(oneOff), 2.5f, 2.9f);

        WaitUntil(0.3f);
        Assert.Equal(1f, LightIntensity(oneOff), 3);
        Assert.True(source.time > 0.1f);
        Click(960f);
        Assert.Equal(0f, source.time);
        Assert.Equal(3f, LightIntensity(oneOff));
    }

    [Fact]
    public void RandomizerButtonGoesOnWithAnotherClipUntilStopped()
    {
        var randomizer = buttons[2];
        var source = randomizer.GetComponent<AudioSource>();
        var label = Object.FindObjectOfType<TMP_Text>();
        WaitUntil(0.1f);
        Click(1240f);
        WaitUntil(0.45f);
        Assert.False(Playing(randomizer));

        WaitUntil(0.55f);
        Assert.True(Playing(randomizer));
        Assert.Contains(source.clip.name, new[] { "a", "b", "c" });
        Assert.Equal(source.clip.name, label.text);

        // The longest clip ends at 2 s and the next starts by the beat after; a clip's first frame
        // leaves its time at 0.
        do
        {
            Engine.RunFrame(SoundBoard.FrameLength);
        }
        while (Time.realtimeSinceStartup < 3f && !(Playing(randomizer) && source.time == 0f));

        Assert.True(Playing(randomizer) && source.time == 0f);
        Assert.Equal(source.clip.name, label.text);

        // Clicked before this clip ends, so the stop comes first.
        Click(1240f);
        WaitUntil(Time.realtimeSinceStartup + 3f);
        Assert.False(Playing(randomizer));

        // Started again and clicked after a clip ended on its own, at least 0.1 s before the next
        // beat: the stop holds, so no clip starts on that beat.
        Click(1240f);
        var played = false;
        while (Time.realtimeSinceStartup < 60f && !(played && !Playing(randomizer) && Time.realtimeSinceStartup % 0.5f < 0.4f))
        {
            played |= Playing(randomizer);
            Engine.RunFrame(SoundBoard.FrameLength);
        }

        Click(1240f);
        WaitUntil(Time.realtimeSinceStartup + 0.6f);
        Assert.False(Playing(randomizer));
    }
}
