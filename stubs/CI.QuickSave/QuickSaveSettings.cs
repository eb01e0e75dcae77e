// Stand-in for QuickSave's QuickSaveSettings: how a root is stored (security mode and password, compression).
namespace CI.QuickSave
{
    public class QuickSaveSettings
    {
        public SecurityMode SecurityMode { get; set; } = SecurityMode.None;
        public string Password { get; set; }
        public CompressionMode CompressionMode { get; set; } = CompressionMode.None;
    }
}
