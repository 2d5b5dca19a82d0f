/*
 * Switches tabs by showing only the selector and content objects whose index equals the chosen
 * tab.
 */
using UnityEngine;

namespace solrezo.ui
{
    public class ListItemTab : MonoBehaviour
    {
        [SerializeField] private GameObject[] listITemTabSelect;
        [SerializeField] private GameObject[] listITemTabContent;
        [SerializeField] private int curTabSelect;
        // Start is called before the first frame update
        void Start()
        {
        }
        public void OnSelectTab(int _tab){
            // Choosing the current tab, including the serialized starting value, changes nothing.
            // Both arrays are indexed by the same tab number.
            if(curTabSelect == _tab){
                return;
            }
            curTabSelect = _tab;
            for(int i =0;i < listITemTabSelect.Length;i++){
                listITemTabSelect[i].SetActive(i == _tab);
            }
            for(int i =0;i < listITemTabContent.Length;i++){
                listITemTabContent[i].SetActive(i == _tab);
            }
        }
    }  
}
