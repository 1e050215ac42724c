// Stand-in for the one HarmonyX member the plugin calls that Lib.Harmony, the real package used here, lacks.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
