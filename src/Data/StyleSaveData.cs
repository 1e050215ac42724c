/*
 * Keeps the style index chosen for each shield slot of the current character in memory and mirrors
 * it to a per-character text file under the BepInEx config folder, one key=index line per slot.
 * LoadForCharacter must run first because it sets the character whose file SetChoice rewrites;
 * until then, choices live only in memory.
 */
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Logging;

namespace ShieldRestyler.Data
{
    public static class StyleSaveData
    {
        private static readonly string SaveDir = Path.Combine(Paths.ConfigPath, "ShieldRestyler");
        private static Dictionary<string, int> _choices = new Dictionary<string, int>();
        /// <summary>
        /// Empty until LoadForCharacter runs; SaveToDisk treats empty as no character and writes
        /// nothing.
        /// </summary>
        private static string _currentCharacter = "";

        private static ManualLogSource Log => ShieldRestylerPlugin.Log;

        public static int GetChoice(string slotKey, int fallback)
        {
            return _choices.TryGetValue(slotKey, out int v) ? v : fallback;
        }

        public static void SetChoice(string slotKey, int variant)
        {
            _choices[slotKey] = variant;
            // Every change rewrites the whole file from the dictionary.
            SaveToDisk();
        }

        public static void LoadForCharacter(string characterName)
        {
            _currentCharacter = characterName;
            _choices.Clear();

            string path = GetSavePath(characterName);
            if (!File.Exists(path)) return;

            foreach (var line in File.ReadAllLines(path))
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                var parts = line.Split('=');
                // A line such as ShieldWood_2_0=3 splits into two parts and stores 3 under
                // ShieldWood_2_0. Lines with no '=' or with more than one, or with a value that is
                // not an integer, are skipped, and a repeated key keeps its last value.
                if (parts.Length == 2 && int.TryParse(parts[1], out int v))
                    _choices[parts[0]] = v;
            }

            Log.LogDebug($"[StyleSaveData] Loaded {_choices.Count} choices for '{characterName}'.");
        }

        private static void SaveToDisk()
        {
            if (string.IsNullOrEmpty(_currentCharacter)) return;

            Directory.CreateDirectory(SaveDir);
            var lines = new List<string>();
            foreach (var kv in _choices)
                lines.Add($"{kv.Key}={kv.Value}");
            File.WriteAllLines(GetSavePath(_currentCharacter), lines);
        }

        private static string GetSavePath(string characterName)
            => Path.Combine(SaveDir, characterName + ".cfg");

        public static string MakeSlotKey(ItemDrop.ItemData item)
        {
            // The key joins the drop prefab name, or the raw shared name when there is no prefab,
            // with the grid cell: ShieldWood_2_0 for column 2, row 0. A shield moved to another
            // cell gets a different key, so a choice saved under the old cell does not follow it.
            string prefab = item.m_dropPrefab != null ? item.m_dropPrefab.name : item.m_shared.m_name;
            return $"{prefab}_{item.m_gridPos.x}_{item.m_gridPos.y}";
        }
    }
}
