/*
 * Serves the sprite and skeleton arrays the menus index, and fills any gap with generated
 * placeholders. Awake makes the first instance the persistent singleton and destroys any later
 * copy. Each array getter works out the length it needs from game data: the GameItemsType or
 * TreasureType member count, the highest castle level, or the highest charID. A list shorter than
 * that is replaced whole with 1x1 blank sprites. The getters that size by charID or castle level
 * call GameDataManager or CastleManager, so those must be able to load when the getter runs.
 */
using System;
using solrezo.Character;
using solrezo.Items;
using solrezo.model;
using Spine.Unity;
using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Art for the out-of-battle UI, held on the prefab that the Splash scene instantiates: rarity
    /// frames, loot-box, castle and hero pictures, hero skeletons and the enemy prefabs. A list left
    /// empty on the prefab is filled with blank sprites, one for each index its callers use.
    /// </summary>
    public class GamePrefabsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake of the first instance, including the holder that GetInstance creates,
        /// because AddComponent runs Awake at once.
        /// </summary>
        private static GamePrefabsManager instance;

        [SerializeField] private Sprite[] listImgRareBg;
        [SerializeField] private Sprite[] listImgRareBoder;
        [SerializeField] private Sprite[] listImgLootBoxes;
        [SerializeField] private Sprite[] listImgCastle;
        [SerializeField] private Sprite[] listImgMainHero;
        [SerializeField] private Sprite[] listImgSupport;
        [SerializeField] private SkeletonDataAsset[] listMainDataAssets;
        [SerializeField] private SkeletonDataAsset[] listHeroSupportDataAssets;
        [SerializeField] private string[] _idleAlliesAnim;

        // Enemies spawn from enemyPrefabs[enemyID - 1].
        public GameObject[] enemyPrefabs = new GameObject[0];
        // Sell price of an item outside the black market, by (int)GameItemsType.
        public int[] itemSellMoney = new int[4];
        public GameObject leveUpPrefab;

        /// <summary>
        /// The instance the Splash prefab made. Called earlier, it makes a bare holder that lives
        /// across scenes, like MainController.GetInstance.
        /// </summary>
        public static GamePrefabsManager GetInstance()
        {
            if (instance == null)
            {
                GameObject gameObj = new GameObject("GamePrefabsManager");
                instance = gameObj.AddComponent<GamePrefabsManager>();
            }
            return instance;
        }

        private void Awake()
        {
            // If GetInstance made the bare holder first, the Splash prefab's copy is the one
            // destroyed, so its assigned art is never used.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        // Spine animation names of the allies, by charID - 1.
        public string[] idleAlliesAnim
        {
            get
            {
                // Built once and then reused. Example: ally charIDs 1, 2 and 5 give five entries,
                // all "idle", and slots 3 and 4 belong to no ally.
                if (_idleAlliesAnim == null || _idleAlliesAnim.Length == 0)
                {
                    _idleAlliesAnim = new string[CountById(GameDataManager.GetInstance().GetlistSupportCharacter())];
                    for (int i = 0; i < _idleAlliesAnim.Length; i++)
                    {
                        _idleAlliesAnim[i] = "idle";
                    }
                }
                return _idleAlliesAnim;
            }
        }

        public Sprite[] GetListImgRareBg() { return Blanks(ref listImgRareBg, Enum.GetValues(typeof(GameItemsType)).Length, "rareBg"); }
        public Sprite[] GetListImgRareBoder() { return Blanks(ref listImgRareBoder, Enum.GetValues(typeof(GameItemsType)).Length, "rareBorder"); }
        public Sprite[] GetlistImgLootBoxes() { return Blanks(ref listImgLootBoxes, Enum.GetValues(typeof(TreaSureModel.TreasureType)).Length, "lootBox"); }

        // By castle level - 1.
        public Sprite[] GetlistImgCastle()
        {
            // The level count is the largest of each castle's level and its listLevelUp count.
            // Example: one castle at level 3 with 5 level-up entries needs 5 sprites.
            int levels = 0;
            foreach (CastleModel castle in CastleManager.GetInstance().GetlistCastle().listCastle)
            {
                levels = Math.Max(levels, Math.Max(castle.level, castle.listLevelUp.Count));
            }
            return Blanks(ref listImgCastle, levels, "castle");
        }

        // By charID - 1.
        public Sprite[] GetListImgMainHero() { return Blanks(ref listImgMainHero, CountById(GameDataManager.GetInstance().GetListMainCharacter()), "mainHero"); }
        public Sprite[] GetListImgSupport() { return Blanks(ref listImgSupport, CountById(GameDataManager.GetInstance().GetlistSupportCharacter()), "ally"); }

        public SkeletonDataAsset[] GetListMainDataAssets() { return Skeletons(ref listMainDataAssets, GameDataManager.GetInstance().GetListMainCharacter(), "mainHero"); }
        public SkeletonDataAsset[] GetListHeroSupportDataAssets() { return Skeletons(ref listHeroSupportDataAssets, GameDataManager.GetInstance().GetlistSupportCharacter(), "ally"); }

        public Sprite GetItemSprite(ItemModel item) { return Blank("item" + item.itemID); }
        public Sprite GetItemRecipeSprite(ItemModel item) { return Blank("recipe" + item.itemID); }
        public Sprite GetImageRecipe(CraftModel recipe) { return Blank("recipe" + recipe.craftId); }
        /// <summary>
        /// Concatenating with "" turns the bonusItemTypes value into text before the id is
        /// appended.
        /// </summary>
        public Sprite GetBonusItemSprite(BonusItems item) { return Blank(item.bonusItemTypes + "" + item.itemID); }
        public Sprite GetWeaponDefault(CharacterModel hero) { return Blank("weapon" + hero.charID); }

        /// <summary>
        /// Returns the highest charID, not the number of heroes, so arrays can be indexed by charID
        /// - 1 even when ids have gaps. An empty list gives 0.
        /// </summary>
        private static int CountById(ListCharacter list)
        {
            int count = 0;
            foreach (CharacterModel hero in list.listCharacters)
            {
                count = Math.Max(count, hero.charID);
            }
            return count;
        }

        private static Sprite Blank(string name)
        {
            // Every call makes a new texture and sprite, with no caching, so the per-item getters
            // return a fresh object each time.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        private static Sprite[] Blanks(ref Sprite[] list, int count, string name)
        {
            // A long-enough list is returned untouched. A shorter one is thrown away, assigned
            // sprites included, not padded. Example: 3 castle sprites when 5 are needed become
            // castle1 to castle5 blanks.
            if (list == null || list.Length < count)
            {
                list = new Sprite[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = Blank(name + (i + 1));
                }
            }
            return list;
        }

        /// <summary>
        /// Same replacement rule as Blanks, with empty skeleton assets named mainHero1, ally1 and
        /// so on.
        /// </summary>
        private static SkeletonDataAsset[] Skeletons(ref SkeletonDataAsset[] list, ListCharacter heroes, string name)
        {
            int count = CountById(heroes);
            if (list == null || list.Length < count)
            {
                list = new SkeletonDataAsset[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = new SkeletonDataAsset { name = name + (i + 1) };
                }
            }
            return list;
        }
    }
}
