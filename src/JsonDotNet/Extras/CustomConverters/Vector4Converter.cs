/*
 * The Vector4 member of the converter set. On write it emits the vector as a JSON object whose
 * first property, "Keys", lists which of w, x, y and z it contains. CanRead is false, so Json.NET
 * never calls ReadJson and reading works as if this converter were absent.
 */
namespace JsonDotNet.Extras.CustomConverters
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class Vector4Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // The comparison is exact, so only Vector4 values are handled here.
            return (objectType == typeof(Vector4));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken t = JToken.FromObject(value);
            // If the token is not an object, it is written unchanged.
            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer, new JsonConverter[0]);
            }
            else
            {
                JObject o = (JObject)t;
                // The where clause names w first, but the list keeps the object's property order.
                // So x, y, z, w in the object gives ["x","y","z","w"].
                IList<string> list = (from p in o.Properties()
                    where (((p.Name == "w") || (p.Name == "x")) || (p.Name == "y")) || (p.Name == "z")
                    select p.Name).ToList<string>();
                // Prepends Keys and writes the whole object, with every other property still in
                // place.
                o.AddFirst(new JProperty("Keys", new JArray(list)));
                o.WriteTo(writer, new JsonConverter[0]);
            }
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }
    }
}
