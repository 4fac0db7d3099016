// Stand-in for the game's own classes, with the members that the plug-ins read, all public as in the
// publicized game assembly. Each method does its work from the stand-ins' state; the game, its world
// and its servers are not here. Methods that a patch targets are kept from being inlined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public enum DifficultyRequirement { Any, VeryEasy, Easy, Normal, Hard, VeryHard }

// The piece-tag stats run in the order of Piece.UsageTagFlags.
public enum PlayerStatType
{
	Deaths, Crafts, PlayerSpawn, PickableHarvest, SmallPickableHarvest, OreHarvest,
	Tree, TreeTier0, TreeTier1, TreeTier2, TreeTier3, Day_streaks, Day_streaks_max,
	Piece_tagCultivation, Piece_tagVillage, Piece_tagHouse, Piece_tagDefense, Piece_tagComfort
}

public class Skills
{
	public enum SkillType { None, Axes }
}

public class Game : MonoBehaviour
{
	public static Game instance;
	public static bool isModded;
	public PlayerProfile m_playerProfile;

	/// <summary>
	/// Awake here only sets instance. The game's own Game.Awake does far more start-up work for a
	/// session, and none of it happens in this stub.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Awake() => instance = this;

	public PlayerProfile GetPlayerProfile() => m_playerProfile;
}

public class PlayerStats
{
	public Dictionary<PlayerStatType, float> m_stats = new();
	public Dictionary<string, float>[] m_enemyStats = [new(), new(), new()];
	public Dictionary<string, float> m_knownWorlds = new(), m_knownWorldKeys = new(), m_knownCommands = new(),
		m_itemPickupStats = new(), m_itemCraftStats = new(), m_pickableStats = new(), m_foodEatenStats = new(),
		m_piecesPlacedStats = new();
}

public class PlayerProfile
{
	public static bool s_bypassCheatChecks;
	public bool m_usedCheats;
	// One stats bucket for each DifficultyRequirement, by its value; GetStat reads the Any bucket.
	public PlayerStats[] m_playerStats = Enum.GetValues<DifficultyRequirement>().Select(_ => new PlayerStats()).ToArray();

	public float GetStat(PlayerStatType type) => m_playerStats[0].m_stats.GetValueOrDefault(type);
}

public class Achievement
{
	public string m_id = "", m_name = "";
	public bool m_unlocked, m_lenientBuildAchievement;
	public DifficultyRequirement m_difficultyRequirement;
	public List<StatRequirement> m_statTrigger = new();
	public List<EnemyStatRequirement> m_enemyStatsTriggers = new();
	public List<DictStatRequirement> m_knownWorldTriggers = new(), m_knownWorldKeysTriggers = new(), m_knownCommandsTriggers = new(),
		m_itemPickupTriggers = new(), m_itemCraftTriggers = new(), m_pickableTriggers = new(), m_foodEatenTriggers = new(),
		m_piecePlacedTriggers = new();
	public List<Achievement> m_otherAchievementTriggers = new();

	public class StatRequirement
	{
		public PlayerStatType m_stat;
		public float m_amountAboveEquals;

		public bool IsMet(PlayerProfile profile, DifficultyRequirement difficulty) =>
			profile.m_playerStats[(int)difficulty].m_stats.GetValueOrDefault(m_stat) >= m_amountAboveEquals;
	}

	public class DictStatRequirement
	{
		public string m_stat = "";
		public float m_amount;

		public bool IsMet(Dictionary<string, float> stats, DifficultyRequirement difficulty) => stats.GetValueOrDefault(m_stat) >= m_amount;
	}

	// Kills counted in the enemy stats of one modifier (stars).
	public class EnemyStatRequirement : DictStatRequirement
	{
		public int m_modifier;
	}
}

public class Achievements
{
	public static Achievements m_instance;
	// The world's state, as the game would read it from the loaded world.
	public static bool s_worldCheated, s_worldNoMap;
	public static DifficultyRequirement s_worldDifficulty = DifficultyRequirement.Normal;
	public List<AchievementList> m_achievementLists = new();

	public class AchievementList
	{
		public List<Achievement> m_achievements = new();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool CanGetAchievements(bool cheated = false) =>
		!cheated && (!IsCheatedAtAll() || PlayerProfile.s_bypassCheatChecks);

	public static bool IsCheatedAtAll() =>
		Game.isModded || (Game.instance && Game.instance.GetPlayerProfile().m_usedCheats) || IsWorldCheated()
		|| (Player.m_localPlayer && Player.m_localPlayer.GetInventory().AnyCheatedItem());

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool IsWorldCheated() => s_worldCheated;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool IsCleanNoMap() => s_worldNoMap && !IsWorldCheated();

	public static DifficultyRequirement GetCurrentAchievementDifficulty() => s_worldDifficulty;
}

public class Terminal
{
	public static Dictionary<string, ConsoleCommand> commands = new();

	public class ConsoleCommand
	{
		public bool IsCheat { [MethodImpl(MethodImplOptions.NoInlining)] get; set; }
	}
}

public class Localization
{
	public static Localization m_instance;
	// The languages the game ships, by name: each token (without '$') to its text.
	public static Dictionary<string, Dictionary<string, string>> s_languages = new();
	public Dictionary<string, string> m_translations = new();
	public TextCache m_cache = new();

	public static Localization instance => m_instance;

	/// <summary>
	/// This stub copies a language from s_languages, which the host fills in, rather than the
	/// game's own localization data. A name that is not in s_languages throws KeyNotFoundException
	/// here. SetupLanguage always returns true.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool SetupLanguage(string language)
	{
		m_translations = new Dictionary<string, string>(s_languages[language]);
		m_cache.EvictAll();
		return true;
	}

	// Replaces each $token through the cache; a missing token reads as [token].
	public string Localize(string text) => Regex.Replace(text, @"\$(\w+)", m =>
	{
		string token = m.Groups[1].Value;
		if (!m_cache.TryGetValue(token, out string found))
			m_cache[token] = found = m_translations.TryGetValue(token, out string translated) ? translated : $"[{token}]";
		return found;
	});

	public class TextCache : Dictionary<string, string>
	{
		public void EvictAll() => Clear();
	}
}

public class Piece : MonoBehaviour
{
	[Flags]
	public enum UsageTagFlags { Cultivation = 1, Village = 2, House = 4, Defense = 8, Comfort = 16 }

	public enum ComfortGroup { None, Fire, Bed, Banner, Chair, Table, Carpet }

	// What each tag counts in the pieces loaded around the local player, by UsageTagFlags order.
	public static int[] m_tagStats;
	public string m_name = "";
	public bool m_canBeRemoved;
	public CraftingStation m_craftingStation;
	public UsageTagFlags m_usage;
	public int m_comfort;
	public ComfortGroup m_comfortGroup;
}

public class CraftingStation : MonoBehaviour
{
	public string m_name = "";
}

public class ZNetScene : MonoBehaviour
{
	public static ZNetScene instance;
	public List<GameObject> m_prefabs = new();
	public Dictionary<string, GameObject> m_namedPrefabs = new();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Awake()
	{
		instance = this;
		foreach (GameObject prefab in m_prefabs)
			m_namedPrefabs[prefab.name] = prefab;
	}
}

public class Humanoid : MonoBehaviour
{
	public Inventory m_inventory = new();

	public Inventory GetInventory() => m_inventory;
}

public class Player : Humanoid
{
	public static Player m_localPlayer;
	public int m_buildRemoveDebt;

	// No crafting station is ever in range here, so a piece that needs one can't be removed.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool CheckCanRemovePiece(Piece piece) => !piece.m_craftingStation;
}

public class Inventory
{
	public List<ItemDrop.ItemData> m_inventory = new();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool AnyCheatedItem() => m_inventory.Any(item => item.m_cheated);
}

public class ItemDrop : MonoBehaviour
{
	public ItemData m_itemData = new();

	public class ItemData
	{
		public SharedData m_shared = new();
		public bool m_cheated;

		public enum ItemType { None, Material, Consumable, Tool }

		public class SharedData
		{
			public string m_name = "";
			public ItemType m_itemType;
			public Skills.SkillType m_skillType;
			public int m_toolTier;
		}
	}
}

public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance;
	public List<GameObject> m_items = new();
	public List<Recipe> m_recipes = new();
	public List<Piece> m_buildPieces = new();

	public void Awake() => instance = this;

	public IEnumerable<Piece> GetAllBuildPieces(bool unique) => unique ? m_buildPieces.Distinct() : m_buildPieces;
}

public class Recipe : UnityEngine.Object
{
	public ItemDrop m_item;
	public CraftingStation m_craftingStation;
	public bool m_enabled = true;
}

public class Pickable : MonoBehaviour
{
	public GameObject m_itemPrefab;
	public PlayerStatType m_harvestStat;

	public string GetHoverName() => m_itemPrefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_name;
}

public class TreeBase : MonoBehaviour
{
	public PlayerStatType m_treeStatType;
	public int m_minToolTier;
}
