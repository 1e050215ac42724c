/*
 * Works out which shield, if any, is under the mouse cursor in the local player's inventory grid
 * and stores it in InventoryGui_Patches.LastHoveredShield for the style-cycling key handler. It
 * runs after every InventoryGrid.UpdateGui call. On the first successful run it finds the grid's
 * slot list and each slot's position and rect members through reflection and caches them in static
 * fields. On every call after that, it tests each slot's screen rectangle against the mouse
 * position. When a call returns early (another grid, no local player, or a hidden inventory), the
 * shared field keeps its previous value.
 */
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace ShieldRestyler.Patches
{
    [HarmonyPatch(typeof(InventoryGrid), "UpdateGui")]
    public static class InventoryGrid_UpdateGui_Patch
    {
        // Cached reflection handles (discovered on first run)
        private static FieldInfo    _elementsField  = null;
        private static PropertyInfo _positionProp   = null;
        private static MethodInfo   _getRectMethod  = null;
        /// <summary>
        /// Set only after every required member has been found; until then, each call retries
        /// discovery.
        /// </summary>
        private static bool         _ready          = false;

        [HarmonyPostfix]
        private static void Postfix(InventoryGrid __instance)
        {
            if (Player.m_localPlayer == null) return;
            if (__instance.GetInventory() != Player.m_localPlayer.GetInventory()) return;
            if (!InventoryGui.IsVisible()) return;

            // ------------------------------------------------------------------
            // First-run reflection discovery
            // ------------------------------------------------------------------
            if (!_ready)
            {
                var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

                _elementsField = typeof(InventoryGrid).GetField("m_elements", flags);
                if (_elementsField == null)
                {
                    Log("m_elements field not found");
                    return;
                }

                // The slot type is taken from the first entry, so discovery returns without
                // setting _ready until the grid has built at least one slot.
                var list = _elementsField.GetValue(__instance) as System.Collections.IList;
                if (list == null || list.Count == 0) return;

                var elemType = list[0].GetType();

                _positionProp = elemType.GetProperty("Position",
                    flags | BindingFlags.GetProperty);
                // When there is no Position property but the backing field exists, _positionProp
                // stays null and the slot loop reads that field instead; discovery stops only when
                // neither exists.
                if (_positionProp == null)
                {
                    var posField = elemType.GetField("<Position>k__BackingField", flags);
                    if (posField != null)
                    {
                        Log("Using backing field for Position on " + elemType.Name);
                    }
                    else
                    {
                        Log("Position property/field not found on element type");
                        return;
                    }
                }

                _getRectMethod = elemType.GetMethod("GetElementRectTransform", flags);
                // A missing method is not fatal, because each slot then falls back to the
                // RectTransform on its m_button field.
                if (_getRectMethod == null)
                    Log("GetElementRectTransform not found — falling back to m_button");

                _ready = true;
                Log("InventoryGrid fields resolved on type '" + elemType.Name + "'.");
            }

            if (!_ready) return;

            // ------------------------------------------------------------------
            // Per-frame hover scan
            // ------------------------------------------------------------------
            var elements = _elementsField.GetValue(__instance) as System.Collections.IList;
            if (elements == null) return;

            var     inventory  = __instance.GetInventory();
            Vector3 mousePos   = Input.mousePosition;
            ItemDrop.ItemData hovered = null;
            var     flags2     = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            foreach (var elem in elements)
            {
                // Get RectTransform for this element
                RectTransform rect = null;
                if (_getRectMethod != null)
                {
                    rect = _getRectMethod.Invoke(elem, null) as RectTransform;
                }
                // Also reached when the method exists but returns something that is not a
                // RectTransform.
                if (rect == null)
                {
                    var btnField = elem.GetType().GetField("m_button", flags2);
                    var btn = btnField?.GetValue(elem) as Button;
                    rect = btn?.GetComponent<RectTransform>();
                }
                // Inactive slots are skipped so that hidden elements cannot match the cursor.
                if (rect == null || !rect.gameObject.activeInHierarchy) continue;

                if (!RectTransformUtility.RectangleContainsScreenPoint(rect, mousePos))
                    continue;

                // Get grid position
                Vector2i pos;
                if (_positionProp != null)
                    pos = (Vector2i)_positionProp.GetValue(elem);
                else
                {
                    var posField = elem.GetType().GetField("<Position>k__BackingField", flags2);
                    pos = (Vector2i)posField.GetValue(elem);
                }

                // GetItemAt can return null for an empty cell, which then clears the hovered
                // shield below.
                hovered = inventory.GetItemAt(pos.x, pos.y);
                // The first slot whose rectangle contains the cursor decides the result, and later
                // slots are not checked.
                break;
            }

            // Written on every full pass, so hovering a non-shield item, an empty cell or no slot
            // at all resets it to null.
            InventoryGui_Patches.LastHoveredShield =
                (hovered != null && hovered.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield)
                    ? hovered
                    : null;
        }

        private static void Log(string msg)
        {
            ShieldRestylerPlugin.Log.LogInfo("[ShieldRestyler] " + msg);
        }
    }
}
