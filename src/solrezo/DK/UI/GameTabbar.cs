/*
 * A bottom tab bar. Opening a tab widens the selected button, narrows the others and tweens their
 * sizes. It also shows only the selected cursor and title and colors the icons active or inactive.
 * OpenTab additionally asks HomeController to show the tab and plays a button effect. ChangeTab
 * applies the same visuals without those calls. Start computes the widths first and then opens the
 * default tab. The button, cursor, title and icon arrays are indexed in parallel, so each needs an
 * entry for every button.
 */
using solrezo.BaseController;
using Solrezo.Base;
using PathologicalGames;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class GameTabbar : MonoBehaviour
    {
        [SerializeField]
        RectTransform[]     _buttonTrans;
        [SerializeField]
        TMPro.TMP_Text[]    _arrayTitle;
        [SerializeField]
        Image[]             _arrayIcons;

        [Header("Cursor")]
        [SerializeField]
        TabbarCursor[]      _Cursors;

        [Header("Colors")]
        [SerializeField]
        Color32             _activeColor;
        [SerializeField]
        Color32             _inactiveColor;

        [Header("Timing")]
        [SerializeField]
        float               _timeToChangeTabSize = 0.3f;

        /// <summary>
        /// Starts at 0, so opening tab 0 before any other tab hits the equality check and applies
        /// no visuals.
        /// </summary>
        private int         _currentIndex;
        private RectTransform _rectTrans;

        private float        _tabbarWidth;
        private float        _tabWidth;
        private float        _currentTabWidth;

        [SerializeField]
        int                 _defauftTabIndex = 2;
        [HideInInspector]
        public bool         canChangeTab = true;

        #region Public

        private void Awake()
        {
            _rectTrans = GetComponent<RectTransform>();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Update UI
            UpdateWidth();

            if (_defauftTabIndex >= 0)
            {
                // A default index beyond the button count falls back to 0; a negative default
                // opens no tab.
                OpenTab(_defauftTabIndex >= _buttonTrans.Length ? 0 : _defauftTabIndex);
            }
        }

        public void OnTabButtonClicked(int index)
        {
            // While canChangeTab is false, clicks are ignored.
            if (canChangeTab)
                OpenTab(index);
        }

        public void ChangeTab(Tabbar tab)
        {
            int tabIndex = (int) tab;
            // Indices past the end are clamped to the last button.
            if (tabIndex >= _buttonTrans.Length)
                tabIndex = _buttonTrans.Length - 1;

            if (_currentIndex == tabIndex)
                return;

            _currentIndex = tabIndex;
            for (int i = 0; i < _buttonTrans.Length; i++)
            {
                Vector2 newSize;
                if (i == tabIndex)
                    newSize = new Vector2(_currentTabWidth, _buttonTrans[i].sizeDelta.y);
                else
                    newSize = new Vector2(_tabWidth, _buttonTrans[i].sizeDelta.y);

                _buttonTrans[i].DOSizeDelta(newSize, _timeToChangeTabSize);

                _Cursors[i].Show(i == tabIndex);
                _arrayTitle[i].gameObject.SetActive(i == tabIndex);
                _arrayIcons[i].color = (i == tabIndex) ? _activeColor : _inactiveColor;
            }
        }

        #endregion Public

        #region Private

        private void UpdateWidth()
        {
            _tabbarWidth = _rectTrans.rect.width;
            _tabWidth = _tabbarWidth / _buttonTrans.Length;
            // With a bar width of 1000 and five buttons, the base width is 200 and the selected
            // tab is 250. The others become (1000 − 250) / 4 = 187.5, so the widths add up to the
            // bar width only when there are five buttons.
            _currentTabWidth = _tabWidth * 1.25f;
            _tabWidth = (_tabbarWidth - _currentTabWidth) / 4;
        }

        private void OpenTab(int index)
        {
            if (index >= _buttonTrans.Length)
                index = _buttonTrans.Length - 1;

            if (_currentIndex == index)
                return;

            _currentIndex = index;
            for (int i = 0; i < _buttonTrans.Length; i++)
            {
                Vector2 newSize;
                if (i == index)
                    newSize = new Vector2(_currentTabWidth, _buttonTrans[i].sizeDelta.y);
                else
                    newSize = new Vector2(_tabWidth, _buttonTrans[i].sizeDelta.y);

                _buttonTrans[i].DOSizeDelta(newSize, _timeToChangeTabSize);

                _Cursors[i].Show(i == index);
                _arrayTitle[i].gameObject.SetActive(i == index);
                _arrayIcons[i].color = (i == index) ? _activeColor : _inactiveColor;
            }

            // HomeController is notified only when an instance exists; GameTouchScreen.Instance is
            // used without a check.
            if (HomeController.GetInstance())
                HomeController.GetInstance().ShowTab(index);
            GameTouchScreen.Instance.ShowButtonFX(_buttonTrans[index].position);
        }

        #endregion Private
        /// <summary>
        /// The declaration order gives the button indices 0–4, so the default index 2 opens Fight.
        /// </summary>
        public enum Tabbar
        {
            Shop,
            Craft,
            Fight,
            Heroes,
            Upgrade,
        }
    }
}
