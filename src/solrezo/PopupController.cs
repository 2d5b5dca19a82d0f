using UnityEngine;

namespace solrezo
{
    /// <summary>
    /// Shows and hides a popup object; callers show popups that are still inactive.
    /// </summary>
    public class PopupController : MonoBehaviour
    {
        public void ShowPopup()
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        public void ClosePopup()
        {
            gameObject.SetActive(false);
        }
    }
}
