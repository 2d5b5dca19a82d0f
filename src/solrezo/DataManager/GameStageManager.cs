using System.Collections.Generic;
using System.Linq;
using solrezo.model;

namespace solrezo.DataManager
{
    /// <summary>
    /// Singleton over the player's progress per stage (GameStageDBModel, one row per stage of the
    /// level list) and per zone (ZoneDBModel). Stages are kept per zone, keyed by stageID; zones are
    /// keyed by zoneID.
    /// </summary>
    public class GameStageManager
    {
        private static GameStageManager instance;

        private DataService ds;

        public Dictionary<int, GameStageDBModel> listStage1 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage2 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage3 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage4 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage5 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage6 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage7 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage8 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage9 = new Dictionary<int, GameStageDBModel>();
        public Dictionary<int, GameStageDBModel> listStage10 = new Dictionary<int, GameStageDBModel>();

        public Dictionary<int, ZoneDBModel> listZoneID = new Dictionary<int, ZoneDBModel>();

        public int TotalStar
        {
            get { return GetTotalStar(); }
        }

        public static GameStageManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GameStageManager();
                instance.ds = PlayerManager.GetInstance().ds;
                instance.LoadData();
            }
            return instance;
        }

        private void LoadData()
        {
            foreach (GameStageDBModel _stage in this.ds._connection.Table<GameStageDBModel>())
            {
                Dictionary<int, GameStageDBModel> _list = GetListStage(_stage.zoneID);
                if (_list != null)
                {
                    _list[_stage.stageID] = _stage;
                }
            }
            foreach (ZoneDBModel _zone in this.ds._connection.Table<ZoneDBModel>())
            {
                listZoneID[_zone.zoneID] = _zone;
            }
        }

        /// <summary>The stage list of zones 1 to 10, null for any other zone.</summary>
        private Dictionary<int, GameStageDBModel> GetListStage(int zoneId)
        {
            switch (zoneId)
            {
                case 1: return listStage1;
                case 2: return listStage2;
                case 3: return listStage3;
                case 4: return listStage4;
                case 5: return listStage5;
                case 6: return listStage6;
                case 7: return listStage7;
                case 8: return listStage8;
                case 9: return listStage9;
                case 10: return listStage10;
            }
            return null;
        }

        private IEnumerable<GameStageDBModel> AllStages()
        {
            return Enumerable.Range(1, 10).SelectMany(z => GetListStage(z).Values);
        }

        /// <summary>The saved row of a stage, or null when the stage has none (not open).</summary>
        public GameStageDBModel GetGameStage(int zoneId, int stageId)
        {
            Dictionary<int, GameStageDBModel> _list = GetListStage(zoneId);
            GameStageDBModel _stage;
            if (_list != null && _list.TryGetValue(stageId, out _stage))
            {
                return _stage;
            }
            return null;
        }

        /// <summary>Updates the stage's row, or inserts it (getting its new id) when it has none.</summary>
        public void SaveGameStage(GameStageDBModel _stage)
        {
            if (this.ds._connection.Table<GameStageDBModel>().Count(x => x.id == _stage.id) == 1)
            {
                this.ds._connection.Update(_stage);
            }
            else
            {
                this.ds._connection.Insert(_stage);
            }
            Dictionary<int, GameStageDBModel> _list = GetListStage(_stage.zoneID);
            if (_list != null)
            {
                _list[_stage.stageID] = _stage;
            }
        }

        public void SaveZoneDbModel(ZoneDBModel _zone)
        {
            if (this.ds._connection.Table<ZoneDBModel>().Count(x => x.id == _zone.id) == 1)
            {
                this.ds._connection.Update(_zone);
            }
            else
            {
                this.ds._connection.Insert(_zone);
            }
            listZoneID[_zone.zoneID] = _zone;
        }

        /// <summary>Stars earned in one zone: at most 3 a stage, 30 for a zone of 10 stages.</summary>
        public int GetStarOnZone(int zoneId)
        {
            Dictionary<int, GameStageDBModel> _list = GetListStage(zoneId);
            return _list == null ? 0 : _list.Values.Sum(s => s.numbStar);
        }

        public int GetTotalStar()
        {
            return AllStages().Sum(s => s.numbStar);
        }

        /// <summary>The level after (levelId, zoneId) in the level list, or null after the last one.</summary>
        public LevelSaveModel GetNextLevel(int levelId, int zoneId)
        {
            List<LevelSaveModel> _levels = GameDataManager.GetInstance()._listLevelSave.listLevelSaveModel;
            int index = _levels.FindIndex(l => l.id == levelId && l.zoneID == zoneId);
            if (index < 0 || index + 1 >= _levels.Count)
            {
                return null;
            }
            return _levels[index + 1];
        }

        /// <summary>
        /// Clears the stars, modes and daily plays of every stage and the claimed treasures of every
        /// zone, saves them, then drops the singleton so the next GetInstance reloads from the DB.
        /// </summary>
        public void ResetData()
        {
            foreach (GameStageDBModel _stage in AllStages().ToList())
            {
                _stage.numbStar = _stage.dailyPlay = 0;
                _stage.easyMode = _stage.normalMode = _stage.hardMode = 0;
                this.ds._connection.Update(_stage);
            }
            foreach (ZoneDBModel _zone in listZoneID.Values.ToList())
            {
                _zone.treasureClaim = 0;
                this.ds._connection.Update(_zone);
            }
            instance = null;
        }
    }
}
