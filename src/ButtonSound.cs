/*
 * Plays the configured sound when the Button on this object is clicked or, if there is no Button,
 * when a Toggle on it changes value. Button clicks also show the touch-screen effect at this
 * object's world position when that instance exists.
 */
using solrezo;
using Solrezo.Base;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
    public string _soundFx = SoundManager.ButtonClick;
    private Button _button;

    private RectTransform _rectTrans;

    private void Awake()
    {
        _rectTrans = GetComponent<RectTransform>();
    }

    private void Start()
    {
        _button = GetComponent<Button>();
        if (_button != null)
        {
            _button.onClick.AddListener(ButtonClick);
        }
        else
        {
            var toggle = GetComponent<Toggle>();
            if (toggle != null)
            {
                // Runs on every change, on and off alike, so a toggle plays the sound both ways.
                toggle.onValueChanged.AddListener(value =>
                {
                    SoundManager.GetInstance().PlaySound(_soundFx, 1);
                });
            }
        }
    }

    void ButtonClick()
    {
        SoundManager.GetInstance().PlaySound(_soundFx, 1);
        if (GameTouchScreen.Instance != null)
        {
            GameTouchScreen.Instance.ShowButtonFX(transform.position);
        }
    }
}
