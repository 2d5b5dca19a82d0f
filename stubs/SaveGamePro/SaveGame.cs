// Stand-in for BayatGames Save Game Pro (core): SaveGame, settings, file storage, encryption; the formatter is in Serialization.cs.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BayatGames.SaveGamePro.IO;
using BayatGames.SaveGamePro.Serialization;
using BayatGames.SaveGamePro.Serialization.Formatters.Binary;
using UnityEngine;

namespace BayatGames.SaveGamePro
{
    public struct SaveGameSettings
    {
        private ISaveGameFormatter formatter;
        private SaveGameStorage storage;

        /// <summary>Unset means the BinaryFormatter.</summary>
        public ISaveGameFormatter Formatter
        {
            get { return formatter ?? new BinaryFormatter(); }
            set { formatter = value; }
        }

        /// <summary>Unset means files under Application.persistentDataPath.</summary>
        public SaveGameStorage Storage
        {
            get { return storage ?? new SaveGameFileStorage(); }
            set { storage = value; }
        }

        public bool Encrypt { get; set; }
        public string EncryptionPassword { get; set; }
    }

    public static class SaveGame
    {
        public static SaveGameSettings DefaultSettings { get; set; }

        public static void Save<T>(string identifier, T value)
        {
            SaveGameSettings settings = DefaultSettings;
            settings.Storage.Write(identifier, Encode(value, settings));
        }

        /// <summary>The value is serialized at the call; the file is written on a worker thread.</summary>
        public static Task SaveAsync<T>(string identifier, T value, SaveGameSettings settings)
        {
            byte[] data;
            try
            {
                data = Encode(value, settings);
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
            return Task.Run(() => settings.Storage.Write(identifier, data));
        }

        public static T Load<T>(string identifier) { return Load(identifier, default(T), DefaultSettings); }

        /// <summary>defaultValue when nothing is saved under identifier.</summary>
        public static T Load<T>(string identifier, T defaultValue, SaveGameSettings settings)
        {
            if (!settings.Storage.Exists(identifier))
            {
                return defaultValue;
            }
            using (MemoryStream stream = new MemoryStream(Decode(settings.Storage.Read(identifier), settings)))
            {
                object value = settings.Formatter.Deserialize(stream, typeof(T), settings);
                return value == null ? defaultValue : (T)value;
            }
        }

        /// <summary>Fills value in place; nothing happens when nothing is saved.</summary>
        public static void LoadInto<T>(string identifier, T value)
        {
            SaveGameSettings settings = DefaultSettings;
            if (!settings.Storage.Exists(identifier))
            {
                return;
            }
            using (MemoryStream stream = new MemoryStream(Decode(settings.Storage.Read(identifier), settings)))
            {
                settings.Formatter.DeserializeInto(stream, value, settings);
            }
        }

        public static bool Exists(string identifier) { return DefaultSettings.Storage.Exists(identifier); }

        private static byte[] Encode(object value, SaveGameSettings settings)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                settings.Formatter.Serialize(stream, value, settings);
                return settings.Encrypt ? Crypt(stream.ToArray(), settings.EncryptionPassword, false) : stream.ToArray();
            }
        }

        private static byte[] Decode(byte[] data, SaveGameSettings settings)
        {
            return settings.Encrypt ? Crypt(data, settings.EncryptionPassword, true) : data;
        }

        /// <summary>AES with a key derived from the password; the file starts with the salt and IV (16 bytes each).</summary>
        private static byte[] Crypt(byte[] data, string password, bool decrypt)
        {
            byte[] salt = decrypt ? data[..16] : RandomNumberGenerator.GetBytes(16);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 32);
                if (decrypt)
                {
                    return aes.DecryptCbc(data[32..], data[16..32]);
                }
                return salt.Concat(aes.IV).Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
            }
        }
    }
}

namespace BayatGames.SaveGamePro.IO
{
    public abstract class SaveGameStorage
    {
        internal abstract bool Exists(string identifier);
        internal abstract byte[] Read(string identifier);
        internal abstract void Write(string identifier, byte[] data);
    }

    /// <summary>One file per identifier under Application.persistentDataPath.</summary>
    public class SaveGameFileStorage : SaveGameStorage
    {
        private static readonly object writing = new object();
        private static string PathOf(string identifier) { return Path.Combine(Application.persistentDataPath, identifier); }
        internal override bool Exists(string identifier) { return File.Exists(PathOf(identifier)); }

        internal override byte[] Read(string identifier)
        {
            lock (writing)
            {
                return File.ReadAllBytes(PathOf(identifier));
            }
        }

        internal override void Write(string identifier, byte[] data)
        {
            string path = PathOf(identifier);
            lock (writing)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
            }
        }
    }
}
