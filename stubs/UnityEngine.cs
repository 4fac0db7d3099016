// Stand-in for the parts of Unity's engine (UnityEngine) that the plug-ins use. The engine itself is
// not here: game objects hold components, Awake runs as Unity runs it, and the host presses keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	public virtual string name { get; set; } = "";

	// Unity's bool test: a missing object is false.
	public static implicit operator bool(Object o) => o is not null;
}

public class GameObject : Object
{
	private readonly List<Component> m_components = new();
	private bool m_active = true;

	public GameObject(string name = "")
	{
		this.name = name;
		transform = AddComponent<Transform>();
	}

	public Transform transform { get; }

	public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	public Component AddComponent(Type type)
	{
		Component component = (Component)Activator.CreateInstance(type);
		component.gameObject = this;
		m_components.Add(component);
		if (m_active)
			Wake(component);
		return component;
	}

	// As in Unity, a component added to an inactive object wakes once the object becomes active.
	public void SetActive(bool value)
	{
		m_active = value;
		if (value)
			m_components.ForEach(Wake);
	}

	private static void Wake(Component component)
	{
		if (component.m_awake)
			return;
		component.m_awake = true;
		component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
	}
}

public class Component : Object
{
	internal bool m_awake;

	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component { }

public class Transform : Component
{
	public Vector3 position;
}

public struct Vector3(float x, float y, float z)
{
	public float x = x, y = y, z = z;
}

public static class Mathf
{
	public static float Min(float a, float b) => Math.Min(a, b);
}

public enum KeyCode
{
	None, Backspace, Tab, Return, Escape, Space,
	A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
}

public static class Input
{
	private static readonly HashSet<KeyCode> s_held = new();
	private static readonly HashSet<KeyCode> s_down = new();

	public static bool GetKey(KeyCode key) => s_held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

	// The host's side: a key goes down or comes up, and a new frame begins.
	public static void Press(KeyCode key)
	{
		if (s_held.Add(key))
			s_down.Add(key);
	}

	public static void Release(KeyCode key) => s_held.Remove(key);
	public static void NextFrame() => s_down.Clear();
}
