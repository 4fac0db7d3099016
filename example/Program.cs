// The example: plays the loader's and the game's part against the stand-ins in stubs/, so that every
// job of the two plug-ins can be seen at work. Each argument is the key, or keys ("F8 + LeftControl"),
// pressed in one frame; with none, one frame presses the guide key's default.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using Unshamed;

// The loader: every [BepInPlugin] class of the two parts on one game object, configs in
// Paths.ConfigPath (BepInEx/config under the current directory).
GameObject loader = new("BepInEx_Manager");
BaseUnityPlugin[] plugins = new[] { typeof(DemolishEverything.DemolishEverything), typeof(UnshamedPlugin) }
	.SelectMany(t => t.Assembly.GetTypes())
	.Where(t => t.GetCustomAttribute<BepInPlugin>() != null)
	.Select(t => (BaseUnityPlugin)loader.AddComponent(t))
	.ToArray();

// The game: its language first, as the game sets it up at start.
Localization.s_languages["English"] = new()
{
	["achievements_confirm_cheat"] = "That command is a cheat, please enter 'confirmcheats' in the console to use cheats.",
	["achievements_permanently_cheated_character"] = "This character has cheated and can't earn achievements.",
	["achievements_permanently_cheated_world"] = "This world has been cheated in and can't award achievements.",
	["achievements_temporarily_cheated"] = "You are carrying a cheated item and can't earn achievements.",
	["achievements_picked_up_cheated_item"] = "Picked up a cheated item.",
	["achievements_dropped_cheated_item"] = "No more cheated items.",
	["piece_workbench"] = "Workbench", ["piece_cauldron"] = "Cauldron", ["piece_bed"] = "Bed", ["piece_campfire"] = "Campfire",
	["tag_village"] = "Village", ["tag_comfort"] = "Comfort", ["item_axe_flint"] = "Flint axe", ["item_axe_bronze"] = "Bronze axe",
	["item_raspberries"] = "Raspberries", ["item_copperore"] = "Copper ore", ["item_stew"] = "Stew",
};
Localization.m_instance = new Localization();
Localization.m_instance.SetupLanguage("English");

// A character that used cheats, with some stats and known commands.
PlayerProfile profile = new() { m_usedCheats = true };
PlayerStats stats = profile.m_playerStats[(int)DifficultyRequirement.Any];
stats.m_stats[PlayerStatType.Crafts] = 41;
stats.m_stats[PlayerStatType.Day_streaks] = 12;
stats.m_stats[PlayerStatType.Day_streaks_max] = 30;
stats.m_itemCraftStats["$item_stew"] = 6;
stats.m_knownCommands["god"] = 2;
stats.m_knownCommands["Fly"] = 1;
stats.m_knownCommands["help"] = 4;
Terminal.commands["god"] = new Terminal.ConsoleCommand { IsCheat = true };
Terminal.commands["fly"] = new Terminal.ConsoleCommand { IsCheat = true };
Terminal.commands["help"] = new Terminal.ConsoleCommand();
new GameObject("_GameMain").AddComponent<Game>().m_playerProfile = profile;

// The prefabs: pieces, pickables, trees, items, and an object with no piece.
CraftingStation workbench = Make<CraftingStation>("piece_workbench", s => s.m_name = "$piece_workbench");
CraftingStation cauldron = Make<CraftingStation>("piece_cauldron", s => s.m_name = "$piece_cauldron");
Piece pillar = Make<Piece>("stone_pillar", p => (p.m_craftingStation, p.m_usage) = (workbench, Piece.UsageTagFlags.House));
Piece[] pieces =
[
	pillar,
	Make<Piece>("wood_wall", p => p.m_usage = Piece.UsageTagFlags.Village | Piece.UsageTagFlags.House),
	Make<Piece>("bed", p => (p.m_name, p.m_comfort, p.m_comfortGroup) = ("$piece_bed", 1, Piece.ComfortGroup.Bed)),
	Make<Piece>("bed_fine", p => (p.m_comfort, p.m_comfortGroup) = (2, Piece.ComfortGroup.Bed)),
	Make<Piece>("campfire", p => (p.m_name, p.m_comfort, p.m_comfortGroup, p.m_usage) =
		("$piece_campfire", 1, Piece.ComfortGroup.Fire, Piece.UsageTagFlags.Village | Piece.UsageTagFlags.Comfort)),
	Make<Piece>("banner", p => (p.m_comfort, p.m_usage) = (1, Piece.UsageTagFlags.Comfort)),
];
ItemDrop Item(string name, string token, ItemDrop.ItemData.ItemType type, Skills.SkillType skill = 0, int tier = 0) =>
	Make<ItemDrop>(name, i => (i.m_itemData.m_shared.m_name, i.m_itemData.m_shared.m_itemType, i.m_itemData.m_shared.m_skillType,
		i.m_itemData.m_shared.m_toolTier) = (token, type, skill, tier));
ItemDrop[] items =
[
	Item("AxeFlint", "$item_axe_flint", ItemDrop.ItemData.ItemType.Tool, Skills.SkillType.Axes, 1),
	Item("AxeBronze", "$item_axe_bronze", ItemDrop.ItemData.ItemType.Tool, Skills.SkillType.Axes, 2),
	Item("Raspberry", "$item_raspberries", ItemDrop.ItemData.ItemType.Consumable),
	Item("CopperOre", "$item_copperore", ItemDrop.ItemData.ItemType.Material),
	Item("Stew", "$item_stew", ItemDrop.ItemData.ItemType.Consumable),
	Item("BaitForest", "$item_bait_forest", ItemDrop.ItemData.ItemType.Consumable),
	Item("MeadOld", "$item_mead_old", ItemDrop.ItemData.ItemType.Consumable),
];
GameObject[] world =
[
	..pieces.Select(p => p.gameObject), workbench.gameObject, cauldron.gameObject, ..items.Select(i => i.gameObject),
	Make<Pickable>("Pickable_Raspberry", p => (p.m_itemPrefab, p.m_harvestStat) = (items[2].gameObject, PlayerStatType.PickableHarvest)).gameObject,
	Make<Pickable>("MineRock_Copper", p => (p.m_itemPrefab, p.m_harvestStat) = (items[3].gameObject, PlayerStatType.OreHarvest)).gameObject,
	Make<TreeBase>("Beech", t => t.m_treeStatType = PlayerStatType.TreeTier0).gameObject,
	Make<TreeBase>("Birch", t => (t.m_treeStatType, t.m_minToolTier) = (PlayerStatType.TreeTier1, 1)).gameObject,
	Make<TreeBase>("Oak", t => (t.m_treeStatType, t.m_minToolTier) = (PlayerStatType.TreeTier2, 2)).gameObject,
	Make<TreeBase>("Ancient", t => (t.m_treeStatType, t.m_minToolTier) = (PlayerStatType.TreeTier3, 3)).gameObject,
	new GameObject("Rock"),
];

// The scene wakes once its prefabs are in place, as a scene loads.
GameObject sceneObject = new("_NetScene");
sceneObject.SetActive(false);
sceneObject.AddComponent<ZNetScene>().m_prefabs = [.. world];
sceneObject.SetActive(true);

ObjectDB objectDB = new GameObject("_ObjectDB").AddComponent<ObjectDB>();
objectDB.m_items = [.. items.Select(i => i.gameObject)];
objectDB.m_buildPieces = [.. pieces];
objectDB.m_recipes =
[
	new Recipe { m_item = items[4], m_craftingStation = cauldron },
	new Recipe { m_item = items[5], m_craftingStation = workbench },
	new Recipe { m_item = items[6], m_enabled = false },
];

// The local character, far out to the east, owing two placements.
Player.m_localPlayer = Make<Player>("Player", p => (p.m_buildRemoveDebt, p.transform.position) = (2, new Vector3(11000, 30, -4000)));
Piece.m_tagStats = [0, 9, 4, 0, 6];

// An achievement for each id the guide has extras for, and one with plain stat and dict triggers.
Achievement[] achievements = new[] { "GrindComfort", "BuildVillage", "BuildHouse", "GrindForager", "GrindHarvest", "DeathByTreeAll",
	"GrindCook", "ExploreNSEW", "ExploreNSEWNoMap", "GrindDays", "GrindBuild" }.Select(id => new Achievement { m_id = id, m_name = id }).ToArray();
achievements[1].m_lenientBuildAchievement = true;
achievements[1].m_statTrigger = [new() { m_stat = PlayerStatType.Piece_tagVillage, m_amountAboveEquals = 8 },
	new() { m_stat = PlayerStatType.Piece_tagComfort, m_amountAboveEquals = 6 }];
achievements[9].m_statTrigger = [new() { m_stat = PlayerStatType.Day_streaks, m_amountAboveEquals = 100 }];
Achievement cook = new() { m_id = "Cook", m_name = "Camp cook", m_difficultyRequirement = DifficultyRequirement.Any,
	m_statTrigger = [new() { m_stat = PlayerStatType.Crafts, m_amountAboveEquals = 40 }],
	m_itemCraftTriggers = [new() { m_stat = "$item_stew", m_amount = 10 }] };
Achievements.m_instance = new Achievements { m_achievementLists = [new() { m_achievements = [.. achievements, cook] }] };

// The jobs, read back from the game.
Console.WriteLine($"D1 removable prefabs: {world.Count(o => o.GetComponent<Piece>() is { m_canBeRemoved: true })} of {world.Count(o => o.GetComponent<Piece>())}");
Console.WriteLine($"D2 can remove the pillar with no workbench near: {Player.m_localPlayer.CheckCanRemovePiece(pillar)}");
Console.WriteLine($"U2 Game.isModded: {Game.isModded}");
void Cheats(string state)
{
	Console.WriteLine($"U1 ({state}) CanGetAchievements: {Achievements.CanGetAchievements(false)}");
	Console.WriteLine($"U3 ({state}) {Localization.instance.Localize("$achievements_confirm_cheat")}");
}
bool ignore = UnshamedPlugin.IgnoreCheatFlags.Value;
Cheats($"ignore cheat flags {ignore}");
// As a settings screen would: the option switched, then back.
UnshamedPlugin.IgnoreCheatFlags.Value = !ignore;
Cheats($"ignore cheat flags {!ignore}");
UnshamedPlugin.IgnoreCheatFlags.Value = ignore;

// The frames: the keys go down, Unity calls each plug-in's Update, the keys come up.
foreach (string keys in args.Length > 0 ? args : [UnshamedPlugin.GuideKey.DefaultValue.ToString()])
{
	KeyboardShortcut pressed = KeyboardShortcut.Deserialize(keys);
	KeyCode[] held = [.. pressed.Modifiers, pressed.MainKey];
	Input.NextFrame();
	Array.ForEach(held, Input.Press);
	foreach (BaseUnityPlugin plugin in plugins)
		plugin.GetType().GetMethod("Update")?.Invoke(plugin, null);
	Array.ForEach(held, Input.Release);
}

static T Make<T>(string name, Action<T> set) where T : Component
{
	T component = new GameObject(name).AddComponent<T>();
	set(component);
	return component;
}
