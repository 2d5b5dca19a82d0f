/*
 * Shows one step of a quest's progress bar as a dot. Its fill image is empty, partly filled or
 * full, or the whole dot is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    [RequireComponent(typeof(Image))]
    public class QuestProgressionDot : MonoBehaviour
    {
        #region Variables.........

        public enum DotState
        {
            NotYet,
            Doing,
            Done,
            Invisable
        }
        
        [SerializeField] private Image _imgBorder;
        [SerializeField] private Image _imgFill;

        #endregion

        #region Methods...............

        /// <summary>
        /// Doing uses doneFill as the fill amount, and QuestProgressionGroup clamps values above 1
        /// before passing them. An unknown state throws.
        /// </summary>
        public void SetState(DotState state, float doneFill = 0)
        {
            switch (state)
            {
                case DotState.NotYet:
                    _imgFill.fillAmount = 0;
                    gameObject.SetActive(true);
                    break;
                case DotState.Doing:
                    gameObject.SetActive(true);
                    _imgFill.fillAmount = doneFill;
                    break;
                case DotState.Done:
                    _imgFill.fillAmount = 1;
                    gameObject.SetActive(true);
                    break;
                case DotState.Invisable:
                    gameObject.SetActive(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
        #endregion
    }
}
