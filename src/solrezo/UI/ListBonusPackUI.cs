/*
 * Runs a timed shelf of in-app bonus packs of one kind. At Start it keeps the packs whose packID
 * falls in that kind's range, fills the cards and starts a countdown. The countdown state is a
 * saved BonusPackDBModel record from BonusPackManager, holding a start time and an open count.
 * Each expired window increments numbOpen, which also chooses which special pack is shown. A
 * coroutine ticks once a second and starts a new window when the current one runs out.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;

namespace solrezo.ui
{
    public class ListBonusPackUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblTime;
        [SerializeField] private TMP_Text lblName;
        [SerializeField] private List<InAppModel> listInAppModel = new List<InAppModel>();
        [SerializeField] private BonusPackType bonusType;
        [SerializeField] private BonusPackUI[] listItemBonus;
        private BonusPackDBModel curBonusPack;
        /// <summary>
        /// Seconds left in the current window; -1 until CounterTimeReset first computes it.
        /// </summary>
        private float _timeCounterReset = -1f;
        private IEnumerator _counterTimer;
        public enum BonusPackType
        {
            StartPack,SpecialPack,BonusPack
        }
        /// <summary>
        /// Picks the pack at numbOpen modulo the pack count, then moves forward while the pack's
        /// packID text is found in the BuyBonusPack string, saving the new numbOpen at each step.
        /// count limits this to one pass through the list, so if every pack is found, the last
        /// candidate is returned. For example, with 3 packs and numbOpen 4, the search starts at
        /// index 1.
        /// </summary>
        public InAppModel GetNewBonusPackModel(){
            string buyBonusPack = PlayerPrefs.GetString("BuyBonusPack","");
            var bonusModel = listInAppModel[curBonusPack.numbOpen%listInAppModel.Count];
            BonusPackManager.GetInstance().curBonusModel = bonusModel;
            int count = 0;
            while(buyBonusPack.Contains(bonusModel.packID.ToString()) && count < listInAppModel.Count){
                curBonusPack.numbOpen++;
                count ++;
                bonusModel = listInAppModel[curBonusPack.numbOpen%listInAppModel.Count];
                BonusPackManager.GetInstance().curBonusModel = bonusModel;
                BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
            }
            return bonusModel;
        }
        /// <summary>
        /// The ranges are 20-29 for StartPack, 30-39 for SpecialPack and 40-49 for BonusPack.
        /// SpecialPack and BonusPack both use the bonusPack record, so they share one start time
        /// and one open count.
        /// </summary>
        private void Start(){
            
            ListInAppIAPSave listInApp = ListIAPManager.GetInstance().GetListInAppIAPSave();
            for(int i =0;i < listInApp.listInAppModel.Count;i++)
            {
                InAppModel inAppModel = listInApp.listInAppModel[i];
                switch(this.bonusType){
                    case BonusPackType.StartPack:
                        if(inAppModel.packID>=20 && inAppModel.packID<30){
                            this.listInAppModel.Add(inAppModel);
                        }
                        curBonusPack = BonusPackManager.GetInstance().startPack;
                        break;
                    case BonusPackType.SpecialPack:
                        if(inAppModel.packID>=30 && inAppModel.packID<40){
                            this.listInAppModel.Add(inAppModel);
                        }
                        curBonusPack = BonusPackManager.GetInstance().bonusPack;
                        break;
                    case BonusPackType.BonusPack:
                        if(inAppModel.packID>=40 && inAppModel.packID<50){
                            this.listInAppModel.Add(inAppModel);
                        }
                        curBonusPack = BonusPackManager.GetInstance().bonusPack;
                        break;
                }
            }
            this.LoadListBonusPackItem();
            CounterTimeReset();
        }
        private void OnEnable(){
            // curBonusPack is null until Start has run, and Start starts the timer itself, so only
            // later re-enables restart it here.
            if(curBonusPack!=null){
                CounterTimeReset();
            }
        }
        private void OnDisable(){
            if(_counterTimer!=null){
                StopCoroutine(_counterTimer);
            }
        }
        public void CounterTimeReset(){
            if(curBonusPack.timeOpen == null || curBonusPack.timeOpen.Length==0){
                // A record with no start time begins now with numbOpen 0 and is saved. The time is
                // written with DateTime.ToString and read back with DateTime.Parse, both in the
                // current culture.
                curBonusPack.timeOpen = System.DateTime.Now.ToString();
                curBonusPack.numbOpen = 0;
                BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
            }
            // Window length in seconds: 5 hours for StartPack and 30 minutes otherwise. The first
            // StartPack window, while numbOpen is 0, lasts 3 days.
            float dt;
            if(bonusType == BonusPackType.StartPack){
                dt = 18000;// 5h
            }else{
                dt = 1800;// timeReset time
            }
            if(curBonusPack.numbOpen == 0)
            {
                if(bonusType == BonusPackType.StartPack){
                    dt = 259200;// 3day
                }else{
                    dt = 1800;// timeReset time
                }
            }
            // The time left is the window length minus the time since timeOpen; for example, a
            // first StartPack window opened 259000 s ago leaves 259200 - 259000 = 200 s. If the
            // window has already run out, a new one starts now and numbOpen goes up once, however
            // many windows have passed.
            double npTime = (System.DateTime.Now - System.DateTime.Parse(curBonusPack.timeOpen)).TotalSeconds;
            this._timeCounterReset = (float)(dt-npTime);
            if(_timeCounterReset<=0){
                curBonusPack.timeOpen = System.DateTime.Now.ToString();
                if(bonusType == BonusPackType.StartPack){
                    _timeCounterReset = 18000;
                }else{
                    _timeCounterReset = 1800;// 30 minute
                }
                curBonusPack.numbOpen++;
                BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
            }
            if(_counterTimer!=null){
                StopCoroutine(_counterTimer);
            }
            _counterTimer = CounterTimerReset();
            StartCoroutine(_counterTimer);
        }
        /// <summary>
        /// Counts down one second per tick and shows what is left. With one second or less
        /// remaining, it starts a new window, increments and saves numbOpen, and for SpecialPack
        /// swaps the card to the next pack. Because the counter is reset, the loop keeps running
        /// while the object stays enabled.
        /// </summary>
        IEnumerator CounterTimerReset(){
            while(_timeCounterReset>0){
                yield return new WaitForSeconds(1);
                _timeCounterReset-=1;
                lblTime.text = GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
                if(_timeCounterReset<=1){
                    curBonusPack.timeOpen = System.DateTime.Now.ToString();
                    curBonusPack.numbOpen ++;
                    BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
                    if(bonusType == BonusPackType.SpecialPack){
                        _timeCounterReset = 1800;// reload each 30 minute
                        listItemBonus[0].gameObject.SetActive(true);
                        var newBonusPack = GetNewBonusPackModel();
                        listItemBonus[0].SetItemBonus(newBonusPack);
                        if(lblName!=null){lblName.text = newBonusPack.packName;}
                    }else{
                        // Every type except SpecialPack restarts here with 18000 s, including
                        // BonusPack.
                        _timeCounterReset = 18000;
                    }
                    
                }
            }
            yield return null;
        }
        /// <summary>
        /// StartPack shows one card per pack, up to the number of cards. SpecialPack shows only the
        /// first card, with the rotated pack. BonusPack fills no card here.
        /// </summary>
        private void LoadListBonusPackItem(){
            switch(this.bonusType){
                case BonusPackType.StartPack:
                    for(int i =0;i< listInAppModel.Count;i++){
                        if(i < listItemBonus.Length){
                            listItemBonus[i].gameObject.SetActive(true);
                            listItemBonus[i].SetItemBonus(listInAppModel[i]);
                        }
                    }
                    break;
                case BonusPackType.SpecialPack:
                    listItemBonus[0].gameObject.SetActive(true);
                    var newBonusPack = GetNewBonusPackModel();
                    listItemBonus[0].SetItemBonus(newBonusPack);
                    if(lblName!=null){lblName.text = newBonusPack.packName;}
                    break;
            }
        }
        /// <summary>
        /// Setting the counter to 1 makes the next tick bring it to 0 and start a new window, which
        /// for SpecialPack moves on to another pack.
        /// </summary>
        public void FinishBuyItem(){
            // time update
            _timeCounterReset = 1;
        }
    }
}
