/*
 * Hides a map zone's connecting lines while the zone is far off screen vertically. The first time
 * the zone comes into range, it refreshes each of its map levels once.
 */
using Solrezo.DK.UI;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace solrezo.ui
{
    public class MapZoneUI : MonoBehaviour
    {
        [SerializeField] private GameObject linesObj;
        private Transform _tranform;
        private bool isUpdataData;
        [SerializeField] private MapLevel[] listMapLevel;
        // Start is called before the first frame update
        void Start()
        {
            _tranform = this.transform;
        }

        // Update is called once per frame
        void Update()
        {
            // The visible range is world y strictly between -12 and 12. The block after return
            // runs only inside that range.
            if(_tranform.position.y < -12 || _tranform.position.y > 12 ){
                linesObj.SetActive(false);
                return;
            }{
                linesObj.SetActive(true);
                // isUpdataData is never cleared, so the levels refresh only once per object
                // lifetime.
                if(!isUpdataData){
                    for(int i=0;i<this.listMapLevel.Length;i++){
                        this.listMapLevel[i].UpdateData();
                    }
                    this.isUpdataData = true;
                }
            }
        }
    }
}
