/*
 * Json.NET converter for UnityEngine.Vector4 that stores only the x, y, z and w components as a
 * flat object. It reads the same four keys back into a new vector.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace CI.QuickSave.Core.Converters
{
    public class Vector4Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector4);
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            // The same four keys that WriteJson emits are read back, so a written value
            // round-trips.
            return new Vector4((float)jo["x"], (float)jo["y"], (float)jo["z"], (float)jo["w"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector4 v = (Vector4)value;
            serializer.Serialize(writer, new {v.x ,v.y ,v.z, v.w});
        }
    }
}
