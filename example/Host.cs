// Does the loader's and the game's part: starts the mod from its assembly's MelonInfo, then runs one
// command a line from standard input (camera, scene, menu, keys, frame; see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BoneLib.BoneMenu;
using MelonLoader;
using Stubs;
using UnityEngine;

/// <summary>
/// Windows virtual-key codes passed to Keyboard.SetKeyHeld, listed under the words the keys command
/// looks for.
/// </summary>
public static class Host
{
    private static readonly Dictionary<string, int> Keys = new Dictionary<string, int>
    {
        ["Shift"] = 0x10, ["PageUp"] = 0x21, ["PageDown"] = 0x22, ["Home"] = 0x24
    };

    private static MelonMod _mod;
    /// <summary>
    /// Incremented before each use, so the first scene reaches the mod as build index 1.
    /// </summary>
    private static int _sceneIndex;

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Start()
    {
        MelonInfoAttribute info = Assembly.Load("SpectatorFov").GetCustomAttribute<MelonInfoAttribute>();
        // The mod type comes from the attribute's SystemType and is built with its parameterless
        // constructor; Start must run before Run, which uses _mod.
        _mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        _mod.OnInitializeMelon();
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line has no words, so FirstOrDefault gives null, which, like an unknown command,
        // matches no case.
        switch (words.FirstOrDefault())
        {
            case "camera":
                // The Camera constructor adds it to the stub scene, so no variable is kept; flags
                // are matched against every word in any order, e.g. "camera RT rt" gets a render
                // texture.
                new Camera
                {
                    name = words[1],
                    stereoTargetEye = words.Contains("eye") ? StereoTargetEyeMask.Both : StereoTargetEyeMask.None,
                    targetTexture = words.Contains("rt") ? new RenderTexture() : null,
                    enabled = !words.Contains("off")
                };
                break;
            case "scene":
                // Old cameras are removed before the mod hears of the new scene.
                foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
                    UnityEngine.Object.Destroy(cam);
                _mod.OnSceneWasInitialized(++_sceneIndex, words[1]);
                break;
            case "menu":
                // Drops the leading "menu " and splits at the first " = " only; with no " = " the
                // element is given null.
                string[] parts = line.Substring(5).Split(" = ", 2);
                Page.Use(parts[0].Trim(), parts.Length > 1 ? parts[1] : null);
                break;
            case "keys":
                // Every known key is set: held if named, released otherwise, so a bare "keys"
                // releases them all.
                foreach (KeyValuePair<string, int> key in Keys)
                    Keyboard.SetKeyHeld(key.Value, words.Contains(key.Key));
                break;
            case "frame":
                // Advances the clock by the given seconds (0.02 by default, parsed invariantly),
                // then runs Update before LateUpdate and prints each camera in scene order.
                Time.unscaledTime += words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0.02f;
                _mod.OnUpdate();
                _mod.OnLateUpdate();
                foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
                    Console.WriteLine($"{cam.name} fov={cam.fieldOfView}");
                break;
        }
    }
}
