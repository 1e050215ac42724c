/*
 * Maps shield prefab names to the ordered list of style labels each shield can cycle through. The
 * patches look a shield up here by the name that GetPrefabName returns. A shield whose name has no
 * entry is skipped by both the style-cycling key and the restore on spawn. A label's position in
 * its list is the value written to the item's m_variant and saved per slot, so index 0 is the
 * first label and the list length sets where cycling wraps.
 */
using System.Collections.Generic;

namespace ShieldRestyler.Data
{
    public static class ShieldVariantDatabase
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively by the default string comparer. The order
        /// of each list matters: inserting or reordering labels shifts which saved index means
        /// which label, while appending keeps existing indices valid. Lists run from three to seven
        /// labels, and InventoryGui_Patches uses Count as the modulus when advancing a shield's
        /// style.
        /// </summary>
        public static readonly Dictionary<string, List<string>> Variants = new Dictionary<string, List<string>>
        {
            { "ShieldWood",            new List<string> { "Plain", "Iron Rivets",   "Sun Cross",    "Spirals"                                          } },
            { "ShieldWoodTower",       new List<string> { "Plain", "Diamond",       "Cross",        "Banded"                                           } },
            { "ShieldBoneTower",       new List<string> { "Ribbed", "Skull Face",   "Spine Cross",  "Jagged"                                           } },
            { "ShieldBronze",          new List<string> { "Plain", "Concentric Rings", "Sun Boss",  "Etched Rim"                                       } },
            { "ShieldBronzeBuckler",   new List<string> { "Plain", "Punched",        "Riveted",      "Embossed"                                         } },
            { "ShieldIron",            new List<string> { "Plain", "Banded", "Studded", "Engraved",  "Worn"                                                     } },
            { "ShieldIronTower",       new List<string> { "Plain", "Flanged", "Cross Guard", "Spiked", "Runic"                                                  } },
            { "ShieldIronBuckler",     new List<string> { "Smooth", "Hammered", "Punched", "Etched"                                                             } },
            { "ShieldSilver",          new List<string> { "Plain", "Moon Crest", "Wolf Howl", "Frost Rune", "Dragon Fang", "Blizzard"                           } },
            { "ShieldBlackmetal",      new List<string> { "Plain", "Serpent Eye", "Fuling Glyph", "Death Mark", "Tar Splash", "Runed", "Warlord"             } },
            { "ShieldBlackmetalTower", new List<string> { "Plain", "Spiked", "Rune Wall", "Glyph Crest", "War Chief", "Obsidian"                                } },
            { "ShieldCarapace",        new List<string> { "Natural", "Polished", "Cracked", "Runed", "Seeker Glyph"                                             } },
            { "ShieldCarapaceBuckler", new List<string> { "Natural", "Polished", "Cracked", "Runed"                                                              } },
            { "ShieldFlametal",        new List<string> { "Ember", "Scorched", "Molten", "Ash Rune", "Cinder Crest", "Inferno"                                  } },
            { "ShieldFlametalTower",   new List<string> { "Ember", "Scorched", "Molten", "Ash Rune", "Cinder Crest", "Inferno", "Volcanic"                      } },
            { "ShieldGold",            new List<string> { "Style 1", "Style 2", "Style 3", "Style 4", "Style 5"                                                 } },
            { "ShieldGoldTower",       new List<string> { "Style 1", "Style 2", "Style 3", "Style 4", "Style 5"                                                 } },
            { "ShieldRoots",           new List<string> { "Style 1", "Style 2", "Style 3"                                                                       } },
        };

        /// <summary>
        /// Callers check this before GetVariants, so they never get the null that GetVariants
        /// returns for an unknown name.
        /// </summary>
        public static bool HasVariants(string prefabName) => Variants.ContainsKey(prefabName);

        public static List<string> GetVariants(string prefabName)
        {
            // Returns the stored list itself rather than a copy, so a caller that changed it would
            // change the table for every later lookup.
            return Variants.TryGetValue(prefabName, out var list) ? list : null;
        }
    }
}
