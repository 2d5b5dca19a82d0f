/*
 * Lists the player's allied heroes as selectable cells and keeps one cell selected, whose hero is
 * shown in a detail panel. Each rebuild filters the support characters down to those that have an
 * ally record. It copies the ally level onto each one, then reuses, creates or hides cells to
 * match. Enabling the list rebuilds it. SelectHero tracks the chosen cell and hero so the choice
 * survives later rebuilds.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using solrezo.Character;
using solrezo.DataManager;

namespace solrezo.BaseController
{
public class ListAlliesUI : SingletonClass<ListAlliesUI>
{
    [SerializeField]
    private Transform listAllies;
    [SerializeField]
    private GameObject alliesCellPrefabs;
    [SerializeField]
    private HeroSupportDetailUI alliesUI;
    GameObject currentCell;
    List<GameObject> listAlliesCell = new List<GameObject>();
    /// <summary>
    /// Ally records keyed by character index. Each rebuild reloads this from player data.
    /// </summary>
    public Dictionary<int, AllyHeroesDBModel> listAllyHeroesDB = new Dictionary<int, AllyHeroesDBModel>();
    private ListCharacter listAlliesHero = new ListCharacter();
    CharacterModel curHero;
    void Start()
    {
        listAllyHeroesDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB;
    }
    void OnEnable()
    {
        if (alliesUI != null)
        {
            alliesUI.gameObject.SetActive(true);
        }
        ReloadListAllies();
    }
    void OnDisable()
    {
        if (alliesUI != null)
        {
            alliesUI.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Activating the object runs OnEnable and rebuilds the list if it was inactive. The cell whose
    /// hero is the same object as the tapped hero is then selected.
    /// </summary>
    public void SellectAllies(HeroInCastleUI _alliesUI)
    {
        curHero = _alliesUI.GetCurentHero();
            this.gameObject.SetActive(true);
            for (int i = 0; i < listAlliesCell.Count; i++)
            {
                if (curHero == listAlliesCell[i].GetComponent<HeroCellTabCastleUI>().GetCurrentHero())
                {
                    SelectHero(listAlliesCell[i]);
                }
            }

    }
    /// <summary>
    /// Builds only when no cells exist yet, so any later call does nothing. ReloadListAllies
    /// handles later refreshes.
    /// </summary>
    public void LoadListAllies()
    {
        if (listAlliesCell.Count > 0) return;
        listAllyHeroesDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB;
        listAlliesHero.listCharacters.Clear();
        ListCharacter _listCharacterSupport = GameDataManager.GetInstance().playerData.listSupportCharacter;
        for (int i = 0; i < _listCharacterSupport.listCharacters.Count; i++)
        {
            CharacterModel _character = _listCharacterSupport.listCharacters[i];

            // Only support characters with an ally record are listed. Each gets the level stored
            // in that record.
            if (listAllyHeroesDB.ContainsKey(_character.index))
            {

                AllyHeroesDBModel _allyHeroesDBmodel = listAllyHeroesDB[_character.index];
                _character.level = _allyHeroesDBmodel.level;
                listAlliesHero.listCharacters.Add(_character);
            }
        }
        for (int i = 0; i < listAlliesHero.listCharacters.Count; i++)
        {
            GameObject _alliesCell;
            if (i < listAlliesCell.Count)
            {
                _alliesCell = listAlliesCell[i];
                _alliesCell.SetActive(true);
            }
            else
            {
                _alliesCell = Instantiate(alliesCellPrefabs);
                _alliesCell.transform.SetParent(listAllies);
                _alliesCell.transform.localScale = new Vector3(1f, 1f, 1f);
                _alliesCell.transform.localPosition = new Vector3(0f, 0f, 0f);
                _alliesCell.transform.localRotation = Quaternion.Euler(0, 0, 0);
                listAlliesCell.Add(_alliesCell);
                // _alliesCell is declared inside the loop, so each listener selects its own cell.
                _alliesCell.GetComponent<Button>().onClick.AddListener(() => SelectHero(_alliesCell));
            }
            _alliesCell.GetComponent<HeroCellTabCastleUI>().SetHeroData(listAlliesHero.listCharacters[i]);
            // An earlier choice is restored here by matching charID.
            if (curHero != null && curHero.charID == listAlliesHero.listCharacters[i].charID)
            {
                SelectHero(_alliesCell);
            }
        }
        if (curHero == null && listAlliesCell.Count > 0)
        {
            SelectHero(listAlliesCell[0]);
        }
        for (int i = listAlliesHero.listCharacters.Count; i < listAlliesCell.Count; i++)
        {
            listAlliesCell[i].SetActive(false);
        }
    }
    /// <summary>
    /// Runs on every enable. It rebuilds the same way but matches the earlier choice by index, not
    /// charID.
    /// </summary>
    public void ReloadListAllies()
    {
        listAllyHeroesDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB;
        listAlliesHero.listCharacters.Clear();
        ListCharacter _listCharacterSupport = GameDataManager.GetInstance().playerData.listSupportCharacter;
        for (int i = 0; i < _listCharacterSupport.listCharacters.Count; i++)
        {
            CharacterModel _character = _listCharacterSupport.listCharacters[i];

            if (listAllyHeroesDB.ContainsKey(_character.index))
            {
                AllyHeroesDBModel _allyHeroesDBmodel = listAllyHeroesDB[_character.index];
                _character.level = _allyHeroesDBmodel.level;
                listAlliesHero.listCharacters.Add(_character);
            }
        }
        for (int i = 0; i < listAlliesHero.listCharacters.Count; i++)
        {
            GameObject _alliesCell;
            if (i < listAlliesCell.Count)
            {
                _alliesCell = listAlliesCell[i];
                _alliesCell.SetActive(true);
                _alliesCell.GetComponent<HeroCellTabCastleUI>().SetHeroData(listAlliesHero.listCharacters[i]);
            }
            else
            {
                _alliesCell = Instantiate(alliesCellPrefabs, listAllies);
                _alliesCell.transform.localScale = new Vector3(1f, 1f, 1f);
                _alliesCell.transform.localPosition = new Vector3(0f, 0f, 0f);
                listAlliesCell.Add(_alliesCell);
                _alliesCell.GetComponent<Button>().onClick.AddListener(() => SelectHero(_alliesCell));
                _alliesCell.GetComponent<HeroCellTabCastleUI>().SetHeroData(listAlliesHero.listCharacters[i]);
            }
            
            if (curHero != null && curHero.index == listAlliesHero.listCharacters[i].index)
            {
                SelectHero(_alliesCell);
            }
        }
        // Cells beyond the current ally count are hidden, not destroyed, so a later rebuild can
        // reuse them.
        for (int i = listAlliesHero.listCharacters.Count; i < listAlliesCell.Count; i++)
        {
            listAlliesCell[i].SetActive(false);
        }
        if (curHero == null && listAlliesCell.Count>0)
        {
            SelectHero(listAlliesCell[0]);
        }
        // SelectHero returns early when the same cell stays selected. This call therefore
        // refreshes the detail panel even when the selection has not changed.
        if (alliesUI != null && currentCell != null)
        {
            alliesUI.SetHeroData(currentCell.GetComponent<HeroCellTabCastleUI>().GetCurrentHero());
        }
    }
    /// <summary>
    /// Deselects the previous cell, marks the new one, and shows its hero. Selecting the current
    /// cell again does nothing.
    /// </summary>
    public void SelectHero(GameObject cellSelect)
    {
        if (currentCell != null && currentCell == cellSelect) return;
        if (currentCell != null)
        {
            currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(false);
        }
        currentCell = cellSelect;
        currentCell.GetComponent<HeroCellTabCastleUI>().SelectHero(true);
        if (alliesUI != null)
        {
            alliesUI.SetHeroData(currentCell.GetComponent<HeroCellTabCastleUI>().GetCurrentHero());
        }
        curHero = currentCell.GetComponent<HeroCellTabCastleUI>().GetCurrentHero();
    }
}
}
