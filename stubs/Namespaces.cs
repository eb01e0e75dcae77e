// Stand-in for namespaces that src/ names only in using lines and never uses (Unity's SceneManagement, Serialization and
// SocialPlatforms, DOTween's Core.Enums, QuickSave's Core.Storage, AI Navigation, Visual Scripting, ZALLEVEX and UniTask):
// each gets one internal placeholder type so that the using lines compile.
namespace UnityEngine.SceneManagement { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespacePlaceholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class NamespacePlaceholder { } }
namespace DG.Tweening.Core.Enums { internal static class NamespacePlaceholder { } }
namespace CI.QuickSave.Core.Storage { internal static class NamespacePlaceholder { } }
namespace Unity.AI.Navigation { internal static class NamespacePlaceholder { } }
namespace Unity.VisualScripting { internal static class NamespacePlaceholder { } }
namespace ZALLEVEX { internal static class NamespacePlaceholder { } }
namespace Cysharp.Threading.Tasks { internal static class NamespacePlaceholder { } }
