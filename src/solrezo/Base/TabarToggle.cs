/*
 * Restyles a tab-bar Toggle whenever its state changes. Awake looks up optional children named
 * title, img and Select; Start records the resting local position, applies the initial state and
 * adds a listener that reapplies the state on every change. Each state picks text, icon and
 * background colours from the serialized pairs and tweens the tab vertically over 0.25 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Solrezo.Base
{
    [RequireComponent(typeof(UnityEngine.UI.Toggle))]
    public class TabarToggle : MonoBehaviour
    {
        [SerializeField]
        private Color32 _bgActiveColor;
        [SerializeField]
        private Color32 _bgInactiveColor;
        [SerializeField]
        private Color32 _iconActiveColor;
        [SerializeField]
        private Color32 _iconInactiveColor;
        [SerializeField]
        private Color32 _textActiveColor;
        [SerializeField]
        private Color32 _textInactiveColor;

        private Toggle _toggle;
        private Text _txtTitle;
        private Image _imgIcon;
        private Image _imgBG;

        /// <summary>
        /// Vertical offset in local units applied while the tab is on; with a resting y of 0 and
        /// the default -10, the tab moves to y -10 and back to 0 when turned off.
        /// </summary>
        public int MoveY = -10;
        private Vector2 starPos;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();

            var trans = transform.Find("title");
            if (trans)
            {
                _txtTitle = trans.GetComponent<Text>();
            }

            trans = transform.Find("img");
            if (trans)
            {
                _imgIcon = trans.GetComponent<Image>();
            }

            trans = transform.Find("Select");
            if (trans)
            {
                _imgBG = trans.GetComponent<Image>();
            }
        }

        private void Start()
        {
            // RequireComponent normally guarantees a Toggle; without one, no initial state or
            // listener is set up.
            if (!_toggle) return;
            starPos = gameObject.transform.localPosition;
            UpdateState(_toggle.isOn);
            // The bool argument is ignored, and the state is re-read from the toggle itself.
            _toggle.onValueChanged.AddListener((a) =>
            {
                OnValueChanged(_toggle);
            });
        }


        private void OnValueChanged(Toggle toggle)
        {
            UpdateState(toggle.isOn);
        }

        private void UpdateState(bool isOn)
        {
            // Each child is optional, so missing ones are skipped instead of dereferenced.
            if (_txtTitle)
            {
                _txtTitle.color = isOn ? _textActiveColor : _textInactiveColor;
            }

            if (_imgIcon)
            {
                _imgIcon.color = isOn ? _iconActiveColor : _iconInactiveColor;
            }

            if (_imgBG)
            {
                _imgBG.color = isOn ? _bgActiveColor : _bgInactiveColor;
            }

            if (isOn)
            {
                LeanTween.moveLocal(gameObject,new Vector2(starPos.x,starPos.y+MoveY), 0.25f);
            }
            else
            {
                LeanTween.moveLocal(gameObject,starPos, 0.25f);
            }
        }

    }
}
