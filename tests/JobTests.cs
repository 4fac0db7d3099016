using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Unshamed;
using Unshamed.Guide;
using Xunit;

namespace Tests;

// One test a job of JOBS.md, through the plug-ins as the loader loaded them and the stand-in game.
public class JobTests
{
	/// <summary>
	/// Reading the log empties it, so each test starts with only its own output.
	/// </summary>
	public JobTests() => Host.Log();

	/// <summary>
	/// GetPatchInfo gives null for a method no one patched, which makes this false.
	/// </summary>
	private static bool PatchedBy(string owner, System.Type type, string method) =>
		Harmony.GetPatchInfo(AccessTools.Method(type, method))?.Owners.Contains(owner) == true;

	[Fact]
	public void D0_DemolishEverythingAppliesItsTwoPatches()
	{
		Assert.True(PatchedBy("org.bepinex.plugins.demolisheverything", typeof(ZNetScene), "Awake"));
		Assert.True(PatchedBy("org.bepinex.plugins.demolisheverything", typeof(Player), "CheckCanRemovePiece"));
	}

	[Fact]
	public void D1_EveryNamedPieceCanBeRemoved()
	{
		Piece piece = Host.Make<Piece>("stone_pillar");
		GameObject scene = new("_NetScene");
		// Inactive, so ZNetScene.Awake, which the patch hooks, runs only once m_prefabs holds the
		// pillar and a prefab with no Piece.
		scene.SetActive(false);
		scene.AddComponent<ZNetScene>().m_prefabs = [piece.gameObject, new GameObject("Rock")];
		scene.SetActive(true);
		Assert.True(piece.m_canBeRemoved);
	}

	[Fact]
	public void D2_NoStationIsNeededToRemove()
	{
		CraftingStation workbench = Host.Make<CraftingStation>("piece_workbench");
		Piece piece = Host.Make<Piece>("stone_pillar", p => p.m_craftingStation = workbench);
		Assert.True(Host.Make<Player>("Player").CheckCanRemovePiece(piece));
	}

	[Fact]
	public void U0_UnshamedBindsItsConfigAndAppliesItsPatchesAndForceLists()
	{
		string config = File.ReadAllText(Host.ConfigFile);
		Assert.Contains("Ignore cheat flags = True", config);
		Assert.Contains("Guide key = F8", config);
		Assert.True(PatchedBy("org.bepinex.plugins.unshamed", typeof(Achievements), "CanGetAchievements"));
		Assert.True(PatchedBy("org.bepinex.plugins.unshamed", typeof(Game), "Awake"));
		Assert.True(PatchedBy("org.bepinex.plugins.unshamed", typeof(Localization), "SetupLanguage"));

		// Host wrote the force lists into the config before the plug-in loaded.
		Achievements.s_worldCheated = false;
		// Both results run against the flags set here, so they can only come from the force lists
		// the host wrote.
		Achievements.s_worldNoMap = true;
		Assert.True(Achievements.IsWorldCheated());
		Assert.False(Achievements.IsCleanNoMap());
		// The flag is static, so it is put back for the tests that follow.
		Achievements.s_worldNoMap = false;
	}

	[Fact]
	public void U1_AchievementsStillCountUnlessTheOptionIsOff()
	{
		Host.Game();
		Assert.True(Achievements.CanGetAchievements(true));
		UnshamedPlugin.IgnoreCheatFlags.Value = false;
		Assert.False(Achievements.CanGetAchievements(false));
		UnshamedPlugin.IgnoreCheatFlags.Value = true;
	}

	[Fact]
	public void U2_TheGameIsToldItIsModded()
	{
		// Cleared first, so only the Game.Awake patch can have set it.
		Game.isModded = false;
		Host.Make<Game>("_GameMain");
		Assert.True(Game.isModded);
	}

	[Fact]
	public void U3_CheatMessagesAreRewrittenRestoredAndRecaptured()
	{
		var rewrites = (Dictionary<string, string>)typeof(Messaging).GetField("Rewrites", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		string Shown(string key) => Localization.instance.Localize("$" + key);

		// The game's text is cached first, so the rewrite shows only if the cache was evicted.
		UnshamedPlugin.IgnoreCheatFlags.Value = false;
		Assert.Equal("That command is a cheat.", Shown("achievements_confirm_cheat"));
		UnshamedPlugin.IgnoreCheatFlags.Value = true;
		Assert.Equal(6, rewrites.Count);
		Assert.All(rewrites, kv => Assert.Equal(kv.Value, Shown(kv.Key)));

		// A reload brings the language's own text back when the option goes off.
		Localization.s_languages["Other"] = new(Localization.s_languages["English"]) { ["achievements_confirm_cheat"] = "Another text." };
		Localization.instance.SetupLanguage("Other");
		Assert.Equal(rewrites["achievements_confirm_cheat"], Shown("achievements_confirm_cheat"));
		// Turning the option off puts back the loaded language's text, not the English one.
		UnshamedPlugin.IgnoreCheatFlags.Value = false;
		Assert.Equal("Another text.", Shown("achievements_confirm_cheat"));
		UnshamedPlugin.IgnoreCheatFlags.Value = true;
		// Back to English, which the other tests read.
		Localization.instance.SetupLanguage("English");
	}

	[Fact]
	public void U4_ForcedReturnValuesAndRejectedEntries()
	{
		Harmony harmony = new("tests");
		Terminal.ConsoleCommand help = new();
		Inventory inventory = new() { m_inventory = [new() { m_cheated = true }] };
		// Each bad entry is logged and skipped; the good entries in the same lists are still
		// applied. Nested types take the reflection form Outer+Inner.
		ReturnOverrides.Apply(harmony, "Achievements, Terminal+ConsoleCommand::IsCheat, Nope::IsCheat",
			"Achievements::GetCurrentAchievementDifficulty, Inventory::AnyCheatedItem");
		try
		{
			Assert.True(help.IsCheat);
			Assert.False(inventory.AnyCheatedItem());
		}
		finally
		{
			// Patches are process-wide, so they are removed even when an assertion fails.
			harmony.UnpatchAll("tests");
		}
		string log = Host.Log();
		Assert.Contains("[Error  :  Unshamed] 'Achievements' isn't a Type::Method entry", log);
		Assert.Contains("[Error  :  Unshamed] No type named 'Nope'", log);
		Assert.Contains("[Error  :  Unshamed] Achievements has no bool-returning 'GetCurrentAchievementDifficulty'", log);
	}

	[Fact]
	public void U5_TheGuideKeyLogsTheEligibilityReport()
	{
		PlayerProfile profile = Host.Game();
		// Known commands meet Terminal.commands without regard to case: "God" finds "god". "help"
		// is no cheat, so the list holds God alone.
		profile.m_playerStats[0].m_knownCommands["God"] = 1;
		profile.m_playerStats[0].m_knownCommands["help"] = 1;
		Terminal.commands["god"] = new Terminal.ConsoleCommand { IsCheat = true };
		Terminal.commands["help"] = new Terminal.ConsoleCommand();
		PlayerProfile.s_bypassCheatChecks = true;
		Host.PressGuideKey();
		PlayerProfile.s_bypassCheatChecks = false;
		string log = Host.Log();
		Assert.Contains("m_usedCheats True, cheated world True, cheated items False, Game.isModded True, vanilla bypass True (recorded, ignored, never cleared); CanEarn True, VanillaCanEarn True", log);
		Assert.Contains("Vanilla's cheat bypass is ON", log);
		Assert.Contains("Cheat commands used: God" + System.Environment.NewLine, log);

		Host.PressGuideKey();
		// The warning appears only while the bypass is on.
		Assert.DoesNotContain("Vanilla's cheat bypass is ON", Host.Log());
	}

	[Fact]
	public void U6_TheGuideListsWhatIsLeftOfEachAchievement()
	{
		PlayerStats stats = Host.Game().m_playerStats[(int)DifficultyRequirement.Normal];
		stats.m_stats[PlayerStatType.Crafts] = 12;
		stats.m_itemCraftStats["$item_stew"] = 3;
		Achievement cook = new()
		{
			m_name = "Camp cook", m_difficultyRequirement = DifficultyRequirement.Normal, m_lenientBuildAchievement = true,
			m_statTrigger = [new() { m_stat = PlayerStatType.Crafts, m_amountAboveEquals = 10 }],
			m_itemCraftTriggers = [new() { m_stat = "$item_stew", m_amount = 5 }],
		};
		// Harder than the Normal the achievement asks for, which the report shows as "now Very
		// hard".
		Achievements.s_worldDifficulty = DifficultyRequirement.VeryHard;
		Achievements.m_instance = new() { m_achievementLists = [new() { m_achievements = [new() { m_name = "Unlocked", m_unlocked = true }, cook] }] };
		Host.PressGuideKey();
		Achievements.m_instance = null;
		Achievements.s_worldDifficulty = DifficultyRequirement.Normal;

		string log = Host.Log();
		Assert.DoesNotContain("Unlocked", log);
		// 1 of 2: crafts 12 reach 10, stew 3 falls short of 5.
		Assert.Contains("Camp cook: 1 / 2 met, Normal combat difficulty only (now Very hard)", log);
		// Crafts counts at most 11.5 of its 10.
		Assert.Contains("Lenient score 14.5, needs over 15", log);
		// The unmet stew row is expected before the met crafts row.
		Assert.Matches("(?s)Stew: 3 / 5 not met.*Crafts: 12 / 10 met", log);
	}

	[Fact]
	public void U7_GuideExtrasForEachOfTheTenAchievements()
	{
		Host.Game().m_playerStats[0].m_stats[PlayerStatType.Day_streaks] = 12;
		CraftingStation cauldron = Host.Make<CraftingStation>("Cauldron", s => s.m_name = "$piece_cauldron");
		ItemDrop axe = Host.Make<ItemDrop>("AxeFlint", i => (i.m_itemData.m_shared.m_name, i.m_itemData.m_shared.m_skillType, i.m_itemData.m_shared.m_toolTier) = ("$item_axe", Skills.SkillType.Axes, 1));
		ItemDrop stew = Host.Make<ItemDrop>("Stew", i => (i.m_itemData.m_shared.m_name, i.m_itemData.m_shared.m_itemType) = ("$item_stew", ItemDrop.ItemData.ItemType.Consumable));
		ObjectDB db = Host.Make<ObjectDB>("_ObjectDB", o => (o.m_items, o.m_recipes) = ([axe.gameObject], [new Recipe { m_item = stew, m_craftingStation = cauldron }]));
		db.m_buildPieces = [Host.Make<Piece>("bed", p => (p.m_comfort, p.m_comfortGroup, p.m_usage) = (2, Piece.ComfortGroup.Bed, Piece.UsageTagFlags.Village))];
		Host.Make<ZNetScene>("_NetScene", s => s.m_prefabs =
		[
			Host.Make<Pickable>("Pickable_Stew", p => (p.m_itemPrefab, p.m_harvestStat) = (stew.gameObject, PlayerStatType.PickableHarvest)).gameObject,
			Host.Make<Pickable>("MineRock", p => (p.m_itemPrefab, p.m_harvestStat) = (axe.gameObject, PlayerStatType.OreHarvest)).gameObject,
			Host.Make<TreeBase>("Birch", t => (t.m_treeStatType, t.m_minToolTier) = (PlayerStatType.TreeTier1, 1)).gameObject,
		]);
		Piece.m_tagStats = [0, 1];
		Achievement village = new() { m_id = "BuildVillage", m_statTrigger = [new() { m_stat = PlayerStatType.Piece_tagVillage, m_amountAboveEquals = 1 }] };

		Assert.Contains("Bed (+2)", Extras.For(new Achievement { m_id = "GrindComfort" }, false));
		Assert.Contains("Village (1 needed, 1 pieces)\n  bed", Extras.For(village, false));
		Assert.Contains("Pieces with each tag", Extras.For(new Achievement { m_id = "BuildHouse" }, false));
		Assert.Contains("Pickable Harvest (1 kinds)\n  Stew", Extras.For(new Achievement { m_id = "GrindForager" }, false));
		Assert.Contains("Ore Harvest (1 kinds)\n  Axe", Extras.For(new Achievement { m_id = "GrindHarvest" }, false));
		Assert.Contains("Tree Tier1: Axe or better (Birch)", Extras.For(new Achievement { m_id = "DeathByTreeAll" }, false));
		Assert.Contains("Cauldron (1 recipes)\n  Stew", Extras.For(new Achievement { m_id = "GrindCook" }, false));
		Assert.Contains("North: 10,350 m to go", Extras.For(new Achievement { m_id = "ExploreNSEW" }, false));
		Assert.Contains("No Map on this world: no, nothing counts here", Extras.For(new Achievement { m_id = "ExploreNSEWNoMap" }, false));
		Assert.Contains("Current streak: 12 days", Extras.For(new Achievement { m_id = "GrindDays" }, false));
		Assert.Contains("Removal debt: none, every placement counts", Extras.For(new Achievement { m_id = "GrindBuild" }, false));
		Assert.Equal("", Extras.For(new Achievement { m_id = "Other" }, false));

		// Broken game data costs only that achievement's extras.
		stew.m_itemData = null;
		Assert.Equal("", Extras.For(new Achievement { m_id = "GrindCook" }, false));
		Assert.Contains("[Warning:  Unshamed] Guide extras for GrindCook fell over", Host.Log());
	}

	[Fact]
	public void U8_HotkeysNeedTheMainKeyAndEveryModifier()
	{
		KeyboardShortcut shortcut = new(KeyCode.G, KeyCode.LeftControl);
		Input.NextFrame();
		Input.Press(KeyCode.G);
		// Without LeftControl neither down nor held counts.
		Assert.False(shortcut.IsKeyDown());
		Assert.False(shortcut.IsKeyHeld());
		Input.Release(KeyCode.G);
		Input.NextFrame();
		Input.Press(KeyCode.LeftControl);
		Input.Press(KeyCode.G);
		Assert.True(shortcut.IsKeyDown());
		// A new frame ends the down state, but the keys are still held.
		Input.NextFrame();
		Assert.False(shortcut.IsKeyDown());
		Assert.True(shortcut.IsKeyHeld());
		Input.Release(KeyCode.G);
		Input.Release(KeyCode.LeftControl);
		Assert.False(shortcut.IsKeyHeld());

		// A shortcut on KeyCode.None never fires, even with None pressed.
		Input.Press(KeyCode.None);
		Assert.False(new KeyboardShortcut(KeyCode.None).IsKeyDown());
		Assert.False(new KeyboardShortcut(KeyCode.None).IsKeyHeld());
		Input.Release(KeyCode.None);
	}
}
