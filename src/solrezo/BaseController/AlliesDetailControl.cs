/*
 * Builds the allies screen and routes equip changes for the selected ally. On start, a coroutine
 * takes the player's support characters and keeps those that have an ally record keyed by
 * character index. It copies each record's level onto the character, sorts the kept characters by
 * equip descending, and fills a pooled set of AlliesItemUI rows, cloning the first row when the
 * pool runs short. Equip and unequip requests go through the hero panel (heroDetailUI), the item
 * tab and the current hero's stored ally record, in that order. The pool needs at least one row
 * assigned in the inspector, because clones are copied from its first element.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.ui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class AlliesDetailControl : SingletonClass<AlliesDetailControl>
    {
        [SerializeField]
        private Transform _listAllies;

        /// <summary>
        /// Row pool reused across reloads; row i shows listAlliesHero.listCharacters[i], and rows
        /// past the ally count are hidden rather than destroyed.
        /// </summary>
        [SerializeField]
        private List<AlliesItemUI> listITemAllies = new List<AlliesItemUI>();

        [SerializeField]
        public HeroUIController heroDetailUI;

        [SerializeField]
        private ListItemTabController listItemTab;

        private AlliesItemUI curAllies;

        /// <summary>
        /// Keyed by CharacterModel.index. ReloadListAllies replaces it with the player data's own
        /// dictionary, so both names refer to one object afterwards.
        /// </summary>
        public Dictionary<int, AllyHeroesDBModel> listAllyHeroesDB = new Dictionary<int, AllyHeroesDBModel>();

        /// <summary>
        /// Filtered and sorted allies; its order matches the row order in listITemAllies.
        /// </summary>
        private ListCharacter listAlliesHero = new ListCharacter();

        private void Start()
        {
            StartCoroutine(ReloadListAllies());
        }

        /// <summary>
        /// Runs as a coroutine so that newly created rows can be spread over time; reused rows are
        /// filled without waiting.
        /// </summary>
        private IEnumerator ReloadListAllies()
        {
            listAllyHeroesDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB;
            listAlliesHero.listCharacters.Clear();
            ListCharacter listSupportCharacter = GameDataManager.GetInstance().playerData.listSupportCharacter;
            List<CharacterModel> list = new List<CharacterModel>();
            foreach (CharacterModel item in listSupportCharacter.listCharacters)
            {
                // Support characters without an ally record are left off the screen.
                if (listAllyHeroesDB.ContainsKey(item.index))
                {
                    AllyHeroesDBModel allyHeroesDBModel = listAllyHeroesDB[item.index];
                    // Writes the stored level onto the character object from the player's support
                    // list, not onto a copy.
                    item.level = allyHeroesDBModel.level;
                    list.Add(item);
                }
            }
            // Higher equip values sort first; LINQ ordering is stable, so ties keep their
            // support-list order.
            listAlliesHero.listCharacters = (from o in list
                                             orderby o.equip descending
                                             select o).ToList();
            for (int i = 0; i < listAlliesHero.listCharacters.Count; i++)
            {
                // Reuses an existing row whenever the pool already has one at this position.
                if (i < listITemAllies.Count)
                {
                    GameObject gameObject = listITemAllies[i].gameObject;
                    gameObject.SetActive(true);
                    gameObject.GetComponent<AlliesItemUI>().SetHeroData(listAlliesHero.listCharacters[i]);
                }
                else
                {
                    // Clones the first row under _listAllies, so the pool must not be empty when
                    // more allies than rows exist.
                    GameObject gameObject2 = UnityEngine.Object.Instantiate(listITemAllies[0].gameObject, _listAllies);
                    // Resets scale and local position, which may differ after parenting the clone.
                    gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
                    gameObject2.transform.localPosition = new Vector3(0f, 0f, 0f);
                    listITemAllies.Add(gameObject2.GetComponent<AlliesItemUI>());
                    gameObject2.GetComponent<AlliesItemUI>().SetHeroData(listAlliesHero.listCharacters[i]);
                    // Only newly created rows wait; for example, a pool of 3 rows and 5 allies
                    // fills 3 rows at once, then adds 2 clones with a 0.1 s pause after each.
                    yield return new WaitForSeconds(0.1f);
                }
            }
            // Hides leftover rows when the ally count shrank since an earlier reload.
            for (int j = listAlliesHero.listCharacters.Count; j < listITemAllies.Count; j++)
            {
                listITemAllies[j].gameObject.SetActive(value: false);
            }
            if (listAlliesHero.listCharacters.Count > 0)
            {
                // Turns on the top row's Toggle to select the first ally; skipped when there are
                // no allies, where index 0 might not exist.
                listITemAllies[0].GetComponent<Toggle>().isOn = true;
            }
        }

        public void OnSelectAllies(AlliesItemUI allies)
        {
            curAllies = allies;
        }

        public void SelectItem(ItemModel _item)
        {
            // Opens the item popup with the hero panel as the target that receives the choice.
            GamePopupController.GetInstance().SelectItem(_item, heroDetailUI);
        }

        /// <summary>
        /// Clears the item in the hero panel first, then, for weapon, armor or artifact, updates
        /// the tab, the ally record and the matching slot when that slot exists; other item types
        /// reach only the panel call.
        /// </summary>
        public void UnEquipItem(ItemModel _item)
        {
            HeroUIController heroUIController = heroDetailUI;
            // Without a hero panel nothing changes.
            if (!(heroUIController != null))
            {
                return;
            }
            heroUIController.EquipItem(null, _item);
            switch (_item.itemType)
            {
                case ItemType.Weapon:
                    if (heroUIController.GetCurWeapon() != null)
                    {
                        listItemTab.EquipItemWeapon(null, _item);
                        // The record is looked up by the index of the hero currently shown in the
                        // panel.
                        GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].UnEquipItem(_item);
                        heroUIController.GetCurWeapon().EquipItem(null);
                    }
                    break;
                case ItemType.Armor:
                    if (heroUIController.GetCurArmor() != null)
                    {
                        listItemTab.EquipItemArmor(null, _item);
                        GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].UnEquipItem(_item);
                        heroUIController.GetCurArmor().EquipItem(null);
                    }
                    break;
                case ItemType.Artifact:
                    if (heroUIController.GetCurArtifact() != null)
                    {
                        listItemTab.EquipItemArtifact(null, _item);
                        GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].UnEquipItem(_item);
                        heroUIController.GetCurArtifact().EquipItem(null);
                    }
                    break;
            }
        }

        /// <summary>
        /// For each slot type, passes the new item together with the item the slot holds now, so
        /// the tab, the ally record and the panel can swap one for the other.
        /// </summary>
        public void EquipItem(ItemModel _item)
        {
            HeroUIController heroUIController = heroDetailUI;
            if (heroUIController != null)
            {
                switch (_item.itemType)
                {
                    case ItemType.Weapon:
                        if (heroUIController.GetCurWeapon() != null)
                        {
                            // GetItemEquip still returns the old item here because the slot's own
                            // EquipItem runs last; moving that call earlier would pass the new
                            // item as the one being replaced.
                            listItemTab.EquipItemWeapon(_item, heroUIController.GetCurWeapon().GetItemEquip());
                            GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].EquipItem(_item, heroUIController.GetCurWeapon().GetItemEquip());
                            heroUIController.EquipItem(_item, heroUIController.GetCurWeapon().GetItemEquip());
                            heroUIController.GetCurWeapon().EquipItem(_item);
                        }
                        break;
                    case ItemType.Armor:
                        if (heroUIController.GetCurArmor() != null)
                        {
                            listItemTab.EquipItemArmor(_item, heroUIController.GetCurArmor().GetItemEquip());
                            GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].EquipItem(_item, heroUIController.GetCurArmor().GetItemEquip());
                            heroUIController.EquipItem(_item, heroUIController.GetCurArmor().GetItemEquip());
                            heroUIController.GetCurArmor().EquipItem(_item);
                        }
                        break;
                    case ItemType.Artifact:
                        if (heroUIController.GetCurArtifact() != null)
                        {
                            listItemTab.EquipItemArtifact(_item, heroUIController.GetCurArtifact().GetItemEquip());
                            GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroUIController.GetCurentHero().index].EquipItem(_item, heroUIController.GetCurArtifact().GetItemEquip());
                            heroUIController.EquipItem(_item, heroUIController.GetCurArtifact().GetItemEquip());
                            heroUIController.GetCurArtifact().EquipItem(_item);
                        }
                        break;
                }
            }
            // The popup closes in every case, even when no panel or matching slot exists.
            GamePopupController.GetInstance().ClosePopup();
        }

        public void GotoScene(string scene)
        {
            MainController.GetInstance().goToScecen(scene, true);
        }
    }
}
