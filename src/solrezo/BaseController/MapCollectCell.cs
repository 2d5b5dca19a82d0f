/*
 * Fills one row of a map list with a zone and map label, the level's stamina cost, and a
 * material's rate as a percentage.
 */
using UnityEngine;
using solrezo.model;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class MapCollectCell : MonoBehaviour
    {
        [SerializeField]
        private Text lblMapName;
        [SerializeField]
        private Text lblStamina;
        [SerializeField]
        private Text lblRate;
        

        public void SetLevelData(LevelModel levelData, BonusMaterial _material)
        {
            // For example, zoneId 2 and id 5 give "Zone: 2 Map: 5", and a materialRate of 30 shows
            // as "30%".
            lblMapName.text = "Zone: " + levelData.zoneId + " Map: " + levelData.id;
            lblStamina.text = levelData.stamina + "";
            lblRate.text = _material.materialRate + "%";
        }

      
    }

}
