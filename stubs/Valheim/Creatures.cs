// Stand-in for the game's creature parts: the AI (BaseAI, MonsterAI) that follows, flees, eats
// and picks targets in the plainest way, taming (Tameable), the saddle (Sadle) that a player rides
// and whose stamina comes back over time, and CharacterDrop that drops items on death.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseAI : MonoBehaviour
{
    public float m_viewRange = 50f, m_viewAngle = 90f, m_hearRange = 9999f;
    public bool m_mistVision;
    public bool m_avoidFire, m_afraidOfFire, m_avoidWater = true, m_avoidLava = true, m_skipLavaTargets;
    public float m_randomCircleInterval = 2f, m_randomMoveInterval = 5f, m_randomMoveRange = 4f;
    public bool m_randomFly;
    public float m_chanceToTakeoff = 1f, m_chanceToLand = 1f, m_groundDuration = 10f, m_airDuration = 10f, m_maxLandAltitude = 5f;
    public float m_takeoffTime = 5f, m_flyAltitudeMin = 3f, m_flyAltitudeMax = 10f, m_flyAbsMinAltitude = 32f;
    public bool m_avoidLavaFlee = true;
    public bool m_aggravatable;
    public float m_fleeRange = 25f, m_fleeAngle = 45f, m_fleeInterval = 2f;
    public bool m_fleeInLava = true;

    public Character m_character;
    public ZNetView m_nview;
    public bool m_alerted;
    public float m_timeSinceHurt = 99999f;

    public virtual void Awake()
    {
        m_character = GetComponent<Character>();
        m_nview = GetComponent<ZNetView>();
    }

    private void FixedUpdate()
    {
        if (!m_nview || !m_nview.IsValid() || m_character.IsDead()) return;
        m_timeSinceHurt += Time.fixedDeltaTime;
        UpdateAI(Time.fixedDeltaTime);
    }

    public virtual bool UpdateAI(float dt) => true;

    public bool IsAlerted() => m_alerted;
    public bool IsAggravated() => m_aggravatable && m_nview.GetZDO().GetBool("aggravated");

    public virtual void SetAlerted(bool alert) => m_alerted = alert;

    public virtual void OnDamaged(float damage, Character attacker)
    {
        m_timeSinceHurt = 0f;
        if (attacker) SetAlerted(true);
    }

    /// <summary>The stand-in's AI has no patrol: nothing keeps or reads a patrol point.</summary>
    public void SetPatrolPoint() { }

    public void ResetPatrolPoint() { }

    /// <summary>Walks toward the object, running when it is far.</summary>
    public void Follow(GameObject go, float dt)
    {
        var distance = Vector3.Distance(go.transform.position, transform.position);
        var run = distance > 10f;
        if (distance < 3f) StopMoving();
        else MoveTo(dt, go.transform.position, 0f, run);
    }

    public bool MoveTo(float dt, Vector3 point, float dist, bool run)
    {
        var delta = point - transform.position;
        delta.y = m_character.IsFlying() ? delta.y : 0f;
        if (delta.magnitude <= Mathf.Max(dist, 0.5f))
        {
            StopMoving();
            return true;
        }
        m_character.SetMoveDir(delta.normalized);
        m_character.SetRun(run);
        m_character.SetLookDir(delta.normalized);
        return false;
    }

    public void StopMoving() => m_character.SetMoveDir(Vector3.zero);

    public bool Flee(float dt, Vector3 from)
    {
        var away = transform.position - from;
        away.y = 0f;
        return MoveTo(dt, transform.position + away.normalized * m_fleeRange, 0f, true);
    }

    /// <summary>
    /// Always false in this stub, so no fire is avoided, whereas the game steers creatures away
    /// from nearby fire.
    /// </summary>
    public bool AvoidFire(float dt, Character moveToTarget, bool superAfraid) => false;

    /// <summary>The nearest living character of a hostile faction within view range.</summary>
    public Character FindEnemy()
    {
        Character best = null;
        var bestDistance = float.MaxValue;
        foreach (var c in Character.GetAllCharacters())
        {
            // Only faction, life and distance count here; the game's search also needs the target
            // to be seen or heard, so m_viewAngle and m_hearRange have no effect in this stub.
            if (c == m_character || c.IsDead() || !IsEnemy(m_character, c)) continue;
            var d = Vector3.Distance(c.transform.position, transform.position);
            if (d < m_viewRange && d < bestDistance)
            {
                best = c;
                bestDistance = d;
            }
        }
        return best;
    }

    public static bool IsEnemy(Character a, Character b)
    {
        if (a.IsTamed() && b.IsPlayer() || b.IsTamed() && a.IsPlayer() || a.IsTamed() && b.IsTamed()) return false;
        return a.GetFaction() != b.GetFaction() && (a.IsPlayer() || b.IsPlayer() || a.GetFaction() == Character.Faction.Players) ||
               a.IsTamed() != b.IsTamed() && (a.GetFaction() != Character.Faction.AnimalsVeg || b.GetFaction() != Character.Faction.AnimalsVeg);
    }
}

public class MonsterAI : BaseAI
{
    public float m_alertRange = 9999f;
    public bool m_fleeIfHurtWhenTargetCantBeReached = true, m_fleeIfNotAlerted;
    public float m_fleeIfLowHealth;
    public bool m_tamable, m_huntPlayer;
    public float m_fleeTimeSinceHurt = 20f;
    public bool m_circulateWhileCharging, m_enableHuntPlayer, m_attackPlayerObjects = true;
    public float m_interceptTimeMax, m_interceptTimeMin, m_maxChaseDistance, m_minAttackInterval;
    public float m_circleTargetInterval, m_circleTargetDuration = 5f, m_circleTargetDistance = 10f;
    public bool m_sleeping;
    public List<ItemDrop> m_consumeItems = new();
    public float m_consumeRange = 2f, m_consumeSearchRange = 5f;
    public Character m_targetCreature;
    public StaticTarget m_targetStatic;
    public GameObject m_follow;
    public Humanoid m_humanoid;
    public Action<ItemDrop> m_onConsumedItem;
    public ItemDrop m_consumeTarget;

    public override void Awake()
    {
        base.Awake();
        m_humanoid = m_character as Humanoid;
    }

    public override void SetAlerted(bool alert) => base.SetAlerted(alert);

    public void SetFollowTarget(GameObject go) => m_follow = go;
    public GameObject GetFollowTarget() => m_follow;
    public bool HaveTarget() => m_targetCreature || m_targetStatic;
    public Character GetTargetCreature() => m_targetCreature;

    public override bool UpdateAI(float dt)
    {
        if (m_sleeping) return true;
        UpdateTarget(m_humanoid, dt, out _, out _);
        // The target is chased and attacked by distance alone; the game's MonsterAI also circles
        // targets, flees when hurt and spaces out its attacks.
        if (m_targetCreature && !m_character.IsTamed() && m_humanoid)
        {
            if (Vector3.Distance(m_targetCreature.transform.position, transform.position) > 2f)
                MoveTo(dt, m_targetCreature.transform.position, 1.5f, true);
            else DoAttack(m_targetCreature, false);
            return true;
        }
        if (UpdateConsumeItem(m_humanoid, dt)) return true;
        if (m_follow) Follow(m_follow, dt);
        else StopMoving();
        return true;
    }

    public void UpdateTarget(Humanoid humanoid, float dt, out bool canHearTarget, out bool canSeeTarget)
    {
        canHearTarget = canSeeTarget = false;
        if (m_character.IsTamed() && !m_alerted) m_targetCreature = null;
        else if (!m_targetCreature || m_targetCreature.IsDead()) m_targetCreature = FindEnemy();
        if (m_targetCreature) canSeeTarget = canHearTarget = true;
    }

    public bool DoAttack(Character target, bool isFriend) => m_humanoid && m_humanoid.StartAttack(target, false);

    public void OnConsumedItem(ItemDrop item) => m_onConsumedItem?.Invoke(item);

    /// <summary>While its Tameable is hungry, walks to the nearest item it eats and eats it there.</summary>
    public bool UpdateConsumeItem(Humanoid humanoid, float dt)
    {
        if (m_consumeItems.Count == 0) return false;
        if (!m_consumeTarget)
        {
            var tameable = GetComponent<Tameable>();
            if (tameable && !tameable.IsHungry()) return false;
            m_consumeTarget = FindClosestConsumableItem(m_consumeSearchRange);
            if (!m_consumeTarget) return false;
        }
        if (!MoveTo(dt, m_consumeTarget.transform.position, m_consumeRange, false)) return true;
        OnConsumedItem(m_consumeTarget);
        if (humanoid) humanoid.m_consumeItemEffects.Create(transform.position, Quaternion.identity);
        if (m_character.m_animator) m_character.m_animator.SetTrigger("consume");
        ZNetScene.instance.Destroy(m_consumeTarget.gameObject);
        m_consumeTarget = null;
        return true;
    }

    public ItemDrop FindClosestConsumableItem(float maxRange) => FindObjectsByType<ItemDrop>(FindObjectsSortMode.None)
        .Where(i => m_consumeItems.Any(c => c && c.name == Utils.GetPrefabName(i.gameObject)))
        .Where(i => Vector3.Distance(i.transform.position, transform.position) < maxRange)
        .OrderBy(i => Vector3.Distance(i.transform.position, transform.position)).FirstOrDefault();
}

public class StaticTarget : MonoBehaviour { }

public class Tameable : MonoBehaviour, Interactable, Hoverable
{
    public float m_fedDuration = 30f;
    public float m_tamingTime = 1800f;
    public bool m_startsTamed;
    public bool m_commandable;
    public Sadle m_saddle;
    public EffectList m_tamedEffect = new();
    public EffectList m_sootheEffect = new();
    public EffectList m_petEffect = new();
    public ZNetView m_nview;
    public MonsterAI m_monsterAI;
    /// <summary>Private in the game: the plug-in reads it through the publicized game and by reflection.</summary>
    internal Character m_character;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_character = GetComponent<Character>();
        m_monsterAI = GetComponent<MonsterAI>();
        if (m_monsterAI) m_monsterAI.m_onConsumedItem += OnConsumedItem;
        if (m_startsTamed && m_nview && m_nview.IsValid()) m_character.SetTamed(true);
    }

    private void FixedUpdate()
    {
        if (!m_nview || !m_nview.IsValid() || m_character.IsTamed() || IsHungry()) return;
        var remaining = GetRemainingTime() - Time.fixedDeltaTime;
        m_nview.GetZDO().Set("TameTimeLeft", remaining);
        if (remaining <= 0f) Tame();
    }

    public float GetRemainingTime() => m_nview.GetZDO().GetFloat("TameTimeLeft", m_tamingTime);

    public bool IsHungry()
    {
        var fed = m_nview.GetZDO().GetFloat("TameLastFeeding", float.MinValue);
        return Time.time - fed > m_fedDuration;
    }

    public void ResetFeedingTimer() => m_nview.GetZDO().Set("TameLastFeeding", Time.time);

    private void OnConsumedItem(ItemDrop item)
    {
        if (IsHungry()) m_sootheEffect.Create(transform.position, transform.rotation);
        ResetFeedingTimer();
    }

    public void Tame()
    {
        if (!m_nview.IsValid() || m_character.IsTamed()) return;
        m_character.SetTamed(true);
        m_tamedEffect.Create(transform.position, transform.rotation);
    }

    public bool IsTamed() => m_character.IsTamed();

    public void RPC_SetName(long sender, string name, string authorId)
    {
        m_nview.GetZDO().Set(ZDOVars.s_tamedName, name);
    }

    public void SetSaddle(bool enabled)
    {
        m_nview.GetZDO().Set("HaveSaddle", enabled);
        if (m_saddle) m_saddle.gameObject.SetActive(enabled);
    }

    public bool HaveSaddle() => m_saddle && m_nview.GetZDO().GetBool("HaveSaddle", m_saddle.gameObject.activeSelf);

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (!m_nview.IsValid() || hold || alt || !m_character.IsTamed()) return false;
        m_petEffect.Create(transform.position, transform.rotation);
        if (m_commandable) Command(user);
        return true;
    }

    /// <summary>Toggles following the user.</summary>
    public void Command(Humanoid user, bool message = true)
    {
        if (!m_monsterAI) return;
        if (m_monsterAI.GetFollowTarget() == user.gameObject)
        {
            m_monsterAI.SetFollowTarget(null);
            m_monsterAI.SetPatrolPoint();
            if (message) user.Message(MessageHud.MessageType.Center, m_character.GetHoverName() + " $hud_tamestay");
        }
        else
        {
            m_monsterAI.ResetPatrolPoint();
            m_monsterAI.SetFollowTarget(user.gameObject);
            if (message) user.Message(MessageHud.MessageType.Center, m_character.GetHoverName() + " $hud_tamefollow");
        }
    }

    /// <summary>
    /// Always refuses here, whereas in the game a saddle item used on a tamed creature fits the
    /// saddle.
    /// </summary>
    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    public string GetHoverText()
    {
        if (!m_nview.IsValid()) return "";
        var text = m_character.GetHoverName();
        if (m_character.IsTamed())
        {
            text += " ( $hud_tame, " + GetStatusString() + " )";
            return Localization.instance.Localize(text + "\n[<color=yellow><b>$KEY_Use</b></color>] $hud_pet");
        }
        var remaining = GetRemainingTime();
        if (remaining < m_tamingTime) text += $" ( $hud_tameness  {(int)((1f - remaining / m_tamingTime) * 100f)}%, {GetStatusString()} )";
        return Localization.instance.Localize(text);
    }

    public string GetStatusString() => m_monsterAI && m_monsterAI.IsAlerted() ? "$hud_tamefrightened" : IsHungry() ? "$hud_tamehungry" : m_character.IsTamed() ? "$hud_tamehappy" : "$hud_tameinprogress";
}

public class Sadle : MonoBehaviour, IDoodadController, Interactable, Hoverable
{
    public enum Speed { Stop, Walk, Run, Turn, NoChange }

    public string m_hoverText = "";
    public float m_maxUseRange = 10f;
    public Transform m_attachPoint;
    public Vector3 m_detachOffset = new(0f, 0.5f, 0f);
    public string m_attachAnimation = "attach_chair";
    public float m_maxStamina = 100f, m_staminaRegen = 10f, m_staminaRegenHungry = 10f;

    public Character m_character;
    public ZNetView m_nview;
    public MonsterAI m_monsterAI;
    public Vector3 m_controlDir;
    public Speed m_speed;

    public void Awake()
    {
        m_character = gameObject.GetComponentInParent<Character>();
        m_nview = m_character ? m_character.GetComponent<ZNetView>() : null;
        m_monsterAI = gameObject.GetComponentInParent<MonsterAI>();
        if (!m_nview || !m_nview.IsValid()) return;
        m_nview.Register<Vector3, int, float>("Controls", RPC_Controls);
        m_nview.Register<long>("RequestControl", RPC_RequestControl);
        m_nview.Register<long>("ReleaseControl", RPC_ReleaseControl);
    }

    public Character GetCharacter() => m_character;
    public void ResetControlls()
    {
        m_controlDir = Vector3.zero;
        m_speed = Speed.Stop;
    }

    public void FixedUpdate()
    {
        if (!m_nview || !m_nview.IsValid()) return;
        if (m_nview.IsOwner() && !m_character.IsDead()) UpdateStamina(Time.fixedDeltaTime);
        // Without a rider the creature's own AI moves it.
        if (!HaveValidUser())
        {
            m_speed = Speed.Stop;
            return;
        }
        UpdateDrive(Time.fixedDeltaTime);
    }

    /// <summary>Stamina grows by the regeneration per second, the hungry one while the creature is hungry.</summary>
    private void UpdateStamina(float dt)
    {
        var stamina = GetStamina();
        if (stamina >= m_maxStamina) return;
        var tameable = m_character.GetComponent<Tameable>();
        // Stamina only rises in this stub; in the game riding, above all at a run, drains the
        // saddle's stamina.
        SetStamina(stamina + (tameable && tameable.IsHungry() ? m_staminaRegenHungry : m_staminaRegen) * dt);
    }

    /// <summary>Steers the creature by the last controls received.</summary>
    private void UpdateDrive(float dt)
    {
        if (m_speed == Speed.Stop)
        {
            m_character.SetMoveDir(Vector3.zero);
            return;
        }
        m_character.SetMoveDir(m_speed == Speed.Turn ? Vector3.zero : m_controlDir);
        m_character.SetLookDir(m_controlDir);
        m_character.SetRun(m_speed == Speed.Run);
    }

    public void ApplyControlls(Vector3 moveDir, Vector3 lookDir, bool run, bool autoRun, bool block)
    {
        if (Player.m_localPlayer == null) return;
        // Forward rides, backward stops, sideways turns; no input keeps the speed.
        var speed = moveDir.z > 0.5f ? run ? Speed.Run : Speed.Walk : moveDir.z < -0.5f || block ? Speed.Stop :
            Mathf.Abs(moveDir.x) > 0.5f ? Speed.Turn : Speed.NoChange;
        var look = lookDir;
        look.y = 0f;
        m_nview.InvokeRPC("Controls", Mathf.Abs(moveDir.x) > 0.5f ? Quaternion.LookRotation(look) * new Vector3(moveDir.x, 0f, 0f) : look.normalized, (int)speed,
            Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Ride));
    }

    public void RPC_Controls(long sender, Vector3 rideDir, int rideSpeed, float skill)
    {
        m_controlDir = rideDir;
        // The rider's skill factor is dropped here; the game keeps it for riding stamina use.
        if ((Speed)rideSpeed != Speed.NoChange) m_speed = (Speed)rideSpeed;
    }

    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (repeat || !m_nview.IsValid() || character is not Player player) return false;
        if (Vector3.Distance(character.transform.position, m_attachPoint ? m_attachPoint.position : transform.position) > m_maxUseRange) return false;
        if (HaveValidUser() && GetUser() != player.GetPlayerID()) return false;
        m_nview.InvokeRPC("RequestControl", player.GetPlayerID());
        if (GetUser() != player.GetPlayerID()) return false;
        player.StartDoodadControl(this);
        player.AttachStart(m_attachPoint ? m_attachPoint : transform, null, false, false, false, m_attachAnimation, m_detachOffset);
        return true;
    }

    public void OnUseStop(Player player)
    {
        if (m_nview.IsValid()) m_nview.InvokeRPC("ReleaseControl", player.GetPlayerID());
    }

    private void RPC_RequestControl(long sender, long playerID)
    {
        if (!HaveValidUser()) m_nview.GetZDO().Set("user", playerID);
    }

    private void RPC_ReleaseControl(long sender, long playerID)
    {
        if (GetUser() == playerID) m_nview.GetZDO().Set("user", 0L);
    }

    public long GetUser() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetLong("user") : 0L;

    public bool HaveValidUser()
    {
        var user = GetUser();
        return user != 0L && Player.GetAllPlayers().Any(p => p.GetPlayerID() == user && p.IsAttached() && (object)p.GetDoodadController() == this);
    }

    public string GetHoverText() => Localization.instance.Localize(m_hoverText + "\n[<color=yellow><b>$KEY_Use</b></color>] $hud_ride");

    public float GetStamina() => m_nview.GetZDO().GetFloat("stamina", m_maxStamina);
    public void SetStamina(float stamina) => m_nview.GetZDO().Set("stamina", Mathf.Clamp(stamina, 0f, m_maxStamina));
}

public class CharacterDrop : MonoBehaviour
{
    [Serializable]
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
    }

    public List<Drop> m_drops = new();
    public bool m_dropsEnabled = true;
    public Character m_character;

    private void Start()
    {
        m_character = GetComponent<Character>();
        if (m_character) m_character.m_onDeath += OnDeath;
    }

    /// <summary>Drops each entry that passes its chance, where the creature died.</summary>
    private void OnDeath()
    {
        if (!m_dropsEnabled) return;
        foreach (var drop in m_drops)
        {
            if (drop.m_prefab == null || UnityEngine.Random.value > drop.m_chance) continue;
            // m_onePerPlayer and m_levelMultiplier are ignored here; the game can scale amounts by
            // the creature's level and give one drop per nearby player.
            var amount = UnityEngine.Random.Range(drop.m_amountMin, drop.m_amountMax + 1);
            for (var i = 0; i < amount; i++)
                Instantiate(drop.m_prefab, transform.position + Vector3.up * 0.5f, Quaternion.identity);
        }
    }
}
