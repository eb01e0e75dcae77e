/*
 * Converts UnityEngine.Vector3 for Json.NET by writing an object with only x, y and z. When
 * reading, it rebuilds the vector from those three properties of a loaded JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace CI.QuickSave.Core.Converters
{
    public class Vector3Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3);
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            return new Vector3((float)jo["x"], (float)jo["y"], (float)jo["z"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector3 v = (Vector3)value;
            // The anonymous type keeps derived members such as normalized out of the output, so
            // only the three components are stored.
            serializer.Serialize(writer, new {v.x ,v.y, v.z});
        }
    }
}
