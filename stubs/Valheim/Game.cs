// Stand-in for the game's session: Game spawns the local player from its prefab on the first
// respawn request, ZInput maps the game's buttons to keys.
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance;
    public GameObject m_playerPrefab;
    private bool m_firstSpawn = true;
    private bool m_requestRespawn;
    private float m_respawnAt;

    private void Awake() => instance = this;

    private void Start() => RequestRespawn(0f);

    public void RequestRespawn(float delay, bool afterDeath = false)
    {
        m_requestRespawn = true;
        m_respawnAt = Time.time + delay;
    }

    private void Update()
    {
        if (!m_requestRespawn || Time.time < m_respawnAt) return;
        m_requestRespawn = false;
        SpawnPlayer(Vector3.zero);
    }

    private void SpawnPlayer(Vector3 spawnPoint)
    {
        var player = Instantiate(m_playerPrefab, spawnPoint, Quaternion.identity);
        Player.m_localPlayer = player.GetComponent<Player>();
        m_firstSpawn = false;
    }

    public void Logout(bool save = true, bool changeToStartScene = true)
    {
        // Both flags are ignored here, while the game saves the profile when save is set and loads
        // the start scene when changeToStartScene is.
        if (Player.m_localPlayer) Destroy(Player.m_localPlayer.gameObject);
        Player.m_localPlayer = null;
        m_firstSpawn = true;
    }
}

/// <summary>The game's named buttons, each bound to a key.</summary>
public static class ZInput
{
    private static readonly Dictionary<string, KeyCode> s_buttons = new()
    {
        ["Forward"] = KeyCode.W, ["Backward"] = KeyCode.S, ["Left"] = KeyCode.A, ["Right"] = KeyCode.D,
        ["Jump"] = KeyCode.Space, ["Run"] = KeyCode.LeftShift, ["Crouch"] = KeyCode.LeftControl, ["AutoRun"] = KeyCode.Q,
        ["Attack"] = KeyCode.Mouse0, ["SecondaryAttack"] = KeyCode.Mouse2, ["Block"] = KeyCode.Mouse1, ["Use"] = KeyCode.E
    };

    public static bool GetKey(KeyCode key, bool logWarning = true) => Input.GetKey(key);
    public static bool GetKeyDown(KeyCode key, bool logWarning = true) => Input.GetKeyDown(key);
    public static bool GetMouseButton(int button) => Input.GetMouseButton(button);
    /// <summary>
    /// Stick axes always read 0 in this stub, unlike the game, which reads the gamepad.
    /// </summary>
    public static float GetJoyLeftStickX(bool smooth = false) => 0f;
    public static float GetJoyLeftStickY(bool smooth = true) => 0f;
    public static bool GetButton(string name) => s_buttons.TryGetValue(name, out var key) && Input.GetKey(key);
    public static bool GetButtonDown(string name) => s_buttons.TryGetValue(name, out var key) && Input.GetKeyDown(key);
    public static bool GetButtonUp(string name) => s_buttons.TryGetValue(name, out var key) && Input.GetKeyUp(key);
}
