/*
 * Turns an achievement's trigger lists into Requirement rows read from the current player profile,
 * then summarizes and formats them for display. For builds the rows lazily, and Count, Lenient and
 * Sorted each enumerate it again, so each call reads the profile afresh. Label, Number,
 * DifficultyText and CurrentDifficulty turn stat keys, amounts and difficulty values into readable
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Unshamed.Guide
{
    /// <summary>
    /// Breaks an achievement down into its trigger stats with progress and
    /// difficulty.
    /// </summary>
    internal static class Requirements
    {
        /// <summary>
        /// Caps how much one requirement can add to Lenient's progress: 15% above its need, so a
        /// need of 10 counts at most 11.5.
        /// </summary>
        internal const float LenientSlack = 1.15f;
        /// <summary>
        /// Yields nothing when there is no game or profile. Stats come from the profile slot
        /// indexed by the achievement's difficulty. Rows follow a fixed order: player stats, enemy
        /// stats, the eight dictionary triggers, then other achievements.
        /// </summary>
        internal static IEnumerable<Requirement> For(Achievement a)
        {
            var prof = Game.instance != null ? Game.instance.GetPlayerProfile() : null;
            if (prof == null) yield break;

            var diff = a.m_difficultyRequirement;
            var stats = prof.m_playerStats[(int)diff];

            foreach (var c in a.m_statTrigger)
            {
                // A stat the player has never recorded leaves have at 0. Met comes from the
                // trigger's own IsMet, not from comparing have with the amount here.
                stats.m_stats.TryGetValue(c.m_stat, out var have);
                yield return new Requirement(c.m_stat.ToString(), have,
                    c.m_amountAboveEquals, c.IsMet(prof, diff));
            }
            foreach (var c in a.m_enemyStatsTriggers)
            {
                // Enemy stats are kept per modifier, so the trigger's modifier picks which
                // dictionary to read.
                var dict = stats.m_enemyStats[(int)c.m_modifier];
                dict.TryGetValue(c.m_stat, out var have);
                yield return new Requirement(c.m_stat, have, c.m_amount, c.IsMet(dict, diff));
            }
            foreach (var c in Dict(a.m_knownWorldTriggers, stats.m_knownWorlds, diff)) yield return c;
            foreach (var c in Dict(a.m_knownWorldKeysTriggers, stats.m_knownWorldKeys, diff)) yield return c;
            foreach (var c in Dict(a.m_knownCommandsTriggers, stats.m_knownCommands, diff)) yield return c;
            foreach (var c in Dict(a.m_itemPickupTriggers, stats.m_itemPickupStats, diff)) yield return c;
            foreach (var c in Dict(a.m_itemCraftTriggers, stats.m_itemCraftStats, diff)) yield return c;
            foreach (var c in Dict(a.m_pickableTriggers, stats.m_pickableStats, diff)) yield return c;
            foreach (var c in Dict(a.m_foodEatenTriggers, stats.m_foodEatenStats, diff)) yield return c;
            foreach (var c in Dict(a.m_piecePlacedTriggers, stats.m_piecesPlacedStats, diff)) yield return c;

            foreach (var o in a.m_otherAchievementTriggers)
            {
                // Null links are skipped, so they count toward neither met nor total.
                if (o == null) continue;
                // Another achievement counts as 1 of 1 when unlocked and 0 of 1 otherwise.
                yield return new Requirement(o.m_name, o.m_unlocked ? 1 : 0, 1, o.m_unlocked);
            }
        }

        private static IEnumerable<Requirement> Dict(List<Achievement.DictStatRequirement> triggers,
            Dictionary<string, float> dict, DifficultyRequirement diff)
        {
            foreach (var c in triggers)
            {
                // A missing key reads as 0.
                dict.TryGetValue(c.m_stat, out var have);
                yield return new Requirement(c.m_stat, have, c.m_amount, c.IsMet(dict, diff));
            }
        }

        internal static (int met, int total) Count(Achievement a)
        {
            int met = 0, total = 0;
            // Counts every row from every trigger kind, so a requirement counted here is also
            // listed by Sorted.
            foreach (var r in For(a)) { total++; if (r.Met) met++; }
            return (met, total);
        }

        /// <summary>
        /// Sums needs and capped haves over all rows. With needs 10 and 5 and haves 30 and 0, need
        /// is 15 and have is 11.5, so a surplus on one stat can partly cover a shortfall on
        /// another.
        /// </summary>
        internal static (float have, float need) Lenient(Achievement a)
        {
            float have = 0f, need = 0f;
            foreach (var r in For(a))
            {
                need += r.Need;
                have += Math.Min(r.Have, r.Need * LenientSlack);
            }
            return (have, need);
        }

        /// <summary>
        /// Stat keys are almost never sentences. Some are enum names and a few
        /// are localization keys. Only the known ones are turned into words,
        /// so nothing is ever shown in a worse state than it arrived with.
        /// </summary>
        internal static string Label(string key)
        {
            // Also keeps the key[0] checks below from failing on an empty string.
            if (key.Length == 0) return key;
            if (char.IsLetter(key[0]) && Enum.TryParse(key, out PlayerStatType stat))
                return StatLabel(stat);
            // Only keys whose translation exists, looked up without the leading '$', are
            // localized. Angle-bracket tags are then stripped and the result trimmed.
            if (key[0] == '$' && Localization.m_instance != null
                && Localization.m_instance.m_translations.ContainsKey(key.Substring(1)))
                return Regex.Replace(Localization.m_instance.Localize(key), "<[^>]+>", "").Trim();
            return key;
        }

        private static readonly Dictionary<string, string> StatNames = new Dictionary<string, string>
        {
            ["Deaths"] = "Deaths",
            ["PlayerSpawn"] = "Spawned into a world",
            ["FishCaughtTier4"] = "Quality 4 fish caught on a rod",
            ["BossKillSolo"] = "Boss killed with nobody else hitting it",
            ["BossKillMultiplayer"] = "Boss killed with another player",
            ["LeviathanSink"] = "Leviathan made to dive",
            ["DeathByDrawBridge"] = "Death by drawbridge",
            ["DeathByAshlandsLava"] = "Death by Ashlands lava",
            ["DeathByStalagtite"] = "Death by stalactite",
            ["Tree"] = "Trees cut down",
        };

        /// <summary>
        /// Tries, in order: a "stat_" translation, the fixed table, the BuildCluster tag rule, then
        /// camel-case splitting.
        /// </summary>
        private static string StatLabel(PlayerStatType stat)
        {
            var name = stat.ToString();
            if (Localization.m_instance != null
                && Localization.m_instance.m_translations.TryGetValue("stat_" + name, out var loc))
                return loc;
            if (StatNames.TryGetValue(name, out var fixedName)) return fixedName;
            if (name.StartsWith("BuildCluster"))
            {
                // The suffix after "BuildCluster" is lower-cased and looked up as "tag_" plus the
                // suffix. If no translation is found, the raw suffix is shown.
                var tag = name.Substring("BuildCluster".Length);
                string shown = Localization.m_instance != null
                    && Localization.m_instance.m_translations.TryGetValue("tag_" + tag.ToLowerInvariant(), out var t) ? t : tag;
                return "Your pieces tagged " + shown;
            }
            // PiecesCrafted -> Pieces Crafted
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }

        internal static string Number(float value)
        {
            // Values within 0.01 of a whole number print as that integer with thousands
            // separators, so 2.996 shows as "3".
            if (Math.Abs(value - Math.Round(value)) < 0.01f)
                return ((long)Math.Round(value)).ToString("N0", CultureInfo.InvariantCulture);
            // From 100 up, values print with no decimals and with separators, so 1234.4 shows as
            // "1,234". Below 100 they keep one optional decimal, so 12.34 shows as "12.3".
            return value.ToString(value >= 100 ? "N0" : "0.#", CultureInfo.InvariantCulture);
        }

        internal static string DifficultyText(Achievement a)
        {
            // Any enemy-stat trigger switches the wording from "only" to "or harder". Very hard,
            // the one level with no "or harder", just gets its plain name in that case.
            bool alsoDeaths = a.m_enemyStatsTriggers.Count > 0;
            switch (a.m_difficultyRequirement)
            {
                case DifficultyRequirement.Any: return "Any difficulty";
                case DifficultyRequirement.Normal: return alsoDeaths ? "Normal combat difficulty or harder" : "Normal combat difficulty only";
                case DifficultyRequirement.Hard: return alsoDeaths ? "Hard combat difficulty or harder" : "Hard combat difficulty only";
                case DifficultyRequirement.VeryHard: return alsoDeaths ? "Very hard combat difficulty" : "Very hard combat difficulty only";
                default: return a.m_difficultyRequirement + (alsoDeaths ? " combat difficulty or harder" : " combat difficulty only");
            }
        }

        internal static string CurrentDifficulty()
        {
            try
            {
                var d = Achievements.GetCurrentAchievementDifficulty();
                switch (d)
                {
                    case DifficultyRequirement.Normal: return "Normal";
                    case DifficultyRequirement.VeryHard: return "Very hard";
                    case DifficultyRequirement.VeryEasy: return "Very easy";
                    // Any is shown as "unknown", the same text used when the lookup throws.
                    case DifficultyRequirement.Any: return "unknown";
                    // Values without a case here, Hard among them, show their enum name.
                    default: return d.ToString();
                }
            }
            catch (Exception) { return "unknown"; }
        }

        /// <summary>Unmet requirements first, then the met ones, each in game order.</summary>
        internal static List<Requirement> Sorted(Achievement a) => For(a).OrderBy(r => r.Met).ToList();
    }
}
