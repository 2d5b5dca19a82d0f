/*
 * Renders the given camera into an off-screen texture the size of the screen when V is pressed or
 * CaptureOrClose is called. It shows the result in a UI Image and writes the Time.time values from
 * before and after the capture to a label. CaptureOrClose captures when nothing is shown and hides
 * the image otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestCapture : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Text _textTime;
    [SerializeField] private Camera _camera;

    private Texture2D _screenShot;
    private int resWidth;
    private int resHeight;

    private bool _captured;

    void Start()
    {
        // The size is read only once, so later resolution changes are not picked up.
        resWidth = Screen.width;
        resHeight = Screen.height;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            StartCoroutine(TakeScreenShot());
        }
    }

    IEnumerator TakeScreenShot()
    {
        var stringTime = "Before: " + Time.time;
        yield return new WaitForEndOfFrame();
        RenderTexture r_Tex = new RenderTexture(resWidth, resHeight, 24);
        _camera.targetTexture = r_Tex;

        _screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

        _camera.Render();

        // ReadPixels reads from the active render texture. It must therefore be set before the
        // read and cleared afterwards.
        RenderTexture.active = r_Tex;


        _screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);

        // Apply uploads the read pixels, so the sprite shows them.
        _screenShot.Apply();

        // Clearing the target makes the camera draw to the screen again.
        _camera.targetTexture = null;

        RenderTexture.active = null;

        Destroy(r_Tex);

        Debug.Log("Took screenshot");
        var sprite = Sprite.Create(_screenShot, new Rect(0, 0, resWidth, resHeight), new Vector2(0, 0));
        _image.sprite = sprite;
        _image.SetNativeSize();
        _image.gameObject.SetActive(true);
        _captured = true;
        stringTime += " --- After: " + Time.time;
        _textTime.text = stringTime;
    }

    public void CaptureOrClose()
    {
        if (!_captured)
        {
            StartCoroutine(TakeScreenShot());
        }
        else
        {
            _image.gameObject.SetActive(false);
            _captured = false;
        }
    }
}
