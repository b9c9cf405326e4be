/*
 * A write-only Json.NET converter for Vector2. It serializes the vector to a JSON object and puts
 * a "Keys" array first, which names the x and y fields. CanRead returns false, so the serializer
 * never calls ReadJson, and reading uses default handling.
 */
namespace JsonDotNet.Extras.CustomConverters
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class Vector2Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches the exact type only, so a nullable Vector2 or a derived type does not select
            // this converter.
            return (objectType == typeof(Vector2));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JToken t = JToken.FromObject(value);
            // If serialization gives a non-object token, it is written as is and no Keys array is
            // added.
            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer, new JsonConverter[0]);
            }
            else
            {
                JObject o = (JObject)t;
                // The names follow the object's own property order. For example, {"x":1,"y":2}
                // yields ["x","y"]. Any other properties are left out of Keys but stay in the
                // object.
                IList<string> list = (from p in o.Properties()
                    where (p.Name == "x") || (p.Name == "y")
                    select p.Name).ToList<string>();
                // AddFirst puts Keys ahead of every field, so the output reads
                // {"Keys":["x","y"],"x":1,"y":2,...}.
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
