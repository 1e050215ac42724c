/*
 * Plugin entry point that, on load, stores the logger the other classes write through, binds the
 * style-cycling key in the config file with the backquote key as its default, and applies the
 * patches.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using ShieldRestyler.Patches;
using UnityEngine;

namespace ShieldRestyler
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInProcess("valheim.exe")]
    public class ShieldRestylerPlugin : BaseUnityPlugin
    {
        public const string PluginGUID    = "TelmeRa.ShieldRestyler";
        public const string PluginName    = "Shield Restyler";
        public const string PluginVersion = "1.0.1";

        internal static ManualLogSource Log;

        public static ConfigEntry<KeyboardShortcut> OpenStylerKey;

        private readonly Harmony _harmony = new Harmony(PluginGUID);

        private void Awake()
        {
            // Assigned first, since the patches and StyleSaveData log through this static field.
            Log = Logger;

            OpenStylerKey = Config.Bind(
                "General",
                "OpenStylerKey",
                new KeyboardShortcut(KeyCode.BackQuote),
                "Press while hovering a shield in the inventory grid to cycle its visual style.");

            // PatchAll applies the attribute-marked patches for the inventory grid and player
            // spawn; InventoryGui.Update is patched separately through Apply because that class
            // carries no patch attribute.
            _harmony.PatchAll();
            InventoryGui_Patches.Apply(_harmony);

            Log.LogInfo($"{PluginName} {PluginVersion} loaded. Press [{OpenStylerKey.Value.MainKey}] while hovering a shield to cycle styles.");
        }

        /// <summary>
        /// Removes every patch made under this plugin's Harmony id.
        /// </summary>
        private void OnDestroy() => _harmony.UnpatchSelf();
    }
}
