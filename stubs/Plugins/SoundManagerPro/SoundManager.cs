// Stand-in for Sound Manager Pro (SoundManager; the game holds copies of its enums in antilunchbox and MP_SoundSettingsEnum.cs):
// keeps the music and sound state and volumes that the game sets and reads; it has no clips and plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static bool MusicMuted { get; private set; }
    public static bool SFXMuted { get; private set; }
    public static float VolumeSFX { get; private set; } = 1f;
    public static float CrossDuration { get; private set; } = 2f;
    // The music connection (a named playlist for a scene) that would be playing.
    public static string CurrentConnection { get; private set; }
    static readonly List<KeyValuePair<float, Action>> s_fades = new List<KeyValuePair<float, Action>>();
    static SoundManager s_instance;

    public static void MuteMusic(bool toggle) { MusicMuted = toggle; }
    public static void MuteSFX(bool toggle) { SFXMuted = toggle; }
    public static void SetVolumeSFX(float volume) { VolumeSFX = Mathf.Clamp01(volume); }
    public static void SetCrossDuration(float duration) { CrossDuration = Mathf.Max(0f, duration); }
    public static void PlayConnection(string connectionName) { CurrentConnection = connectionName; }

    // No clips ship with this build: every look-up finds none.
    public static UnityEngine.Object Load(string clipName) { return null; }
    public static UnityEngine.Object LoadFromGroup(string groupName) { return null; }

    public static void PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue,
        Vector3 location = default(Vector3), Action runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck,
        float duckVolume = 0f, float duckPitch = 1f) { }

    public static void PlaySFX(UnityEngine.Object clip) { }

    public static void PlaySFXLoop(GameObject obj, string clipName, bool tillDestroy = true) { }

    public static void StopSFXObject(GameObject obj) { }

    // Fades the object's sound out over duration seconds of the frame loop, then calls onComplete.
    public static void CrossOut(float duration, GameObject obj, Action onComplete = null)
    {
        if (!s_instance)
        {
            s_fades.Clear();
            var go = new GameObject("SoundManager");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<SoundManager>();
        }
        s_fades.Add(new KeyValuePair<float, Action>(Time.time + duration, onComplete));
    }

    void Update()
    {
        foreach (var fade in s_fades.ToArray())
        {
            if (fade.Key > Time.time) continue;
            s_fades.Remove(fade);
            fade.Value?.Invoke();
        }
    }
}
