/*
 * Yields the profile's known commands, lowercased for lookup, that the terminal's command table
 * flags as cheats.
 */
using System.Collections.Generic;
using System.Linq;

namespace Unshamed;

internal static class CheatFlags
{
	internal static IEnumerable<string> CheatCommandsUsed(PlayerProfile profile) =>
		profile.m_playerStats[0].m_knownCommands.Keys.Where(k => Terminal.commands.TryGetValue(k.ToLower(), out var cmd) && cmd.IsCheat);
}
