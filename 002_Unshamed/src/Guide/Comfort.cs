using System.Linq;
using System.Text;

namespace Unshamed.Guide;

/// The comfort levels for GrindComfort: every build piece that gives comfort,
/// by comfort group. Only the best piece of a group counts, and a piece with
/// no group counts on its own.
internal static class Comfort
{
    internal static string Describe(bool rich)
    {
        if (!ObjectDB.instance) return "";
        var pieces = ObjectDB.instance.GetAllBuildPieces(true).Where(p => p && p.m_comfort > 0);

        var b = new StringBuilder();
        b.AppendLine(Fmt.Heading("Comfort levels", rich));
        b.AppendLine("Only the best piece of each group counts; a piece with no group counts on its own.");
        foreach (var g in pieces.GroupBy(p => p.m_comfortGroup).OrderBy(g => g.Key))
        {
            // The ungrouped pieces add up, each group gives only its best.
            int value = g.Key == Piece.ComfortGroup.None ? g.Sum(p => p.m_comfort) : g.Max(p => p.m_comfort);
            b.AppendLine(Fmt.Gap(rich));
            b.AppendLine(Fmt.Sub(g.Key == Piece.ComfortGroup.None ? "No group" : g.Key.ToString(), $"+{value}", rich));
            b.AppendLine(Fmt.Columns(g.OrderByDescending(p => p.m_comfort)
                .Select(p => $"{Fmt.Loc(p.m_name, p.name)} +{p.m_comfort}"), rich));
        }
        return b.ToString().TrimEnd();
    }
}
