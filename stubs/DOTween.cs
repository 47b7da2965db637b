// PLACEHOLDER, to be replaced by the DOTween stand-in.
namespace DG.Tweening { public static class DOTween { internal static void UpdateStandIn(float scaledDt, float unscaledDt, bool fixedStep) { } internal static void ResetStandIn() { } } }
