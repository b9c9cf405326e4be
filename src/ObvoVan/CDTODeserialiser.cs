/*
 * Read-only Json.NET converter for values typed as object or ICUser: null stays null, arrays and
 * objects go to CConvertUtil, and anything else is read by a separate plain JsonSerializer.
 */
using Newtonsoft.Json;
using System;

namespace ObvoVan
{
    public class CDTODeserialiser : JsonConverter
    {
        /// <summary>
        /// A fresh serializer without the caller's settings or converters, used only for tokens
        /// that are neither null, array nor object.
        /// </summary>
        private JsonSerializer m_defaultSerializer = new JsonSerializer();

        public CDTODeserialiser() : base() { }

        public override bool CanRead { get { return true; } }
        /// <summary>
        /// With CanWrite false, Json.NET writes these types itself, so WriteJson is not reached
        /// through this converter.
        /// </summary>
        public override bool CanWrite { get { return false; } }

        /// <summary>
        /// After this, reading a plain value throws because the fallback serializer is gone.
        /// </summary>
        public void Destroy()
        {
            m_defaultSerializer = null;
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(object) //NOTE: The CEventDTO's Attachment is declared as an 'object', so it is handled by this converter
            || objectType == typeof(ICUser)) return true;

            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            else if (reader.TokenType == JsonToken.StartArray) return CConvertUtil.ConvertFromJArray(reader);
            else if (reader.TokenType == JsonToken.StartObject) return CConvertUtil.ConvertFromJObject(reader, 	serializer);

            //Anything else (e.g. a plain value) falls back to the default serializer
            return m_defaultSerializer.Deserialize(reader, objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException("Writing is not supported using this serialiser");
        }
    }
}
