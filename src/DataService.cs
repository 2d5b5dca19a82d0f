using System.IO;
using SQLite4Unity3d;
using UnityEngine;

/// <summary>
/// Holder of the game's SQLite connection, after the SQLite4Unity3d sample: the database lives in
/// persistentDataPath, and on first run it is built from the schema and seed rows shipped in
/// StreamingAssets (the same name with .sql).
/// </summary>
public class DataService
{
    public SQLiteConnection _connection;

    public DataService(string DatabaseName)
    {
        var dbPath = Path.Combine(Application.persistentDataPath, DatabaseName);
        if (!File.Exists(dbPath))
        {
            var scriptPath = Path.Combine(Application.streamingAssetsPath, Path.ChangeExtension(DatabaseName, ".sql"));
            // Built beside the target and moved in place only when the whole script ran, so a
            // failed first run leaves no half-made database behind.
            var tmpPath = dbPath + ".tmp";
            Directory.CreateDirectory(Application.persistentDataPath);
            File.Delete(tmpPath);
            using (var builder = new SQLiteConnection(tmpPath))
            {
                builder.Execute(File.ReadAllText(scriptPath));
            }
            File.Move(tmpPath, dbPath);
            Debug.Log("Database created from " + scriptPath);
        }
        _connection = new SQLiteConnection(dbPath);
        Debug.Log("Final PATH: " + dbPath);
    }
}
