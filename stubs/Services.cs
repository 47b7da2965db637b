// PLACEHOLDER, to be replaced by the services stand-ins.
namespace OnePF { public static class OpenIAB { internal static void ResetStandIn() { } } }
namespace RateMePlugin { public class RateMeModule { internal static void ResetStandIn() { } } }
public class AdmobManager { internal static void ResetStandIn() { } }
public class ObtavelPushService { internal static void ResetStandIn() { } }
