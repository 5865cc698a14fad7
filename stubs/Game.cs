// Stand-in for the game's own classes, which these machines lack: only the members that the plug-in
// calls. The host creates the singletons; the camera and the chat box keep what they are given.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Update()
	{
	}
}

public class CurrentSettings : MonoBehaviour
{
	public static CurrentSettings Instance;
	public int fov;
}

public class InventoryItem : ScriptableObject
{
}

public class UseInventory : MonoBehaviour
{
	public static UseInventory Instance;
	public float chargeTime;
	public InventoryItem currentItem;
}

public class Hotbar : MonoBehaviour
{
	public static Hotbar Instance;
	public InventoryItem currentItem;
}

public class MoveCamera : MonoBehaviour
{
	public static MoveCamera Instance;
	public float fov;

	public void UpdateFov(float newFov)
	{
		fov = newFov;
	}
}

public class ChatBox : MonoBehaviour
{
	public readonly List<string> lines = new List<string>();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SendMessage(string message)
	{
	}

	public void AppendMessage(int fromUser, string message, string fromUsername)
	{
		lines.Add(message);
	}
}
