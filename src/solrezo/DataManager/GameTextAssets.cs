/*
 * Gives other code the bundled JSON TextAssets for config, characters, allies, items, enemies,
 * levels, quests, castle and crafting recipes. Each getter returns the asset assigned in the
 * inspector, or loads it from Resources under a fixed path and keeps it in the field. The static
 * instance is simply the last one whose Awake ran, and GetInstance returns null before any has.
 * Unlike GamePrefabsManager it neither creates a holder nor survives scene loads by itself.
 */
using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Holder of the bundled JSON TextAssets. A field left empty is loaded from Resources by its
    /// fixed name on first use.
    /// </summary>
    public class GameTextAssets : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by every Awake, so with two copies the newest one wins.
        /// </summary>
        private static GameTextAssets instance;

        [SerializeField] private TextAsset gameConfig;
        [SerializeField] private TextAsset gameCharacters;
        [SerializeField] private TextAsset gameAllies;
        [SerializeField] private TextAsset gameItemsWeapon;
        [SerializeField] private TextAsset gameItemsArmor;
        [SerializeField] private TextAsset gameItemsArtifact;
        [SerializeField] private TextAsset gameItemsMaterial;
        [SerializeField] private TextAsset gameEnemies;
        [SerializeField] private TextAsset listAllLevel;
        [SerializeField] private TextAsset listCompleteQuest;
        [SerializeField] private TextAsset listDailyQuest;
        [SerializeField] private TextAsset gameCastle;
        [SerializeField] private TextAsset craftWeaponRecipe;
        [SerializeField] private TextAsset craftArmorRecipe;
        [SerializeField] private TextAsset craftArtifactRecipe;
        [SerializeField] private TextAsset craftMaterialRecipe;

        /// <summary>
        /// The live instance set in Awake, or null before one exists.
        /// </summary>
        public static GameTextAssets GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// If Resources.Load finds nothing, the field stays null and the next call tries again.
        /// FileUtils.LoadJsonFileWithtextAsset treats a null asset as absent and returns default.
        /// </summary>
        private static TextAsset Get(ref TextAsset field, string resourceName)
        {
            if (field == null)
            {
                field = Resources.Load<TextAsset>(resourceName);
            }
            return field;
        }

        /// <summary>
        /// Paths are relative to a Resources folder and have no extension; the four item lists sit
        /// under Items/ and the rest under Data/.
        /// </summary>
        public TextAsset GetGameConfig() { return Get(ref gameConfig, "Data/GameConfig"); }
        public TextAsset GetGameCharacters() { return Get(ref gameCharacters, "Data/GameCharacters"); }
        public TextAsset GetGameAllies() { return Get(ref gameAllies, "Data/GameAllies"); }
        public TextAsset GetGameItemsWeapon() { return Get(ref gameItemsWeapon, "Items/GameItemsWeapon"); }
        public TextAsset GetGameItemsArmor() { return Get(ref gameItemsArmor, "Items/GameItemsArmor"); }
        public TextAsset GetGameItemsArtifact() { return Get(ref gameItemsArtifact, "Items/GameItemsArtifact"); }
        public TextAsset GetGameItemsMaterial() { return Get(ref gameItemsMaterial, "Items/GameItemsMaterial"); }
        public TextAsset GetgameEnemies() { return Get(ref gameEnemies, "Data/GameEnemies"); }
        public TextAsset GetListAllLevel() { return Get(ref listAllLevel, "Data/ListAllLevel"); }
        public TextAsset GetListCompleteQuest() { return Get(ref listCompleteQuest, "Data/ListCompleteQuest"); }
        public TextAsset GetListDailyQuest() { return Get(ref listDailyQuest, "Data/ListDailyQuest"); }
        public TextAsset GetGameCastle() { return Get(ref gameCastle, "Data/GameCastle"); }
        public TextAsset GetGame_craft_weapon_recipe() { return Get(ref craftWeaponRecipe, "Data/game_craft_weapon_recipe"); }
        public TextAsset GetGame_craft_armor_recipe() { return Get(ref craftArmorRecipe, "Data/game_craft_armor_recipe"); }
        public TextAsset GetGame_craft_artifact_recipe() { return Get(ref craftArtifactRecipe, "Data/game_craft_artifact_recipe"); }
        public TextAsset GetGame_craft_material_recipe() { return Get(ref craftMaterialRecipe, "Data/game_craft_material_recipe"); }
    }
}
