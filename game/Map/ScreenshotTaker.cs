/*
 * Captures screenshots from its own camera. SetCapture hides the town UI, stores the callback and
 * target size, and activates the object. The next OnPostRender reads a centred screen region
 * cropped to the target aspect ratio, rescales it to the requested size and passes it to the
 * callback. It then deactivates the object and shows the UI again. Awake publishes the static
 * Instance and deactivates the object until it is needed.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Map
{
    public class ScreenshotTaker : MonoBehaviour
    {
        public static ScreenshotTaker Instance = null;

        bool m_Capture;
        Texture2D m_texture;
        Action<Texture2D> m_onTaken;
        MapPanZoom m_ScreenshotMapPanZoom;
        Vector2 m_textureSize;

        void Awake()
        {
            Instance = this;
            m_ScreenshotMapPanZoom = GetComponentInChildren<MapPanZoom>();
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            Instance = null;
        }

        public void SetCapture(Action<Texture2D> callback, Vector2 textureSize)
        {
            Map.Instance.TownUISwitcher.SwitchUI(false, false, false);
            m_textureSize = textureSize;
            gameObject.SetActive(true);
            m_Capture = true;
            m_onTaken = callback;
        }

        public void MoveToLastOpenedLocation()
        {
            Map mapInstance = Map.Instance;

            Quests.GameLocationsManager locationsManager = Quests.GameQuestsSingleton.Instance.GameLocationsManager;
            byte locationId = locationsManager.CurrentLocationId;
            DarknessPart darknessPart = locationsManager.GetDarknessPart(locationId);
            Vector2 world2DPosition = mapInstance.Cell2WorldPosition(darknessPart.m_CameraPointX, darknessPart.m_CameraPointY);

            gameObject.SetActive(true);
            // The zoom is set halfway between pinchMin and pinchMax and centred on the current
            // location's camera point. The object deactivates two seconds later in real time.
            m_ScreenshotMapPanZoom.ZoomTo(Mathf.Lerp(m_ScreenshotMapPanZoom.pinchMin, m_ScreenshotMapPanZoom.pinchMax, 0.5f), world2DPosition, 0f, 0);

            Tween.Delay(2f, () =>
            {
                gameObject.SetActive(false);
            }).RealTime.Start();
        }

        void OnPostRender()
        {
            if (!m_Capture) return;

            var camera = GetComponent<Camera>();

            int width = camera.pixelWidth;
            int height = camera.pixelHeight;

            float origAspect = (float)width / height;
            float targetAspect = m_textureSize.x / m_textureSize.y;
            // The crop keeps the target aspect ratio. For a 1920x1080 camera and a 512x512 target,
            // origAspect is 1.778 and convert is 0.5625, so width becomes 1080 and height stays
            // 1080. For a target wider than the camera, width is kept and height is divided by
            // convert.
            float convert = targetAspect / origAspect;

            int xNew = (int)(width * convert);
            int yNew = height;

            if (origAspect <= targetAspect)
            {
                xNew = width;
                yNew = (int)(height / convert);
            }

            // The texture is reused across captures and resized only when the crop size differs
            // from its current size.
            if (m_texture == null || m_texture.width != xNew || m_texture.height != yNew)
            {
                if (m_texture != null) m_texture.Resize(xNew, yNew);
                else
                {
                    m_texture = new Texture2D(xNew, yNew, TextureFormat.RGB24, false, false);
                    if (m_texture == null) Debug.LogError("ScrennshotTaker.cs: can't create texture");
                }
            }

            // The rect is centred using the Screen size, while the crop size comes from the
            // camera's pixel size.
            Rect rect = new Rect((Screen.width - xNew) / 2, (Screen.height - yNew) / 2, xNew, yNew);
            m_texture.ReadPixels(rect, 0, 0);
            m_texture.Apply();
            TextureScale.Bilinear(m_texture, (int)m_textureSize.x, (int)m_textureSize.y);
            if (m_onTaken != null) m_onTaken(m_texture);

            // Clearing the flag makes later renders skip until SetCapture is called again. The
            // callback is dropped after one use.
            m_Capture = false;
            gameObject.SetActive(false);
            m_onTaken = null;
            Map.Instance.TownUISwitcher.SwitchUI(true, true, true);
        }
    }
}
