/*
 * Shows the cursor by activating it and firing the "Show" trigger, and hides it by deactivating
 * the object.
 */
using UnityEngine;

namespace Solrezo.DK.UI
{
    public class TabbarCursor : MonoBehaviour
    {
        [SerializeField]
        Animator _anim;

        const string ANIM_SHOW = "Show";

        private void Awake()
        {
            if (!_anim)
                _anim = GetComponent<Animator>();
        }

        public void Show(bool show)
        {
            if (show)
            {
                // Awake has not run if the object was never active, so the Animator is looked up
                // again here before the trigger is set.
                if (!_anim)
                    _anim = GetComponent<Animator>();
                gameObject.SetActive(true);
                _anim.SetTrigger(ANIM_SHOW);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

    }
}
