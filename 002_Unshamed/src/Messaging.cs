/*
 * Swaps the game's cheat-warning localization strings for replacement texts while the
 * ignore-cheat-flags option is on, and restores the first-seen originals when it is off. Refresh
 * edits the live translation table and then evicts its cache. The SetupLanguage postfix forgets
 * the stored originals after a language load and reapplies the choice.
 */
using System.Collections.Generic;
using HarmonyLib;

namespace Unshamed;

internal static class Messaging
{
	private static readonly Dictionary<string, string> Rewrites = new()
	{
		["achievements_confirm_cheat"] =
			"That command is a cheat, please enter 'confirmcheats' in the console to use cheats. <color=orange>Unshamed keeps your achievements working. Vanilla will still mark this character and this world as cheated.</color>",

		["achievements_permanently_cheated_character"] =
			"Vanilla has this character marked as cheated. Unshamed ignores that, so achievements still count.",
		["achievements_permanently_cheated_world"] =
			"Vanilla has this world marked as cheated. Unshamed ignores that, so achievements still count.",

		["achievements_temporarily_cheated"] =
			"You are carrying a cheated item. Unshamed ignores that, so achievements still count.",

		["achievements_picked_up_cheated_item"] = "Picked up a cheated item. Achievements still count.",
		["achievements_dropped_cheated_item"] = "No more cheated items in your inventory."
	};

	private static readonly Dictionary<string, string> Vanilla = new();

	internal static void Refresh()
	{
		// Does nothing until a Localization instance exists.
		if (Localization.m_instance is not { } ins) return;
		bool rewrite = UnshamedPlugin.On(UnshamedPlugin.IgnoreCheatFlags);
		foreach (KeyValuePair<string, string> kv in Rewrites)
		{
			// Keys missing from the loaded language are skipped, so no new entries are added.
			if (!ins.m_translations.TryGetValue(kv.Key, out string _)) continue;
			// The first captured original per key is kept, so it can be restored when the option is off.
			if (!Vanilla.ContainsKey(kv.Key)) Vanilla[kv.Key] = ins.m_translations[kv.Key];
			ins.m_translations[kv.Key] = rewrite ? kv.Value : Vanilla[kv.Key];
		}

		ins.m_cache.EvictAll();
	}

	[HarmonyPatch(typeof(Localization), nameof(Localization.SetupLanguage))]
	private static class SetupLanguage_Patch
	{
		// Translations were reloaded, so the stored originals are recaptured.
		private static void Postfix()
		{
			// Clearing first matters: otherwise originals from the previous language would be
			// restored instead of the newly loaded ones.
			Vanilla.Clear();
			Refresh();
		}
	}
}
