/*
 * Sets the field of view of the game's non-VR cameras (by default those with no stereo eye, no
 * render texture and enabled), driven by MelonPreferences values that a BoneMenu page and keyboard
 * hotkeys edit. Every FOV change goes through SetFov, which clamps to 1–179 and saves.
 * OnLateUpdate rebuilds the cached camera list at most every two seconds, or at once after
 * _nextScan is reset to 0. It then writes the clamped FOV to each cached camera every frame while
 * the mod is enabled. Rescan chooses cameras either by a case-insensitive name filter or by
 * auto-detection.
 */
using BoneLib.BoneMenu;
using MelonLoader;
using System.Runtime.InteropServices;
using UnityEngine;

[assembly: MelonInfo(typeof(SpectatorFov.Main), "FOVChanger", "1.0.0", "you")]
[assembly: MelonGame("Stress Level Zero", "BONELAB_Steam_Edition")]
[assembly: MelonGame("Stress Level Zero", "BONELAB_Meta_Store_Edition")]

namespace SpectatorFov
{
    public class Main : MelonMod
    {
        #region P/Invoke
        /// <summary>
        /// Polls the keyboard through Windows, independently of Unity's input system; the result's
        /// high bit (0x8000) means the key is down right now.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        private const int VK_SHIFT = 0x10;
        private const int VK_PRIOR = 0x21; // PageUp
        private const int VK_NEXT  = 0x22; // PageDown
        private const int VK_HOME  = 0x24;
        #endregion

        #region Settings / menu
        private MelonPreferences_Category   _cat;
        private MelonPreferences_Entry<bool>    _enabled;
        private MelonPreferences_Entry<float>   _fov;
        private MelonPreferences_Entry<float>   _step;
        private MelonPreferences_Entry<bool>    _hotkeys;
        private MelonPreferences_Entry<string>  _nameFilter;

        /// <summary>
        /// Kept so hotkeys and presets can push a new value back into the menu, which would
        /// otherwise keep showing the old FOV.
        /// </summary>
        private FloatElement _fovElement; // BoneMenu element we keep in sync

        private const float DefaultFov = 90f;
        #endregion

        #region State
        /// <summary>
        /// Starts empty so the loop in OnLateUpdate runs harmlessly before the first Rescan.
        /// </summary>
        private Camera[] _cams = new Camera[0];
        /// <summary>
        /// Unscaled time at which the next Rescan is due; setting it to 0 makes the next
        /// OnLateUpdate rescan immediately.
        /// </summary>
        private float    _nextScan;

        // Edge detection so holding a key doesn't spam.
        private bool _pgUpHeld, _pgDnHeld, _homeHeld;
        #endregion

        public override void OnInitializeMelon()
        {
            _cat = MelonPreferences.CreateCategory("SpectatorFOV");
            _enabled    = _cat.CreateEntry("Enabled",        true);
            _fov        = _cat.CreateEntry("SpectatorFOV",   110f, description: "Desktop/spectator camera FOV (1-179)");
            _step       = _cat.CreateEntry("Step",           5f,   description: "Degrees per hotkey press / menu click (Shift = x3 on hotkeys)");
            _hotkeys    = _cat.CreateEntry("HotkeysEnabled", true, description: "PageUp/PageDown/Home on keyboard");
            _nameFilter = _cat.CreateEntry("CameraNameFilter", "", description: "Only touch cameras whose name contains this text. Empty = auto-detect.");

            BuildMenu();
            LoggerInstance.Msg("SpectatorFOV loaded. Find it in BoneMenu > SpectatorFOV.");
        }

        // ------------------------------------------------------------------ menu

        private void BuildMenu()
        {
            Page root = Page.Root.CreatePage("SpectatorFOV", Color.cyan);

            root.CreateBool("Enabled", Color.green, _enabled.Value, v =>
            {
                _enabled.Value = v;
                MelonPreferences.Save();
            });

            // The menu's increment is read from _step once, here, when the menu is built. The
            // callback passes updateMenu false because the element already shows v.
            _fovElement = root.CreateFloat("FOV", Color.white, _fov.Value, _step.Value, 1f, 179f, v =>
            {
                SetFov(v, updateMenu: false);
            });

            root.CreateFloat("Step Size", Color.yellow, _step.Value, 1f, 1f, 30f, v =>
            {
                _step.Value = v;
                MelonPreferences.Save();
            });

            Page presets = root.CreatePage("Presets", Color.magenta);
            // Each iteration captures its own preset value, so every button sets its own FOV
            // rather than the last one in the list.
            foreach (float preset in new[] { 60f, 90f, 110f, 130f, 150f, 170f })
            {
                presets.CreateFunction($"{preset:0}°", Color.white, () => SetFov(preset, updateMenu: true));
            }
            root.CreateFunction("Reset FOV", Color.red, () => SetFov(DefaultFov, updateMenu: true));

            root.CreateBool("Keyboard Hotkeys", Color.green, _hotkeys.Value, v =>
            {
                _hotkeys.Value = v;
                MelonPreferences.Save();
            });

            Page targeting = root.CreatePage("Camera Targeting", Color.gray);
            targeting.CreateString("Name Filter", Color.white, _nameFilter.Value, v =>
            {
                _nameFilter.Value = v ?? "";
                MelonPreferences.Save();
                _nextScan = 0; // rescan on next late update
            });
            targeting.CreateFunction("Clear Filter (auto-detect)", Color.yellow, () =>
            {
                _nameFilter.Value = "";
                MelonPreferences.Save();
                _nextScan = 0;
                LoggerInstance.Msg("Camera filter cleared.");
            });
            targeting.CreateFunction("Rescan Cameras", Color.cyan, () =>
            {
                Rescan();
                LoggerInstance.Msg($"Controlling {_cams.Length} camera(s).");
            });
            targeting.CreateFunction("Log All Cameras To Console", Color.cyan, LogCameras);
        }

        // ------------------------------------------------------------------ scan

        public override void OnSceneWasInitialized(int buildIndex, string sceneName)
        {
            // A new scene brings new cameras and destroys the old ones, so the cached list is
            // rebuilt on the next late update.
            _nextScan = 0;
        }

        public override void OnUpdate()
        {
            if (!_hotkeys.Value) return;

            // With Step 5, holding Shift changes FOV by 15 per press.
            float step = _step.Value * (Down(VK_SHIFT) ? 3f : 1f);

            // SetFov clamps, so at FOV 175 a press of 5 stores 179, not 180.
            if (Edge(VK_PRIOR, ref _pgUpHeld)) SetFov(_fov.Value + step, true);
            if (Edge(VK_NEXT,  ref _pgDnHeld)) SetFov(_fov.Value - step, true);
            if (Edge(VK_HOME,  ref _homeHeld)) SetFov(DefaultFov, true);
        }

        public override void OnLateUpdate()
        {
            if (!_enabled.Value) return;

            // Unscaled time keeps the two-second interval the same when the game's time scale is
            // slowed or paused.
            if (Time.unscaledTime >= _nextScan)
            {
                _nextScan = Time.unscaledTime + 2f;
                Rescan();
            }

            // Clamped again because _fov may hold a value not set through SetFov, such as one
            // loaded from saved preferences.
            float fov = Mathf.Clamp(_fov.Value, 1f, 179f);
            foreach (Camera cam in _cams)
            {
                // Unity's null check also catches cameras destroyed since the last scan.
                if (cam == null) continue;
                cam.fieldOfView = fov;
            }
        }

        private void SetFov(float value, bool updateMenu = false)
        {
            _fov.Value = Mathf.Clamp(value, 1f, 179f);
            MelonPreferences.Save();
            if (updateMenu && _fovElement != null)
            {
                // Any exception from the menu element is swallowed; the clamped FOV is already
                // stored and saved.
                try { _fovElement.Value = _fov.Value; } catch { }
            }
        }

        private void Rescan()
        {
            string filter = _nameFilter.Value;

            var picked = new System.Collections.Generic.List<Camera>();

            foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                if (c == null) continue;

                // A non-empty filter replaces the auto-detect checks entirely, so it can also pick
                // stereo, render-texture or disabled cameras.
                if (!string.IsNullOrEmpty(filter))
                {
                    // Case-insensitive substring match: the filter "cam" matches "MainCamera".
                    if (c.name.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                }
                else
                {
                    // Auto-detect: skip HMD eyes, RenderTexture cameras and disabled cameras.
                    if (c.stereoTargetEye != StereoTargetEyeMask.None) continue;
                    if (c.targetTexture != null) continue;
                    if (!c.enabled) continue;
                }

                picked.Add(c);
            }

            // Replaces the cache wholesale, so cameras that no longer match stop being updated.
            _cams = picked.ToArray();
        }

        private void LogCameras()
        {
            // Rescans first so the final count matches the current scene. The loop below logs
            // every camera found, not only those picked.
            Rescan();
            LoggerInstance.Msg("--- All cameras ---");
            foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                LoggerInstance.Msg($"{c.name} | stereo={c.stereoTargetEye} | rt={c.targetTexture != null} | enabled={c.enabled} | fov={c.fieldOfView}");
            }
            LoggerInstance.Msg($"Currently controlling {_cams.Length} camera(s).");
        }

        // ------------------------------------------------------------------ keys

        private static bool Down(int vk) => (GetAsyncKeyState(vk) & 0x8000) != 0;

        /// <summary>
        /// Returns true only on the frame a key goes from up to down. For example, held false and
        /// now true gives true, and the following frames with the key still down give false until
        /// it is released.
        /// </summary>
        private static bool Edge(int vk, ref bool held)
        {
            bool now = Down(vk);
            bool pressed = now && !held;
            held = now;
            return pressed;
        }
    }
}
