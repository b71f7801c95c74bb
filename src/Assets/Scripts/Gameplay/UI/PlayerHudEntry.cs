/*
 * One row of the player overview: it shows the player's name when the names database has it, and
 * one icon per remaining life.
 */
using PurrNet;
using TMPro;
using UnityEngine;

public class PlayerHudEntry : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _playerName;
    [SerializeField]
    private GameObject[] _lives;
    
    public void Setup(SpawningStructuresAndPlayersState.PlayerInfo entry)
    {
        // Without a known name the label keeps its previous text.
        if (PlayerNamesDatabase.TryGetPlayerName(entry.player, out var n))
            _playerName.SetText(n);

        for (var i = 0; i < _lives.Length; i++)
        {
            if (_lives[i])
            {
                _lives[i].SetActive(i + 1 <= entry.lives);
            }
        }
    }
}
