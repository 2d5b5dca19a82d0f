/*
 * Drives a hero-management screen that syncs a row of small hero icons with the player's main
 * characters. On enable it builds the icons, may raise a tutorial popup, and shortly afterwards
 * opens the weapon tab and scrolls to the main hero's page. Choosing a hero loads that character
 * into the shared _heroUISelect panel. Equip and unequip requests then act on that panel's hero,
 * updating the item tab list, the stored hero record in GameDataManager, the panel and the slot,
 * in that order. Instance is a static handle for other code to reach this screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using solrezo.DataManager;
using solrezo.ui;
using solrezo.Items;
using UnityEngine.UI.Extensions;

namespace solrezo.BaseController
{
    public class ListHeroesController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake only by the first instance to wake; later instances leave it pointing at
        /// the first.
        /// </summary>
        public static ListHeroesController Instance;

        [SerializeField] private Button _btnWeapon;
        /// <summary>
        /// One icon per possible main character, matched by index to
        /// listMainCharacter.listCharacters; icons past the character count are hidden in OnEnable
        /// and have their toggles cleared in Start.
        /// </summary>
        public GameObject[] heroSmallIcons;
        [SerializeField] private HorizontalScrollSnap scrollPage;
        [SerializeField] private ListItemTabController listItemTab;
        [SerializeField] private GameObject popupTutorial;
        [SerializeField] private GameObject popupTutorialEquipItems;
        [SerializeField] private GameObject btnAlliesDetail;

        /// <summary>
        /// Working copy of _heroUISelect taken at the start of EquipItem and UnEquipItem; the rest
        /// of those methods read this field.
        /// </summary>
        HeroUIController heroSelect;
        /// <summary>
        /// Panel showing the hero that equip actions apply to; GetCurrentHero and SelectItem hand
        /// it to other code.
        /// </summary>
        public HeroUIController _heroUISelect;

        [SerializeField] public List<HeroUIController> listHero = new List<HeroUIController>();

        /// <summary>
        /// Character count the icons were last built for. It starts at 0, so the first enable with
        /// at least one character rebuilds the icons, and later enables rebuild only when the count
        /// has changed.
        /// </summary>
        int numbHero = 0;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Runs through Invoke from OnEnable 0.1 seconds later and is cancelled in OnDisable.
        /// Invoking the button's onClick selects the weapon tab through its listeners. The page
        /// index is mainHero minus one, so a mainHero of 3 scrolls to page 2.
        /// </summary>
        void SetTabWeapon()
        {
            _btnWeapon.onClick.Invoke();
            if (scrollPage != null)
            {
                PlayerDataModel _playerData = GameDataManager.GetInstance().playerData._playerdata;
                scrollPage.ScrollToPage(_playerData.mainHero - 1);
            }
        }

        void Start()
        {
            PlayerDataModel _playerData = GameDataManager.GetInstance().playerData._playerdata;
            // Finds the character whose charID equals the main hero, loads it into the panel and
            // turns on the icon at the same index.
            for (int i = 0; i < GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count; i++)
            {
                if (GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters[i].charID == _playerData.mainHero)
                {
                    _heroUISelect.SetHeroData(GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters[i]);
                    heroSmallIcons[i].GetComponent<Toggle>().isOn = true;
                }
            }

            // Clears toggles on icons that have no character; with 3 characters and 5 icons, icons
            // 3 and 4 are switched off.
            for (int j = GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count; j < heroSmallIcons.Length; j++)
            {
                heroSmallIcons[j].GetComponent<Toggle>().isOn = false;
            }
        }

        private void OnEnable()
        {
            PlayerDataModel _playerData = GameDataManager.GetInstance().playerData._playerdata;

            if (btnAlliesDetail != null)
            {
                // The allies button is shown only when at least one ally hero record exists.
                btnAlliesDetail.SetActive(GameDataManager.GetInstance().playerData.listAllyHeroesDB.Count > 0);
            }

            if (numbHero != GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count)
            {
                // Icons below the character count are shown and filled with the character at that
                // index, and the rest are hidden. For example, 2 characters and 4 icons leave
                // icons 0 and 1 visible.
                for (int i = 0; i < heroSmallIcons.Length; i++)
                {
                    if (i < GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count)
                    {
                        heroSmallIcons[i].SetActive(true);
                        heroSmallIcons[i].GetComponent<SmallHeroUI>().SetHeroData(GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters[i]);
                    }
                    else
                    {
                        heroSmallIcons[i].SetActive(false);
                    }
                }
                numbHero = GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count;
            }

            // PlayerPrefs.GetInt returns 0 for a missing key, so the tutorial check runs only once
            // the key has been stored as 1.
            if (PlayerPrefs.GetInt("ReadyTutorial") == 1)
            {
                StartCoroutine(ShowTutorial(_playerData.Tutorial));
            }

            if (_btnWeapon != null)
            {
                // Delayed rather than called directly; OnDisable cancels a pending call so it
                // cannot fire after the screen is hidden.
                Invoke("SetTabWeapon", 0.1f);
            }
        }

        /// <summary>
        /// Matches the character by charID, not by icon index, and loads the first match into the
        /// panel; with no match the panel keeps its current hero.
        /// </summary>
        public void OnSelectHero(int heroSelect)
        {
            for (int j = 0; j < heroSmallIcons.Length; j++)
            {
                if (GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters[j].charID == heroSelect)
                {
                    _heroUISelect.SetHeroData(GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters[j]);
                    return;
                }
            }
        }

        private void OnDisable()
        {
            CancelInvoke("SetTabWeapon");
        }

        /// <summary>
        /// Waits half a second, then shows the first tutorial popup for step 2 or the equip
        /// tutorial for step 5 or 6; any other step shows nothing.
        /// </summary>
        IEnumerator ShowTutorial(int tutorial)
        {
            yield return new WaitForSeconds(0.5f);
            if (tutorial == 2)
            {
                popupTutorial.SetActive(true);
            }
            else if (tutorial == 5 || tutorial == 6)
            {
                popupTutorialEquipItems.SetActive(true);
            }
        }

        /// <summary>
        /// Scrolls to the given zero-based page; does nothing when no scroll view is assigned.
        /// </summary>
        public void SeLectHero(int heroIndex)
        {
            if (scrollPage != null)
            {
                scrollPage.ScrollToPage(heroIndex);
            }
        }

        /// <summary>
        /// Waits half a second before asking the first HorizontalScrollSnap under this object to
        /// rebuild its pages.
        /// </summary>
        IEnumerator ReloadScroll()
        {
            yield return new WaitForSeconds(0.5f);
            this.gameObject.GetComponentInChildren<HorizontalScrollSnap>().ReloadScroll();
        }

        public HeroUIController GetCurrentHero()
        {
            return _heroUISelect;
        }

        public void SelectItem(ItemModel _item)
        {
            GamePopupController.GetInstance().SelectItem(_item, _heroUISelect);
        }

        /// <summary>
        /// Swaps _item into the matching slot of the selected hero, but only if the panel has that
        /// slot. The tab list gets back the item currently in the slot and drops _item, then the
        /// stored record for the hero's charID swaps the items, and finally the panel and the slot
        /// take _item. The popup closes in every case, even with no hero selected.
        /// </summary>
        public void EquipItem(ItemModel _item)
        {
            heroSelect = _heroUISelect;
            if (heroSelect != null)
            {
                switch (_item.itemType)
                {
                    case ItemType.Weapon:
                        if (heroSelect.GetCurWeapon() != null)
                        {
                            listItemTab.EquipItemWeapon(_item, heroSelect.GetCurWeapon().GetItemEquip());

                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].EquipItem(_item, heroSelect.GetCurWeapon().GetItemEquip());

                            heroSelect.EquipItem(_item, heroSelect.GetCurWeapon().GetItemEquip());
                            heroSelect.GetCurWeapon().EquipItem(_item);
                        }
                        break;
                    case ItemType.Armor:
                        if (heroSelect.GetCurArmor() != null)
                        {
                            listItemTab.EquipItemArmor(_item, heroSelect.GetCurArmor().GetItemEquip());

                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].EquipItem(_item, heroSelect.GetCurArmor().GetItemEquip());

                            heroSelect.EquipItem(_item, heroSelect.GetCurArmor().GetItemEquip());
                            heroSelect.GetCurArmor().EquipItem(_item);
                        }
                        break;
                    case ItemType.Artifact:
                        if (heroSelect.GetCurArtifact() != null)
                        {
                            listItemTab.EquipItemArtifact(_item, heroSelect.GetCurArtifact().GetItemEquip());

                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].EquipItem(_item, heroSelect.GetCurArtifact().GetItemEquip());

                            heroSelect.EquipItem(_item, heroSelect.GetCurArtifact().GetItemEquip());
                            heroSelect.GetCurArtifact().EquipItem(_item);
                        }
                        break;
                }
            }
            GamePopupController.GetInstance().ClosePopup();
        }

        /// <summary>
        /// Clears _item from the selected hero. The panel's EquipItem(null, _item) runs before the
        /// slot check, so it runs even when the panel has no slot of that type. With a slot, _item
        /// returns to the tab list, leaves the stored record for the hero's charID, and the slot is
        /// emptied. This method does not close the popup.
        /// </summary>
        public void UnEquipItem(ItemModel _item)
        {
            heroSelect = _heroUISelect;
            if (heroSelect != null)
            {
                heroSelect.EquipItem(null, _item);

                switch (_item.itemType)
                {
                    case ItemType.Weapon:
                        if (heroSelect.GetCurWeapon() != null)
                        {
                            listItemTab.EquipItemWeapon(null, _item);
                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].UnEquipItem(_item);

                            heroSelect.GetCurWeapon().EquipItem(null);
                        }
                        break;
                    case ItemType.Armor:
                        if (heroSelect.GetCurArmor() != null)
                        {
                            listItemTab.EquipItemArmor(null, _item);
                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].UnEquipItem(_item);

                            heroSelect.GetCurArmor().EquipItem(null);
                        }
                        break;
                    case ItemType.Artifact:
                        if (heroSelect.GetCurArtifact() != null)
                        {
                            listItemTab.EquipItemArtifact(null, _item);
                            GameDataManager.GetInstance().playerData.listMainHeroesDB[heroSelect.GetCurentHero().charID].UnEquipItem(_item);

                            heroSelect.GetCurArtifact().EquipItem(null);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Asks every hero panel in listHero to refresh its use-button state.
        /// </summary>
        public void UpdateHeroUIStates()
        {
            for(int i =0; i< listHero.Count; i++)
            {
                listHero[i].UpdateButtonUseState();
            }
        }
    }
}
