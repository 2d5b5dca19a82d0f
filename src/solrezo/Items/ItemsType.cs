/*
 * Base for item catalogs that load a ListItemModel from a JSON file and find the entry matching a
 * selected ItemShortModel. A subclass's GetListItemModel loads the list and then calls
 * GetListNameItems, which rebuilds the names, sets curIndex and syncs amount with the selection's
 * CraftItem. A selection set before loading is what lets curIndex be found. GetItemByIndex then
 * overwrites that same selection with another entry's data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using solrezo.DataManager;
using FullSerializer;
using UnityEngine;
using UnityEngine.Serialization;
using File = System.IO.File;
using Object = UnityEngine.Object;


namespace solrezo.Items
{
    public abstract class ItemsType
    {
        public ItemShortModel _itemShortModel;
        public ListItemModel _lisItemModel;
        public int amount;
        public List<string> listNamesItems = new List<string>();
        
        /// <summary>
        /// -1 means no match. GetListNameItems never resets it, so an earlier match survives a
        /// reload that finds none.
        /// </summary>
        public int curIndex = -1;
        public int prevIndex = -1;
        
        public abstract void GetListItemModel();

        public void SetItemShortModel(ItemShortModel item)
        {
            _itemShortModel = item;
        }

        public void GetListNameItems()
        {
            listNamesItems.Clear();
            
            for (int i = 0; i < _lisItemModel.listItemModel.Count; i++)
            {
                listNamesItems.Add(_lisItemModel.listItemModel[i].name);
                if (_itemShortModel != null)
                {
                    if (_itemShortModel.itemID == _lisItemModel.listItemModel[i].itemID)
                    {
                        curIndex = i;
                    }
                }
            }
            

            if (_itemShortModel != null)
            {
                // Needs the selection's CraftItem to be set. Copies its count into amount and
                // writes the selection's name and sprite path back into it.
                amount = _itemShortModel.CraftItem.numbItem;
                
                _itemShortModel.CraftItem.itemName = _itemShortModel.name;
                _itemShortModel.CraftItem.spritePath = _itemShortModel.spritePath;
            }
        }

        /// <summary>
        /// Returns null when the index is out of range. Otherwise it mutates and returns the shared
        /// selection, which must be set.
        /// </summary>
        public ItemShortModel GetItemByIndex(int index)
        {
            if (index >= 0 && index < _lisItemModel.listItemModel.Count)
            {
                _itemShortModel.CopyDataFromItemModel(_lisItemModel.listItemModel[index]);
                return _itemShortModel;
            }

            return null;
        }


        /// <summary>
        /// Returns null when the file is missing. Otherwise it parses the whole text with
        /// FullSerializer and throws if deserialization reports errors or warnings.
        /// </summary>
        protected T LoadJsonFile<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }

            StreamReader reader = new StreamReader(path);
            fsData data = fsJsonParser.Parse(reader.ReadToEnd());
            object deserialized = null;
            fsSerializer serializer = new fsSerializer();
            serializer.TryDeserialize(data, typeof(T), ref deserialized).AssertSuccessWithoutWarnings();

            reader.Close();
            return deserialized as T;
        }

    }
}
