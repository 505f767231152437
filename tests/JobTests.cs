using System;
using System.IO;
using BoneLib.BoneMenu;
using UnityEngine;
using Xunit;

// The stand-ins' state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    private readonly StringWriter _log = new StringWriter();
    private readonly SpectatorFov.Main _mod = new SpectatorFov.Main();

    public JobTests()
    {
        if (Directory.Exists("UserData")) Directory.Delete("UserData", true);
        foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
            UnityEngine.Object.Destroy(cam);
        Console.SetOut(_log);
        _mod.OnInitializeMelon();
    }

    [Fact]
    public void LoadCreatesPreferencesAndMenu()
    {
        Assert.Equal("[FOVChanger] SpectatorFOV loaded. Find it in BoneMenu > SpectatorFOV.\n", _log.ToString());
        Page.Use("SpectatorFOV/Camera Targeting/Rescan Cameras", null);
        Assert.Contains("Controlling 0 camera(s).", _log.ToString());
        MelonLoader.MelonPreferences.Save();
        Assert.Contains("[SpectatorFOV]\nEnabled = true\nSpectatorFOV = 110.0\nStep = 5.0\nHotkeysEnabled = true\nCameraNameFilter = \"\"\n",
            File.ReadAllText("UserData/MelonPreferences.cfg"));
    }

    [Fact]
    public void LateUpdateSetsFovOnAutoDetectedCameras()
    {
        var spectator = new Camera { name = "Spectator" };
        var eye = new Camera { name = "Eye", stereoTargetEye = StereoTargetEyeMask.Both };
        var texture = new Camera { name = "Texture", targetTexture = new RenderTexture() };
        var disabled = new Camera { name = "Disabled", enabled = false };
        _mod.OnLateUpdate();
        Assert.Equal(new[] { 110f, 60f, 60f, 60f }, new[] { spectator.fieldOfView, eye.fieldOfView, texture.fieldOfView, disabled.fieldOfView });
    }
}
