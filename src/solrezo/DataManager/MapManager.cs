/*
 * Loads level models from encoded text files under "Level/" and caches them in one shared
 * instance, keyed by each save's JSON path, so repeated requests skip the load.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using Spine.Unity.Examples;
using UnityEngine;

namespace solrezo.DataManager
{
    public class MapManager
    {
        private static MapManager _instance = null;

        /// <summary>
        /// Creates the instance on first call; later calls return that same object.
        /// </summary>
        public static MapManager GetInstance()
        {
            if(_instance == null)
                _instance = new MapManager();
            
            return _instance;
        }

        public Dictionary<string, model.LevelModel> dictAllLevel = new Dictionary<string, model.LevelModel>();
        public model.LevelModel GetLevel(model.LevelSaveModel _level)
        {
            if (dictAllLevel.ContainsKey(_level.levelJsonPath))
            {
                return dictAllLevel[    _level.levelJsonPath];
            }
            fsSerializer _serializer = new fsSerializer();
            var _levelJsonPath = _level.levelJsonPath;
            // For example, "a/b.json" is loaded from "Level/a/b", but it is still cached under
            // "a/b.json".
            _levelJsonPath = _levelJsonPath.Replace(".json", "");
            var _levelModel = FileUtils.LoadTextEncodeFile<model.LevelModel>(_serializer, "Level/" + _levelJsonPath);
            
            dictAllLevel[_level.levelJsonPath] = _levelModel;
            return _levelModel;

        }
    }
    
    
}
