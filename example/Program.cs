// Host example: does the part of the game and the mod loader that these machines lack. It sets up the
// game's objects, loads the plug-in, then plays frames and chat from the lines typed on standard input.
using System;
using System.Reflection;
using BepInEx;
using BOWZOOM;
using UnityEngine;

CurrentSettings.Instance = new CurrentSettings { fov = 70 };
UseInventory.Instance = new UseInventory { chargeTime = 0.5f };
MoveCamera.Instance = new MoveCamera { fov = 70 };
Hotbar.Instance = new Hotbar();
PlayerInput player = new PlayerInput();
ChatBox chat = new ChatBox();

Main plugin = new Main();
plugin.Start();
BepInPlugin info = typeof(Main).GetCustomAttribute<BepInPlugin>();
Console.WriteLine("Loaded " + info.Name + " " + info.Version);

string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Trim().Split(' ', 2);
	string rest = words.Length > 1 ? words[1] : "";
	try
	{
		switch (words[0])
		{
			case "hold":
				Input.held.Add(Input.KeyFromName(rest));
				break;
			case "release":
				KeyCode key = Input.KeyFromName(rest);
				Input.held.Remove(key);
				Input.released.Add(key);
				break;
			case "item":
				Hotbar.Instance.currentItem = rest == "" ? null : new InventoryItem { name = rest };
				break;
			case "frames":
				for (int i = int.Parse(rest); i > 0; i--)
				{
					Time.deltaTime = 0.02f;
					try
					{
						player.Update();
					}
					finally
					{
						Input.released.Clear();
					}
					Console.WriteLine("FOV " + MoveCamera.Instance.fov);
				}
				break;
			case "chat":
				chat.lines.Clear();
				try
				{
					chat.SendMessage(rest);
				}
				finally
				{
					chat.lines.ForEach(Console.WriteLine);
				}
				break;
		}
	}
	catch (Exception e)
	{
		Console.WriteLine(e.GetType().Name + ": " + e.Message);
	}
}
