/*
 * Shows one ally hero as a list entry with name, level and portrait, and passes the hero to a
 * detail panel when it is selected. SetHeroData must run first, because Update and OnSelectHero do
 * nothing until a hero is stored.
 */
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
    public class AlliesItemUI : MonoBehaviour
    {
        [SerializeField] private Image imgHero;
        [SerializeField] private TMP_Text lblHeroName;
        [SerializeField] private TMP_Text lblLevel;
        [SerializeField] private HeroUIController heroUIDetail;
        private CharacterModel curHero;
        /// <summary>
        /// Rewrites the level every frame, so level changes on the shared model appear without
        /// calling SetHeroData again.
        /// </summary>
        private void Update(){
            if(curHero!=null){
                lblLevel.text = curHero.level.ToString();
            }
        }
        public CharacterModel GetCurHero()
        {
            return curHero;
        }
        public void SetHeroData(CharacterModel _hero){
            curHero = _hero;
            // Raises evolutionLevel to 1 on the model itself, so the evolution index below is
            // never -1; for example, 0 becomes 1 and reads evolutionList[0].
            if(curHero.evolutionLevel < 1){
                curHero.evolutionLevel = 1;
            }
            if(curHero.evolutionList != null && curHero.evolutionList.Count > 0 && curHero.evolutionLevel > 0){
                EvolutionLevel evolutionLevel = curHero.evolutionList[curHero.evolutionLevel-1];
                lblHeroName.text = evolutionLevel.name;
                lblLevel.text = curHero.level.ToString();
            }else{
                lblHeroName.text = curHero.name;
                lblLevel.text = curHero.level.ToString();
            }
            // Portraits are indexed from charID 1, so charID 1 uses the first sprite in the list.
            imgHero.sprite = GamePrefabsManager.GetInstance().GetListImgSupport()[curHero.charID-1];
        }
        public void OnSelectHero(){
            if(curHero == null || heroUIDetail == null){
                return;
            }
            heroUIDetail.SetHeroData(curHero);
        }
    }   
}
