/*
 * Lets Json.NET save and load UnityEngine.Vector2 as a plain object with only its x and y floats.
 * WriteJson emits that object, and ReadJson rebuilds the vector from the same two keys of a loaded
 * JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace CI.QuickSave.Core.Converters
{
    public class Vector2Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector2);
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            return new Vector2((float)jo["x"], (float)jo["y"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector2 v = (Vector2)value;
            // The anonymous object limits output to x and y, leaving out computed members such as
            // magnitude and normalized.
            serializer.Serialize(writer, new {v.x ,v.y});
        }
    }
}
