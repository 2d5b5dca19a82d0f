/*
 * Moves a wave progress marker vertically and shows one of three icons for the current level type:
 * index 0 for normal, 1 for mini boss and 2 for big boss, so _imgIcons needs at least three
 * entries. Boss icons play a pop animation when they appear.
 */
using DG.Tweening;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.Setting;

namespace Solrezo.DK.UI
{
    public class WaveProgressPointer : MonoBehaviour
    {
        [Header("Refs")]
        [SerializeField] private RectTransform _trans;
        [SerializeField] private Image[] _imgIcons;

        private LevelType _currentlevelType;

        public void SetPosition(float yPos, LevelType levelType, bool forceUpdate = false)
        {
            _trans.anchoredPosition = new Vector2(0, yPos);
            // The position updates on every call, but icons change only when the type differs from
            // the stored one or forceUpdate is set, so a boss pop plays once per change.
            if (levelType.Equals(_currentlevelType) && !forceUpdate)
                return;

            switch (levelType)
            {
                // NONE shows the normal icon and is stored as Normal, so a later Normal call is
                // skipped.
                case LevelType.NONE:
                    _currentlevelType = LevelType.Normal;
                    _imgIcons[0].enabled = true;
                    _imgIcons[1].enabled = false;
                    _imgIcons[2].enabled = false;
                    break;
                case LevelType.Normal:
                    ShowNormalIcon();
                    break;
                case LevelType.MiniBoss:
                    _currentlevelType = LevelType.MiniBoss;
                    ShowMiniBossIcon();
                    break;
                case LevelType.bigBoss:
                    _currentlevelType = LevelType.bigBoss;
                    ShowBigBossIcon();
                    break;
            }
        }

        public void ShowNormalIcon()
        {
            _currentlevelType = LevelType.Normal;
            _imgIcons[0].enabled = true;
            _imgIcons[1].enabled = false;
            _imgIcons[2].enabled = false;
        }

        /// <summary>
        /// Grows the icon to 5x in 0.5 s, then back to 1x in 0.4 s with InCirc easing. It does not
        /// store the type; SetPosition does that before calling it.
        /// </summary>
        public void ShowMiniBossIcon()
        {
            _imgIcons[0].enabled = false;
            _imgIcons[1].enabled = true;
            _imgIcons[2].enabled = false;
            _imgIcons[1].transform.DOScale(5f, 0.5f).OnComplete(() => {
                _imgIcons[1].transform.DOScale(1f, 0.4f).SetEase(Ease.InCirc);
            });
        }

        public void ShowBigBossIcon()
        {
            _imgIcons[0].enabled = false;
            _imgIcons[1].enabled = false;
            _imgIcons[2].enabled = true;
            _imgIcons[2].transform.DOScale(5f, 0.5f).OnComplete(() => {
                _imgIcons[2].transform.DOScale(1f, 0.4f).SetEase(Ease.InCirc);
            });
        }
    }

} // Solrezo.DK.UI
