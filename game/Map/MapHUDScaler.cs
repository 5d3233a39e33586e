/*
 * Sets the map HUD's uniform scale from the screen size and, for mid-size screens, from the
 * horizontal pixel density.
 */
using System;
using UnityEngine;

namespace Map
{
    public class MapHUDScaler
    {
        private Map m_Map;

        public MapHUDScaler(Map map)
        {
            m_Map = map;
        }

        /// <summary>
        /// Screens of at least 1600x960 get 1.7. Screens of at least 1200x720 get 1.5 when width
        /// times xdpi exceeds 259200, and 1.0 otherwise. Anything smaller gets 1.3. For example,
        /// 1280x720 at 320 dpi gives 409600, so the scale is 1.5.
        /// </summary>
        public void ScaleHUD()
        {
            float scale = 1.0f;
            if (Screen.width >= 1600 && Screen.height >= 960)
            {
                scale = 1.7f;
            }
            else
            {
                if (Screen.width >= 1200 && Screen.height >= 720)
                {
                    if (Screen.width*GetPPI() > 259200)
                    {
                        scale = 1.5f;
                    }
                    else
                    {
                        scale = 1.0f;
                    }
                }
                else
                {
                    scale = 1.3f;
                }
            }

            m_Map.m_HUD.transform.localScale = Vector3.one*scale;
        }

        /// <summary>
        /// Reads xdpi from Android's DisplayMetrics through JNI. If any call throws, the exception
        /// is logged and 500 is returned, which puts every screen in the 1200x720 tier above the
        /// threshold (1200 * 500 = 600000).
        /// </summary>
        private float GetPPI()
        {
            float f = 500;
            try
            {
                using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                using (
                    AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager"))
                using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
                using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
                {
                    display.Call("getMetrics", metrics);
                    var xdpi = metrics.Get<float>("xdpi");
                    return xdpi;
                }
            }
            catch (Exception e)
            {
                Debug.Log("GetPPI Exception: " + e);
            }
            return f;
        }
    }
}
