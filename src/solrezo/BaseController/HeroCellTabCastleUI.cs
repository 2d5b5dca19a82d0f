/*
 * Renders one hero entry in a castle hero list: name, level, evolution stars, portrait, equipped
 * check mark and a combat-power (CP) figure. It also forwards taps to the castle and main-hero
 * list singletons. SetMainHeroData fills the cell for the main hero and SetHeroData fills it for
 * an ally; they differ only in which sprite list supplies the portrait and which HeroData setter
 * loads the stats. Both store the model in curHero. Update polls curHero every frame and
 * recomputes the level text and CP whenever the level differs from the cached curHeroLevel. CP
 * multiplies an offense score by a defense score, both taken from HeroData getters.
 */
#pragma warning disable 0108
using UnityEngine;
using UnityEngine.UI;
using MarchingBytes;
using DG.Tweening;
using TMPro;

namespace solrezo.BaseController
{
    public class HeroCellTabCastleUI : MonoBehaviour
    {
        [SerializeField]
        private Text lblName;
        [SerializeField]
        private Text lblLevel;
        [SerializeField]
        private Image imgHero;
        [SerializeField]
        private GameObject checkMarkObj;
        /// <summary>
        /// The model on display. Either setter assigns it, Update reads it, and SelectHero passes
        /// it to CastleController. The setters also modify its evolutionLevel.
        /// </summary>
        private Character.CharacterModel curHero;
        private Texture2D _heroTexture;
        [SerializeField]
        private GameObject selectHero;
        [SerializeField ]
        private TMP_Text _txtCP;
        [SerializeField]
        private GameObject[] heroStar;
        /// <summary>
        /// Stat source for CP. The setters load it only when _txtCP is assigned, and Update keeps
        /// reading whatever was loaded last.
        /// </summary>
        Character.HeroData _heroData = new Character.HeroData();
        /// <summary>
        /// Level last rendered by Update. It starts at -1, so the first Update after a setter
        /// redraws the level and CP. It records only a level, not which hero that level belonged
        /// to.
        /// </summary>
        int curHeroLevel = -1;
        void Update()
        {
            if (curHero != null)
            {
                if (curHeroLevel != curHero.level)
                {
                    lblLevel.text = curHero.level.ToString();
                    curHeroLevel = curHero.level;

                    if (_heroData != null)
                    {
                        float dame = _heroData.GetHeroDamage();
                        float atkRate = _heroData.GetHeroAtkRate();
                        float critRate = _heroData.GetHeroCritRate();
                        float crit = _heroData.GetHeroCrit();

                        float amor = _heroData.GetHeroArmor();
                        float blood = _heroData.GetHeroBlood();

                        // Expected crit bonus as a fraction: critRate 20 and crit 150 give 0.2 ×
                        // 1.5 = 0.3.
                        float critPoint = critRate / 100 * crit / 100;

                        // Worked through with damage 100, atkRate 1.5, crit bonus 0.3, blood 1000
                        // and armor 10: offense is 100 × 1.5 × 1.3 = 195, defense is 1000 × (1 +
                        // 0.5) = 1500, and CP is 292500.
                        float damePoint = dame * atkRate * (1 + critPoint);
                        float defPoint = blood * (1 + 0.05f * amor);


                        // Truncated to long and shown through MPHelper.FormatGameMoney here, while
                        // both setters cast to int and print the raw number.
                        long cpPoint = (long)((damePoint * defPoint) * 1f);

                        MPHelper.DebugLog(string.Format("{0} CP: {1}", curHero.name, cpPoint));

                        _txtCP.text = string.Format("CP {0}", MPHelper.FormatGameMoney(cpPoint));
                    }
                }
            }
        }
        public Character.CharacterModel GetCurrentHero()
        {
            return curHero;
        }
        public void SetMainHeroData(Character.CharacterModel _hero)
        {
            this.curHero = _hero;
            // The clamp writes back onto the shared model, so an evolutionLevel of 0 becomes 1 for
            // every other view of this hero. It also keeps the evolutionList index below from
            // going negative.
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }

            // Stars light up from the left: evolutionLevel 3 with five star objects enables
            // indices 0 to 2 and disables 3 and 4.
            for (int i = 0;i < heroStar.Length;i++)
            {
                if (i < curHero.evolutionLevel)
                {
                    heroStar[i].SetActive(true);
                }
                else
                {
                    heroStar[i].SetActive(false);
                }
            }

            // evolutionLevel is 1-based, so level 1 reads evolutionList[0]. Without an evolution
            // list, the model's base name is shown instead.
            if (curHero.evolutionList != null && curHero.evolutionList.Count > 0 && curHero.evolutionLevel > 0)
            {
                Character.EvolutionLevel ev = curHero.evolutionList[curHero.evolutionLevel - 1];
                this.lblName.text = ev.name;
                this.lblLevel.text = curHero.level.ToString();
            }
            else
            {
                this.lblName.text = curHero.name;
                this.lblLevel.text = curHero.level.ToString();
            }
           // charID is a 1-based index into the main-hero sprite list, so charID 1 takes entry 0.
           this.imgHero.sprite = DataManager.GamePrefabsManager.GetInstance().GetListImgMainHero()[curHero.charID-1];
            if (checkMarkObj != null)
            {
                checkMarkObj.SetActive(curHero.equip);
            }
            if (_txtCP != null)
            {

                // Loads main-hero stats. The ally setter uses SetAlliesHeroModel instead, so the
                // identical formula below reads ally stats there.
                _heroData.SetHeroModel(_hero);


                float dame = _heroData.GetHeroDamage();
                float atkRate = _heroData.GetHeroAtkRate();
                float critRate = _heroData.GetHeroCritRate();
                float crit = _heroData.GetHeroCrit();

                float amor = _heroData.GetHeroArmor();
                float blood = _heroData.GetHeroBlood();

                float critPoint = critRate / 100 * crit / 100;

                float damePoint = dame * atkRate * (1 + critPoint);
                float defPoint = blood * (1 + 0.05f * amor);


                int cpPoint =(int) ((damePoint * defPoint) * 1f);

                MPHelper.DebugLog(string.Format("{0} CP: {1}", curHero.name,cpPoint));

                _txtCP.text = string.Format("CP {0}", cpPoint);
            }
          
        }

        public void SetHeroData(Character.CharacterModel _hero)
        {
            this.curHero = _hero;
            if (curHero.evolutionLevel < 1)
            {
                curHero.evolutionLevel = 1;
            }
            for (int i = 0; i < heroStar.Length; i++)
            {
                if (i < curHero.evolutionLevel)
                {
                    heroStar[i].SetActive(true);
                }
                else
                {
                    heroStar[i].SetActive(false);
                }
            }

            if (curHero.evolutionList != null && curHero.evolutionList.Count > 0 && curHero.evolutionLevel>0)
            {
                Character.EvolutionLevel ev = curHero.evolutionList[curHero.evolutionLevel - 1];
                this.lblName.text = ev.name;
                this.lblLevel.text = curHero.level.ToString();
            }
            else
            {
                this.lblName.text = curHero.name;
                this.lblLevel.text = curHero.level.ToString();
            }
           
            // The portrait comes from the support sprite list, with the same 1-based charID
            // indexing as the main-hero list.
            this.imgHero.sprite = DataManager.GamePrefabsManager.GetInstance().GetListImgSupport()[curHero.charID-1];

            if (checkMarkObj != null)
            {
                checkMarkObj.SetActive(curHero.equip);
            }
         
            if (_txtCP != null)
            {

                _heroData.SetAlliesHeroModel(_hero);

                float dame = _heroData.GetHeroDamage();
                float atkRate = _heroData.GetHeroAtkRate();
                float critRate = _heroData.GetHeroCritRate();
                float crit = _heroData.GetHeroCrit();

                float amor = _heroData.GetHeroArmor();
                float blood = _heroData.GetHeroBlood();

                float critPoint = critRate / 100 * crit / 100;

                float damePoint = dame * atkRate * (1 + critPoint);
                float defPoint = blood * (1 + 0.05f * amor);

                int cpPoint = (int)((damePoint * defPoint) * 1f);

                MPHelper.DebugLog(string.Format("{0} CP: {1}", curHero.name, cpPoint));

                _txtCP.text = string.Format("CP {0}", cpPoint);
            }
        }
        /// <summary>
        /// Shows the highlight, then notifies each listener that exists and is active in the
        /// hierarchy; both can receive the call. CastleController gets the hero model and this
        /// cell, while ListMainHeroTabCastleUI gets only this cell's GameObject.
        /// </summary>
        public void SelectHero()
        {
            if(selectHero != null)
            {
                selectHero.SetActive(true);
            }
            if (CastleController.Instance != null && CastleController.Instance.gameObject.activeInHierarchy)
            {
               
                CastleController.Instance.SelectHero(curHero,this.gameObject);
            }
            if (ListMainHeroTabCastleUI.Instance != null && ListMainHeroTabCastleUI.Instance.gameObject.activeInHierarchy)
            {
                ListMainHeroTabCastleUI.Instance.SelectHero(this.gameObject);
            } 
        }
        public void SelectHeroOnCastle(Character.CharacterModel _hero)
        {
            Character.CharacterModel hero = _hero;
            Character.CharacterModel curSale = curHero;
        }
        /// <summary>
        /// Only toggles the highlight; no controller is notified.
        /// </summary>
        public void SelectHero(bool select)
        {
            if (selectHero != null)
            {
                selectHero.SetActive(select);
            }
        }

    }
}
