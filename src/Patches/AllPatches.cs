/*
 * Adds camera zoom while aiming, plus chat commands that edit the zoom settings. A postfix on
 * PlayerInput.Update reads the left mouse button and a configurable key every frame and keeps two
 * static flags. While zoom applies, it narrows the camera FOV toward the settings FOV minus a
 * configured amount, using a lerp factor that grows each frame. Otherwise it restores a saved FOV.
 * A postfix on ChatBox.SendMessage parses slash commands, changes the bound config entries and
 * saves the file, so the frame postfix reads the new values on its next run.
 */
using HarmonyLib;
using BepInEx.Configuration;
using UnityEngine;
using BepInEx;
using System;

namespace BOWZOOM.Patches
{
	[HarmonyPatch]
	internal class AllPatches
	{

		//CONFIG
		public static ConfigFile CustomConfigFile = new ConfigFile(BepInEx.Paths.ConfigPath + "\\RENNENO-BOWZOOM.cfg", true);
		/// <summary>
		/// Per-bow amounts subtracted from the settings FOV at full zoom, kept in section
		/// ZOOM_CONFIG of a separate file in the BepInEx config folder. For example, with FOV 80
		/// the Wood Bow default of 10 aims at 70.
		/// </summary>
		public static ConfigEntry<float> wood_bow = CustomConfigFile.Bind("ZOOM_CONFIG", "WOOD-BOW", 10f, "WOOD-BOW CONFIG.");
		public static ConfigEntry<float> birch_bow = CustomConfigFile.Bind("ZOOM_CONFIG", "BIRCH-BOW", 15f, "BIRCH-BOW CONFIG.");
		public static ConfigEntry<float> oak_bow = CustomConfigFile.Bind("ZOOM_CONFIG", "OAK-BOW", 20f, "OAK-BOW CONFIG.");
		public static ConfigEntry<float> fir_bow = CustomConfigFile.Bind("ZOOM_CONFIG", "FIR-BOW", 30f, "FIR-BOW CONFIG.");
		public static ConfigEntry<float> ancient_bow = CustomConfigFile.Bind("ZOOM_CONFIG", "ANCIENT-BOW", 35f, "ANCIENT-BOW CONFIG.");
		public static ConfigEntry<float> normalZoom = CustomConfigFile.Bind("ZOOM_CONFIG", "NORMAL-ZOOM", 35f, "NORMAL-ZOOM CONFIG.");
		/// <summary>
		/// When true, holding the zoom key zooms by NORMAL-ZOOM. The key is stored as a Unity key
		/// name string and passed to Input.GetKey.
		/// </summary>
		public static ConfigEntry<bool> useKey = CustomConfigFile.Bind("ZOOM_CONFIG", "USE-KEY", true, "USE-KEY CONFIG.");
		public static ConfigEntry<string> zoomKeyCfg = CustomConfigFile.Bind("ZOOM_CONFIG", "USE-KEY-VAL", "z", "USE-KEY-VAL CONFIG.");

		/// <summary>
		/// Set while the left mouse button is held and cleared on its release frame.
		/// </summary>
		private static bool zoomEnabled = false;
		/// <summary>
		/// Set while the configured key is held; it is read only when USE-KEY is true.
		/// </summary>
		private static bool zoomKeyEnabled = false;
		/// <summary>
		/// Lerp accumulator: it is reset to chargeTime when zoom ends, grows by chargeTime on each
		/// zoomed frame, and is then multiplied by Time.deltaTime.
		/// </summary>
		private static float smooth = UseInventory.Instance.chargeTime;
		/// <summary>
		/// FOV to restore when zoom ends. It is refreshed from the settings on every frame a zoom
		/// input is held, so it tracks the settings value, not the zoomed camera value.
		/// </summary>
		private static int oldFOV = CurrentSettings.Instance.fov;
		private static T GetValue<T>(object instance, string fieldname)
		{
			return Traverse.Create(instance).Field(fieldname).GetValue<T>();
		}
		private static void SetValue<T>(object instance, string fieldname, object value)
		{
			Traverse.Create(instance).Field(fieldname).SetValue(value);
		}
        /// <summary>
        /// Release checks run before held checks. On the release frame GetKey is already false, so
        /// the flag stays cleared for that frame.
        /// </summary>
        [HarmonyPatch(typeof(PlayerInput), "Update")]
        private static void Postfix(PlayerInput __instance)
        {
			if (Input.GetKeyUp(KeyCode.Mouse0))
			{
				zoomEnabled = false;
			}
			if (Input.GetKey(KeyCode.Mouse0))
			{
				oldFOV = CurrentSettings.Instance.fov;
				zoomEnabled = true;
			}
			if (Input.GetKeyUp(zoomKeyCfg.Value))
			{
				zoomKeyEnabled = false;
			}
			if (Input.GetKey(zoomKeyCfg.Value))
			{
				oldFOV = CurrentSettings.Instance.fov;
				zoomKeyEnabled = true;
			}
			if (useKey.Value)
            {
				if (zoomKeyEnabled)
				{
					// Each frame the camera FOV is set between the settings FOV and that FOV minus
					// NORMAL-ZOOM, whatever item is held. Mathf.Lerp clamps t to the range 0 to 1,
					// so full zoom holds once smooth times deltaTime reaches 1. For example, FOV
					// 80, zoom 35 and t 0.2 give 73.
					smooth += UseInventory.Instance.chargeTime;
					MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - normalZoom.Value, smooth * Time.deltaTime));

					if (UseInventory.Instance.currentItem == null)
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - normalZoom.Value, smooth * Time.deltaTime));
					}
					if (UseInventory.Instance.currentItem)
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - normalZoom.Value, smooth * Time.deltaTime));
						return;
					}
				}
				else
				{
					// Mouse zoom needs an item on the hotbar. With none, the frame ends without
					// restoring the FOV.
					if (zoomEnabled)
					{
						smooth += UseInventory.Instance.chargeTime;
						if (!Hotbar.Instance.currentItem)
						{
							return;
						}
						// Item names must match exactly, case included. At most one branch
						// matches, and any other item leaves the FOV unchanged.
						if (Hotbar.Instance.currentItem.name == "Oak Bow")
						{
							MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - oak_bow.Value, smooth * Time.deltaTime));
						}
						if (Hotbar.Instance.currentItem.name == "Wood Bow")
						{
							MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - wood_bow.Value, smooth * Time.deltaTime));
						}
						if (Hotbar.Instance.currentItem.name == "Birch bow")
						{
							MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - birch_bow.Value, smooth * Time.deltaTime));
						}
						if (Hotbar.Instance.currentItem.name == "Fir bow")
						{
							MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - fir_bow.Value, smooth * Time.deltaTime));
						}
						if (Hotbar.Instance.currentItem.name == "Ancient Bow")
						{
							MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - ancient_bow.Value, smooth * Time.deltaTime));
							return;
						}
					}
					else
					{
						// No zoom input applies: reset the accumulator so the next zoom starts
						// slowly again, clear both flags and put back the saved FOV.
						smooth = UseInventory.Instance.chargeTime;
						zoomKeyEnabled = false;
						zoomEnabled = false;
						MoveCamera.Instance.UpdateFov(oldFOV);
						return;
					}
				}
			}
			else if (!useKey.Value)
            {
				if (zoomEnabled)
				{
					smooth += UseInventory.Instance.chargeTime;
					if (!Hotbar.Instance.currentItem)
					{
						return;
					}
					if (Hotbar.Instance.currentItem.name == "Oak Bow")
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - oak_bow.Value, smooth * Time.deltaTime));
					}
					if (Hotbar.Instance.currentItem.name == "Wood Bow")
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - wood_bow.Value, smooth * Time.deltaTime));
					}
					if (Hotbar.Instance.currentItem.name == "Birch bow")
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - birch_bow.Value, smooth * Time.deltaTime));
					}
					if (Hotbar.Instance.currentItem.name == "Fir bow")
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - fir_bow.Value, smooth * Time.deltaTime));
					}
					if (Hotbar.Instance.currentItem.name == "Ancient Bow")
					{
						MoveCamera.Instance.UpdateFov(Mathf.Lerp(CurrentSettings.Instance.fov, CurrentSettings.Instance.fov - ancient_bow.Value, smooth * Time.deltaTime));
						return;
					}
				}
				else
				{
					smooth = UseInventory.Instance.chargeTime;
					zoomEnabled = false;
					MoveCamera.Instance.UpdateFov(oldFOV);
					return;
				}
			}
		}
		/// <summary>
		/// Writes a reply line into the given chat box with a red [CONFIG] prefix.
		/// </summary>
		private static void replyToSender(ChatBox chatBox, string message)
		{
			chatBox.AppendMessage(-1, "<color=red> [CONFIG]: " + message + "<color=yellow>", "");
		}
		/// <summary>
		/// Messages that do not start with '/' are ignored. The rest is split on single spaces, and
		/// the lowercased first word selects the command. Later words are read by fixed position,
		/// so each command expects its full word count, for example '/bow zoom oak 25'.
		/// </summary>
		[HarmonyPatch(typeof(ChatBox), "SendMessage")]
		private static void Postfix(ChatBox __instance, string message)
		{

			if (!message.StartsWith("/"))
			{
				return;
			}
			string[] text = message.Substring(1).Split(new char[] { ' ' });
			//This part get the command in the text, removing the /, so its easier to choose which command.
			string command = text[0].ToLower();
			if (command == "config")
			{
				// '/config bowzoom zoomkey <key>' stores the key name lowercased and saves it; the
				// next frame uses the new key.
				if (text[1].ToLowerInvariant() == "bowzoom")
				{
					if (text[2].ToLowerInvariant() == "zoomkey")
					{
						zoomKeyCfg.Value = text[3].ToLowerInvariant();
						CustomConfigFile.Save();
					}
				}
				if (text[1].ToLowerInvariant() == "bowzoom")
				{
					// '/config bowzoom usekey' toggles USE-KEY and replies with the old value,
					// then the new one.
					if (text[2].ToLowerInvariant() == "usekey")
					{
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						useKey.Value = !useKey.Value;
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						CustomConfigFile.Save();
					}
				}
			}
			if (command == "bow")
			{
				// '/bow key true' or '/bow key false' sets USE-KEY directly.
				if (text[1].ToLowerInvariant() == "key")
				{
					if (text[2].ToLowerInvariant() == "true")
					{
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						useKey.Value = true;
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						CustomConfigFile.Save();
					}
					if (text[2].ToLower() == "false")
					{
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						useKey.Value = false;
						replyToSender(__instance, "Zoom Key: " + useKey.Value.ToString());
						CustomConfigFile.Save();
					}
				}
				// '/bow smooth' reports the current accumulator, which is not a config entry.
				if (text[1].ToLower() == "smooth")
				{
					replyToSender(__instance, "Smoothing: " + smooth.ToString());
					CustomConfigFile.Save();
				}
				// '/bow zoom <bow> <amount>' or '/bow fov ...' sets one bow's amount. The bow word
				// is compared case-sensitively, and float.Parse reads the amount using the current
				// culture.
				if (text[1].ToLower() == "zoom" || text[1].ToLower() == "fov")
				{
					if (text[2] == "wood")
					{
						replyToSender(__instance, "Zoom: " + wood_bow.Value.ToString());
						wood_bow.Value = float.Parse(text[3]);
						replyToSender(__instance, "Zoom: " + wood_bow.Value.ToString());
						CustomConfigFile.Save();
					}
					if (text[2] == "birch")
					{
						replyToSender(__instance, "Zoom: " + birch_bow.Value.ToString());
						birch_bow.Value = float.Parse(text[3]);
						replyToSender(__instance, "Zoom: " + birch_bow.Value.ToString());
						CustomConfigFile.Save();
					}
					if (text[2] == "oak")
					{
						replyToSender(__instance, "Zoom: " + oak_bow.Value.ToString());
						oak_bow.Value = float.Parse(text[3]);
						replyToSender(__instance, "Zoom: " + oak_bow.Value.ToString());
						CustomConfigFile.Save();
					}
					if (text[2] == "fir")
					{
						replyToSender(__instance, "Zoom: " + fir_bow.Value.ToString());
						fir_bow.Value = float.Parse(text[3]);
						replyToSender(__instance, "Zoom: " + fir_bow.Value.ToString());
						CustomConfigFile.Save();
					}
					if (text[2] == "ancient")
					{
						replyToSender(__instance, "Zoom: " + ancient_bow.Value.ToString());
						ancient_bow.Value = float.Parse(text[3]);
						replyToSender(__instance, "Zoom: " + ancient_bow.Value.ToString());
						CustomConfigFile.Save();
					}
				}
			}
		}
	}
}
