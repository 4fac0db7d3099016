using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Unshamed.Guide;

/// Lists and per-visitor numbers that the plain requirement rows do not carry:
/// the comfort levels, the pieces each usage tag takes, the pickable and tree
/// kinds a counter grinder has to meet, the recipes, the compass distance, the
/// Map rule and the day streak. Anything it cannot work out is simply left out.
internal static class Extras
{
    /// The gate Explore sends players past, in metres from the start.
    private const float ExploreLine = 10350f;

    /// Text for whatever the achievement has and this class knows how to get, "" otherwise.
    /// rich switches the colours and bold statements to the in-game tags.
    internal static string For(Achievement a, bool rich)
    {
        // Any exception from the game data is logged and turns into "", so one broken achievement
        // costs its extras and never the whole guide panel.
        try
        {
            return a.m_id switch
            {
                "GrindComfort" => Comfort.Describe(rich),
                "BuildVillage" or "BuildHouse" => Tags(a, rich),
                "GrindForager" => Pickables(rich, PlayerStatType.PickableHarvest, PlayerStatType.SmallPickableHarvest),
                "GrindHarvest" => Pickables(rich, PlayerStatType.OreHarvest),
                "DeathByTreeAll" => Trees(rich),
                "GrindCook" => Cookables(rich),
                "ExploreNSEW" => Explore(rich, noMap: false),
                "ExploreNSEWNoMap" => Explore(rich, noMap: true),
                "GrindDays" => Days(rich),
                "GrindBuild" => Debt(rich),
                _ => "",
            };
        }
        catch (Exception e)
        {
            // Only the message is logged, not the stack, to keep the warning to one line.
            UnshamedPlugin.UnshamedLogger.LogWarning("Guide extras for " + a.m_id + " fell over: " + e.Message);
            return "";
        }
    }

    // --- lists from the live game data ----------------------------------------

    /// The prefabs of one type that the ZNetScene has loaded: the pieces, quarry
    /// nodes and trees that actually exist in the world's data.
    private static IEnumerable<T> Prefabs<T>() where T : UnityEngine.Component
    {
        // Before a world is loaded there is no ZNetScene, and the lists come out empty, not null.
        if (!ZNetScene.instance) yield break;
        foreach (var go in ZNetScene.instance.m_prefabs)
            if (go && go.GetComponent<T>() is { } c) yield return c;
    }

    private static string Pair(string label, string value, bool rich) =>
        rich ? $"{label}<pos=48%>{value}" : $"  {label}: {value}";

    /// The number in green when met and grey otherwise.
    private static string Met(string text, bool met, bool rich) =>
        rich ? $"<color={(met ? "#74D966" : Fmt.Muted)}>{text}</color>" : text;

    /// For the village and build Pieces achievements: the required tags and how
    /// much of each the visitor holds right now, against how many pieces can
    /// ever carry it. Those counts are the whole world's data and stay the
    /// same for every visitor, so they sit as a second list underneath.
    private static string Tags(Achievement a, bool rich)
    {
        var defs = ObjectDB.instance
            ? ObjectDB.instance.GetAllBuildPieces(true).Where(p => p).ToList()
            : [];

        var names = Enum.GetValues(typeof(Piece.UsageTagFlags));
        var needed = new List<(string Label, Piece.UsageTagFlags Flag, int Stat, float Need)>();
        foreach (var req in a.m_statTrigger)
        {
            // The piece-tag stats are taken to run in the same order as the UsageTagFlags values,
            // starting at Piece_tagCultivation; a stat outside that run is skipped rather than
            // mapped to the wrong tag.
            int i = (int)req.m_stat - (int)PlayerStatType.Piece_tagCultivation;
            if (i >= 0 && i < names.Length)
            {
                // The index picks the enum's i-th declared value, so the stat order and the flag
                // order have to stay in step.
                var flag = (Piece.UsageTagFlags)names.GetValue(i);
                needed.Add((Fmt.Loc("$tag_" + flag.ToString().ToLowerInvariant(), flag.ToString()), flag, i,
                    req.m_amountAboveEquals));
            }
        }

        var b = new StringBuilder();

        // With no tag stats yet, the per-visitor section is left out entirely and only the
        // world-wide lists remain.
        if (Piece.m_tagStats != null)
        {
            // Each tag counts up to 15% more than was required, and the total
            // has to go over the sum of what was required.
            float score = 0, needScore = 0;
            b.AppendLine(Fmt.Heading("Right now", rich));
            b.AppendLine(Fmt.Dim("Your pieces loaded around you, as of the last one you placed.", rich));
            foreach (var (label, _, stat, need) in needed)
            {
                // A stat past the end of the array reads as 0 held.
                int have = stat < Piece.m_tagStats.Length ? Piece.m_tagStats[stat] : 0;
                needScore += need;
                // Each tag is capped at 115% of its need: a need of 20 with 30 held adds 23 to the
                // score, with 10 held it adds 10.
                score += UnityEngine.Mathf.Min(have, need * Requirements.LenientSlack);
                b.AppendLine(Pair(label, Met($"{have} / {Requirements.Number(need)}", have >= need, rich), rich));
            }
            // The test is strictly greater than, so a score exactly equal to the summed need is
            // shown as unmet.
            b.AppendLine(Pair("Lenient score", Met($"{Requirements.Number(score)}, needs over {Requirements.Number(needScore)}",
                score > needScore, rich), rich));
            b.AppendLine(Fmt.Gap(rich));
        }

        b.AppendLine(Fmt.Heading("Pieces with each tag", rich));
        b.AppendLine("One piece can carry several tags and counts toward all of them.");
        foreach (var (label, flag, _, need) in needed)
        {
            // Distinct goes by the shown name, so two prefabs that localize the same are listed
            // and counted once.
            var holders = defs
                .Where(p => (p.m_usage & flag) != 0)
                .Select(p => Fmt.Loc(p.m_name, p.name))
                .Distinct()
                .OrderBy(n => n)
                .ToList();

            b.AppendLine(Fmt.Gap(rich));
            b.AppendLine(Fmt.Sub(label, $"{Requirements.Number(need)} needed, {holders.Count} pieces", rich));
            b.AppendLine(holders.Count == 0 ? Fmt.Dim("  none loaded", rich) : Fmt.Columns(holders, rich));
        }
        return b.ToString().TrimEnd();
    }

    /// Every pickable or mineable kind that can be credited under each stat.
    private static string Pickables(bool rich, params PlayerStatType[] stats)
    {
        var b = new StringBuilder();
        b.AppendLine(Fmt.Heading("What counts", rich));

        foreach (var stat in stats)
        {
            // Pickables with no item prefab give nothing and are left out of what counts.
            var names = Prefabs<Pickable>()
                .Where(p => p.m_harvestStat == stat && p.m_itemPrefab)
                .Select(p => Fmt.Loc(p.GetHoverName(), p.name))
                .Distinct()
                .OrderBy(n => n)
                .ToList();

            b.AppendLine(Fmt.Gap(rich));
            b.AppendLine(Fmt.Sub(Requirements.Label(stat.ToString()), $"{names.Count} kinds", rich));
            b.AppendLine(names.Count == 0 ? Fmt.Dim("  nothing loaded counts", rich) : Fmt.Columns(names, rich));
        }
        return b.ToString().TrimEnd();
    }

    /// Which axe fells each kind of tree, lowest tier that can do it.
    private static string Trees(bool rich)
    {
        var axes = ObjectDB.instance
            ? ObjectDB.instance.m_items
                .Select(i => i ? i.GetComponent<ItemDrop>() : null)
                .Where(i => i && i.m_itemData.m_shared.m_skillType == Skills.SkillType.Axes)
                .ToList()
            : [];

        string Axe(int tier)
        {
            // The lowest-tier axe at or above the needed tier is chosen, so the list names the
            // cheapest axe that works.
            var best = axes.Where(x => x.m_itemData.m_shared.m_toolTier >= tier)
                .OrderBy(x => x.m_itemData.m_shared.m_toolTier).FirstOrDefault();
            // A tier of 0 or below needs no lookup; when no loaded axe reaches the tier, the bare
            // tier number stands in.
            return tier <= 0 ? "any axe"
                : best
                    ? $"{Fmt.Loc(best.m_itemData.m_shared.m_name, best.name)} or better"
                    : $"tool tier {tier}";
        }

        var b = new StringBuilder();
        b.AppendLine(Fmt.Heading("Axe needed to fell each kind", rich));
        foreach (var g in Prefabs<TreeBase>().GroupBy(t => t.m_treeStatType).OrderBy(g => g.Key))
        {
            string kind = Requirements.Label(g.Key.ToString()).Replace("Death by ", "");
            // A kind whose trees differ in hardness is listed under its softest tree's tier.
            string axe = Axe(g.Min(t => t.m_minToolTier));
            b.AppendLine(rich
                ? Pair(kind, axe, true)
                : $"  {kind}: {axe} ({string.Join(", ", g.Select(t => t.name).Distinct())})");
        }
        return b.ToString().TrimEnd();
    }

    /// The enabled consumable recipes, bait left out, grouped by crafting station.
    private static string Cookables(bool rich)
    {
        if (!ObjectDB.instance) return "";
        var all = ObjectDB.instance.m_recipes
            .Where(r => r && r.m_item && r.m_enabled
                && r.m_item.m_itemData.m_shared.m_itemType is ItemDrop.ItemData.ItemType.Consumable
                && !r.m_item.m_itemData.m_shared.m_name.ToLower().Contains("bait"));

        var b = new StringBuilder();
        b.AppendLine(Fmt.Heading("Recipes that count", rich));
        // Recipes with no crafting station are gathered under "No station".
        foreach (var g in all.GroupBy(r => r.m_craftingStation
                     ? Fmt.Loc(r.m_craftingStation.m_name, r.m_craftingStation.name) : "No station").OrderBy(g => g.Key))
        {
            var names = g.Select(r => Fmt.Loc(r.m_item.m_itemData.m_shared.m_name, r.m_item.name))
                .Distinct().OrderBy(n => n).ToList();
            b.AppendLine(Fmt.Gap(rich));
            b.AppendLine(Fmt.Sub(g.Key, $"{names.Count} recipes", rich));
            b.AppendLine(Fmt.Columns(names, rich));
        }
        return b.ToString().TrimEnd();
    }

    /// How far the visitor is from the far-land gate, read live from their position.
    private static string Explore(bool rich, bool noMap)
    {
        // The gate counts as reached only once a coordinate is strictly past the line; at 10000 m
        // north the row reads "350 m to go".
        string Dir(string name, float along) => Pair(name,
            along > ExploreLine ? Met("past the line", true, rich) : Met($"{Requirements.Number(ExploreLine - along)} m to go", false, rich), rich);

        var player = Player.m_localPlayer;
        if (player == null) return "";
        var p = player.transform.position;
        var b = new StringBuilder();
        b.AppendLine(Fmt.Heading("Right now", rich));
        b.AppendLine(Dir("North", p.z));
        // South and West are the negative axes, so each is measured against the same positive
        // line.
        b.AppendLine(Dir("South", -p.z));
        b.AppendLine(Dir("East", p.x));
        b.AppendLine(Dir("West", -p.x));
        if (noMap)
            b.AppendLine(Pair("No Map on this world",
                Met(Achievements.IsCleanNoMap() ? "yes, it counts here" : "no, nothing counts here",
                    Achievements.IsCleanNoMap(), rich), rich));
        return b.ToString().TrimEnd();
    }

    /// The day streak this character has, and the best one there has been.
    private static string Days(bool rich)
    {
        var profile = Game.instance ? Game.instance.GetPlayerProfile() : null;
        if (profile == null) return "";
        return Fmt.Heading("Right now", rich) + "\n"
             + Pair("Current streak", $"{Requirements.Number(profile.GetStat(PlayerStatType.Day_streaks))} days", rich) + "\n"
             + Pair("Best streak", $"{Requirements.Number(profile.GetStat(PlayerStatType.Day_streaks_max))} days", rich);
    }

    /// The placements still owed after tearing pieces down.
    private static string Debt(bool rich)
    {
        var player = Player.m_localPlayer;
        if (player == null) return "";
        return Fmt.Heading("Right now", rich) + "\n"
             + Pair("Removal debt",
                 Met(player.m_buildRemoveDebt > 0
                     ? $"next {player.m_buildRemoveDebt} placement(s) won't count"
                     : "none, every placement counts",
                     player.m_buildRemoveDebt == 0, rich), rich);
    }
}
