// Stand-ins for engine namespaces that src/ names only in a `using`: one type each, so the
// namespace exists in this assembly.
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
namespace UnityEngine.Audio { public class AudioMixer : Object { } }
namespace UnityEngine.AI { public class NavMeshAgent : Behaviour { } }
namespace UnityEngine.Purchasing { public enum PurchaseProcessingResult { Complete, Pending } }
namespace UnityStandardAssets.CrossPlatformInput { public static class CrossPlatformInputManager { } }
namespace Sirenix.Serialization { public class OdinSerializeAttribute : System.Attribute { } }
