/*
 * Locks a tab button behind player progress. The tab stays locked until the player reaches the
 * configured zone and stage, and a click on a locked tab shows an alert instead of switching.
 */
using Solrezo.DK.UI;
using solrezo.DataManager;
using UnityEngine;

namespace solrezo.ui
{
    public class FeatureLock : MonoBehaviour
    {
        [SerializeField] private GameTabbar _gameTabBar;
        [SerializeField] private int stageID = 1;
        [SerializeField] private int zoneID = 1;
        [SerializeField] private GameObject imgLock;
        private bool isLock;
        void Start(){
            PlayerDataModel playerDataModel = GameDataManager.GetInstance().playerData._playerdata;
            // The zone is compared first, and the stage only within the same zone. For example, a
            // player at zone 1 stage 3 is locked out of zone 1 stage 5, while any later zone is
            // open. The state is computed once, in Start.
            if(playerDataModel.zoneID < this.zoneID){
                isLock = true;
            }else if(playerDataModel.zoneID == this.zoneID){
                isLock = (playerDataModel.stageID < this.stageID);
            }else{
                isLock = false;
            }
            if(imgLock != null) {imgLock.SetActive(isLock);}
        }
        public void OnTabButtonClicked(int index){
            if(isLock){
                string logLock = "Need reach level "+this.stageID+" to unlock ?";
                MainController.GetInstance().ShowAlert("",logLock);
                return;
            }
            _gameTabBar.OnTabButtonClicked(index);
        }
    }
}
