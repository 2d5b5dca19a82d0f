/*
 * Scrolls the zone map to the player's current zone after a delay, and passes zone choices on to
 * the level list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using solrezo.DataManager;

namespace solrezo.BaseController
{
    public class LevelMapController : BaseGameController
    {
        [SerializeField] private HorizontalScrollSnap _scroll;
        [SerializeField] private LevelController levelMapController;
        private int curPage = -1;

        public override void Start()
        {
            base.Start();
            if (_scroll != null)
            {
                StartCoroutine(ScrollToCurrentMap());
            }
        }
        /// <summary>
        /// Waits one second, then enables and reloads the scroll. It waits another second before
        /// jumping to the player's zone. Pages start at zero and zones at 1, so zone 3 is page 2.
        /// </summary>
        IEnumerator ScrollToCurrentMap()
        {
            yield return new WaitForSeconds(1);
            _scroll.enabled = true;
            _scroll.ReloadScroll();
            yield return new WaitForSeconds(1);
            PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
            _scroll.ScrollToPage(playerdata.zoneID - 1);
            levelMapController.SetZoneID(playerdata.zoneID);
            curPage = playerdata.zoneID;
        }

        public void OnSelectZone(int zoneID)
        {
            levelMapController.SetZoneID(zoneID);
        }
    }
}
