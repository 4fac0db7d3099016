using HarmonyLib;

namespace Unshamed
{
/* when the game says no to achievements and ignoring cheat flags is switched on, the answer becomes yes */
[HarmonyPatch(typeof(Achievements), "CanGetAchievements")]
static class Achievements_CanGetAchievements_Patch
{
    static void Postfix(ref bool __result)
    {
        // Only ever turns a no into a yes; with the option off, the game's answer stands.
        if (__result || !UnshamedPlugin.On(UnshamedPlugin.IgnoreCheatFlags)) { return; }
        __result = true;
    }
}
}
