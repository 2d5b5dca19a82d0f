/*
 * Loads the game through the test world and checks its data through the managers' singletons. The
 * data lists must load non-empty, and a new player must start with the config's coins, diamonds
 * and energy on hero 1 in zone 1. A level file that loads as null must still be cached, claimed
 * items must stack or copy by kind, and craft recipes must be found by their id.
 */
using solrezo.DataManager;
using solrezo.model;
using Xunit;

namespace Game.Tests
{
    /// <summary>The static game data and the managers that read it.</summary>
    public class DataTests
    {
        [Fact]
        public void StartLoadsTheDataFilesAndSeedsANewPlayerFromTheConfig()
        {
            var game = TestWorld.LoadGame();

            Assert.NotEmpty(game.GetListMainCharacter().listCharacters);
            Assert.NotEmpty(game.GetlistSupportCharacter().listCharacters);
            Assert.All(game.GetlistSupportCharacter().listCharacters, ally => Assert.True(ally.isSupport));
            Assert.NotEmpty(game.GetlisItemWeaponModel().listItemModel);
            Assert.NotEmpty(game.GetlisItemMaterialModel().listItemModel);
            Assert.All(game.GetlistEnemy().listEnemy, enemy => Assert.Equal(enemy.blood, enemy.trueBlood));
            Assert.NotEmpty(game.GetListQuestModel().listQuestModel);
            Assert.NotEmpty(game.GetListDailyQuestModel().listQuestModel);

            var player = game.playerData._playerdata;
            Assert.Equal(game.gameConfig.initialCoins, player.money);
            Assert.Equal(game.gameConfig.initialDiamond, player.diamond);
            Assert.Equal(game.gameConfig.initialEnergy, player.stamina);
            Assert.Equal(1, player.mainHero);
            Assert.Equal(1, player.zoneID);
        }

        [Fact]
        public void HiddenLevelFileLoadsAsNullAndIsCached()
        {
            TestWorld.Start();
            var level = new LevelSaveModel { levelJsonPath = "Level_1_1.json", zoneID = 1, id = 1 };

            // GetLevel gives null for this file, yet its path is still a key of dictAllLevel, so
            // the null result is kept under that path.
            Assert.Null(MapManager.GetInstance().GetLevel(level));
            Assert.True(MapManager.GetInstance().dictAllLevel.ContainsKey("Level_1_1.json"));
        }

        [Fact]
        public void ClaimedMaterialStacksAndClaimedEquipmentAddsACopy()
        {
            var game = TestWorld.LoadGame();
            var material = game.GetlisItemMaterialModel().listItemModel[0];
            var weapon = game.GetlisItemWeaponModel().listItemModel[0];

            // Materials stack on one entry: a claim of 3 and then a claim of 2 leave numb at 5.
            GameItemManager.GetInstance().ClaimItem(new BonusMaterial { materialId = material.itemID, numbMaterial = 3 });
            GameItemManager.GetInstance().ClaimItem(new BonusMaterial { materialId = material.itemID, numbMaterial = 2 });
            int weaponsBefore = game.playerData.listItemWeapontModel.listItemModel.Count;
            // Equipment does not stack. Each claim adds one entry, even the claim with
            // numbMaterial 5, so the weapon list grows by exactly 2.
            GameItemManager.GetInstance().ClaimItem(new BonusMaterial { materialId = weapon.itemID, numbMaterial = 1 });
            GameItemManager.GetInstance().ClaimItem(new BonusMaterial { materialId = weapon.itemID, numbMaterial = 5 });

            Assert.Equal(5, game.playerData.GetItemModelWithID(material.itemID).numb);
            Assert.Equal(weaponsBefore + 2, game.playerData.listItemWeapontModel.listItemModel.Count);
        }

        [Fact]
        public void CraftRecipesAreFoundByTheirIdRange()
        {
            TestWorld.LoadGame();
            var crafts = CraftManager.GetInstance();

            // Armor and material recipes must each come back as the very same object from
            // GetCraftModelByID, so one lookup serves the ids of both lists.
            foreach (var recipe in crafts.GetListCraftArmor())
                Assert.Same(recipe, crafts.GetCraftModelByID(recipe.craftId));
            foreach (var recipe in crafts.GetListCraftMaterial())
                Assert.Same(recipe, crafts.GetCraftModelByID(recipe.craftId));
            // No recipe has id 1001, so the lookup finds nothing.
            Assert.Null(crafts.GetCraftModelByID(1001));
        }
    }
}
