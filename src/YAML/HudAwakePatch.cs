/*
 * After Hud.Awake, running after other postfixes, sets CategoryRefreshNeeded and calls
 * CreateCategoryTabs on PieceManager.PiecePrefabManager.
 */
using HarmonyLib;

namespace MagicalMounts.YAML
{
    [HarmonyPatch(typeof(Hud), "Awake")]
    [HarmonyPriority(Priority.Last)]
    public static class HudAwakePatch
    {
        private static void Postfix()
        {
            PieceManager.PiecePrefabManager.CategoryRefreshNeeded = true;
            PieceManager.PiecePrefabManager.CreateCategoryTabs();
        }
    }
}
