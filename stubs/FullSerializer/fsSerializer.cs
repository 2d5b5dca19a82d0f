// Stand-in for FullSerializer (JSON serializer for Unity): parse and deserialize handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    /// <summary>
    /// A parsed JSON value.
    /// </summary>
    public sealed class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token;
        }
    }

    public static class fsJsonParser
    {
        /// <summary>
        /// Throws on text that is not JSON.
        /// </summary>
        public static fsData Parse(string input)
        {
            return new fsData(JToken.Parse(input));
        }
    }

    /// <summary>
    /// Outcome of a deserialize: success, or failure with its message.
    /// </summary>
    public struct fsResult
    {
        private string _error;

        public bool Succeeded
        {
            get { return _error == null; }
        }

        internal static fsResult Fail(string error)
        {
            return new fsResult { _error = error };
        }

        /// <summary>
        /// Throws when the operation failed; this stand-in raises no warnings.
        /// </summary>
        public fsResult AssertSuccessWithoutWarnings()
        {
            if (_error != null)
            {
                throw new Exception(_error);
            }
            return this;
        }
    }

    public class fsSerializer
    {
        private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new fsContractResolver(),
            Converters = { new StringEnumConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore
        });

        /// <summary>
        /// Builds a new object of storageType from data; on failure result is left as it was.
        /// </summary>
        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            try
            {
                result = data.Token.ToObject(storageType, Json);
                return new fsResult();
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }
    }

    /// <summary>
    /// Maps what FullSerializer maps: public fields, non-public fields marked [SerializeField],
    /// public auto-properties; [NonSerialized] fields are skipped.
    /// </summary>
    internal sealed class fsContractResolver : DefaultContractResolver
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), true) || f.Name.EndsWith(">k__BackingField"))
                    {
                        continue;
                    }
                    if (f.IsPublic || HasSerializeField(f))
                    {
                        members.Add(f);
                    }
                }
                foreach (PropertyInfo p in t.GetProperties(Declared))
                {
                    MethodInfo get = p.GetGetMethod();
                    if (get != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0
                        && t.GetField("<" + p.Name + ">k__BackingField", Declared) != null)
                    {
                        members.Add(p);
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

        private static bool HasSerializeField(MemberInfo member)
        {
            foreach (object a in member.GetCustomAttributes(true))
            {
                if (a.GetType().Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
