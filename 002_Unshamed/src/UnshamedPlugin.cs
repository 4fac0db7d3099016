using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using Unshamed.Guide;

namespace Unshamed;

[BepInPlugin(ModGUID, ModName, ModVersion)]
public class UnshamedPlugin : BaseUnityPlugin
{
	private const string ModName = "Unshamed";
	private const string ModVersion = "1.0.0";
	private const string ModGUID = "org.bepinex.plugins.unshamed";

	internal static readonly ManualLogSource UnshamedLogger = Logger.CreateLogSource(ModName);

	internal static ConfigEntry<bool> IgnoreCheatFlags;
	internal static ConfigEntry<string> ForceTrue;
	internal static ConfigEntry<string> ForceFalse;
	internal static ConfigEntry<KeyboardShortcut> GuideKey;

	/// <summary>
	/// False while the entry is still null, so it can be asked before Awake has bound the options.
	/// </summary>
	internal static bool On(ConfigEntry<bool> entry) => entry is { Value: true };

	public void Awake()
	{
		// Every option is bound before any patch is applied, so no patch is in place while an
		// entry is still unbound.
		IgnoreCheatFlags = Config.Bind("General", "Ignore cheat flags", true,
			"Achievements still count on a character, world or item that the game has marked as cheated.");
		ForceTrue = Config.Bind("Overrides", "Force true", "",
			"Type::Method entries, comma separated: bool methods or properties that always return true.");
		ForceFalse = Config.Bind("Overrides", "Force false", "",
			"Type::Method entries, comma separated: bool methods or properties that always return false.");
		GuideKey = Config.Bind("Guide", "Guide key", new KeyboardShortcut(KeyCode.F8),
			"Writes what stands between this character and each achievement to the log.");

		Harmony harmony = new(ModGUID);
		harmony.PatchAll(Assembly.GetExecutingAssembly());
		// The force lists are read once, here; nothing in this class reapplies them when the
		// config changes.
		ReturnOverrides.Apply(harmony, ForceTrue.Value, ForceFalse.Value);

		// The rewritten messages follow the option as soon as it changes.
		IgnoreCheatFlags.SettingChanged += (_, _) => Messaging.Refresh();
	}

	public void Update()
	{
		// IsKeyDown holds only in the frame the shortcut goes down, so one press writes one
		// report.
		if (!GuideKey.Value.IsKeyDown())
			return;

		UnshamedLogger.LogInfo($"{Eligibility.Describe()}; CanEarn {Eligibility.CanEarn()}, VanillaCanEarn {Eligibility.VanillaCanEarn()}");
		if (Eligibility.BypassWarning is { } warning)
			UnshamedLogger.LogWarning(warning);
		// Unity's bool conversion also treats a destroyed Game as absent.
		if (Game.instance)
			UnshamedLogger.LogInfo("Cheat commands used: " + string.Join(", ", CheatFlags.CheatCommandsUsed(Game.instance.GetPlayerProfile())));
		if (Achievements.m_instance is not { } achievements)
			return;

		// Only what is still to be earned is listed.
		foreach (Achievement a in achievements.m_achievementLists.SelectMany(l => l.m_achievements).Where(a => !a.m_unlocked))
		{
			(int met, int total) = Requirements.Count(a);
			UnshamedLogger.LogInfo($"{a.m_name}: {met} / {total} met, {Requirements.DifficultyText(a)} (now {Requirements.CurrentDifficulty()})");
			if (a.m_lenientBuildAchievement)
			{
				(float have, float need) = Requirements.Lenient(a);
				UnshamedLogger.LogInfo($"  Lenient score {Requirements.Number(have)}, needs over {Requirements.Number(need)}");
			}
			foreach (Requirement r in Requirements.Sorted(a))
				UnshamedLogger.LogInfo($"  {r.Label}: {r.Progress} {(r.Met ? "met" : "not met")}");
			// Empty when the achievement has no extras or gathering them threw.
			string extras = Extras.For(a, false);
			if (extras.Length > 0)
				UnshamedLogger.LogInfo(extras);
		}
	}
}
