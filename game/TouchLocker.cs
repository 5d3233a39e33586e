using System;
using UnityEngine;

// The input lock that windows, cutscenes and camera moves take and release. Locks nest: each
// Lock() needs one Unlock(), and Unlock(true) drops them all. The first lock releases the touches
// in progress (releaseTouches, set by the map's pan/zoom) so a drag does not go on under a
// window. fade is the darkening the lock asks for (windows pass theirs; -1 asks for none); only
// the first lock's fade counts, as with WindowsLocker. Unlock3DTouches gives the map (3D)
// touches back while UI locks are still held.
public class TouchLocker : Singleton<TouchLocker>
{
    private static int s_lockCount;
    private static bool s_3dUnlocked;

    public static Action releaseTouches;

    // Whether the map takes two-finger (pinch) touches.
    public static bool Multitouch { get; set; }

    // The darkening asked for by the first lock held; -1 when none.
    public static float Fade { get; private set; } = -1f;

    // Whether touches on the map (3D) are blocked now.
    public static bool Touches3DLocked
    {
        get { return s_lockCount > 0 && !s_3dUnlocked; }
    }

    public static void Lock(float fade = 0f)
    {
        if (s_lockCount == 0)
        {
            Fade = fade;
            if (releaseTouches != null)
                releaseTouches();
        }
        s_3dUnlocked = false;
        s_lockCount++;
    }

    public static void Unlock(bool force = false)
    {
        s_lockCount = force ? 0 : Mathf.Max(s_lockCount - 1, 0);
        if (s_lockCount == 0)
        {
            Fade = -1f;
            s_3dUnlocked = false;
        }
    }

    public static bool Locked()
    {
        return s_lockCount > 0;
    }

    public static void Unlock3DTouches()
    {
        s_3dUnlocked = true;
    }

    // Called when the debug console opens over the game: the touches in progress are released
    // so nothing under the console keeps reacting.
    public void InitializeCameras()
    {
        if (releaseTouches != null)
            releaseTouches();
    }
}
