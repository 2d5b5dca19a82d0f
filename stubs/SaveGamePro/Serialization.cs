// Stand-in for BayatGames Save Game Pro (serialization, cloud base, extensions): values go through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BayatGames.SaveGamePro.Serialization
{
    public interface ISaveGameFormatter
    {
        void Serialize(Stream output, object value, SaveGameSettings settings);
        object Deserialize(Stream input, Type type, SaveGameSettings settings);
        void DeserializeInto(Stream input, object value, SaveGameSettings settings);
    }

    /// <summary>Unity's rule: public fields and [SerializeField] fields, no properties, no readonly fields.</summary>
    internal sealed class FieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity's serializer also skips fields whose type it cannot serialize, such as
                    // dictionaries or classes without [Serializable]; this check does not, so
                    // Json.NET writes such fields here as well.
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly)
                    {
                        members.Add(field);
                    }
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    /// <summary>A Transform keeps its name and local position, rotation and scale; a Texture2D its size (there are no pixels).</summary>
    internal sealed class UnityObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(Transform) || typeof(Texture2D).IsAssignableFrom(objectType); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject data = new JObject();
            Transform transform = value as Transform;
            if (transform != null)
            {
                data["name"] = transform.name;
                data["localPosition"] = JToken.FromObject(transform.localPosition, serializer);
                data["localRotation"] = JToken.FromObject(transform.localRotation, serializer);
                data["localScale"] = JToken.FromObject(transform.localScale, serializer);
            }
            else
            {
                data["width"] = ((Texture2D)value).width;
                data["height"] = ((Texture2D)value).height;
            }
            data.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject data = JObject.Load(reader);
            if (objectType == typeof(Transform))
            {
                Transform transform = existingValue as Transform ?? new GameObject((string)data["name"]).transform;
                transform.localPosition = data["localPosition"].ToObject<Vector3>(serializer);
                transform.localRotation = data["localRotation"].ToObject<Quaternion>(serializer);
                transform.localScale = data["localScale"].ToObject<Vector3>(serializer);
                return transform;
            }
            Texture2D texture = existingValue as Texture2D ?? new Texture2D((int)data["width"], (int)data["height"]);
            texture.width = (int)data["width"];
            texture.height = (int)data["height"];
            return texture;
        }
    }
}

namespace BayatGames.SaveGamePro.Serialization.Formatters.Binary
{
    /// <summary>Writes the value as UTF-8 JSON.</summary>
    public class BinaryFormatter : ISaveGameFormatter
    {
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            Converters = { new UnityObjectConverter() }
        });

        public void Serialize(Stream output, object value, SaveGameSettings settings)
        {
            using (StreamWriter writer = new StreamWriter(output, new UTF8Encoding(false), 1024, true))
            {
                serializer.Serialize(writer, value);
            }
        }

        public object Deserialize(Stream input, Type type, SaveGameSettings settings)
        {
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(input, Encoding.UTF8, false, 1024, true)))
            {
                return serializer.Deserialize(reader, type);
            }
        }

        public void DeserializeInto(Stream input, object value, SaveGameSettings settings)
        {
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(input, Encoding.UTF8, false, 1024, true)))
            {
                UnityObjectConverter converter = (UnityObjectConverter)serializer.Converters[0];
                if (converter.CanConvert(value.GetType()))
                {
                    converter.ReadJson(reader, value.GetType(), value, serializer);
                }
                else
                {
                    serializer.Populate(reader, value);
                }
            }
        }
    }
}

namespace BayatGames.SaveGamePro.Networking
{
    /// <summary>Base of the cloud saves (the game's SaveGameFirebase is one).</summary>
    public abstract class SaveGameCloud
    {
        public abstract IEnumerator Save(string identifier, object value, SaveGameSettings settings);
        public abstract Task SaveAsync(string identifier, object value, SaveGameSettings settings);
        public abstract IEnumerator Download(string identifier, SaveGameSettings settings);
        public abstract Task DownloadAsync(string identifier, SaveGameSettings settings);
        public abstract object Load(Type type, object defaultValue, SaveGameSettings settings);
        public abstract void LoadInto(object value, SaveGameSettings settings);
        public abstract IEnumerator Delete(string identifier, SaveGameSettings settings);
        public abstract Task DeleteAsync(string identifier, SaveGameSettings settings);
        public abstract IEnumerator Clear(SaveGameSettings settings);
        public abstract Task ClearAsync(SaveGameSettings settings);
    }
}

namespace BayatGames.SaveGamePro.Extensions
{
    public static class TransformExtensions
    {
        public static void DestroyChild(this Transform transform, int index) { UnityEngine.Object.Destroy(transform.GetChild(index).gameObject); }

        public static void DestroyChilds(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
