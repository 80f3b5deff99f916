// Stand-ins for the third-party plugins that the game's code calls.
namespace MiniJSON { public static class Json { } }
namespace Prime31 { public static class Json { } }
namespace P31 { class Namespace { } }
namespace P31.Integration { class Namespace { } }
namespace com.microeyes.admob { public class InterstitialAd { } }
namespace GooglePlayGames { class Namespace { } }
namespace PathologicalGames { class Namespace { } }
namespace UnityEngine.EventSystems { class Namespace { } }
public class P31Error : System.Exception { }
