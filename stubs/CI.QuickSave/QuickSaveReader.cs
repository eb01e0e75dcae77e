// Stand-in for QuickSave's QuickSaveReader: reads the keys of a root's file (none when the root does not exist yet);
// Read of a missing key throws QuickSaveException.
using Newtonsoft.Json.Linq;

namespace CI.QuickSave
{
    public class QuickSaveReader : QuickSaveBase
    {
        private readonly string root;
        private readonly JObject items;

        private QuickSaveReader(string root, QuickSaveSettings settings)
        {
            this.root = root;
            items = Load(root, settings);
        }

        public static QuickSaveReader Create(string root, QuickSaveSettings settings) => new QuickSaveReader(root, settings);

        public bool Exists(string key) => items.ContainsKey(key);

        public T Read<T>(string key)
        {
            if (!items.TryGetValue(key, out JToken token))
                throw new QuickSaveException("Key does not exist: " + key + " in root " + root);
            return token.ToObject<T>(Serializer());
        }
    }
}
