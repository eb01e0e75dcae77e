// Stand-in for QuickSave's QuickSaveBase and its storage: a root is one file,
// <Application.persistentDataPath>/QuickSave/<root>.json, holding a JSON object of key -> value written with
// Newtonsoft.Json (QuickSave's Vector2/3/4 converters registered), then gzip-compressed (CompressionMode.Gzip), then
// AES-encrypted (SecurityMode.Aes: a key derived from the password by PBKDF2; the salt and IV lead the file) or
// Base64-encoded (SecurityMode.Base64).
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using CI.QuickSave.Core.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CI.QuickSave
{
    public abstract class QuickSaveBase
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int KeyIterations = 10000;

        public static bool RootExists(string root) => File.Exists(RootPath(root));

        internal static string RootPath(string root) =>
            Path.Combine(Application.persistentDataPath, "QuickSave", root + ".json");

        internal static JsonSerializer Serializer()
        {
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };
            settings.Converters.Add(new Vector2Converter());
            settings.Converters.Add(new Vector3Converter());
            settings.Converters.Add(new Vector4Converter());
            return JsonSerializer.Create(settings);
        }

        internal static JObject Load(string root, QuickSaveSettings settings)
        {
            string path = RootPath(root);
            if (!File.Exists(path)) return new JObject();
            try
            {
                byte[] data = File.ReadAllBytes(path);
                if (settings.SecurityMode == SecurityMode.Aes) data = Decrypt(data, settings.Password);
                else if (settings.SecurityMode == SecurityMode.Base64) data = Convert.FromBase64String(Encoding.ASCII.GetString(data));
                if (settings.CompressionMode == CompressionMode.Gzip) data = Decompress(data);
                return JObject.Parse(Encoding.UTF8.GetString(data));
            }
            catch (Exception e)
            {
                throw new QuickSaveException("Unable to read root " + root, e);
            }
        }

        internal static void Save(string root, QuickSaveSettings settings, JObject items)
        {
            byte[] data = Encoding.UTF8.GetBytes(items.ToString(Formatting.None));
            if (settings.CompressionMode == CompressionMode.Gzip) data = Compress(data);
            if (settings.SecurityMode == SecurityMode.Aes) data = Encrypt(data, settings.Password);
            else if (settings.SecurityMode == SecurityMode.Base64) data = Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
            string path = RootPath(root);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        private static byte[] Compress(byte[] data)
        {
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal)) gzip.Write(data, 0, data.Length);
            return output.ToArray();
        }

        private static byte[] Decompress(byte[] data)
        {
            using var input = new GZipStream(new MemoryStream(data), System.IO.Compression.CompressionMode.Decompress);
            using var output = new MemoryStream();
            input.CopyTo(output);
            return output.ToArray();
        }

        private static byte[] DeriveKey(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, KeyIterations, HashAlgorithmName.SHA256, 32);

        private static byte[] Encrypt(byte[] data, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(password, salt);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(data, aes.IV);
            byte[] result = new byte[SaltSize + IvSize + cipher.Length];
            salt.CopyTo(result, 0);
            aes.IV.CopyTo(result, SaltSize);
            cipher.CopyTo(result, SaltSize + IvSize);
            return result;
        }

        private static byte[] Decrypt(byte[] data, string password)
        {
            byte[] salt = data.AsSpan(0, SaltSize).ToArray();
            byte[] iv = data.AsSpan(SaltSize, IvSize).ToArray();
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(password, salt);
            return aes.DecryptCbc(data.AsSpan(SaltSize + IvSize), iv);
        }
    }
}
