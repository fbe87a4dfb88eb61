using MagicalMounts.Registration.Mapping;
using UnityEngine;

namespace MagicalMounts.Core.MountController;

public static class Core
{
    private static readonly string ModPrefix = "MagicalMounts";
    
    // LegacyВЭеакционные хэши для исторических анимаций (сохранены для совместимости с животными)
    private static readonly int Ascending = Animator.StringToHash("ascending");
    /// <summary>
    /// Hashed once; these must match the animator's bool parameter names.
    /// </summary>
    private static readonly int Descending = Animator.StringToHash("descending");

    /// <summary>
    /// Генерирует полное имэ RPC
    /// </summary>
    public static string GetRpcName(string baseName)
    {
        // "Foo" gives "MagicalMounts_Foo"; a null baseName gives "MagicalMounts_".
        return ModPrefix + "_" + baseName;
    }

    /// <summary>
    /// Проверяет, является ли существо управляемым
    /// </summary>
    public static bool ShouldManageCreature(GameObject creature)
    {
        if (creature == null) return false;

        // Unity appends "(Clone)" to instantiated objects, so "X(Clone)" becomes "X" before the
        // lookup.
        var monsterName = creature.name.Replace("(Clone)", "").Trim();
        return Creature.ManagedCreatures.Contains(monsterName);
    }

    /// <summary>
    /// Проверяет, является ли текущее существо (Sadle) управляемым
    /// </summary>
    public static bool ShouldManageCreature(Sadle instance)
    {
        if (instance == null) return false;

        // Проверяем через Character (для летающих существ)
        if (instance.m_character != null && ShouldManageCreature(instance.m_character.gameObject))
            return true;

        // Проверяем через MonsterAI (для застевших существ)
        if (instance.m_monsterAI != null && ShouldManageCreature(instance.m_monsterAI.gameObject))
            return true;

        return false;
    }

    /// <summary>
    /// Проверяет, является ли существо летающим
    /// </summary>
    public static bool IsFlyingCreature(Sadle instance)
    {
        // Unmanaged saddles are never reported as flying, even if their name appears in
        // FlyingCreatures.
        if (!ShouldManageCreature(instance))
            return false;

        // Получаем имя из MonsterAI (приоритет) или Character
        string monsterName;
        // The MonsterAI name wins here even when only the Character name matched in
        // ShouldManageCreature.
        if (instance.m_monsterAI != null)
            monsterName = instance.m_monsterAI.gameObject.name.Replace("(Clone)", "").Trim();
        else if (instance.m_character != null)
            monsterName = instance.m_character.gameObject.name.Replace("(Clone)", "").Trim();
        else
            return false;

        return Creature.FlyingCreatures.Contains(monsterName);
    }

    [System.Obsolete("Use IsFlyingCreature instead")]
    public static bool isDragon(Sadle instance)
    {
        return IsFlyingCreature(instance);
    }

    /// <summary>
    /// Удобство: Устанавливает параметры вертикальной анимации для любого монстра
    /// </summary>
    public static void SetVerticalAnimationParams(Character character, bool ascending, bool descending)
    {
        // A missing animator makes this a no-op, but character itself must not be null.
        if (character.m_animator != null)
        {
            character.m_animator.SetBool(Ascending, ascending);
            character.m_animator.SetBool(Descending, descending);
        }
    }
}
