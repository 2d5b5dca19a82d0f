/*
 * Animates a single reward. It copies a grid cell's background, border, icon and amount, pops up
 * at its own starting position, then shrinks and flies onto the cell. When it lands, it reveals
 * the cell's content and hides itself. IsBusy is true from the start of an animation until that
 * landing, and callers poll it to show rewards one at a time.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class RaidRewardShower : MonoBehaviour
    {
        [SerializeField] private GameObject _container;
        [SerializeField] private Transform _targetTrans;

        [Header("UI Refs")]
        [SerializeField] private Image _imgBg;
        [SerializeField] private Image _imgBorder;
        [SerializeField] private Image _imgItemIcon;
        [SerializeField] private TMP_Text _txtAmount;
        [SerializeField] private GameObject _particle;

        [Header("Animation settings")]
        [SerializeField] private float _scaleNormalUpValue = 1;
        [SerializeField] private float _scaleUpValue = 3;
        [SerializeField] private float _scaleUpDuration = 0.2f;
        [SerializeField] private float _scaleDownDuration = 0.2f;

        /// <summary>
        /// Captured in Awake from the object's position; each animation restarts from this point.
        /// </summary>
        private Vector2 _centerPosistion = Vector2.zero;
        private bool _isBusy = false;

        private void Awake()
        {
            UpdateCenterPosition();       
        }

        private void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Pressing A replays the animation with the last copied visuals and target.
            if (Input.GetKeyDown(KeyCode.A))
            {
                Show();
            }
        }

        public void ShowReward(RaidRewardCell cell)
        {
            _imgBg.sprite = cell.GetCurrentBG();
            _imgBorder.sprite = cell.GetCurrentBorder();
            _imgItemIcon.sprite = cell.GetCurrentIcon();
            _txtAmount.text = cell.GetCurrentAmountText();
            _targetTrans = cell.transform;

            Show();
        }

        public void ForcePosition()
        {

        }

        public bool IsBusy()
        {
            return _isBusy;
        }

        private void Show(bool force = false)
        {
            // A call while busy is ignored unless force is set, and ShowReward never forces, so
            // callers wait on IsBusy first.
            if (_isBusy && !force)
                return;

            _isBusy = true;

            // DOKill stops leftover tweens, then zero-duration tweens snap position and scale back
            // to the start.
            transform.DOKill();
            transform.DOMove(_centerPosistion, 0f);
            transform.DOScale(_scaleNormalUpValue, 0f);
            _container.SetActive(true);
            _particle.SetActive(true);
           
            // With default fields, the object grows from scale 1 to 3 in 0.2 s, then returns to 1
            // while moving to the cell in 0.2 s, about 0.4 s per reward.
            transform.DOScale(_scaleUpValue, _scaleUpDuration)
                .SetEase(Ease.OutQuart)
                .OnComplete(() =>
                {
                    transform.DOScale(_scaleNormalUpValue, _scaleDownDuration);

                    transform.DOMove(_targetTrans.position, _scaleDownDuration)
                    .OnComplete(() =>
                    {
                        _targetTrans.GetComponent<RaidRewardCell>().ShowAllUI(true);

                        _isBusy = false;
                        _container.SetActive(false);
                        _particle.SetActive(false);
                    });
                });
        }

        private void UpdateCenterPosition()
        {
            _centerPosistion = transform.position;
        }
    }
}
