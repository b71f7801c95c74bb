using UnityEngine;

public class DebugTools : MonoBehaviour
{
    // Easily accessable static reference
    public static DebugTools instance;

    // World debug
    public bool DontWaitForPlayers; // Skips waiting for players in level stage
    public bool DontEndGame; // Doesn't end a game when the last civilian leaves
    public bool DoubleMoveSpeed; // Doubles movement speed for all players
    public bool HammerKill; // Makes the hammer kill anything it hits
    public bool HammerDamage; // Forces hammer damage
    public bool DontSpawnStuff; // Disables item spawners

    private void Awake()
    {
        // The newest instance wins; any older one is destroyed along with its whole GameObject.
        if (instance != null) Destroy(instance.gameObject);
        instance = this;
    }
}
