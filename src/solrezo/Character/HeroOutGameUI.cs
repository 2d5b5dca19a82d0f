/*
 * Shows a hero outside battle as a Spine skeleton, either a UI SkeletonGraphic or a world
 * SkeletonAnimation, with its equipped weapon. setHeroData loads the hero's items through a
 * HeroData and picks the weapon from them. It then swaps in the skeleton data asset at charID - 1
 * from the support or main list and sets the skin, scale and idle animation. On the
 * SkeletonAnimation path it also equips the weapon sprite through HeroWeaponManager.
 * UpdateAnimationWithItem records a new weapon choice and redraws only when asked.
 * UpdateReferences fills any unassigned references from components on the same object.
 */
using System;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using Solrezo.DK.Hero;
using solrezo.BaseController;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.Base.Extensions;

namespace solrezo.Character
{
    public class HeroOutGameUI : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic _skeletonGraphic;
        [SerializeField] private SkeletonAnimation _skeletonAnimation;
        [SerializeField] private HeroWeaponManager _weaponManager;
        /// <summary>
        /// Holds the support list or the main list, depending on the hero passed last.
        /// </summary>
        private SkeletonDataAsset[] listHeroDataAssets;
        /// <summary>
        /// Always the main-hero list, and used by the SkeletonGraphic path for non-support heroes.
        /// </summary>
        private SkeletonDataAsset[] listHeroMainDataAsset;
        [SerializeField] private SkillUIController skill1;
        [SerializeField] private SkillUIController skill2;
        [SerializeField] private SkillUIController skill3;
        
        private CharacterModel curHero;
        private ItemModel _weaponItem;
        /// <summary>
        /// Becomes true in Start. setHeroData uses it to choose between updating the weapon at once
        /// and deferring the update.
        /// </summary>
        private bool _isInited = false;
        private bool _needUpdateWeapon = true;

        private HeroData _heroData=new HeroData();
        
        private void Awake()
        {
            UpdateReferences();
        } 

        private void Start()
        {
            _isInited = true;
        }

        /// <summary>
        /// Resets the stored weapon first, so the new hero never shows the previous hero's weapon
        /// choice.
        /// </summary>
        public void setHeroData(CharacterModel _hero)
        {
            curHero = _hero;
            _heroData.SetHeroModel(curHero);
            this._weaponItem = null;
            if(_hero.isSupport)
            { 
                listHeroDataAssets = GamePrefabsManager.GetInstance().GetListHeroSupportDataAssets();
            }
            else
            {
                listHeroDataAssets = GamePrefabsManager.GetInstance().GetListMainDataAssets();
            }
            listHeroMainDataAsset = GamePrefabsManager.GetInstance().GetListMainDataAssets();
            // If several items are weapons the last one wins. With none, _weaponItem stays null
            // and UpdateWeapon equips the default.
            for (int i = 0; i < _heroData.listItems.Count; i++)
            {
                var item = _heroData.listItems[i];
                if (item.itemType == ItemType.Weapon)
                {
                    this._weaponItem = item;
                }
            }
            
            UpdateReferences();
            if (_skeletonGraphic != null)
            {
                // Clears the loaded data of the asset currently in use before a different asset is
                // assigned.
                _skeletonGraphic.skeletonDataAsset.Clear();
                if (_hero.isSupport)
                {
                    // charID counts from 1, so charID 3 reads index 2. An ID past the end of the
                    // list returns early and leaves the graphic holding the cleared asset.
                    if (curHero.charID - 1 >= listHeroDataAssets.Length) return;
                    _skeletonGraphic.skeletonDataAsset = listHeroDataAssets[curHero.charID - 1];
                    // The empty catch swallows initialization failures so that the skin, pose and
                    // animation steps below still run.
                    try
                    {
                        _skeletonGraphic.Initialize(true);
                    }
                    catch (Exception e)
                    {
                    }

                    // Support heroes are drawn at scale 1 and main heroes at scale 3 on this path.
                    gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    _skeletonGraphic.Skeleton.SetSkin("default");
                    _skeletonGraphic.Skeleton.SetSlotsToSetupPose();
                    _skeletonGraphic.LateUpdate();
                    try
                    {
                        this._skeletonGraphic.AnimationState.SetAnimation(0,
                            GamePrefabsManager.GetInstance().idleAlliesAnim[curHero.charID - 1], true);
                    }
                    catch (Exception e)
                    {
                    }
                }
                else
                {
                    if (curHero.charID - 1 >= listHeroMainDataAsset.Length) return;
                    _skeletonGraphic.skeletonDataAsset = listHeroMainDataAsset[curHero.charID - 1];
                    _skeletonGraphic.Initialize(true);
                    gameObject.transform.localScale = new Vector3(3f, 3f, 3f);
                    _skeletonGraphic.Skeleton.SetSkin("Skin");
                    _skeletonGraphic.Skeleton.SetSlotsToSetupPose();
                    _skeletonGraphic.LateUpdate();
                }

                // For support heroes this call targets _skeletonAnimation rather than the graphic;
                // if that reference is missing, the exception is swallowed by the catch.
                try
                {
                    if (curHero.isSupport)
                    {
                        this._skeletonAnimation.AnimationState.SetAnimation(0, GamePrefabsManager.GetInstance().idleAlliesAnim[curHero.charID - 1], true);
                    }
                    else
                    {
                        this._skeletonGraphic.AnimationState.SetAnimation(0,
                            "Idle", true);
                    }
                }
                catch (Exception e)
                {
                }
            }
            else if (_skeletonAnimation != null)
            {
                _skeletonAnimation.skeletonDataAsset.Clear();
                _skeletonAnimation.skeletonDataAsset = listHeroDataAssets[curHero.charID - 1];
                _skeletonAnimation.Initialize(true);
                if (_hero.isSupport)
                {
                    _skeletonAnimation.Skeleton.SetSkin("default");
                    // Support heroes use scale 160, and main heroes with charID 1 to 3 get fixed
                    // scales. Any other main hero keeps its current scale.
                    _skeletonAnimation.transform.localScale = new Vector3(160f, 160f, 1f);
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetSkin("Skin");

                    if (curHero.charID == 1)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(240f, 240f, 1f);
                    }
                    else if (curHero.charID == 2)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(250f, 250f, 1f);
                    }
                    else if (curHero.charID == 3)
                    {
                        _skeletonAnimation.transform.localScale = new Vector3(200f, 200f, 1f);
                    }
                }

                try
                {
                    if (curHero.isSupport)
                    {
                        this._skeletonAnimation.AnimationState.SetAnimation(0, GamePrefabsManager.GetInstance().idleAlliesAnim[curHero.charID-1], true);
                    }
                    else
                    {
                        this._skeletonAnimation.AnimationState.SetAnimation(0,
                            "Idle", true);
                    }
                }
                catch (Exception e)
                {
                }

                // Before Start has run, the weapon update waits 0.2 s. Invoke finds the method by
                // its name, so renaming UpdateWeapon would silently stop this call.
                if (this._isInited)
                {
                    this.UpdateWeapon();
                }
                else
                {
                    UpdateReferences();
                    this.Invoke("UpdateWeapon", 0.2f);
                }
            }


        }

        /// <summary>
        /// Keeps the stored weapon when the item IDs match and replaces it otherwise. Only
        /// forceUpdateUI redraws from here; without it the change shows on the next UpdateWeapon
        /// call.
        /// </summary>
        public void UpdateAnimationWithItem(ItemModel item, bool forceUpdateUI = false)
        {
            if (this._weaponItem == null)
            {
                this._weaponItem = item;
                this._needUpdateWeapon = true;
            }
            else
            {
                if (this._weaponItem.itemID.Equals(item.itemID))
                {
                    this._needUpdateWeapon = false;
                }
                else
                {
                    this._weaponItem = item;
                    this._needUpdateWeapon = true;
                }
            }

            if (forceUpdateUI)
            {
                UpdateWeapon();
            }
        }

        public void UpdateToDefaultWeapon()
        {
            if (_weaponManager != null)
            {
                _weaponManager.EquipDefault(curHero);
            }
        }

        
        /// <summary>
        /// Unity's bool test on these references also treats destroyed objects as missing.
        /// </summary>
        private void UpdateReferences()
        {
            if (!_skeletonAnimation)
            {
                _skeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            if (!_skeletonGraphic)
            {
                _skeletonGraphic = GetComponent<SkeletonGraphic>();
            }

            if (!_weaponManager)
            {
                _weaponManager = GetComponent<HeroWeaponManager>();
            }
        }

        /// <summary>
        /// With no weapon it equips the hero's default. Otherwise it loads the sprite from
        /// Resources and always equips it as a Sword, and a sprite that fails to load leaves the
        /// current equipment unchanged.
        /// </summary>
        private void UpdateWeapon()
        {
            if (_weaponItem == null)
            {
                if (_weaponManager != null)
                {
                    _weaponManager.EquipDefault(curHero);
                }
                return;
            }

            if (_weaponManager != null)
            {
                var sprite = Resources.Load<Sprite>(_weaponItem.spritePath.RemoveRedundantResourceLink());
                var equipAsset = new EquipAsset(EquipType.Sword, sprite);
                if (sprite != null && equipAsset != null)
                {
                    _weaponManager.Equip(equipAsset);
                }
            }
        }
    }
}
