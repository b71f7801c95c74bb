/*
 * Registers itself with PurrNet's InstanceHandler while it is alive, toggles a HUD root, and shows
 * one icon per remaining life.
 */
using UnityEngine;

public class LivesHud : MonoBehaviour
{
    [SerializeField]
    private GameObject _hud;
    [SerializeField]
    private GameObject[] _lives;
    private void Awake()
    {
        PurrNet.InstanceHandler.RegisterInstance(this);
    }
    private void OnDestroy()
    {
        PurrNet.InstanceHandler.UnregisterInstance<LivesHud>();
    }
    public void ToggleHud(bool show)
    {
        _hud.SetActive(show);
    }
    public void SetLives(int lives)
    {
        for (int i = 0; i < _lives.Length; i++)
        {
            if (_lives[i])
            {
                // Icon i shows when i + 1 <= lives, so lives 2 shows indices 0 and 1, and zero
                // hides them all.
                _lives[i].SetActive(i + 1 <= lives);
            }
        }
    }
}
