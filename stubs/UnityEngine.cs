// Stand-in for the Unity engine (UnityEngine), which these machines lack: only the members that the
// plug-in calls. The host sets the held and released keys and the frame time each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null);
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class MonoBehaviour : Object
	{
	}

	public enum KeyCode
	{
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Mouse0
	}

	public static class Input
	{
		/// <summary>
		/// Keys held this frame, and keys released since the last frame.
		/// </summary>
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return released.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(KeyFromName(name));
		}

		/// <summary>
		/// Key names are the lower-case key codes ("z", "mouse0"); any other name throws.
		/// </summary>
		public static KeyCode KeyFromName(string name)
		{
			foreach (KeyCode key in Enum.GetValues<KeyCode>())
			{
				if (key.ToString().ToLowerInvariant() == name)
				{
					return key;
				}
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0f, 1f);
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}
}
