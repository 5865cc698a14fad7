/*
 * Plugin entry point: the constructor takes the BepInEx logger, creates a Harmony instance keyed
 * by GUID, and records this assembly and its folder. Start then applies every Harmony patch class
 * found in that assembly.
 */
using BepInEx;
using HarmonyLib;
using System.IO;

namespace BOWZOOM
{
    [BepInPlugin(GUID, MODNAME, VERSION)]
    public class Main : BaseUnityPlugin
    {

        //MAIN NEEDS
        public const string MODNAME = "BOWZOOM";
        public const string AUTHOR = "";
        public const string GUID = "_" + MODNAME;
        public const string VERSION = "0.0.1.4";
        internal readonly BepInEx.Logging.ManualLogSource log;
        internal readonly Harmony harmony;
        internal readonly System.Reflection.Assembly assembly;
        public readonly string modFolder;

        public Main()
        {
            log = Logger;
            harmony = new Harmony(GUID);
            assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Folder that holds the plugin DLL.
            modFolder = Path.GetDirectoryName(assembly.Location);
        }

        public void Start()
        {
            // Patches
            harmony.PatchAll(assembly);
        }

    }
}
