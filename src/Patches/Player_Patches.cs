/*
 * Restores saved shield styles when the local player spawns. It loads the save file named after
 * the active profile, or "unknown" when no name is available, then sets m_variant on each shield
 * in the inventory that has a database entry.
 */
using HarmonyLib;
using ShieldRestyler.Data;

namespace ShieldRestyler.Patches
{
    [HarmonyPatch(typeof(Player), "OnSpawned")]
    public static class Player_OnSpawned_Patch
    {
        [HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            if (__instance != Player.m_localPlayer) return;

            string charName = Game.instance?.GetPlayerProfile()?.GetName() ?? "unknown";
            StyleSaveData.LoadForCharacter(charName);

            var inventory = __instance.GetInventory();
            if (inventory == null) return;

            foreach (var item in inventory.GetAllItems())
            {
                if (item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Shield) continue;

                string prefabName = InventoryGui_Patches.GetPrefabName(item);
                if (!ShieldVariantDatabase.HasVariants(prefabName)) continue;

                string slotKey = StyleSaveData.MakeSlotKey(item);
                // A slot with no saved choice keeps its current variant.
                item.m_variant = StyleSaveData.GetChoice(slotKey, item.m_variant);
            }
        }
    }
}
