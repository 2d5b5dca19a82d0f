/*
 * Sets the rarity background and frame sprites for a GameItemsType by using its enum value as the
 * index into GamePrefabsManager's sprite lists, resetting each image to white and skipping any
 * image that isn't assigned.
 */
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.UI
{
    public class GameItemTypeUI : MonoBehaviour
    {
        [SerializeField] private Image imgCenter;
        [SerializeField] private Image imgBoder;
        public void SetItemType(GameItemsType gameItemType)
        {

            if (imgCenter != null)
            {
                imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)gameItemType];
                imgCenter.color = Color.white;
            }
            if (imgBoder != null)
            {
                imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)gameItemType];
                imgBoder.color = Color.white;
            }
        }
    }
}
