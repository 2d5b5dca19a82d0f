/*
 * Fills a castle tab with one cell per main character, tracks a single current cell, and mirrors
 * its hero into a shared HeroUIController panel. Cells are pooled in listMainHeroCell: existing
 * ones are reused by index, extra ones are instantiated under listHero, and surplus ones are
 * hidden. On enable the panel is shown with the main hero, or the first character when there is
 * none, and ReloadListHero then marks the matching cell. On disable only the panel is hidden.
 * currentCell persists across enables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using solrezo.Character;
using solrezo.DataManager;

namespace solrezo.BaseController
{
    public class ListMainHeroTabCastleUI : SingletonClass<ListMainHeroTabCastleUI>
    {
        /// <summary>
        /// Pool of cells; cell i shows listCharacters[i] while i is below the character count.
        /// </summary>
        [SerializeField] private List<GameObject> listMainHeroCell = new List<GameObject>();
        [SerializeField] private Transform listHero;
        [SerializeField] private GameObject mainHeroCellPrefabs;
        ListCharacter listMainHero;
        [SerializeField] private HeroUIController heroUI;
        /// <summary>
        /// Cell currently marked as selected; null until the first SelectHero call.
        /// </summary>
        private GameObject currentCell;

        void OnEnable()
        {
            if (heroUI != null)
            {
                heroUI.gameObject.SetActive(true);
                var curHero = GameDataManager.GetInstance().GetMainHero();
                if (curHero != null)
                {
                    heroUI.SetHeroData(curHero);
                }
                else
                {
                    // Falls back to the first character, so this path needs a non-empty character
                    // list.
                    heroUI.SetHeroData(GameDataManager.GetInstance().GetListMainCharacter().listCharacters[0]);
                }

                ReloadListHero();
            }
        }

        void OnDisable()
        {
            if (heroUI != null)
            {
                heroUI.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same pass as ReloadListHero, but it matches the main hero by object reference rather
        /// than by charID and also resets rotation on reused cells. Example: 2 characters and 4
        /// pooled cells reuse cells 0 and 1 and hide 2 and 3; 5 characters and 4 cells instantiate
        /// one more cell.
        /// </summary>
        public void LoadListMainHero()
        {
            CharacterModel curHero = GameDataManager.GetInstance().GetMainHero();
            listMainHero = GameDataManager.GetInstance().playerData.listMainCharacter;

            for (int i = 0; i < listMainHero.listCharacters.Count; i++)
            {
                GameObject _cell;
                if (i < listMainHeroCell.Count)
                {
                    _cell = listMainHeroCell[i];
                    _cell.SetActive(true);
                    _cell.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                }
                else
                {
                    _cell = Instantiate(mainHeroCellPrefabs);
                    _cell.transform.SetParent(listHero);
                    _cell.transform.localScale = new Vector3(1f, 1f, 1f);
                    _cell.transform.localPosition = new Vector3(0f, 0f, 0f);
                    _cell.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                    listMainHeroCell.Add(_cell);
                }
                _cell.GetComponent<HeroCellTabCastleUI>().SetMainHeroData(listMainHero.listCharacters[i]);
                
                if (curHero == listMainHero.listCharacters[i])
                {
                    SelectHero(_cell);
                    // SelectHero returns early when this cell is already current, so the panel is
                    // set to curHero directly here as well.
                    heroUI.SetHeroData(curHero);
                }
            }

            for (int i = listMainHero.listCharacters.Count; i < listMainHeroCell.Count; i++)
            {
                listMainHeroCell[i].SetActive(false);
            }
            
            // When no cell has ever been selected, the first pooled cell is selected, which needs
            // at least one cell in the pool.
            if (currentCell == null)
            {
                SelectHero(listMainHeroCell[0]);
            }

        }

        /// <summary>
        /// Matches the main hero by charID with a null check. A missing main hero selects nothing
        /// in the loop, and the fallback below picks cell 0 only if no cell was selected earlier.
        /// </summary>
        public void ReloadListHero()
        {
            listMainHero = GameDataManager.GetInstance().playerData.listMainCharacter;
            CharacterModel curHero = GameDataManager.GetInstance().GetMainHero();

            for (int i = 0; i < listMainHero.listCharacters.Count; i++)
            {
                GameObject _cell;
                if (i < listMainHeroCell.Count)
                {
                    _cell = listMainHeroCell[i];
                    _cell.SetActive(true);
                }
                else
                {
                    _cell = Instantiate(mainHeroCellPrefabs);
                    _cell.transform.SetParent(listHero);
                    _cell.transform.localScale = new Vector3(1f, 1f, 1f);
                    _cell.transform.localPosition = new Vector3(0f, 0f, 0f);
                    listMainHeroCell.Add(_cell);
                }

                _cell.GetComponent<HeroCellTabCastleUI>().SetMainHeroData(listMainHero.listCharacters[i]);
                if (curHero != null && curHero.charID == listMainHero.listCharacters[i].charID)
                {
                    SelectHero(_cell);
                    heroUI.SetHeroData(curHero);
                }
            }

            for (int i = listMainHero.listCharacters.Count; i < listMainHeroCell.Count; i++)
            {
                listMainHeroCell[i].SetActive(false);
            }
            
            if (currentCell == null)
            {
                SelectHero(listMainHeroCell[0]);
            }
        }


        /// <summary>
        /// Does nothing when the cell is already current. Otherwise it unmarks the old cell, marks
        /// the new one and loads the cell's hero into the panel. The cell must carry a
        /// HeroCellTabCastleUI component.
        /// </summary>
        public void SelectHero(GameObject cellSelect)
        {
            if (currentCell != null && currentCell == cellSelect)
            {
                return;
            }

            if (currentCell != null)
            {
                currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
            }

            currentCell = cellSelect;
            currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(true);

            if (heroUI != null)
            {
                heroUI.SetHeroData(currentCell.GetComponent<HeroCellTabCastleUI>().GetCurrentHero());
            }
        }
    }
}
