// Stand-in for UnityEngine.JsonUtility (Unity can't be had here), handing on to Newtonsoft.Json: public and
// [SerializeField] fields only (no properties, no dictionaries), enums as numbers, lists replaced rather than appended
// on overwrite; a UnityEngine.Object inside is written as {"instanceID": n}, as Unity does, and read back to the same
// object while it lives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Null fields are left out of the JSON here, whereas Unity's JsonUtility writes a null
        /// string as "" and a null serializable class as a default instance.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            return string.IsNullOrEmpty(json) ? Activator.CreateInstance(type, true) : JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            static readonly ObjectReference objectReference = new ObjectReference();

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var fields = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                     && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (SerializedFields.IsSerialized(f) && fields.All(x => x.Name != f.Name)) fields.Add(f);
                return fields.Select(f =>
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    p.Ignored = false;
                    var element = f.FieldType.IsArray ? f.FieldType.GetElementType()
                        : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) p.Converter = objectReference;
                    else if (element != null && typeof(Object).IsAssignableFrom(element)) p.ItemConverter = objectReference;
                    return p;
                }).ToList();
            }
        }

        sealed class ObjectReference : JsonConverter
        {
            static readonly Dictionary<int, WeakReference<Object>> live = new Dictionary<int, WeakReference<Object>>();
            static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Object, object> ids = new System.Runtime.CompilerServices.ConditionalWeakTable<Object, object>();
            static int next;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                int id = 0;
                if (value is Object o && o)
                {
                    lock (live)
                    {
                        // Ids are this stub's own count (1, 2, 3 in order of first write, kept per
                        // object), not Unity's instance IDs; a null or destroyed object gets 0.
                        id = (int)ids.GetValue(o, _ => ++next);
                        live[id] = new WeakReference<Object>(o);
                    }
                }
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(id);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var token = Newtonsoft.Json.Linq.JToken.Load(reader);
                int id = token.Type == Newtonsoft.Json.Linq.JTokenType.Object ? (int?)token["instanceID"] ?? 0 : 0;
                lock (live)
                    return id != 0 && live.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && o && objectType.IsInstanceOfType(o) ? o : null;
            }
        }
    }
}
