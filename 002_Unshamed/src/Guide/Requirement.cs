namespace Unshamed.Guide;

/// One requirement row, what the visitor has against what the card needs.
internal readonly struct Requirement
{
    internal readonly string Key;
    internal readonly float Have;
    internal readonly float Need;
    internal readonly bool Met;

    /// <summary>
    /// Met is passed in, not worked out from Have and Need, so a row can be met by a rule other
    /// than Have reaching Need.
    /// </summary>
    internal Requirement(string key, float have, float need, bool met)
    {
        Key = key;
        Have = have;
        Need = need;
        Met = met;
    }

    internal string Label => Requirements.Label(Key);
    internal string Progress => $"{Requirements.Number(Have)} / {Requirements.Number(Need)}";
}
