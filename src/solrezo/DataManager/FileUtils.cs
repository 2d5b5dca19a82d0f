using FullSerializer;
using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// JSON loaders over FullSerializer, in the pattern of ItemsType.LoadJsonFile.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Returns null when there is no asset; a parse or deserialize error throws.
        /// </summary>
        public static T LoadJsonFileWithtextAsset<T>(fsSerializer serializer, TextAsset textAsset)
        {
            if (textAsset == null)
            {
                return default(T);
            }
            fsData data = fsJsonParser.Parse(textAsset.text);
            object deserialized = null;
            serializer.TryDeserialize(data, typeof(T), ref deserialized).AssertSuccessWithoutWarnings();
            return (T)deserialized;
        }

        /// <summary>
        /// Loads a JSON TextAsset from Resources by name, without extension.
        /// </summary>
        public static T LoadJsonFile<T>(fsSerializer serializer, string resourceName)
        {
            return LoadJsonFileWithtextAsset<T>(serializer, Resources.Load<TextAsset>(resourceName));
        }

        /// <summary>
        /// The level files are encoded in the game. No decoder ships here, so this loads like
        /// LoadJsonFile and gives null when the file is absent.
        /// </summary>
        public static T LoadTextEncodeFile<T>(fsSerializer serializer, string path)
        {
            return LoadJsonFile<T>(serializer, path);
        }
    }
}
