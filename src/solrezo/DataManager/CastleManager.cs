/*
 * Lazily built singleton that loads the castle definitions from a text asset and, in
 * GetCastleData, joins them with the player's saved castle row. The matching definition gets the
 * saved level and hero slots, and up to four support heroes are looked up among the player's
 * allies and stored in a dictionary keyed by slot. A fixed tutorial set of allies goes into a
 * second dictionary. ResetData saves a default castle and drops the singleton, so the next
 * GetInstance starts again from the asset and the database.
 */
using solrezo.model;
using System.Collections.Generic;
using solrezo.Character;

namespace solrezo.DataManager
{
    public class CastleManager
    {
        private static CastleManager instance;

        public CastleDBModel curCastleDBModel;

        public CastleModel curCastleModel;

        private DataService ds;
        /// <summary>
        /// Keys 1 to 4 stand for leftHero1, rightHero1, leftHero2 and rightHero2, in that order,
        /// and only filled slots get a key.
        /// </summary>
        Dictionary<int, CharacterModel> listSupportHero = new Dictionary<int, CharacterModel>();
        Dictionary<int, CharacterModel> listSupportHeroTutorial = new Dictionary<int, CharacterModel>();
        public Dictionary<int, CharacterModel> GetListSupportHero()
        {
            return listSupportHero;
        }

        public Dictionary<int, CharacterModel> GetListSupportHeroTutorial()
        {
            return listSupportHeroTutorial;
        }

        private ListCastle listCastle { get; set; }

        public ListCastle GetlistCastle()
        {
            return this.listCastle;
        }

        public static CastleManager GetInstance()
        {
            if (instance == null)
            {
                instance = new CastleManager();
                var _parser = new FullSerializer.fsSerializer();
                instance.listCastle = FileUtils.LoadJsonFileWithtextAsset<ListCastle>(_parser, GameTextAssets.GetInstance().GetGameCastle());
                instance.ds = PlayerManager.GetInstance().ds;
            }
            return instance;
        }

        public void GetCastleData()
        {
            // The body runs once per instance, since the row stays set afterwards; a new instance
            // after ResetData runs it again.
            if (this.curCastleDBModel == null)
            {
                this.ds = PlayerManager.GetInstance().ds;
                // Walks every row and keeps the last one, so the table's final row becomes the
                // active castle.
                foreach (CastleDBModel _item in this.ds._connection.Table<CastleDBModel>())
                {
                    this.curCastleDBModel = _item;
                }

                // Picks the first definition whose castleId equals the saved row's id; the saved
                // level and heroes string are then copied onto it.
                for (int i = 0; i < this.listCastle.listCastle.Count; i++)
                {
                    if (curCastleDBModel.id == this.listCastle.listCastle[i].castleId)
                    {
                        this.curCastleModel = this.listCastle.listCastle[i];
                        break;
                    }
                }
                this.curCastleModel.level = curCastleDBModel.level;
                this.curCastleModel.slotCastle = curCastleDBModel.heroes;

                // Maps slot to hero id, and a zero id leaves its slot out. Example: leftHero1 = 12
                // and rightHero2 = 5 give {1: 12, 4: 5}, so only slots 1 and 4 are resolved below.
                Dictionary<int, int> listhero = new Dictionary<int, int>();
                PlayerDataModel _playerData =  GameDataManager.GetInstance().playerData._playerdata;
                if (curCastleDBModel.leftHero1 > 0)
                    listhero[1] = curCastleDBModel.leftHero1;
                if (curCastleDBModel.rightHero1 > 0)
                    listhero[2] = curCastleDBModel.rightHero1;
                if (curCastleDBModel.leftHero2 > 0)
                    listhero[3] = curCastleDBModel.leftHero2;
                if (curCastleDBModel.rightHero2 > 0)
                    listhero[4] = curCastleDBModel.rightHero2;
                    // The tutorial set is filled on every run with the same four ally ids from the
                    // game-wide lookup, whatever the saved castle holds.
                    listSupportHeroTutorial[1] = GameDataManager.GetInstance().GetAlliesHeroWithID(9);
                    listSupportHeroTutorial[2] = GameDataManager.GetInstance().GetAlliesHeroWithID(6);
                    listSupportHeroTutorial[3] = GameDataManager.GetInstance().GetAlliesHeroWithID(7);
                    listSupportHeroTutorial[4] = GameDataManager.GetInstance().GetAlliesHeroWithID(8);
                if (listhero.ContainsKey(1))
                {
                    // Looks the hero up among the player's own allies and flags it as equipped
                    // before storing it in its slot.
                    CharacterModel charLeft1 = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listhero[1]);
                    charLeft1.equip = true;
                    listSupportHero[1] = charLeft1;
                }

                if (listhero.ContainsKey(2))
                {
                    CharacterModel charRight1 = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listhero[2]);
                    charRight1.equip = true;
                    listSupportHero[2] = charRight1;
                }

                if (listhero.ContainsKey(3))
                {
                    CharacterModel charLeft2 = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listhero[3]);
                    charLeft2.equip = true;
                    listSupportHero[3] = charLeft2;
                }

                if (listhero.ContainsKey(4))
                {
                    CharacterModel charRight2 = GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(listhero[4]);
                    charRight2.equip = true;
                    listSupportHero[4] = charRight2;
                }
            }
        }
        public void UpdateCastle(CastleDBModel _Castle)
        {
            // Skipped when no connection was set. Only an existing row is updated.
            if (this.ds != null)
            {
                this.ds._connection.Update(_Castle);
            }
        }

        public void ResetData()
        {
            this.curCastleDBModel.level = 1;
            this.curCastleDBModel.heroes = "";
            // All four slot ids are set to zero in one chained assignment.
            this.curCastleDBModel.rightHero1 = this.curCastleDBModel.leftHero2 = this.curCastleDBModel.rightHero2 = this.curCastleDBModel.leftHero1 = 0;
            // Only the regular support list is cleared; the tutorial list is left as it is.
            listSupportHero.Clear();
            this.UpdateCastle(this.curCastleDBModel);
            // Dropping the singleton makes the next GetInstance reload the definitions, and its
            // GetCastleData runs again from scratch.
            instance = null;
        }

    }
}
