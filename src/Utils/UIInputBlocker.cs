using HarmonyLib;
using UnityEngine;

namespace MagicalMounts.Utils
{
    /// <summary>
    /// Clears player control inputs while game menus are open.
    /// </summary>
    [HarmonyPatch]
    public static class UIInputBlocker
    {
        public static bool IsUIOpen()
        {
            // This list adds the inventory to the movement list, so the inventory blocks actions
            // but still lets the player move.
            return Console.IsVisible() ||
                   (Chat.instance != null && Chat.instance.HasFocus()) ||
                   InventoryGui.IsVisible() ||
                   Menu.IsVisible() ||
                   TextInput.IsVisible() ||
                   StoreGui.IsVisible() ||
                   Minimap.IsOpen();
        }

        /// <summary>
        /// Checks if any UI that should block player movement is open
        /// </summary>
        public static bool IsMovementBlockingUIOpen()
        {
            // Only block movement for major UIs, not for minor interactions like building pieces
            return Console.IsVisible() ||
                   (Chat.instance != null && Chat.instance.HasFocus()) ||
                   Menu.IsVisible() ||
                   TextInput.IsVisible() ||
                   StoreGui.IsVisible() ||
                   Minimap.IsOpen();
        }

        /// <summary>
        /// Priority.First puts this prefix ahead of other SetControls prefixes, so they and the
        /// original method receive the cleared inputs.
        /// </summary>
        [HarmonyPatch(typeof(Player), "SetControls")]
        [HarmonyPrefix]
        [HarmonyPriority(Priority.First)]
        // ReSharper disable once RedundantAssignment
        private static void SetControls_Prefix(ref Vector3 movedir, ref bool attack, ref bool attackHold,
            ref bool secondaryAttack, ref bool block, ref bool blockHold, ref bool jump, ref bool crouch,
            ref bool run, ref bool autoRun)
        {
            // Block player movement and other controls when major UIs that should block input are open
            if (IsMovementBlockingUIOpen())
            {
                // Movement, running and jumping are cleared only for the major UIs in
                // IsMovementBlockingUIOpen.
                movedir = Vector3.zero;
                run = false;
                autoRun = false;
                jump = false;
            }
            
            // Block interaction controls when any UI is open (including building menus)
            if (IsUIOpen())
            {
                // Attack, block and crouch inputs are cleared whenever any UI in IsUIOpen is
                // showing, including the inventory.
                attack = false;
                attackHold = false;
                secondaryAttack = false;
                block = false;
                blockHold = false;
                crouch = false;
            }
        }
    }
}
