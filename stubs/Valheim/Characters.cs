// Stand-in for the game's creatures and player: Character, Humanoid, Player, Tameable and the
// saddle (Sadle). They keep their state; movement and combat are not simulated.
using System.Collections.Generic;
using UnityEngine;

public interface IDoodadController
{
    Component GetControlledComponent();
}

public class Character : MonoBehaviour
{
    public string m_name = "";
    public bool m_flying;
    public bool m_tamed;

    public bool IsTamed() => m_tamed;
    public bool IsFlying() => m_flying;
}

public class Humanoid : Character
{
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public IDoodadController m_doodadController;
    public Vector3 m_moveDir;
    public bool m_attack, m_attackHold, m_secondaryAttack, m_blocking, m_crouchToggled, m_run, m_autoRun, m_jump;

    public IDoodadController GetDoodadController() => m_doodadController;

    public void StartDoodadControl(IDoodadController shipControl) => m_doodadController = shipControl;

    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold,
        bool block, bool blockHold, bool jump, bool crouch, bool run, bool autoRun, bool dodge = false)
    {
        m_moveDir = movedir;
        m_attack = attack;
        m_attackHold = attackHold;
        m_secondaryAttack = secondaryAttack;
        m_blocking = block || blockHold;
        m_jump = jump;
        m_crouchToggled = crouch;
        m_run = run;
        m_autoRun = autoRun;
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
        var attack = ZInput.GetButton("Attack");
        var block = ZInput.GetButton("Block");
        m_character.SetControls(move.normalized, ZInput.GetButtonDown("Attack"), attack, ZInput.GetButtonDown("SecondaryAttack"),
            ZInput.GetButton("SecondaryAttack"), ZInput.GetButtonDown("Block"), block, ZInput.GetButtonDown("Jump"),
            ZInput.GetButtonDown("Crouch"), ZInput.GetButton("Run"), ZInput.GetButtonDown("AutoRun"));
    }
}

public class Tameable : MonoBehaviour
{
    private Character m_character;

    private void Awake() => m_character = GetComponent<Character>();
}

public class Sadle : MonoBehaviour, IDoodadController
{
    public Character m_character;

    private void Awake() => m_character = GetComponentInParent<Character>();

    public Component GetControlledComponent() => m_character;
}
