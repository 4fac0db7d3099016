using System;

namespace Unshamed
{
/* whether the local character can still earn achievements: what `Achievements.CanGetAchievements` says, and
   the flags that stand behind it. */
static class Eligibility
{
    /* whether the check currently says yes */
    internal static bool CanEarn() { return Achievements.CanGetAchievements(false); }

    /* vanilla's own cheat bypass, set with `yesiuseddevcommandsbutiwantmyachievementsanyway` */
    internal static bool VanillaBypass => PlayerProfile.s_bypassCheatChecks;

    /* the message about the bypass, or null when it is off */
    internal static string BypassWarning => VanillaBypass
        ? "<color=orange>Vanilla's cheat bypass is ON for this character. Anything spawned while it's on is NOT "
          + "flagged as cheated. Unshamed doesn't need it, 'yesiuseddevcommandsbutiwantmyachievementsanyway 0' "
          + "turns it off.</color>"
        : null;

    /* whether vanilla would say yes on its own: nothing cheated at all, or the bypass on */
    internal static bool VanillaCanEarn() => !Achievements.IsCheatedAtAll() || VanillaBypass;

    /// <summary>
    /// A throw here reports the world as not cheated, so the log line still gets built.
    /// </summary>
    static bool WorldCheated() { try { return Achievements.IsWorldCheated(); } catch (Exception) { return false; } }

    /* the one-line report of everything behind the check, for the log */
    internal static string Describe()
    {
        // Unity's null check; returning here keeps GetPlayerProfile from running before a game
        // exists.
        if (!Game.instance) { return "no game instance yet"; }
        bool usedCheats = Game.instance.GetPlayerProfile().m_usedCheats;
        // With no local player, items count as not cheated and the inventory is never read.
        bool cheatedItems = Player.m_localPlayer
            && Player.m_localPlayer.GetInventory().AnyCheatedItem();
        string why = $"m_usedCheats {usedCheats}, cheated world {WorldCheated()}, cheated items {cheatedItems}, "
                   + $"Game.isModded {Game.isModded}, vanilla bypass {VanillaBypass}";
        return why + (UnshamedPlugin.On(UnshamedPlugin.IgnoreCheatFlags)
            ? " (recorded, ignored, never cleared)" : "");
    }
}
}
