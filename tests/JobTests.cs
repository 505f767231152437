/*
 * Drives the example host end to end and checks what the SpectatorFOV mod prints or saves. Each
 * Play clears saved preferences unless asked to keep them and captures console output. It then
 * starts the mod afresh and sends a key release and a first scene ahead of the test's own
 * commands. Most checks use EndsWith on the camera lines printed by frame commands; others read
 * the TOML that Save writes.
 */
using System;
using System.IO;
using MelonLoader;
using Xunit;

// The stand-ins' state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private const string Loaded = "[FOVChanger] SpectatorFOV loaded. Find it in BoneMenu > SpectatorFOV.\n";

    // Starts the mod in a new scene as the example host does, runs the host's commands and returns what
    // was printed.
    private static string Play(string commands, bool keepUserData = false)
    {
        // Without UserData the mod starts from defaults; keepUserData lets a later Play read what
        // an earlier one saved.
        if (!keepUserData && Directory.Exists("UserData")) Directory.Delete("UserData", true);
        var output = new StringWriter();
        // A new writer for each call, so output from earlier tests never appears in the result.
        Console.SetOut(output);
        Host.Start();
        // The leading "keys" releases any key still held from an earlier test, and "scene Test"
        // clears its cameras; a trailing empty line is ignored by Run.
        foreach (string line in ("keys\nscene Test\n" + commands).Split('\n'))
            Host.Run(line);
        return output.ToString();
    }

    private static string Saved => File.ReadAllText("UserData/MelonPreferences.cfg");

    [Fact]
    public void LoadCreatesPreferencesAndMenu()
    {
        Assert.Equal(Loaded, Play(""));
        MelonPreferences.Save();
        Assert.Contains("[SpectatorFOV]\nEnabled = true\nSpectatorFOV = 110.0\nStep = 5.0\nHotkeysEnabled = true\nCameraNameFilter = \"\"\n", Saved);
    }

    [Fact]
    public void LateUpdateSetsFovOnAutoDetectedCamerasOnly()
    {
        // Only Spec is expected to be controlled; cameras with a stereo eye, a render texture or
        // enabled off keep the default 60.
        Assert.EndsWith("Spec fov=110\nEye fov=60\nRT fov=60\nOff fov=60\n", Play("camera Spec\ncamera Eye eye\ncamera RT rt\ncamera Off off\nframe"));
    }

    [Fact]
    public void CamerasAreRescannedEveryTwoSeconds()
    {
        // The static clock is never reset, so the expected timing counts from the scene: 0.02 s
        // controls A, 1.92 s still leaves B at 60, and 2.12 s picks it up.
        Assert.EndsWith("A fov=110\nA fov=110\nB fov=60\nA fov=110\nB fov=110\n", Play("camera A\nframe\ncamera B\nframe 1.9\nframe 0.2"));
    }

    [Fact]
    public void NewSceneIsRescannedAtOnce()
    {
        Assert.EndsWith("A fov=110\nB fov=110\n", Play("camera A\nframe\nscene Two\ncamera B\nframe"));
    }

    [Fact]
    public void MenuFovStepsPresetsAndResetWithinRange()
    {
        // Trace: 110+5=115; preset 170 then two steps reach 175 and clamp at 179; Reset then a
        // minus step gives 85, so Reset is expected to give 90.
        Assert.EndsWith("A fov=115\nA fov=179\nA fov=85\n", Play("camera A\nmenu SpectatorFOV/FOV = +\nframe\nmenu SpectatorFOV/Presets/170°\n"
            + "menu SpectatorFOV/FOV = +\nmenu SpectatorFOV/FOV = +\nframe\nmenu SpectatorFOV/Reset FOV\nmenu SpectatorFOV/FOV = -\nframe"));
    }

    [Fact]
    public void StepSizeChangesTheKeysStepButNotTheMenuIncrement()
    {
        // Step Size + raises the key step to 6 (110→116), while the menu's FOV element still adds
        // 5 (116→121).
        Assert.EndsWith("A fov=116\nA fov=121\n", Play("camera A\nmenu SpectatorFOV/Step Size = +\nkeys PageUp\nframe\nmenu SpectatorFOV/FOV = +\nframe"));
    }

    [Fact]
    public void KeysStepOncePerPressTripleWithShiftAndClampUnlessTurnedOff()
    {
        string output = Play("camera A\nkeys PageUp\nframe\nframe\nkeys Shift PageDown\nframe\nmenu SpectatorFOV/Presets/170°\nkeys Shift PageUp\nframe\n"
            + "menu SpectatorFOV/FOV = -\nframe\nmenu SpectatorFOV/Keyboard Hotkeys\nkeys Home\nframe\nmenu SpectatorFOV/Keyboard Hotkeys\nframe");
        // PageUp acts once (115, still 115 while held), Shift triples (−15→100, +15 clamped at
        // 179), the menu gives 174, Home does nothing with hotkeys off, and still held once they
        // are back on, gives 90.
        Assert.EndsWith("A fov=115\nA fov=115\nA fov=100\nA fov=179\nA fov=174\nA fov=174\nA fov=90\n", output);
    }

    [Fact]
    public void DisabledCamerasKeepTheLastFov()
    {
        // While disabled, the 60° preset is not applied and A keeps 110; re-enabling applies it.
        Assert.EndsWith("A fov=110\nA fov=110\nA fov=60\n", Play("camera A\nframe\nmenu SpectatorFOV/Enabled\nmenu SpectatorFOV/Presets/60°\nframe\nmenu SpectatorFOV/Enabled\nframe"));
    }

    [Fact]
    public void NameFilterTakesMatchingCamerasAndNoTextOrClearMeansAutoDetect()
    {
        string output = Play("camera Spec\ncamera Eye eye\nmenu SpectatorFOV/Camera Targeting/Name Filter = EYE\nframe\nmenu SpectatorFOV/Camera Targeting/Name Filter\n"
            + "menu SpectatorFOV/Presets/130°\nframe\nmenu SpectatorFOV/Camera Targeting/Name Filter = eye\nmenu SpectatorFOV/Camera Targeting/Clear Filter (auto-detect)\n"
            + "menu SpectatorFOV/Presets/90°\nframe");
        // "EYE" matches Eye regardless of case and takes that stereo camera instead of Spec; a
        // null value or Clear Filter returns to auto-detect, so the presets then reach only Spec.
        Assert.EndsWith("Spec fov=60\nEye fov=110\nSpec fov=130\nEye fov=110\n[FOVChanger] Camera filter cleared.\nSpec fov=90\nEye fov=110\n", output);
    }

    [Fact]
    public void RescanCountsControlledCameras()
    {
        // B targets an eye, so only A counts.
        Assert.Equal(Loaded + "[FOVChanger] Controlling 1 camera(s).\n", Play("camera A\ncamera B eye\nmenu SpectatorFOV/Camera Targeting/Rescan Cameras"));
    }

    [Fact]
    public void LogAllCamerasListsEachCameraAndTheCount()
    {
        Assert.Equal(Loaded + "[FOVChanger] --- All cameras ---\n[FOVChanger] A | stereo=None | rt=False | enabled=True | fov=60\n"
            + "[FOVChanger] B | stereo=None | rt=True | enabled=True | fov=60\n[FOVChanger] Currently controlling 1 camera(s).\n",
            Play("camera A\ncamera B rt\nmenu SpectatorFOV/Camera Targeting/Log All Cameras To Console"));
    }

    [Fact]
    public void SettingsAreReadBackAtTheNextStartAndClamped()
    {
        Play("menu SpectatorFOV/Presets/130°\nmenu SpectatorFOV/Step Size = +");
        Assert.EndsWith("A fov=136\n", Play("camera A\nkeys PageUp\nframe", keepUserData: true));
        // The 136 read back shows both preset and step size were saved; 500 written in its place
        // is expected to clamp to 179 at the next start.
        File.WriteAllText("UserData/MelonPreferences.cfg", Saved.Replace("136.0", "500"));
        Assert.EndsWith("A fov=179\n", Play("camera A\nframe", keepUserData: true));
    }
}
