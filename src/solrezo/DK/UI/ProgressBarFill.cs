/*
 * Drives a filled Image used as a progress bar and moves a pointer along it in step with the fill.
 * Both SetFillAmount overloads end by placing the pointer from the current fill, and ShowIcon
 * picks the pointer icon by level type.
 */
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;


namespace Solrezo.DK.UI
{

    [RequireComponent(typeof(Image))]
    public class ProgressBarFill : MonoBehaviour
    {
        [SerializeField] private float _pointerFactor = -51;
        [SerializeField] private WaveProgressPointer _pointer;
        private Image _imgFill;

        void Awake()
        {
            _imgFill = GetComponent<Image>();
        }

        public void SetFillAmount(int amount, int total, LevelType levelType = LevelType.Normal,
            bool forceUpdate = false)
        {
            // Negative counts clamp to 0 but no upper clamp applies; total must be non-zero, and
            // for example 3 of 12 gives 0.25.
            if (amount < 0f)
            {
                amount = 0;
            }

            _imgFill.fillAmount = (float) amount / total;
            UpdatePointer(levelType, forceUpdate);
        }

        public void SetFillAmount(float amount, LevelType levelType = LevelType.Normal, bool forceUpdate = false)
        {
            if (amount < 0f)
            {
                amount = 0;
            }
            if (amount > 1f)
            {
                amount = 1;
            }
            _imgFill.fillAmount = amount;
            UpdatePointer(levelType, forceUpdate);
        }

        public void ShowIcon(LevelType type)
        {
            switch (type)
            {
                case LevelType.Normal:
                    _pointer.ShowNormalIcon();
                    break;
                case LevelType.MiniBoss:
                    _pointer.ShowMiniBossIcon();
                    break;
                case LevelType.bigBoss:
                    _pointer.ShowBigBossIcon();
                    break;
                // Any other level type leaves the icon unchanged.
                default: break;
            }
        }

        public void RandomFillAmount()
        {
            float amount = Random.Range(0f, 1f);
            SetFillAmount(amount, LevelType.Normal);
        }

        private void UpdatePointer(LevelType levelType, bool forceUpdate = false)
        {
            // Pointer offset grows with fill: with the default factor of -51, a half-full bar
            // gives 0.5 × -51 × 10 = -255.
            var yPos = _imgFill.fillAmount * _pointerFactor * 10;
            _pointer.SetPosition(yPos, levelType, forceUpdate);
        }
    }
}
