/*
 * Checks BepInEx keyboard shortcuts against Unity input, either pressed this frame or held, with
 * every modifier held. A shortcut without modifiers depends on its main key alone.
 */
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;

namespace Unshamed;

public static class KeyboardExtensions
{
	public static bool IsKeyDown(this KeyboardShortcut shortcut)
	{
		// An unset main key never matches.
		return shortcut.MainKey != KeyCode.None && Input.GetKeyDown(shortcut.MainKey) && shortcut.Modifiers.All(Input.GetKey);
	}

	public static bool IsKeyHeld(this KeyboardShortcut shortcut)
	{
		return shortcut.MainKey != KeyCode.None && Input.GetKey(shortcut.MainKey) && shortcut.Modifiers.All(Input.GetKey);
	}
}
