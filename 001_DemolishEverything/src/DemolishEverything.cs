/*
 * Makes every buildable piece removable and lets the player remove pieces without the usual check,
 * by patching one prefab flag at scene startup and replacing the removal check outright.
 */
using System.Reflection;
using BepInEx;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace DemolishEverything;

[BepInPlugin(ModGUID, ModName, ModVersion)]
[BepInIncompatibility("org.bepinex.plugins.valheim_plus")]
public class DemolishEverything : BaseUnityPlugin
{
	private const string ModName = "DemolishEverything";
	private const string ModVersion = "1.0.0";
	private const string ModGUID = "org.bepinex.plugins.demolisheverything";
	
	public void Awake()
	{
		Harmony harmony = new(ModGUID);
		// Scans this assembly for HarmonyPatch classes, so both nested patch classes are applied
		// here.
		harmony.PatchAll(Assembly.GetExecutingAssembly());
	}

	[HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
	public class SetRemovableFlag
	{
		/// <summary>
		/// Priority.Last runs this postfix after other postfixes, so the flag it sets is the value
		/// that stays.
		/// </summary>
		[UsedImplicitly, HarmonyPriority(Priority.Last)]
		public static void Postfix(ZNetScene __instance)
		{
			// Iterate all named prefabs
			foreach (GameObject obj in __instance.m_namedPrefabs.Values)
			{
				Piece component = obj.GetComponent<Piece>();
				if (component is null)
					continue;

				// Allow the piece to be removed
				component.m_canBeRemoved = true;
			}
		}
	}

	[HarmonyPatch(typeof(Player), nameof(Player.CheckCanRemovePiece))]
	public class RemoveWorkbenchRequirement
	{
		// Just return a true value.
		[UsedImplicitly]
		public static bool Prefix(Player __instance, out bool __result)
		{
			// Returning false skips the original method, so its checks never run and the caller
			// always gets true.
			__result = true;
			return false;
		}
	}
}
