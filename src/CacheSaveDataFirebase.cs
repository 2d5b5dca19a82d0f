/*
 * Keeps an encrypted, persistent record of pending data entries and provides calls to add, remove
 * and process them. Awake configures the save settings, then loads the record from disk or starts
 * an empty one. Each add, and each removal that finds its entry, rewrites the whole file
 * asynchronously, while currentState and stateHistory track the Saving and Idle states.
 * PushToServelTask walks a snapshot of the entries and looks up each entry's row through the
 * connection of the data service fetched in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BayatGames.SaveGamePro;
using BayatGames.SaveGamePro.IO;
using BayatGames.SaveGamePro.Serialization.Formatters.Binary;
using BrileDex.Game;
using Firebase.Database;
using UnityEngine;
using Color = UnityEngine.Color;

public class CacheSaveDataFirebase : SingletonClass<CacheSaveDataFirebase>
{
    /// <summary>
    /// Relative path of the encrypted cache file, used by the existence check, the load and every
    /// save.
    /// </summary>
    public const string SAVED_CACHE_DATA = "GameData/cachefb2.dat";
    protected SaveGameSettings saveSettings;
    public DataManagerState currentState;
    
    /// <summary>
    /// Gets an entry appended on every state change, starting with the Idle added in Awake.
    /// </summary>
    public List<DataManagerState> stateHistory = new List<DataManagerState>();
    private ListDataCache listDataCache;
    
    public enum DataManagerState
    {
        None,
        Loading,
        Saving,
        Idle
    }
    private void Start()
    {
        // The data service is used only by PushToServelTask, for its database connection.
        dataService = solrezo.DataManager.PlayerManager.GetInstance().ds;
    }

    private void Awake()
    {
        
        // Settings must be in place before the load below, because Load reads the file with the
        // same encryption and formatter that saves use.
        SetGameSaverSettings();
        currentState = DataManagerState.Idle;
                    
        stateHistory.Add(DataManagerState.Idle);
        if (SaveGame.Exists(SAVED_CACHE_DATA))
        {
            listDataCache = SaveGame.Load(SAVED_CACHE_DATA, new ListDataCache(), saveSettings);
        }
        else
        {
            listDataCache = new ListDataCache();
        }
    }

    

    private DataService dataService;

    public void PushToServel()
    {
        StartCoroutine(PushToServelTask());
    }
    public IEnumerator PushToServelTask()
    {
        if (solrezo.MPHelper.checkInternetAvail())
        {
            SMDebug.Log("listDataCache :" + listDataCache.ListDataCaches.Count, Color.cyan);
            // Iterates a copy, so adds or removals made while the coroutine is suspended at a
            // yield do not break the enumeration.
            Dictionary<string, DataCacheModel> tempCache = new Dictionary<string, DataCacheModel>(listDataCache.ListDataCaches);
            foreach (DataCacheModel itemCache in tempCache.Values)
            {

                // The stored type string comes from Type.ToString, so it holds the full type name
                // without an assembly name.
                Type typeTemp =  Type.GetType(itemCache.type);
                SMDebug.Log("typeTemp : "+typeTemp);
                var tableMapping = dataService._connection.GetMapping(typeTemp);
                if (tableMapping != null)
                {
                    // Builds a select on the mapped table's primary key; the cached key is bound
                    // to the placeholder rather than inserted into the text.
                    var query = string.Format("select * from \"{0}\" where \"{1}\" = ?", tableMapping.TableName,  tableMapping.PK.Name);
                
                    var itemsDBModel = dataService._connection.Query(tableMapping, query, itemCache.key);
                    SMDebug.Log("itemsDBModel : "+itemsDBModel.Count);
                    // Yields once per mapped entry, so the lookups are spread across frames.
                    yield return true;
                }
            }
        }

        
    }
    /// <summary>
    /// Keys the entry by the runtime type of data rather than T, so data must not be null; every
    /// call rewrites the whole cache file.
    /// </summary>
    public void SaveItemCache<T>(T data, List<string> subPath,string key)
    { 
        listDataCache.AddCache(data.GetType(),subPath,key);
        SaveBasicUserData();
    }
    
    /// <summary>
    /// Expects the combined key that ListDataCache builds, the type's full name followed by the
    /// key; the file is rewritten only when an entry was actually removed.
    /// </summary>
    public void RemoveCache(string keyvl)
    {
        if (listDataCache.RemoveCache(keyvl))
        {
            SaveBasicUserData();
        }
       
    }
    private void SetGameSaverSettings()
    {
        // These settings also become the library default, so other SaveGame calls without explicit
        // settings use encryption, file storage and the binary formatter.
        saveSettings = SaveGame.DefaultSettings;
        saveSettings.Encrypt = true;
        saveSettings.EncryptionPassword = "SAVE_ENCRYPTION_PASSWORD";
        saveSettings.Storage = new SaveGameFileStorage();
        saveSettings.Formatter = new BinaryFormatter();
        SaveGame.DefaultSettings = saveSettings;
    }
    public void SaveBasicUserData()
    {
        currentState = DataManagerState.Saving;
        stateHistory.Add(DataManagerState.Saving);
        // Returns at once; the continuation runs when the write ends and sets the state back to
        // Idle whether the task was cancelled, faulted or completed.
        SaveGame.SaveAsync<ListDataCache>(SAVED_CACHE_DATA,listDataCache , saveSettings).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                 SMDebug.Log("Save Task - Cancelled");
                currentState = DataManagerState.Idle;
                stateHistory.Add(DataManagerState.Idle);
            }
            else if (task.IsFaulted)
            {
                SMDebug.Log("Save Task - Faulted",Color.blue);
                 SMDebug.Log(task.Exception.Message);
                currentState = DataManagerState.Idle;
                stateHistory.Add(DataManagerState.Idle);
            }
            else
            {
                SMDebug.Log("Saved",Color.blue);
                currentState = DataManagerState.Idle;
                stateHistory.Add(DataManagerState.Idle);
            }
        });
    }
}
