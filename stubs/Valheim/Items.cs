// Stand-in for the game's items: item prefabs (ItemDrop) with their data and shared data,
// inventories and containers, ObjectDB that holds the item prefabs, and the hit and damage data
// attacks carry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemDrop : MonoBehaviour, Hoverable, Interactable
{
    public ItemData m_itemData = new();

    [Serializable]
    public class ItemData
    {
        public enum ItemType { None, Material, Consumable, OneHandedWeapon, Bow, Shield, Helmet, Chest, Ammo, Customization, Legs, Hands, Trophy, TwoHandedWeapon, Torch, Misc, Shoulder, Utility, Tool, AttachAtgeir, Fish, TwoHandedWeaponLeft, AmmoNonEquipable }

        public int m_stack = 1;
        public int m_quality = 1;
        public int m_variant;
        public Vector2i m_gridPos;
        public SharedData m_shared = new();
        [NonSerialized] public GameObject m_dropPrefab;
        public Dictionary<string, string> m_customData = new();

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Misc;
            public Sprite[] m_icons = Array.Empty<Sprite>();
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public bool m_teleportable = true;
            public float m_food;
            public HitData.DamageTypes m_damages;
            public Attack m_attack = new();
            public Attack m_secondaryAttack = new();
            public StatusEffect m_attackStatusEffect;
            public float m_attackStatusEffectChance = 1f;
            public float m_aiAttackRange = 2f, m_aiAttackRangeMin, m_aiAttackInterval = 2f, m_aiAttackMaxAngle = 5f;
            public float m_backstabBonus = 4f;
            public float m_attackForce = 30f;
            public int m_toolTier;
            public PieceTable m_buildPieces;
        }

        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }

        public bool IsWeapon() => m_shared.m_itemType is ItemType.OneHandedWeapon or ItemType.TwoHandedWeapon or ItemType.Bow or ItemType.TwoHandedWeaponLeft;

        /// <summary>
        /// Armour, utility and ammo types are not equipable in this stub, unlike the game, where
        /// helmets, chests, legs, shoulders, utility items and ammo can be equipped.
        /// </summary>
        public bool IsEquipable() => m_shared.m_itemType is ItemType.Tool or ItemType.OneHandedWeapon or ItemType.TwoHandedWeapon
            or ItemType.Bow or ItemType.Shield or ItemType.Torch or ItemType.TwoHandedWeaponLeft;

        public Sprite GetIcon() => m_shared.m_icons.Length > 0 ? m_shared.m_icons[Mathf.Clamp(m_variant, 0, m_shared.m_icons.Length - 1)] : null;

        public float GetWeight() => m_shared.m_weight * m_stack;

        public string GetTooltip(int stackOverride = -1) => GetTooltip(this, m_quality, false, 0f, stackOverride);

        /// <summary>
        /// The tooltip here is only the description and the stack weight, and every argument but
        /// item is ignored, while the game's tooltip also lists stats such as damage, durability
        /// and quality.
        /// </summary>
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride = -1) =>
            Localization.instance.Localize(item.m_shared.m_description + "\n$item_weight: " + item.GetWeight().ToString("0.0"));
    }

    public virtual void Awake()
    {
        var prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject)) : null;
        m_itemData.m_dropPrefab = prefab ? prefab : m_itemData.m_dropPrefab;
        if (prefab && prefab != gameObject) m_itemData.m_shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
    }

    public string GetHoverText() => Localization.instance.Localize(m_itemData.m_shared.m_name + (m_itemData.m_stack > 1 ? " x" + m_itemData.m_stack : "") +
                                                                   "\n[<color=yellow><b>$KEY_Use</b></color>] $inventory_pickup");

    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (repeat || !character.GetInventory().AddItem(m_itemData)) return false;
        ZNetScene.instance.Destroy(gameObject);
        return true;
    }

    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        var drop = Instantiate(item.m_dropPrefab, position, rotation).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        if (amount > 0) drop.m_itemData.m_stack = amount;
        return drop;
    }
}

[Serializable]
public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new();
    public int m_width;
    public int m_height;

    public Inventory(string name, int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public int NrOfItems() => m_inventory.Count;
    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);
    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.FirstOrDefault(i => i.m_gridPos.x == x && i.m_gridPos.y == y);
    public ItemDrop.ItemData GetItem(string name) => m_inventory.FirstOrDefault(i => i.m_shared.m_name == name);
    public int CountItems(string name) => m_inventory.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);
    public bool HaveEmptySlot() => m_inventory.Count < m_width * m_height;
    public bool IsTeleportable() => m_inventory.All(i => i.m_shared.m_teleportable);
    public Action m_onChanged;

    /// <summary>Stacks onto matching items first, then takes the first free slot.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        var left = item.m_stack;
        foreach (var other in m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality && i != item))
        {
            var room = other.m_shared.m_maxStackSize - other.m_stack;
            var moved = Math.Min(room, left);
            other.m_stack += moved;
            left -= moved;
            if (left == 0) break;
        }
        if (left > 0)
        {
            var slot = FindEmptySlot();
            if (slot == null)
            {
                item.m_stack = left;
                Changed();
                return false;
            }
            item.m_stack = left;
            item.m_gridPos = slot.Value;
            m_inventory.Add(item);
        }
        Changed();
        return true;
    }

    public bool AddItem(GameObject prefab, int amount) => AddItem(prefab.name, amount, 1, 0, 0L, "") != null;

    /// <summary>Adds the named item prefab from ObjectDB; null when it does not fit or is unknown.</summary>
    public ItemDrop.ItemData AddItem(string name, int stack, int quality, int variant, long crafterID, string crafterName, bool pickedUp = false)
    {
        // crafterID, crafterName and pickedUp are ignored in this stub, so added items carry no
        // crafter, unlike the game, which stores the crafter on the item.
        var prefab = ObjectDB.instance.GetItemPrefab(name);
        if (prefab == null) return null;
        var item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_stack = Math.Min(stack, item.m_shared.m_maxStackSize);
        item.m_quality = quality;
        item.m_variant = variant;
        return AddItem(item) ? item : null;
    }

    private Vector2i? FindEmptySlot()
    {
        for (var y = 0; y < m_height; y++)
        for (var x = 0; x < m_width; x++)
            if (GetItemAt(x, y) == null) return new Vector2i(x, y);
        return null;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        var removed = m_inventory.Remove(item);
        Changed();
        return removed;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= Math.Min(amount, item.m_stack);
        if (item.m_stack <= 0) m_inventory.Remove(item);
        Changed();
        return true;
    }

    public bool RemoveOneItem(ItemDrop.ItemData item) => RemoveItem(item, 1);

    public void RemoveAll()
    {
        m_inventory.Clear();
        Changed();
    }

    private void Changed() => m_onChanged?.Invoke();
}

public class Container : MonoBehaviour, Interactable, Hoverable
{
    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public ZNetView m_rootObjectOverride;
    public ZNetView m_nview;
    private Inventory m_inventory;
    private string m_loaded = "";

    private void Awake()
    {
        m_nview = m_rootObjectOverride ? m_rootObjectOverride : GetComponent<ZNetView>();
        m_inventory = new Inventory(m_name, m_width, m_height);
        m_inventory.m_onChanged += Save;
        Load();
    }

    /// <summary>Items written to the ZDO by others are loaded, as the game does when its data changes.</summary>
    private void Update()
    {
        if (m_nview && m_nview.IsValid() && m_nview.GetZDO().GetString(ZDOVars.s_items) != m_loaded) Load();
    }

    /// <summary>The items are kept in the ZDO: prefab name, stack and slot of each.</summary>
    private void Save()
    {
        if (!m_nview || !m_nview.IsValid()) return;
        // Only prefab name, stack and slot are written, so quality, variant and custom data fall
        // back to the prefab's values on Load, unlike the game's inventory save, which keeps them.
        var pkg = new ZPackage();
        pkg.Write(m_inventory.m_inventory.Count);
        foreach (var item in m_inventory.m_inventory)
        {
            pkg.Write(item.m_dropPrefab ? item.m_dropPrefab.name : "");
            pkg.Write(item.m_stack);
            pkg.Write(item.m_gridPos.x);
            pkg.Write(item.m_gridPos.y);
        }
        m_loaded = pkg.GetBase64();
        m_nview.GetZDO().Set(ZDOVars.s_items, m_loaded);
    }

    private void Load()
    {
        if (!m_nview || !m_nview.IsValid()) return;
        m_loaded = m_nview.GetZDO().GetString(ZDOVars.s_items);
        m_inventory.m_inventory.Clear();
        if (m_loaded == "") return;
        var pkg = new ZPackage(m_loaded);
        for (var count = pkg.ReadInt(); count > 0; count--)
        {
            var prefab = ObjectDB.instance.GetItemPrefab(pkg.ReadString());
            var (stack, x, y) = (pkg.ReadInt(), pkg.ReadInt(), pkg.ReadInt());
            if (!prefab) continue;
            var item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
            (item.m_dropPrefab, item.m_stack, item.m_gridPos) = (prefab, stack, new Vector2i(x, y));
            m_inventory.m_inventory.Add(item);
        }
    }

    public Inventory GetInventory() => m_inventory ??= new Inventory(m_name, m_width, m_height);

    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        // Only hold and the local player are checked here, while the game also refuses the chest
        // when ward or ownership access fails or another player has it open.
        if (hold || character != Player.m_localPlayer) return false;
        InventoryGui.instance.Show(this);
        return true;
    }

    /// <summary>Everything in the container falls out where it stands.</summary>
    public void DropAllItems()
    {
        foreach (var item in GetInventory().GetAllItems().ToList())
            if (item.m_dropPrefab) ItemDrop.DropItem(item, 0, transform.position + Vector3.up, Quaternion.identity);
        GetInventory().RemoveAll();
    }

    public string GetHoverText() => Localization.instance.Localize(m_name + "\n[<color=yellow><b>$KEY_Use</b></color>] $piece_container_open");
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new();
    public List<StatusEffect> m_StatusEffects = new();

    public void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(i => i && i.name == name);
    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.Find(s => s && s.name.GetStableHashCode() == nameHash);
}

public class StatusEffect : ScriptableObject { }

public class HitData
{
    public enum DamageModifier { Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak, SlightlyResistant, SlightlyWeak }

    [Serializable]
    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public float GetTotalDamage() => m_damage + m_blunt + m_slash + m_pierce + m_chop + m_pickaxe + m_fire + m_frost + m_lightning + m_poison + m_spirit;

    }

    [Serializable]
    public struct DamageModifiers
    {
        public DamageModifier m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;
    }

    public DamageTypes m_damage;
    public ZDOID m_attacker;

    public float GetTotalDamage() => m_damage.GetTotalDamage();
    public Character GetAttacker() => ZNetScene.instance.FindInstance(m_attacker)?.GetComponent<Character>();
    public void SetAttacker(Character attacker) => m_attacker = attacker ? attacker.GetComponent<ZNetView>().GetZDO().m_uid : ZDOID.None;
}

/// <summary>A weapon's attack settings; the stand-in keeps them and starts nothing.</summary>
[Serializable]
public class Attack
{
    public string m_attackAnimation = "";
    public float m_attackStamina = 20f;
    public float m_speedFactor = 0.2f;
    public float m_damageMultiplier = 1f;
    public float m_forceMultiplier = 1f;
    public float m_staggerMultiplier = 1f;
    public float m_attackRange = 1.5f;
    public float m_attackHeight = 0.6f;
    public float m_attackAngle = 90f;
    public float m_attackRayWidth;
    [NonSerialized] public Humanoid m_character;
    [NonSerialized] public ItemDrop.ItemData m_weapon;

    public Attack Clone() => (Attack)MemberwiseClone();
}
