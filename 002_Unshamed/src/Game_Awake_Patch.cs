/*
 * Harmony prefix sets Game.isModded before Game.Awake's own code runs.
 */
using HarmonyLib;

namespace Unshamed;

[HarmonyPatch(typeof(Game), nameof(Game.Awake))]
internal static class Game_Awake_Patch
{
	private static void Prefix()
	{
		Game.isModded = true;
	}
}
