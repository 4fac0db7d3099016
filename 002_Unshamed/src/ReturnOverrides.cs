using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace Unshamed;

// Forces bool-returning methods and bool property getters to return a fixed value by patching in
// postfixes that overwrite the result after the original has run.
//
// Names are resolved with AccessTools.TypeByName, so types from any loaded assembly can be named.
internal static class ReturnOverrides
{
    private static readonly HarmonyMethod TruePostfix =
        new HarmonyMethod(AccessTools.Method(typeof(ReturnOverrides), nameof(ReturnTrue)));

    private static readonly HarmonyMethod FalsePostfix =
        new HarmonyMethod(AccessTools.Method(typeof(ReturnOverrides), nameof(ReturnFalse)));

    internal static void Apply(Harmony harmony, string forceTrue, string forceFalse)
    {
        foreach (MethodInfo method in Resolve(forceTrue))
            Patch(harmony, method, TruePostfix, "true");

        // This runs after the true list, so a method named in both gets both postfixes, and the
        // false one, added later, runs last.
        foreach (MethodInfo method in Resolve(forceFalse))
            Patch(harmony, method, FalsePostfix, "false");
    }

    private static void Patch(Harmony harmony, MethodInfo method, HarmonyMethod postfix, string value)
    {
        // A failure is logged and skipped so that later entries are still patched.
        try
        {
            harmony.Patch(method, postfix: postfix);
            UnshamedPlugin.UnshamedLogger.LogInfo($"Forcing {method.DeclaringType?.Name}.{method.Name} to return {value}");
        }
        catch (Exception error)
        {
            UnshamedPlugin.UnshamedLogger.LogError($"Couldn't patch {method.DeclaringType?.Name}.{method.Name}: {error.Message}");
        }
    }

    private static IEnumerable<MethodInfo> Resolve(string entries)
    {
        if (string.IsNullOrWhiteSpace(entries))
            yield break;

        foreach (string entry in entries.Split(',').Select(e => e.Trim()).Where(e => e.Length > 0))
        {
            // Entries like "A::" or "::B" leave one part and "A::B::C" leaves three, so each is
            // rejected below.
            string[] parts = entry.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                UnshamedPlugin.UnshamedLogger.LogError($"'{entry}' isn't a Type::Method entry, skipping it");
                continue;
            }

            Type type = AccessTools.TypeByName(parts[0]);
            if (type == null)
            {
                UnshamedPlugin.UnshamedLogger.LogError($"No type named '{parts[0]}', skipping '{entry}'");
                continue;
            }

            MethodInfo[] found = Candidates(type, parts[1]).ToArray();
            if (found.Length == 0)
            {
                UnshamedPlugin.UnshamedLogger.LogError($"{type.Name} has no bool-returning '{parts[1]}', skipping it");
                continue;
            }

            // Every bool overload with this name is patched, plus a matching property getter.
            foreach (MethodInfo method in found)
                yield return method;
        }
    }

    // A method (overloads included) or a property's getter.
    private static IEnumerable<MethodInfo> Candidates(Type type, string name)
    {
        // Abstract methods have no body to patch. Inherited public methods match too.
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                     .Where(m => m.Name == name && m.ReturnType == typeof(bool) && !m.IsAbstract))
            yield return method;

        PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        if (property?.PropertyType == typeof(bool) && property.GetMethod != null)
            yield return property.GetMethod;
    }

    /// <summary>
    /// Harmony fills the parameter named __result with the original's return value, so the name
    /// must stay as is; ref lets the postfix replace it. The original still runs, side effects
    /// included.
    /// </summary>
    private static void ReturnTrue(ref bool __result) => __result = true;
    private static void ReturnFalse(ref bool __result) => __result = false;
}
