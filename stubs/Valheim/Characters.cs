// Stand-in for the game's creatures and player: Character, Humanoid and Player keep their health,
// movement settings and controls; damage lowers health and a character dies at zero. Movement is
// the rigidbody's velocity, integrated by the engine stand-in, and a flyer stays under its altitude
// cap; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MagicalMounts")]

public interface IDoodadController
{
    void ApplyControlls(Vector3 moveDir, Vector3 lookDir, bool run, bool autoRun, bool block);
}

public interface Hoverable
{
    string GetHoverText();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}

public class Character : MonoBehaviour, Hoverable
{
    public enum Faction { Players, AnimalsVeg, ForestMonsters, Undead, Demon, MountainMonsters, SeaMonsters, PlainsMonsters, Boss, MistlandsMonsters, Dverger, PlayerSpawned }

    private static readonly List<Character> s_characters = new();
    public static readonly int s_onGround = Animator.StringToHash("onGround");

    public string m_name = "";
    public Faction m_faction = Faction.AnimalsVeg;
    public bool m_boss;
    public bool m_flying;
    public bool m_canSwim = true;
    public float m_swimDepth = 2f;
    public float m_health = 10f;
    public float m_crouchSpeed = 2f, m_walkSpeed = 5f, m_speed = 10f, m_runSpeed = 20f, m_runTurnSpeed = 300f, m_turnSpeed = 300f;
    public float m_flySlowSpeed = 5f, m_flyFastSpeed = 12f, m_flyTurnSpeed = 12f, m_acceleration = 1f;
    public float m_jumpStaminaUsage = 10f;
    public float m_maxAirAltitude = 1000f;
    public float m_jumpForce = 10f, m_jumpForceForward, m_jumpForceTiredFactor = 0.7f, m_airControl = 0.1f;
    public float m_swimSpeed = 2f, m_swimTurnSpeed = 100f, m_swimAcceleration = 0.05f;
    public bool m_tolerateWater = true, m_tolerateFire, m_tolerateSmoke = true, m_tolerateTar;
    public HitData.DamageModifiers m_damageModifiers;
    public EffectList m_deathEffects = new();

    public ZNetView m_nview;
    public Rigidbody m_body;
    public BaseAI m_baseAI;
    public Animator m_animator;
    public ZSyncAnimation m_zanim;
    public Vector3 m_currentVel;
    public Vector3 m_moveDir;
    public Vector3 m_lookDir = Vector3.forward;
    public bool m_run;
    public bool m_walk;
    public bool m_sliding;
    public bool m_wallRunning;
    public float m_slippage;
    /// <summary>Seconds since the character was last damaged.</summary>
    public float m_timeSinceHurt = 99999f;
    public bool m_groundContact = true;
    public Action m_onDeath;

    /// <summary>The character itself, so code holding a character reads it like a component's owner.</summary>
    public Character m_character => this;

    public virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_body = GetComponent<Rigidbody>();
        m_baseAI = GetComponent<BaseAI>();
        m_animator = GetComponentInChildren<Animator>();
        m_zanim = GetComponent<ZSyncAnimation>();
        s_characters.Add(this);
        if (m_nview && m_nview.IsValid()) m_nview.Register<HitData>("RPC_Damage", RPC_Damage);
        if (m_nview && m_nview.IsValid() && m_nview.GetZDO().GetFloat("max_health") <= 0f)
        {
            SetMaxHealth(m_health);
            SetHealth(m_health);
        }
    }

    public virtual void OnDestroy() => s_characters.Remove(this);

    public static List<Character> GetAllCharacters() => s_characters;

    public virtual bool IsPlayer() => false;
    public bool IsBoss() => m_boss;
    public Faction GetFaction() => m_faction;
    public virtual string GetHoverName() => Localization.instance.Localize(m_name);
    /// <summary>As in the game, a creature with a Tameable answers with its hover text.</summary>
    public virtual string GetHoverText() => GetComponent<Tameable>() is { } tameable ? tameable.GetHoverText() : GetHoverName();

    public bool IsTamed() => m_nview && m_nview.IsValid() && m_nview.GetZDO().GetBool("tamed");

    public void SetTamed(bool tamed)
    {
        if (!m_nview || !m_nview.IsValid() || IsTamed() == tamed) return;
        m_nview.GetZDO().Set("tamed", tamed);
        if (m_baseAI) m_baseAI.SetAlerted(false);
    }

    public bool IsFlying() => m_flying;
    /// <summary>
    /// Always false in this stub, whereas the game checks the character against the water level.
    /// </summary>
    public bool InWater() => false;
    public BaseAI GetBaseAI() => m_baseAI;
    public Vector3 GetCenterPoint() => transform.position + Vector3.up;
    public bool IsOnGround() => m_groundContact && !m_flying;
    /// <summary>
    /// Always false in this stub, whereas the game reports whether an attack is running, so
    /// StartAttack and SetControls here never wait for one to end.
    /// </summary>
    public bool InAttack() => false;

    public float GetHealth() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetFloat("health", GetMaxHealth()) : m_health;
    public void SetHealth(float health)
    {
        if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set("health", Mathf.Min(health, GetMaxHealth()));
    }
    public float GetMaxHealth() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetFloat("max_health", m_health) : m_health;
    public void SetMaxHealth(float health)
    {
        if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set("max_health", health);
    }
    public float GetHealthPercentage() => GetHealth() / GetMaxHealth();
    public bool IsDead() => GetHealth() <= 0f;
    /// <summary>
    /// The showText flag is ignored here; the game can show the healed amount as floating text.
    /// </summary>
    public void Heal(float hp, bool showText = true) => SetHealth(GetHealth() + hp);
    public int GetLevel() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetInt("level", 1) : 1;
    public void SetLevel(int level)
    {
        if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set("level", level);
    }

    public void SetMoveDir(Vector3 dir) => m_moveDir = dir;
    public void SetRun(bool run) => m_run = run;
    /// <summary>
    /// The transition time is ignored, so the look direction changes at once, unlike the game's
    /// gradual turn.
    /// </summary>
    public void SetLookDir(Vector3 dir, float transitionTime = 0f) => m_lookDir = dir;
    public Vector3 GetVelocity() => m_body ? m_body.linearVelocity : Vector3.zero;

    /// <summary>Damage arrives as an RPC on the owner, as in the game.</summary>
    public void Damage(HitData hit)
    {
        if (m_nview && m_nview.IsValid()) m_nview.InvokeRPC("RPC_Damage", hit);
        else RPC_Damage(0L, hit);
    }

    public void RPC_Damage(long sender, HitData hit)
    {
        if (IsDead()) return;
        // All damage types are summed and applied as they are; the game first applies the
        // character's damage modifiers and other reductions, so m_damageModifiers has no effect in
        // this stub.
        var damage = hit.GetTotalDamage();
        m_timeSinceHurt = 0f;
        SetHealth(GetHealth() - damage);
        if (m_baseAI) m_baseAI.OnDamaged(damage, hit.GetAttacker());
        if (GetHealth() <= 0f) OnDeath();
    }

    public virtual void OnDeath()
    {
        m_onDeath?.Invoke();
        m_deathEffects.Create(transform.position, transform.rotation);
        ZNetScene.instance.Destroy(gameObject);
    }

    private void FixedUpdate() => CustomFixedUpdate(Time.fixedDeltaTime);

    public virtual void CustomFixedUpdate(float fixedDeltaTime)
    {
        if (!m_nview || !m_nview.IsValid()) return;
        m_timeSinceHurt += fixedDeltaTime;
        UpdateGroundContact(fixedDeltaTime);
        if (!m_body) return;
        m_body.useGravity = !m_flying;
        var speed = m_flying ? (m_run ? m_flyFastSpeed : m_flySlowSpeed) : m_run ? m_runSpeed : m_walk ? m_walkSpeed : m_speed;
        var target = m_moveDir * speed;
        var velocity = m_body.linearVelocity;
        var current = new Vector3(velocity.x, m_flying ? target.y : velocity.y, velocity.z);
        m_currentVel = Vector3.MoveTowards(current, new Vector3(target.x, current.y, target.z), speed * m_acceleration);
        ApplySlide(fixedDeltaTime, ref m_currentVel, velocity, m_run);
        // A flyer rises no higher than its altitude cap and comes down at its flight speed when above it.
        if (m_flying) m_currentVel.y = Mathf.Min(m_currentVel.y, Mathf.Max(-speed, (m_maxAirAltitude - transform.position.y) / fixedDeltaTime));
        m_body.linearVelocity = m_currentVel;
        if (m_moveDir.sqrMagnitude > 0.01f && !m_flying && CanWallRun()) m_wallRunning = false;
    }

    protected void UpdateGroundContact(float dt)
    {
        m_groundContact = transform.position.y <= ZoneSystem.GroundHeight(transform.position) + 0.05f;
    }

    public void ApplySlide(float dt, ref Vector3 currentVel, Vector3 bodyVel, bool running)
    {
        m_sliding = m_slippage > 0f && m_groundContact;
        if (m_sliding) currentVel = Vector3.Lerp(currentVel, bodyVel, m_slippage);
    }

    public bool CanWallRun() => false;

    public virtual void Jump(bool force = false)
    {
        // Unlike the game, a jump here costs no stamina and ignores m_jumpStaminaUsage and
        // m_jumpForceTiredFactor.
        if (!m_body || (!force && !IsOnGround())) return;
        var velocity = m_body.linearVelocity;
        velocity.y = m_jumpForce;
        m_body.linearVelocity = velocity + m_moveDir * m_jumpForceForward;
        m_groundContact = false;
    }

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) { }
}

public class Humanoid : Character
{
    public Attack m_currentAttack;
    public Inventory m_inventory = new("Inventory", 8, 4);
    public ItemDrop.ItemData m_rightItem;
    public ItemDrop.ItemData m_leftItem;
    public VisEquipment m_visEquipment;
    public EffectList m_consumeItemEffects = new();
    /// <summary>The items a creature carries from its spawn: its attacks.</summary>
    public GameObject[] m_defaultItems = Array.Empty<GameObject>();

    public Vector3 GetHeadPoint() => transform.position + Vector3.up * 1.8f;

    public void ShowPickupMessage(ItemDrop.ItemData item, int amount) =>
        Message(MessageHud.MessageType.TopLeft, "$msg_added " + item.m_shared.m_name, amount, item.GetIcon());

    public override void Awake()
    {
        base.Awake();
        m_visEquipment = GetComponent<VisEquipment>();
    }

    /// <summary>As in the game, a creature that spawns gets its default items.</summary>
    private void Start()
    {
        if (IsPlayer()) return;
        foreach (var item in m_defaultItems) m_inventory.AddItem(item, 1);
    }

    public override void CustomFixedUpdate(float fixedDeltaTime) => base.CustomFixedUpdate(fixedDeltaTime);

    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetRightItem() => m_rightItem;
    public ItemDrop.ItemData GetLeftItem() => m_leftItem;
    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem ?? m_leftItem;

    public bool IsTeleportable() => m_inventory.IsTeleportable();

    /// <summary>Starts the current weapon's attack; the stand-in only records it.</summary>
    public bool StartAttack(Character target, bool secondaryAttack)
    {
        var weapon = GetCurrentWeapon();
        if (weapon == null || InAttack()) return false;
        m_currentAttack = (secondaryAttack ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack)?.Clone();
        if (m_currentAttack == null) return false;
        m_currentAttack.m_character = this;
        m_currentAttack.m_weapon = weapon;
        if (m_animator && !string.IsNullOrEmpty(m_currentAttack.m_attackAnimation)) m_animator.SetTrigger(m_currentAttack.m_attackAnimation);
        return true;
    }

    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        // Any item that is not a shield goes to the right hand, including armor, and the call
        // always returns true; the game checks whether the item can be equipped and has separate
        // armor and utility slots.
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield) m_leftItem = item;
        else m_rightItem = item;
        return true;
    }

    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return;
        if (m_rightItem == item) m_rightItem = null;
        if (m_leftItem == item) m_leftItem = null;
    }

    public bool IsItemEquiped(ItemDrop.ItemData item) => item != null && (m_rightItem == item || m_leftItem == item);

    /// <summary>Using an item: consumables are eaten, the rest is equipped or unequipped.</summary>
    public virtual void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        inventory ??= m_inventory;
        if (!inventory.ContainsItem(item)) return;
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable)
        {
            // A consumable is only removed here; in the game eating it applies its food or potion
            // effects.
            inventory.RemoveOneItem(item);
            return;
        }
        if (item.IsEquipable())
        {
            if (IsItemEquiped(item)) UnequipItem(item);
            else EquipItem(item);
        }
    }

    public bool DropItem(Inventory inventory, ItemDrop.ItemData item, int amount)
    {
        if (amount == 0 || item == null) return false;
        if (IsItemEquiped(item)) UnequipItem(item);
        var dropped = item.Clone();
        dropped.m_stack = Math.Min(amount, item.m_stack);
        inventory.RemoveItem(item, dropped.m_stack);
        ItemDrop.DropItem(dropped, 0, transform.position + transform.forward + Vector3.up, transform.rotation);
        return true;
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new();

    public IDoodadController m_doodadController;
    public bool m_attached;
    public string m_attachAnimation = "";
    public Transform m_attachPoint;
    public GameObject m_visual;
    public bool m_attack, m_attackHold, m_secondaryAttack, m_blocking, m_crouchToggled, m_jump, m_autoRun;
    /// <summary>What the crosshair points at: the host or a test sets it.</summary>
    public GameObject m_hovering;
    public Character m_hoveringCreature;
    public Collider m_collider;
    public PieceTable m_buildPieces;
    public Skills m_skills;
    public long m_playerID = 1L;
    /// <summary>Values other code keeps on the player; saved with the character.</summary>
    public Dictionary<string, string> m_customData = new();

    public override bool IsPlayer() => true;

    public override void Awake()
    {
        base.Awake();
        s_players.Add(this);
        m_visual ??= transform.Find("Visual")?.gameObject;
        m_collider = GetComponent<Collider>();
        // Every player gets the fixed name "Player" here and from GetPlayerName, whereas the game
        // uses the profile's name.
        if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set("playerName", "Player");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
    }

    public static List<Player> GetAllPlayers() => s_players;

    public static void GetPlayersInRange(Vector3 point, float range, List<Player> players) =>
        players.AddRange(s_players.Where(p => Vector3.Distance(p.transform.position, point) < range));

    public long GetPlayerID() => m_playerID;
    public string GetPlayerName() => "Player";
    public override string GetHoverName() => GetPlayerName();

    public void Update()
    {
        if (this != m_localPlayer) return;
        m_hoveringCreature = m_hovering ? m_hovering.GetComponentInParent<Character>() : null;
        if (TakeInput() && ZInput.GetButtonDown("Use") && m_hovering && m_hovering.GetComponentInParent<Interactable>() is { } interactable)
            interactable.Interact(this, false, ZInput.GetKey(KeyCode.LeftShift));
        for (var i = 0; i < 8; i++)
            if (Input.GetKeyDown(KeyCode.Alpha1 + i)) UseHotbarItem(i + 1);
    }

    public bool TakeInput() => !Console.IsVisible() && !Chat.instance.HasFocus() && !Menu.IsVisible() && !InventoryGui.IsVisible();
    public GameObject GetHoverObject() => m_hovering;
    public ZDOID GetZDOID() => m_nview.GetZDO().m_uid;
    public Skills GetSkills() => m_skills ??= GetComponent<Skills>() ?? gameObject.AddComponent<Skills>();
    public void SetPlaceMode(PieceTable buildPieces) => m_buildPieces = buildPieces;

    public void UseHotbarItem(int index)
    {
        var item = m_inventory.GetItemAt(index - 1, 0);
        if (item != null) UseItem(null, item, false);
    }

    /// <summary>An attached player does not move on its own: its body rests at the attach point.</summary>
    public override void CustomFixedUpdate(float fixedDeltaTime)
    {
        base.CustomFixedUpdate(fixedDeltaTime);
        if (!m_attached || !m_attachPoint) return;
        if (m_body) m_body.linearVelocity = Vector3.zero;
        LateUpdate();
    }

    /// <summary>While attached, the player sits at the attach point.</summary>
    private void LateUpdate()
    {
        if (!m_attached || !m_attachPoint) return;
        transform.position = m_attachPoint.position;
        transform.rotation = m_attachPoint.rotation;
    }

    public bool IsRiding() => m_doodadController is Sadle && m_attached;
    public bool IsAttached() => m_attached;
    public IDoodadController GetDoodadController() => m_doodadController;

    public void StartDoodadControl(IDoodadController shipControl) => m_doodadController = shipControl;

    public void StopDoodadControl() => m_doodadController = null;

    public void AttachStart(Transform attachPoint, GameObject colliderRoot, bool hideWeapons, bool isBed, bool onShip,
        string attachAnimation, Vector3 detachOffset, Transform cameraPos = null)
    {
        m_attached = true;
        m_attachPoint = attachPoint;
        m_attachAnimation = attachAnimation;
        if (m_animator && !string.IsNullOrEmpty(attachAnimation)) m_animator.SetBool(attachAnimation, true);
        if (attachPoint) transform.position = attachPoint.position;
    }

    public void AttachStop()
    {
        if (!m_attached) return;
        if (m_animator && !string.IsNullOrEmpty(m_attachAnimation)) m_animator.SetBool(m_attachAnimation, false);
        m_attached = false;
        m_attachPoint = null;
        m_attachAnimation = "";
        StopDoodadControl();
    }

    public bool TeleportTo(Vector3 pos, Quaternion rot, bool distantTeleport)
    {
        // The move happens at once here; the game can delay a distant teleport until the
        // destination area is loaded.
        if (!IsTeleportable()) return false;
        transform.position = pos;
        transform.rotation = rot;
        return true;
    }

    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold,
        bool block, bool blockHold, bool jump, bool crouch, bool run, bool autoRun, bool dodge = false)
    {
        m_attack = attack;
        m_attackHold = attackHold;
        m_secondaryAttack = secondaryAttack;
        m_blocking = block || blockHold;
        m_jump = jump;
        m_crouchToggled = crouch;
        m_run = run;
        m_autoRun = autoRun;
        if (m_doodadController != null && m_attached)
        {
            m_moveDir = movedir;
            m_doodadController.ApplyControlls(movedir, m_lookDir, run, autoRun, blockHold);
            return;
        }
        m_moveDir = movedir;
        if (jump) Jump();
        if (attack && !InAttack()) StartAttack(null, false);
        if (secondaryAttack && !InAttack()) StartAttack(null, true);
    }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }
}

/// <summary>Reads the player's buttons each physics frame and hands them to Player.SetControls.</summary>
public class PlayerController : MonoBehaviour
{
    private Player m_character;

    private void Awake() => m_character = GetComponent<Player>();

    private void FixedUpdate()
    {
        if (m_character != Player.m_localPlayer) return;
        var move = Vector3.zero;
        if (ZInput.GetButton("Forward")) move.z += 1f;
        if (ZInput.GetButton("Backward")) move.z -= 1f;
        if (ZInput.GetButton("Left")) move.x -= 1f;
        if (ZInput.GetButton("Right")) move.x += 1f;
        m_character.SetControls(move.normalized, ZInput.GetButtonDown("Attack"), ZInput.GetButton("Attack"), ZInput.GetButtonDown("SecondaryAttack"),
            ZInput.GetButton("SecondaryAttack"), ZInput.GetButtonDown("Block"), ZInput.GetButton("Block"), ZInput.GetButtonDown("Jump"),
            ZInput.GetButtonDown("Crouch"), ZInput.GetButton("Run"), ZInput.GetButtonDown("AutoRun"));
    }
}
