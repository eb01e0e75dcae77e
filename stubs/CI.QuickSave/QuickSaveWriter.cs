// Stand-in for QuickSave's QuickSaveWriter: collects key -> value pairs for a root (starting from the keys it already
// holds) and writes them all to its file on Commit.
using Newtonsoft.Json.Linq;

namespace CI.QuickSave
{
    public class QuickSaveWriter : QuickSaveBase
    {
        private readonly string root;
        private readonly QuickSaveSettings settings;
        private readonly JObject items;

        private QuickSaveWriter(string root, QuickSaveSettings settings)
        {
            this.root = root;
            this.settings = settings;
            items = Load(root, settings);
        }

        public static QuickSaveWriter Create(string root, QuickSaveSettings settings) => new QuickSaveWriter(root, settings);

        public QuickSaveWriter Write<T>(string key, T value)
        {
            items[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer());
            return this;
        }

        public void Commit() => Save(root, settings, items);
    }
}
