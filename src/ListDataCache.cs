/*
 * Defines the serializable record of pending cache entries, one per type and key, each holding the
 * type name, the key and a sub path, kept in a dictionary that supports add-or-replace and
 * removal.
 */
using System;
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using BrileDex.Game;
using UnityEngine;
using Color = UnityEngine.Color;

[SerializeField]
public class DataCacheModel
{
    public string type;
    public string key;
    public List<string> subPath;

    public DataCacheModel(string _type, List<string> _subPath, string _key)
    {
        type = _type;
        key = _key;
        subPath = _subPath;
    }
}
[SerializeField]
public class ListDataCache
{
    public   Dictionary<string,DataCacheModel>  ListDataCaches = new Dictionary<string, DataCacheModel>();

    public void AddCache(Type type,List<string> subPath, string key)
    {
        // Joins the type's full name and the key, e.g. type MyGame.Item with key 7 gives
        // MyGame.Item7, so repeated adds replace the same entry.
        string keyTemp = type + key;
        SMDebug.Log("AddCache :"+keyTemp, Color.cyan);
        if (ListDataCaches.ContainsKey(keyTemp))
        {
            ListDataCaches[keyTemp] = new DataCacheModel(type.ToString(), subPath, key);
        }
        else
        {

            ListDataCaches.Add(keyTemp, new DataCacheModel(type.ToString(), subPath, key));
        }
       
    }
    public bool  RemoveCache(string keyvl)
    {
        SMDebug.Log("RemoveCache 1 :"+keyvl, Color.blue);
        // Returns false for unknown keys, so callers can skip saving.
        if (ListDataCaches.ContainsKey(keyvl))
        {
            SMDebug.Log("RemoveCache :"+keyvl, Color.cyan);
            ListDataCaches.Remove(keyvl);
            return true;
        }
        else
        {
            return false;
        }
    }
}
