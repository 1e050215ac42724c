/*
 * Adds a key handler to the inventory screen that advances the style of the shield under the
 * cursor. A postfix on InventoryGui.Update, attached by hand in Apply, reads the shield recorded
 * by the inventory-grid patch. It steps that shield's m_variant through its list in
 * ShieldVariantDatabase and saves the new index for the slot through StyleSaveData.
 */
using System.Reflection;
using System.Text;
using HarmonyLib;
using ShieldRestyler.Data;
using UnityEngine;
using static ShieldRestyler.ShieldRestylerPlugin;

namespace ShieldRestyler.Patches
{
    public static class InventoryGui_Patches
    {
        internal static ItemDrop.ItemData LastHoveredShield;

        public static void Apply(Harmony harmony)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            var updateMethod = typeof(InventoryGui).GetMethod("Update", flags);
            // If the method is not found, nothing is patched and the key does nothing, with no log
            // message.
            if (updateMethod != null)
            {
                harmony.Patch(updateMethod, postfix: new HarmonyMethod(typeof(InventoryGui_Patches), nameof(Update_Postfix)));
                Log.LogInfo("[ShieldRestyler] Patched InventoryGui.Update");
            }
        }

        private static void Update_Postfix()
        {
            if (!InventoryGui.IsVisible()) return;

            // Only the shortcut's main key is tested here; its modifier keys are ignored.
            var key = OpenStylerKey.Value.MainKey;
            if (!Input.GetKeyDown(key)) return;

            if (LastHoveredShield == null)
                return;

            string prefabName = GetPrefabName(LastHoveredShield);

            if (!ShieldVariantDatabase.HasVariants(prefabName))
                return;

            var variants = ShieldVariantDatabase.GetVariants(prefabName);
            // Wraps at the list length: with four labels and m_variant 3, (3 + 1) % 4 gives 0.
            int next = (LastHoveredShield.m_variant + 1) % variants.Count;
            LastHoveredShield.m_variant = next;

            string slotKey = StyleSaveData.MakeSlotKey(LastHoveredShield);
            StyleSaveData.SetChoice(slotKey, next);

            Log.LogInfo($"[ShieldRestyler] {LastHoveredShield.m_shared.m_name} → variant {next} ({variants[next]})");
        }

        internal static string GetPrefabName(ItemDrop.ItemData item)
        {
            if (item.m_dropPrefab != null)
                return item.m_dropPrefab.name;

            // Without a drop prefab, the name is rebuilt from the shared name. For example,
            // $item_shield_wood loses its prefix, splits on '_' into shield and wood, and each
            // part is capitalised to give ShieldWood; empty parts from doubled underscores are
            // dropped.
            string raw = item.m_shared.m_name.Replace("$item_", "");
            var parts  = raw.Split('_');
            var sb     = new StringBuilder();
            foreach (var p in parts)
                if (p.Length > 0) sb.Append(char.ToUpper(p[0])).Append(p.Substring(1));
            return sb.ToString();
        }
    }
}
