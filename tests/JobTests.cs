/*
 * Tests the plug-in through one shared Host fixture, which deletes any saved settings file, sets
 * up the game singletons, starts the plug-in and plays one frame. Each test then sets Input.held
 * or a Hotbar or UseInventory item and calls Frame to run PlayerInput.Update and read back the
 * camera fov. It calls Release to end a key press and Chat to send a message and collect the chat
 * box's lines. The fixture, the input sets and the singletons are all static or shared across
 * tests, so tests release the keys they press and put back the settings they change.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BOWZOOM;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace BOWZOOM.Tests
{
	/// <summary>
	/// Sets up the game's objects and loads the plug-in once for the whole run, as the host does:
	/// Harmony patches are process-wide. The first frame runs on a fresh settings file.
	/// </summary>
	public class Host
	{
		/// <summary>
		/// Relative to the working directory, so it names the same file as Paths.ConfigPath builds
		/// for the plug-in.
		/// </summary>
		public static readonly string ConfigFile = Path.Combine("BepInEx", "config", "RENNENO-BOWZOOM.cfg");
		public readonly PlayerInput player = new PlayerInput();
		public readonly ChatBox chat = new ChatBox();
		public readonly float firstFrameFov;

		public Host()
		{
			// Removing the file makes Start write the defaults, which
			// MissingSettingsFileIsWrittenWithTheDefaults reads back.
			if (File.Exists(ConfigFile))
			{
				File.Delete(ConfigFile);
			}
			CurrentSettings.Instance = new CurrentSettings { fov = 70 };
			UseInventory.Instance = new UseInventory { chargeTime = 0.5f };
			MoveCamera.Instance = new MoveCamera { fov = 70 };
			Hotbar.Instance = new Hotbar();
			new Main().Start();
			firstFrameFov = Frame();
		}

		public float Frame()
		{
			// A fixed 0.02 s step, as in the example host, keeps the eased fov values the tests
			// expect repeatable.
			Time.deltaTime = 0.02f;
			try
			{
				player.Update();
			}
			finally
			{
				// Clearing in finally means a release counts for one frame only, even when Update
				// throws.
				Input.released.Clear();
			}
			return MoveCamera.Instance.fov;
		}

		/// <summary>
		/// The next Frame then sees GetKeyUp true and GetKey false for this key.
		/// </summary>
		public void Release(KeyCode key)
		{
			Input.held.Remove(key);
			Input.released.Add(key);
		}

		public string[] Chat(string message)
		{
			// Cleared first so only the lines produced by this message are returned.
			chat.lines.Clear();
			chat.SendMessage(message);
			// Strips the colour prefixes so tests compare plain text.
			return chat.lines.Select(line => line.Replace("<color=red> [CONFIG]: ", "").Replace("<color=yellow>", "")).ToArray();
		}
	}

	public class JobTests : IClassFixture<Host>
	{
		private readonly Host host;

		public JobTests(Host host)
		{
			this.host = host;
		}

		[Fact]
		public void StartAppliesBothPostfixes()
		{
			BepInPlugin plugin = typeof(Main).GetCustomAttribute<BepInPlugin>();
			Assert.Equal(("_BOWZOOM", "BOWZOOM", "0.0.1.4"), (plugin.GUID, plugin.Name, plugin.Version));
			foreach (MethodBase original in new MethodBase[] { AccessTools.Method(typeof(PlayerInput), "Update"), AccessTools.Method(typeof(ChatBox), "SendMessage") })
			{
				// Assert.Single also fails if a second postfix was added to the same method.
				Assert.Equal("_BOWZOOM", Assert.Single(Harmony.GetPatchInfo(original).Postfixes).owner);
			}
		}

		[Fact]
		public void MissingSettingsFileIsWrittenWithTheDefaults()
		{
			Assert.Equal(new[] { "[ZOOM_CONFIG]", "WOOD-BOW = 10", "BIRCH-BOW = 15", "OAK-BOW = 20", "FIR-BOW = 30", "ANCIENT-BOW = 35", "NORMAL-ZOOM = 35", "USE-KEY = true", "USE-KEY-VAL = z", "" }, File.ReadAllLines(Host.ConfigFile));
		}

		[Fact]
		public void DrawingABowEasesTheFovInAndReleaseRestoresIt()
		{
			Assert.Equal(70f, host.firstFrameFov);
			Hotbar.Instance.currentItem = new InventoryItem { name = "Oak Bow" };
			Input.held.Add(KeyCode.Mouse0);
			Assert.Equal(69.6f, host.Frame());
			Assert.Equal(69.4f, host.Frame());
			host.Release(KeyCode.Mouse0);
			Assert.Equal(70f, host.Frame());
			Assert.Equal(70f, host.Frame());

			Hotbar.Instance.currentItem = null;
			Input.held.Add(KeyCode.Mouse0);
			// With no item in the hotbar, holding Mouse0 leaves the fov at 70.
			Assert.Equal(70f, host.Frame());
			host.Release(KeyCode.Mouse0);
			host.Frame();
		}

		[Fact]
		public void HoldingTheZoomKeyZoomsAndKeepsTheItemInUse()
		{
			InventoryItem bow = new InventoryItem { name = "Oak Bow" };
			UseInventory.Instance.currentItem = bow;
			Input.held.Add(KeyCode.Z);
			// The zoom key reaches 69.3 on its first frame, while Mouse0 with the bow drawn
			// reaches 69.6.
			Assert.Equal(69.3f, host.Frame());
			Assert.Same(bow, UseInventory.Instance.currentItem);
			host.Release(KeyCode.Z);
			Assert.Equal(70f, host.Frame());
		}

		[Fact]
		public void ChatChangesTheKeySettingsAndSavesThem()
		{
			host.Chat("/config bowzoom zoomkey X");
			Assert.Contains("USE-KEY-VAL = x", File.ReadAllLines(Host.ConfigFile));
			host.Chat("/config bowzoom zoomkey z");
			// With no value, usekey toggles the setting and reports the old value, then the new
			// one.
			Assert.Equal(new[] { "Zoom Key: True", "Zoom Key: False" }, host.Chat("/config bowzoom usekey"));
			Assert.Contains("USE-KEY = false", File.ReadAllLines(Host.ConfigFile));
			Assert.Equal(new[] { "Zoom Key: False", "Zoom Key: True" }, host.Chat("/bow key true"));
			Assert.Contains("USE-KEY = true", File.ReadAllLines(Host.ConfigFile));
		}

		[Fact]
		public void ChatChangesABowZoomAndSavesIt()
		{
			Assert.Equal(new[] { "Zoom: 20", "Zoom: 25" }, host.Chat("/bow zoom oak 25"));
			Assert.Contains("OAK-BOW = 25", File.ReadAllLines(Host.ConfigFile));
			Assert.Equal(new[] { "Zoom: 25", "Zoom: 20" }, host.Chat("/bow fov oak 20"));
		}

		[Fact]
		public void ChatReportsTheSmoothing()
		{
			Assert.Equal(new[] { "Smoothing: 0.5" }, host.Chat("/bow smooth"));
		}

		[Fact]
		public void BadInputChangesNothing()
		{
			string before = File.ReadAllText(Host.ConfigFile);
			// A word in place of a number throws, an unknown bow name gives no lines, and setting
			// the current value writes an identical file.
			Assert.Throws<FormatException>(() => host.Chat("/bow zoom oak far"));
			Assert.Empty(host.Chat("/bow zoom elm 5"));
			Assert.Equal(new[] { "Zoom: 20", "Zoom: 20" }, host.Chat("/bow zoom oak 20"));
			Assert.Equal(before, File.ReadAllText(Host.ConfigFile));

			// The lower-case "bow" does not match, so no zoom is applied.
			Hotbar.Instance.currentItem = new InventoryItem { name = "Oak bow" };
			Input.held.Add(KeyCode.Mouse0);
			Assert.Equal(70f, host.Frame());
			host.Release(KeyCode.Mouse0);
			host.Frame();
		}

		[Fact]
		public void ZoomKeyDoesNothingWhenTurnedOff()
		{
			host.Chat("/bow key false");
			Input.held.Add(KeyCode.Z);
			Assert.Equal(70f, host.Frame());
			host.Release(KeyCode.Z);
			host.Frame();

			Hotbar.Instance.currentItem = null;
			Input.held.Add(KeyCode.Mouse0);
			Assert.Equal(70f, host.Frame());
			host.Release(KeyCode.Mouse0);
			host.Frame();
			host.Chat("/bow key true");
		}
	}
}
