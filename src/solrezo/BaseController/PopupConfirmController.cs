/*
 * Holds the text and the callbacks of a yes/no confirmation popup. Callers set the title, content
 * and button label with ShowPopupConfirm and register actions with SetYesAction and SetNoAction,
 * and the buttons call YesAction or NoAction.
 */
using System;
using TMPro;
using UnityEngine;

namespace solrezo.BaseController
{
    public class PopupConfirmController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lblTitle;

        [SerializeField]
        private TextMeshProUGUI lblContent;

        [SerializeField]
        private TextMeshProUGUI lblBtnYes;

        /// <summary>
        /// The callbacks stay set after they are invoked, so each one remains until it is replaced.
        /// </summary>
        private Action yesAction;

        private Action noAction;

        public void SetYesAction(Action _Action)
        {
            yesAction = _Action;
        }

        public void SetNoAction(Action _Action)
        {
            noAction = _Action;
        }

        public void YesAction()
        {
            if (yesAction != null)
            {
                yesAction();
            }
        }

        public void NoAction()
        {
            if (noAction != null)
            {
                noAction();
            }
        }

        public void ShowPopupConfirm(string title, string content, string btnYesTitle)
        {
            if (lblTitle != null)
            {
                lblTitle.text = title;
            }
            if (lblContent != null)
            {
                lblContent.text = content;
            }
            // An empty button title leaves the current yes-button text as it was.
            if (lblBtnYes != null && btnYesTitle.Length > 0)
            {
                lblBtnYes.text = btnYesTitle;
            }
        }
    }
}
