/*
 * Replaces the weapon image on a Spine skeleton at runtime, including in edit mode. Init builds a
 * fresh runtime skin from the named default skin, assigns it and refreshes the slots. Equip and
 * EquipDefault each call Init first, so every call starts again from the default skin content.
 * They then clone the template attachment, remapped to the asset's sprite, and add it to the
 * runtime skin under the template attachment name. Finally, OptimizeSkin merges the data's default
 * skin with the runtime skin and repacks them into one skin with its own runtime atlas and
 * material.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;

using UnityEngine;

namespace Solrezo.DK.Hero
{
    [RequireComponent(typeof(SkeletonAnimation))]
    [RequireComponent(typeof(MeshRenderer))]
    [ExecuteInEditMode]
    public class HeroWeaponManager : MonoBehaviour, IHasSkeletonDataAsset
    {
        #region Public variables

        [SerializeField]
        bool                                            ApplyPma        = true;
        /// <summary>
        /// The cache is keyed by EquipAsset instance, so a new asset with the same sprite does not
        /// hit an earlier entry.
        /// </summary>
        public Dictionary<EquipAsset, Attachment>       CachedAttachments = new Dictionary<EquipAsset, Attachment>();

        [Header("Template")]

        [SerializeField] [SpineSkin()]
        private string      _defaultSkin;

        [SerializeField] [SpineSkin()]
        private string      _templateSkin;

        [SerializeField] [SpineSlot()]
        string              _slot;

        [SerializeField] [SpineAttachment(skinField: "_templateSkin")]
        public string       _templateAttachment;

        [SerializeField]
        Sprite              _defaultSprite;

        #endregion

        #region Private variables

        SkeletonAnimation   _skeletonAnimation;
        SkeletonDataAsset   _skeletonDataAsset;
        /// <summary>
        /// Exposes the asset captured in Init; it stays null until Init has run.
        /// </summary>
        SkeletonDataAsset IHasSkeletonDataAsset.SkeletonDataAsset
        {
            get
            {
                return _skeletonDataAsset;
            }
        }

        Material            _sourceMaterial;
        Material            _runtimeMaterial;
        Texture2D           _runtimeAtlas;

        Skin                _equipsSkin;
        Skin                _collectedSkin;

        bool                _isInited;

        #endregion

        #region Private functions

        #region Public functions

        void Awake()
        {
            Init();
        }

        public void Equip(EquipAsset asset)
        {
            Init();

            // Without a sprite nothing is equipped, but Init has already reset the skeleton to the
            // default skin content.
            if (asset.Sprite == null)
            {
                return;
            }

            var targetSlot      = _skeletonDataAsset.GetSkeletonData(true).FindSlotIndex(_slot);
            var equipAttachment = GenerateAttachmentFromEquipAsset(asset, targetSlot, _templateSkin, _templateAttachment);

            EquipWithAttachment(targetSlot, _templateAttachment, equipAttachment);
            OptimizeSkin();
        }

        public void EquipDefault(solrezo.Character.CharacterModel _hero = null)
        {
            Init();
            if (_hero != null)
            {
                // A given hero replaces the serialized default sprite, and the replacement is kept
                // for later calls.
                _defaultSprite      = solrezo.DataManager.GamePrefabsManager.GetInstance().GetWeaponDefault(_hero);
            }
            if (_defaultSprite == null)
            {
                return;
            }
            // A new EquipAsset is created on every call, so the cache never matches and a fresh
            // clone is built each time.
            var asset               = new EquipAsset(EquipType.Bow, _defaultSprite);

            var targetSlot          = _skeletonDataAsset.GetSkeletonData(true).FindSlotIndex(_slot);
            var equipAttachment     = GenerateAttachmentFromEquipAsset(asset, targetSlot, _templateSkin, _templateAttachment);

            EquipWithAttachment(targetSlot, _templateAttachment, equipAttachment);
            OptimizeSkin();
        }

        #endregion

        void Init()
        {
            _skeletonAnimation          = GetComponent<SkeletonAnimation>();
            _skeletonDataAsset          = _skeletonAnimation.SkeletonDataAsset;

            _sourceMaterial             = GetComponent<MeshRenderer>().sharedMaterial;

            // A new skin on every Init discards attachments added by earlier Equip calls.
            _equipsSkin                 = new Skin("Skin");

            var skeletonDefaultSkin     = _skeletonAnimation.Skeleton.Data.FindSkin(_defaultSkin);
            if (skeletonDefaultSkin != null)
            {
                _equipsSkin.Append(skeletonDefaultSkin);
            }

            // The skin is assigned before the refresh, so setup pose is taken from the new skin.
            _skeletonAnimation.Skeleton.Skin        = _equipsSkin;

            RefreshSkeletonAttachments();

            _isInited                               = true;
        }

        private void EquipWithAttachment(int slotIndex, string attachmentName, Attachment attachment)
        {
            // Registering the clone under the template attachment name lets the slot's setup-pose
            // attachment resolve to the remapped sprite.
            _equipsSkin.AddAttachment(slotIndex, attachmentName, attachment);
            _skeletonAnimation.Skeleton.SetSkin(_equipsSkin);
            RefreshSkeletonAttachments();
        }

        private void RefreshSkeletonAttachments()
        {
            // Resetting slots to setup pose and then re-applying the current animation state makes
            // the new attachments visible without waiting for the next animation update.
            _skeletonAnimation.Skeleton.SetSlotsToSetupPose();
            _skeletonAnimation.AnimationState.Apply(_skeletonAnimation.Skeleton);
        }

        private Attachment GenerateAttachmentFromEquipAsset(EquipAsset asset, int slotIndex, string templateSkinName, string templateAttachmentName)
        {
            Attachment newAttachment = null;
            CachedAttachments.TryGetValue(asset, out newAttachment);

            // A cached clone is returned directly, so each EquipAsset instance is remapped once.
            if (newAttachment != null)
                return newAttachment;

            // Clones the template attachment from the template skin and remaps it to the sprite
            // using the source material. Meshes and UVs are cloned, so the template is left
            // unchanged; premultiplied alpha follows ApplyPma.
            newAttachment = _skeletonDataAsset
                .GetSkeletonData(true)
                .FindSkin(templateSkinName)
                .GetAttachment(slotIndex, templateAttachmentName)
                .GetRemappedClone(asset.Sprite, _sourceMaterial, premultiplyAlpha: ApplyPma, cloneMeshes: true, cloneMeshUVs: true);

            if (newAttachment == null)
            {
                // A null result is logged with the object, asset, slot and attachment names, and
                // it is still stored in the cache below.
                UnityEngine.Debug.LogFormat(gameObject, "gameobject: {0}, asset: {1}, slot: {2}, attachment: {3}", gameObject.name, _skeletonDataAsset.name, slotIndex, templateAttachmentName);
            }

            CachedAttachments[asset] = newAttachment;
            return newAttachment;
        }

        private void OptimizeSkin()
        {
            // The collected skin is created once and reused; clearing it first drops the contents
            // of the previous repack.
            _collectedSkin = _collectedSkin ?? new Skin("Collected skin");
            _collectedSkin.Clear();
            _collectedSkin.Append(_skeletonAnimation.Skeleton.Data.DefaultSkin);
            _collectedSkin.Append(_equipsSkin);

            // Repacks every attachment into one texture, using the first atlas material as the
            // template, and writes the new material and atlas into the runtime fields.
            Skin repackedSkin = _collectedSkin.GetRepackedSkin("Repacked skin",
                        _skeletonAnimation.SkeletonDataAsset.atlasAssets[0].materials[0],
                        out _runtimeMaterial, out _runtimeAtlas);

            // The collected skin is emptied once the repacked skin exists, so it holds nothing
            // between calls.
            _collectedSkin.Clear();
            _skeletonAnimation.Skeleton.Skin = repackedSkin;
            RefreshSkeletonAttachments();
        }

        #endregion
    }
}
