using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Unshamed.Guide;

/// Text the guide panel and the at-the-crafting-station list both read, in two
/// dialects: the plain-text form the hover boxes get, and the color/size tags
/// the in-game labels understand.
internal static class Fmt
{
    /// The warm orange of the colour scheme, used for the guide's titles.
    internal const string Accent = "#FFA13C";
    /// The grey of the secondary labels.
    internal const string Muted = "#A39884";
    /// The list text: a warmer off-white that keeps its contrast on the dark UI.
    private const string ListColor = "#D9CFBF";

    /// Longest column cell, plus a gap, that fits two to a row in the panel at
    /// the small console size.
    private const int ColumnChars = 24;

    /// A group heading: larger, bold and in the accent colour in tags, "### " in plain text.
    internal static string Heading(string text, bool rich) =>
        rich ? $"<size=112%><color={Accent}><b>{text}</b></color></size>" : $"### {text}";

    /// A second-level label, next to the small note that explains it.
    internal static string Sub(string title, string note, bool rich) =>
        rich ? $"<b>{title}</b>  <color={Muted}>{note}</color>" : $"{title} ({note})";

    /// A labelled text line, the label bolded in the tags.
    internal static string Label(string label, string text, bool rich) =>
        (rich ? $"<b>{label}</b> " : label + " ") + text;

    /// Secondary text.
    internal static string Dim(string text, bool rich) =>
        rich ? $"<color={Muted}>{text}</color>" : text;

    /// A gap between groups. Blank lines size to the line height, and the big
    /// labels' line is much taller than the small ones.
    internal static string Gap(bool rich) =>
        rich ? "<size=45%>\n</size>" : "";

    /// Names two to a row in the panel's small text, and plain in the hover box.
    internal static string Columns(IEnumerable<string> items, bool rich)
    {
        var names = items.ToList();
        // Plain text strips the tags, since hover boxes show them literally.
        if (!rich)
            return "  " + string.Join(", ", names.Select(Strip));

        var b = new StringBuilder();
        b.Append($"<size=92%><color={ListColor}>");
        string? held = null;
        foreach (var n in names)
        {
            // Width is measured without tags, so coloured names are not pushed onto their own row.
            bool wide = Strip(n).Length > ColumnChars;
            if (wide)
            {
                if (held != null) b.Append(held).Append('\n');
                held = null;
                b.Append(n).Append('\n');
            }
            else if (held == null)
            {
                held = n;
            }
            else
            {
                b.Append(held).Append("<pos=50%>").Append(n).Append('\n');
                held = null;
            }
        }
        // An odd name left waiting at the end goes out alone.
        if (held != null) b.Append(held).Append('\n');
        // The trailing newline is dropped so the closing tags sit on the last line and no blank
        // line follows the list.
        b.Length = b.Length > 0 && b[^1] == '\n' ? b.Length - 1 : b.Length;
        return b.Append("</color></size>").ToString();
    }

    /// The tags are display directives, so they do not count towards the drawn width.
    internal static string Strip(string text) => System.Text.RegularExpressions.Regex.Replace(text, @"<[^>]+>", "");

    /// Reads a $token from the loaded localization, falling back to a spaced-out
    /// form of the fallback name when the token is missing or a placeholder.
    internal static string Loc(string token, string fallback)
    {
        string text = Localization.instance.Localize(token);
        // A bracketed result is taken as a missing token; the fallback splits camel case and
        // underscores, so "TreeBirch_old" becomes "Tree Birch old".
        if (text.Length == 0 || (text.StartsWith("[") && text.EndsWith("]")))
            return System.Text.RegularExpressions.Regex.Replace(fallback, "(?<=[a-z])(?=[A-Z0-9])|_", " ").Trim();
        // Tags in the localized text are stripped so only the name is shown.
        return Strip(text).Trim();
    }
}
