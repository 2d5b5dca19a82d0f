/*
 * Opens the cheat panel from a button, either on click when _action is Click, or after the pointer
 * stays down for _holdDuration seconds. Pointer events set and clear a pressed flag, and Update
 * accumulates time while it is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Solrezo.Debug
{
    [RequireComponent(typeof(Button))]
    public class ButtonCheat : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float _holdDuration = 1.5f;
        [SerializeField] private CheatPanelType _panelType;
        [SerializeField] private ButtonAction _action;

        private Button _button;
        private bool _pressed;
        private bool _isHolding;
        private float _timer;

        void Awake()
        {
            _button = GetComponent<Button>();
        }

        void Start()
        {
            if (_button && _action == ButtonAction.Click)
                _button.onClick.AddListener(ShowCheatPanel);
        }

        // Update is called once per frame
        void Update()
        {
            if (!_pressed)
                return;

            _timer += Time.deltaTime;

            // Clearing the flag after showing fires the panel once per press, even if the pointer
            // stays down.
            if (_timer >= _holdDuration)
            {
                ShowCheatPanel();
                _pressed = false;
                _timer = 0;
            }
        }

        private void ShowCheatPanel()
        {
            // Both panel types open the same panel; any other value throws.
            switch (_panelType)
            {
                case CheatPanelType.Ingame:
                    CheatPanel.Instance.Show();
                    break;
                case CheatPanelType.UI:
                    CheatPanel.Instance.Show();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pressed = true;
            _timer = 0;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing early resets the timer, so a 1.5 s hold must be continuous.
            _pressed = false;
            _timer = 0;
        }
    }
}
