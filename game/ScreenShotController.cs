/*
 * Bakes the current view of one camera into a sprite shown on a replacement image and hides the
 * original root. Clear brings the root back and destroys the baked texture, so Init must run
 * before Clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotController : MonoBehaviour
{
    [SerializeField] 
    private Image _newBackgroundImage;

    [SerializeField, Tooltip("Root with elements for baking")]
    private GameObject _oldBackGroundImage;

    [SerializeField]
    private Camera _cameraM3;

    public void Init()
    {
        // The render texture matches the camera's pixel size, has a 24-bit depth buffer, and is
        // released right after reading.
        RenderTexture rt = new RenderTexture(_cameraM3.pixelWidth, _cameraM3.pixelHeight, 24);
        _cameraM3.targetTexture = rt;
        Texture2D screenShot = new Texture2D(_cameraM3.pixelWidth, _cameraM3.pixelHeight, TextureFormat.RGB24, false);
        _cameraM3.Render(); 
        // ReadPixels copies from the active render texture, so it must be set after rendering and
        // before the read; Apply then uploads the pixels.
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, _cameraM3.pixelWidth, _cameraM3.pixelHeight), 0, 0);  
        _cameraM3.targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(rt);
        screenShot.Apply();
        _newBackgroundImage.sprite = CreateSprite(screenShot);
        _oldBackGroundImage.gameObject.SetActive(false);
    }

    public void Clear()
    {
        _oldBackGroundImage.gameObject.SetActive(true);
        Destroy(_newBackgroundImage.sprite.texture);
        _newBackgroundImage.sprite = null;
    }

    private Sprite CreateSprite(Texture2D Tex)
    {
        // Uses the whole texture, with a centre pivot and 100 pixels per unit.
        Sprite temp = Sprite.Create(Tex, new Rect(0, 0, Tex.width, Tex.height), new Vector2(0.5f, 0.5f), 100);
        return temp;
    }
}
