using System;
using System.IO;
using BepInEx;
using UnityEngine;
using Unshamed;
using Xunit;

// The game's state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

// Plays the loader's part once for all tests: a fresh config folder, with force lists written in the
// Unshamed config, then both plug-ins added to a game object; and the game's: a language. The log is
// caught.
internal static class Host
{
	private static readonly StringWriter s_log = new();
	internal static readonly string ConfigFile;
	internal static readonly UnshamedPlugin Unshamed;

	static Host()
	{
		Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
		ConfigFile = Path.Combine(Paths.ConfigPath, "org.bepinex.plugins.unshamed.cfg");
		File.WriteAllText(ConfigFile, "[Overrides]\nForce true = Achievements::IsWorldCheated\nForce false = Achievements::IsCleanNoMap\n");
		Console.SetOut(s_log);
		GameObject loader = new("BepInEx_Manager");
		loader.AddComponent<DemolishEverything.DemolishEverything>();
		Unshamed = loader.AddComponent<UnshamedPlugin>();

		Localization.s_languages["English"] = new()
		{
			["achievements_confirm_cheat"] = "That command is a cheat.",
			["achievements_permanently_cheated_character"] = "Cheated character.",
			["achievements_permanently_cheated_world"] = "Cheated world.",
			["achievements_temporarily_cheated"] = "Cheated item.",
			["achievements_picked_up_cheated_item"] = "Picked up a cheated item.",
			["achievements_dropped_cheated_item"] = "Dropped the cheated items.",
			["item_stew"] = "<b>Stew</b>", ["item_axe"] = "Axe", ["tag_village"] = "Village",
		};
		Localization.m_instance = new Localization();
		Localization.m_instance.SetupLanguage("English");
	}

	// What was logged since the last call.
	internal static string Log()
	{
		string text = s_log.ToString();
		s_log.GetStringBuilder().Clear();
		return text;
	}

	internal static T Make<T>(string name, Action<T> set = null) where T : Component
	{
		T component = new GameObject(name).AddComponent<T>();
		set?.Invoke(component);
		return component;
	}

	// A game whose character used cheats, a local player at the origin, and the guide key pressed.
	internal static PlayerProfile Game()
	{
		PlayerProfile profile = new() { m_usedCheats = true };
		Make<Game>("_GameMain").m_playerProfile = profile;
		Player.m_localPlayer = Make<Player>("Player");
		return profile;
	}

	internal static void PressGuideKey()
	{
		Input.NextFrame();
		Input.Press(KeyCode.F8);
		Unshamed.Update();
		Input.Release(KeyCode.F8);
	}
}
