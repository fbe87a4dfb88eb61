/*
 * Defines an inventory item that captures a tamed creature the player is looking at and later
 * re-spawns it, plus Harmony patches that wire it into the game's UI and input. TryCatch reads the
 * creature's health, level, name, saddle and several network (ZDO) values into a CollectedMonster,
 * stores it on the item with Assign, then destroys the creature; Summon does the reverse, clearing
 * the item first and writing the saved values onto a freshly instantiated prefab. The hotbar patch
 * chooses between capturing and summoning, while the right-click patch only summons. Both actions
 * set one static frame counter that blocks another summon for 30 frames.
 */
#nullable enable
using BepInEx;
using HarmonyLib;
using ItemDataManager;
using JetBrains.Annotations;
using System.Text;
using UnityEngine;
using MagicalMounts.YAML;

namespace MagicalMounts.Patches.Creature.Systems;

public static class Collect
{
    /// <summary>
    /// Layer mask for the camera raycast in Summon that picks the spawn point.
    /// </summary>
    private static readonly int MASK = LayerMask.GetMask(["Default", "static_solid", "Default_small", "piece", "piece_nonsolid", "terrain", "character", "character_net", "character_ghost", "hitbox", "character_noenv", "vehicle"]);
    public class CollectorItem : ItemData
    {
        /// <summary>
        /// Prefab name this item is limited to; an empty string means any tamed creature can be
        /// captured.
        /// </summary>
        [SerializeField] private string OnlyForMonster = "";
        
        /// <summary>
        /// Static, so it is shared by every CollectorItem; it holds the first frame after the
        /// 30-frame lockout set by TryCatch and Summon.
        /// </summary>
        private static long LatestUseFrame;

        [SerializeField]
        private CollectedMonster? _monster;
        /// <summary>
        /// Gives "None" when nothing is stored, the localized creature name when the stored prefab
        /// is registered, and "ERROR" when it is not.
        /// </summary>
        public string MonsterName => _monster is null || string.IsNullOrEmpty(_monster.Prefab)
            ? "None"
            : ZNetScene.instance.GetPrefab(_monster.Prefab)
                ? Localization.instance.Localize(ZNetScene.instance.GetPrefab(_monster.Prefab).GetComponent<Character>().m_name)
                : "ERROR";
        
        /// <summary>
        /// Stores the creature and sets the item variant: 1 when a summonable prefab is held, 0
        /// otherwise. CanSummon(false) skips the frame lockout, so the variant depends only on the
        /// stored data.
        /// </summary>
        public CollectorItem Assign(CollectedMonster monster)
        {
            _monster = monster;
            Item.m_variant = CanSummon(false) ? 1 : 0;
            // Save is called after each change so the new values are written to the item's data.
            Save();
            return this;
        }

        
        public void SetForMonster(string onlyForMonster)
        {
            OnlyForMonster = onlyForMonster;
            Save();
        }
        
        
        /// <summary>
        /// Snapshot of a captured creature. The field order in Serialize and Deserialize must match
        /// exactly.
        /// </summary>
        public class CollectedMonster : ISerializableParameter
        {
            public string Prefab = string.Empty;
            public int HP;
            public int MaxHP;
            public string Name = string.Empty;
            public int Level;
            public bool HasSaddle;
            // Extended creature data
            public string? base64Inventory; // Store inventory as serialized string
            public int CLLC; // CL&LC mod effects
            public float LovePoints; // Love/breeding progress
            public float PregnancyProgress; // Pregnancy progress

            /// <summary>
            /// Null strings are written as empty strings, so a null inventory reads back as ""
            /// rather than null.
            /// </summary>
            public void Serialize(ref ZPackage pkg)
            {
                pkg.Write(Prefab ?? "");
                pkg.Write(HP);
                pkg.Write(MaxHP);
                pkg.Write(Name ?? "");
                pkg.Write(Level);
                pkg.Write(HasSaddle);
                pkg.Write(base64Inventory ?? "");
                pkg.Write(CLLC);
                // Floats are stored as int hundredths, truncated: LovePoints 2.567 is written as
                // 256 and read back as 2.56.
                pkg.Write((int)(LovePoints * 100));
                pkg.Write((int)(PregnancyProgress * 100));
            }

            public void Deserialize(ref ZPackage pkg)
            {
                Prefab = pkg.ReadString();
                HP = pkg.ReadInt();
                MaxHP = pkg.ReadInt();
                Name = pkg.ReadString();
                Level = pkg.ReadInt();
                HasSaddle = pkg.ReadBool();
                // The six base fields must read successfully. If the package ends or fails after
                // HasSaddle, the extended fields are reset to defaults and the base fields are
                // kept.
                try
                {
                    base64Inventory = pkg.ReadString();
                    CLLC = pkg.ReadInt();
                    LovePoints = pkg.ReadInt() / 100f;
                    PregnancyProgress = pkg.ReadInt() / 100f;
                }
                catch (System.Exception ex)
                {
                    // If deserialization fails, just use defaults for extended data
                    MagicalMountsPlugin.MagicalMountsLogger.LogWarning($"Failed to deserialize extended creature data, using defaults: {ex.Message}");
                    base64Inventory = null;
                    CLLC = 0;
                    LovePoints = 0f;
                    PregnancyProgress = 0f;
                }
            }
        }
        
        /// <summary>
        /// Builds the full tooltip text. It returns a capture hint when the item is empty and an
        /// error line when the stored prefab has no Character.
        /// </summary>
        public string BuildDescription()
        {
            if (_monster is null || string.IsNullOrEmpty(_monster.Prefab))
                return "<color=yellow> Use this item on a tamed creature to capture it.</color>";
            var prefab = ZNetScene.instance.GetPrefab(_monster.Prefab);
            if (!prefab || prefab.GetComponent<Character>() is not {} character)
                return "<color=red>ERROR: Prefab not valid</color>";
                
            var sb = new StringBuilder();
            var monsterName = Localization.instance.Localize(character.m_name);
            sb.Append("Captured Creature: <color=yellow>" + monsterName + "</color>\n");
            sb.Append(string.Format("Health: <color=yellow>{0}/{1}</color>\n", _monster!.HP, _monster.MaxHP));
            sb.Append("Creature Name: <color=yellow>" + _monster.Name + "</color>\n");
            // Level 1 is shown as 0 stars: level 3 displays 2.
            sb.Append(string.Format("Creature Stars: <color=yellow>{0}</color>\n", _monster.Level - 1));
            // Add restriction info if this item is restricted to a specific monster
            if (!string.IsNullOrEmpty(OnlyForMonster) && ZNetScene.instance != null)
            {
                var restrictedPrefab = ZNetScene.instance.GetPrefab(OnlyForMonster);
                if (restrictedPrefab != null)
                {
                    var restrictedCharacter = restrictedPrefab.GetComponent<Character>();
                    if (restrictedCharacter != null)
                    {
                        sb.Append($"<color=yellow>This item can only be used on {Localization.instance.Localize(restrictedCharacter.m_name)}</color>\n");
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Example: a use at frame 100 sets LatestUseFrame to 130, so CanSummon(true) stays false
        /// until frame 131. Passing false skips the lockout and checks only that a registered
        /// prefab is stored.
        /// </summary>
        public bool CanSummon(bool useFrame = true)
        {
            return (Time.frameCount > LatestUseFrame || !useFrame) && _monster is not null && !string.IsNullOrEmpty(_monster.Prefab) && ZNetScene.instance != null && ZNetScene.instance.GetPrefab(_monster.Prefab) != null;
        }

        public void TryCatch()
        {
            // The lockout is set before any check, so a failed capture attempt also blocks
            // summoning for 30 frames.
            LatestUseFrame = Time.frameCount+30;
            if(!Player.m_localPlayer) return;
            // Get the creature the player is looking at
            if(!Player.m_localPlayer.m_hoveringCreature)
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    "You must be looking at a tamed creature to capture it");
                return;
            }
            float distance = Vector3.Distance(Player.m_localPlayer.m_hoveringCreature.transform.position, Player.m_localPlayer.transform.position);
            // The distance is measured between the two transforms, in world units.
            if(distance > 7)
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    "You are too far away from the creature to capture it");
                return;
            }
            if (!Player.m_localPlayer.m_hoveringCreature.IsTamed())
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    "You can only capture tamed creatures");
                return;
            }

            // The prefab name is the key used later by GetPrefab in Summon, CanSummon and the
            // restriction check.
            string? name = global::Utils.GetPrefabName(Player.m_localPlayer.m_hoveringCreature.gameObject);
            if (string.IsNullOrEmpty(name))
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    "Creature prefab not found");
                return;
            }
            // Check if item is restricted to a specific monster
            if (!string.IsNullOrEmpty(OnlyForMonster) && OnlyForMonster != name)
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    $"This item can only be used on {OnlyForMonster}");
                return;
            }
            // Health values are truncated to int. Love points and pregnancy are taken from the ZDO
            // as floats and lose precision below hundredths when serialized.
            CollectedMonster captured = new()
            {
                Prefab = name!,
                HP = (int)Player.m_localPlayer.m_hoveringCreature.GetHealth(),
                MaxHP = (int)Player.m_localPlayer.m_hoveringCreature.GetMaxHealth(),
                Name = Player.m_localPlayer.m_hoveringCreature.m_nview.m_zdo.GetString(ZDOVars.s_tamedName),
                Level = Player.m_localPlayer.m_hoveringCreature.GetLevel(),
                HasSaddle = Player.m_localPlayer.m_hoveringCreature.GetComponent<Tameable>().HaveSaddle(),
                CLLC = Player.m_localPlayer.m_hoveringCreature.m_nview.m_zdo.GetInt("CL&LC effect"),
                base64Inventory = Player.m_localPlayer.m_hoveringCreature.m_nview.m_zdo.GetString(ZDOVars.s_items),
                LovePoints = Player.m_localPlayer.m_hoveringCreature.m_nview.m_zdo.GetFloat("lovePoints"),
                PregnancyProgress = Player.m_localPlayer.m_hoveringCreature.m_nview.m_zdo.GetFloat("pregnant")
            };
            // Assign runs before the creature is destroyed; the lines below still read the
            // hovering creature, which is still alive at this point.
            Assign(captured);
            var monsterName = Localization.instance.Localize(Player.m_localPlayer.m_hoveringCreature.m_name);
            MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                $"Creature captured ({monsterName})");
            Vector3 capturePosition = Player.m_localPlayer.m_hoveringCreature.GetCenterPoint();
            // Each effect is optional: a missing or empty config value, or a name with no
            // registered prefab, simply skips that effect.
            string? capVFX = Registration.Config.CosmicCellCaptureVFX?.Value;
            if (!string.IsNullOrEmpty(capVFX))
            {
                var go = ZNetScene.instance?.GetPrefab(capVFX);
                if (go) Object.Instantiate(go, capturePosition, Quaternion.identity);
            }
            string? capSfx = Registration.Config.CosmicCellCaptureSFX?.Value;
            if (!string.IsNullOrEmpty(capSfx))
            {
                var go = ZNetScene.instance?.GetPrefab(capSfx);
                if (go) Object.Instantiate(go, capturePosition, Quaternion.identity);
            }
            // Ownership is claimed before Destroy so this client can remove the networked object
            // and not only its local instance.
            Player.m_localPlayer.m_hoveringCreature.m_nview.ClaimOwnership();
            ZNetScene.instance?.Destroy(Player.m_localPlayer.m_hoveringCreature.gameObject);
        }
        public void Summon()
        {
            // Same shared lockout as TryCatch, set before any early return.
            LatestUseFrame = Time.frameCount+30;
            if(!Player.m_localPlayer) return;
            var monster = _monster;
            if(monster is null || string.IsNullOrEmpty(monster.Prefab)) return;
            var prefab = ZNetScene.instance?.GetPrefab(monster.Prefab);
            if(!prefab)
            {
                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center,
                    $"Error: Could not find prefab for creature");
                return;
            }
            // The cell is cleared (variant 0) before the creature is instantiated. The values
            // restored below come from the local copy held in monster.
            Assign(new CollectedMonster());

            try
            {
                // The player's collider is off during the raycast so the ray does not stop on the
                // player. The finally block turns it back on even if spawning throws.
                Player.m_localPlayer.m_collider.enabled = false;
                // Default spawn point: 2 units ahead of the player and 2 units up.
                Vector3 spawnPos = Player.m_localPlayer.transform.position + Player.m_localPlayer.transform.forward * 2f + Vector3.up * 2f;
                if (Physics.Raycast(GameCamera.instance.m_camera.transform.position, GameCamera.instance.m_camera.transform.forward, out RaycastHit hit, 1000.0f, MASK))
                    spawnPos = Vector3.Distance(Player.m_localPlayer.transform.position, hit.point) <= 8f ? hit.point + Vector3.up * 2f : spawnPos;
                var creature = Object.Instantiate(prefab, spawnPos, Quaternion.identity);

                // Ensure we have ownership of the new creature
                if (creature != null)
                {
                    var creatureNview = creature.GetComponent<ZNetView>();
                    if (creatureNview != null && creatureNview.IsValid())
                    {
                        // Ownership lets this client's ZDO writes and RPCs below apply to the new
                        // creature.
                        creatureNview.ClaimOwnership();
                    }
                    var creatureCharacter = creature.GetComponent<Character>();
                    Vector3 summonPosition = creatureCharacter != null ? creatureCharacter.GetCenterPoint() : creature.transform.position;
                    string? sumVFX = Registration.Config.CosmicCellReleaseVFX?.Value;
                    if (!string.IsNullOrEmpty(sumVFX))
                    {
                        var go = ZNetScene.instance?.GetPrefab(sumVFX);
                        if (go) Object.Instantiate(go, summonPosition, Quaternion.identity);
                    }
                    string? sumSfx = Registration.Config.CosmicCellReleaseSFX?.Value;
                    if (!string.IsNullOrEmpty(sumSfx))
                    {
                        var go = ZNetScene.instance?.GetPrefab(sumSfx);
                        if (go) Object.Instantiate(go, summonPosition, Quaternion.identity);
                    }
                
                    if (creatureCharacter != null && creatureCharacter.m_nview != null)
                    {
                    creatureCharacter.m_nview.m_zdo.Set("CL&LC effect", monster.CLLC);
                    creatureCharacter.SetTamed(true);
                    creatureCharacter.SetLevel(monster.Level);
                    creatureCharacter.SetHealth(monster.HP);
                    
                    // Love points and pregnancy are written only when positive, so a value of 0
                    // leaves the prefab's own ZDO values untouched.
                    if(monster.LovePoints>0) creatureCharacter.m_nview.m_zdo.Set("lovePoints", monster.LovePoints);
                    if(monster.PregnancyProgress>0) creatureCharacter.m_nview.m_zdo.Set("pregnant", monster.PregnancyProgress);
                    var tameable = creatureCharacter.GetComponent<Tameable>();
                    // The name is applied by calling the name RPC handler directly, with a sender
                    // of 0.
                    if(tameable!=null) tameable.RPC_SetName(0, monster.Name, "");
                    // This is skipped only when the inventory is null, which happens after a
                    // failed extended read. An empty string is still written.
                    if(monster.base64Inventory!=null)
                        creatureCharacter.m_nview.m_zdo.Set(ZDOVars.s_items, monster.base64Inventory);
                    if(monster.HasSaddle)
                        creatureCharacter.m_nview.InvokeRPC("AddSaddle");
                }
                }
            }
            finally
            {
                Player.m_localPlayer.m_collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Replaces the entire tooltip with BuildDescription for collector items, except in the
    /// crafting view.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip),
        [typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int)])]
    private static class ItemData_GetTooltip_Patch
    {
        [UsedImplicitly]
        private static void Postfix(ItemDrop.ItemData item, bool crafting, ref string __result)
        {
            var monster = item.Data().Get<CollectorItem>();
            if (monster != null && !crafting)
                __result = monster.BuildDescription();
        }
    }

    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.OnRightClickItem))]
    private static class InventoryGui_OnRightClickItem_Patch
    {
        /// <summary>
        /// Applies only to the local player's own inventory grid. For a collector item it returns
        /// false even when no summon happens, so the default right-click action never runs for
        /// these items; right-click never captures.
        /// </summary>
        private static bool Prefix(InventoryGrid grid, ItemDrop.ItemData item)
        {
            if (grid.m_inventory != Player.m_localPlayer.m_inventory)
                return true;

            if (item != null && Player.m_localPlayer && item.Data().Get<CollectorItem>() is { } monster)
            {
                if (monster.CanSummon(true))
                    monster.Summon();

                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// m_shared belongs to the item type, so the name suffix is added only while the tooltip is
    /// built. The Postfix restores the original name saved in __state, and __state stays null for
    /// other items, so their names are not touched.
    /// </summary>
    [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.CreateItemTooltip))]
    private static class InventoryGrid_CreateItemTooltip_Patch
    {
        [UsedImplicitly]
        private static void Prefix(InventoryGrid __instance, ItemDrop.ItemData item, out string? __state)
        {
            __state = null;
            if (item != null && item.Data().Get<CollectorItem>() is { } monster)
            {
                __state = item.m_shared.m_name;
                item.m_shared.m_name += $" ({monster.MonsterName})";
            }
        }
        [UsedImplicitly]
        private static void Postfix(InventoryGrid __instance, ItemDrop.ItemData item, string? __state)
        {
            if (__state != null)
                item.m_shared.m_name = __state;
        }
    }

    [HarmonyPatch(typeof(ItemDrop), nameof(ItemDrop.GetHoverText))]
    private static class ItemDrop_GetHoverText_Patch
    {
        [UsedImplicitly]
        private static void Postfix(ItemDrop __instance, ref string __result)
        {
            // Adds the stored creature name to the hover text of a collector item lying in the
            // world.
            if (__instance.m_itemData != null && __instance.m_itemData.Data().Get<CollectorItem>() is { } monster)
                __result += $" ({monster.MonsterName})";
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.UseHotbarItem))]
    private static class Player_UseHotbarItem_Patch
    {
        [UsedImplicitly]
        private static bool Prefix(Player __instance, int index)
        {
            // Hotbar keys are 1-based and map to row 0 of the inventory: key 1 reads slot (0, 0).
            ItemDrop.ItemData item = __instance.m_inventory.GetItemAt(index - 1, 0);
            if (item != null && item.Data().Get<CollectorItem>() is { } monster)
            {
                // A cell that holds a creature never captures; the lockout only holds back its summon.
                if (!monster.CanSummon(false))
                    monster.TryCatch();
                else if (monster.CanSummon(true))
                    monster.Summon();
                // Returning false suppresses the normal hotbar use for collector items, even when
                // neither action runs.
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(Tameable), "UseItem")]
    private static class Tameable_UseItem_Patch
    {
        [UsedImplicitly]
        private static void Postfix(Player __instance, ItemDrop.ItemData item, ref bool __result)
        {
            // Forces the result to true when the item's drop prefab is named "mm_cosmic_cell"; all
            // other items keep the original result.
            if (item != null && item.m_dropPrefab?.name == "mm_cosmic_cell")
            {
                __result = true;
            }
        }
    }
}
