/*
 * A predicted end-of-game state. On entering, it records the first alive player's username as the
 * winner, or "Nobody". If the local player owns that winner, it updates Steam stats. It then
 * clears spawned objects and the spawned player list and moves the machine on at once. The view
 * side turns on the end-game UI, plays a sound at the main camera, and rewrites the winner text
 * whenever the verified winner name changes.
 */
using PurrNet.Packing;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using TMPro;
using UnityEngine;

public class EndGameState : PredictedStateNode<EndGameState.EndState>
{
    [SerializeField] GameObject endGameUI;
    [SerializeField] GameObject spawningState;
    [SerializeField] GameManager gameManager;
    [SerializeField] TMP_Text winnerText;
    string _lastViewName;
    /// <summary>
    /// Set once a win is recorded, so later calls to Enter on this instance add no second win.
    /// </summary>
    bool HasRegisteredWin = false;

    public override void ViewEnter(bool verified)
    {
        endGameUI.SetActive(true);
        if (MainCamera.instance && AudioManager.instance)
            AudioManager.instance.Play("Enchant", MainCamera.instance.mainCamera.transform);
    }

    protected override void UpdateView(EndState vs, EndState? verified)
    {
        // Only verified state drives the text, so a predicted winner name is never shown.
        if (verified == null)
            return;
        if (_lastViewName != verified.Value.winnerName)
        {
            _lastViewName = verified.Value.winnerName;
            winnerText.text = _lastViewName + " Wins!";
        }
    }

    public override void Enter()
    {
        if (gameManager.AlivePlayers().Length > 0)
        {
            currentState.winnerName = PlayerManager.players[gameManager.AlivePlayers()[0]].currentState.username;

            if (PlayerManager.players[gameManager.AlivePlayers()[0]].isOwner && !HasRegisteredWin)
            {
                HasRegisteredWin = true;
                Debug.Log("Register Win");
                // Reads the WINS stat, adds one and stores it back. Winning with three or more
                // lives left also unlocks NO_DIE.
                Steamworks.SteamUserStats.GetStat("WINS", out int wins);
                wins += 1;
                Steamworks.SteamUserStats.SetStat("WINS", wins);
                Steamworks.SteamUserStats.StoreStats();
                if (spawningState.GetComponent<SpawningStructuresAndPlayersState>().GetLocalPlayerLivesCount() >= 3)
                {
                    Steamworks.SteamUserStats.SetAchievement("NO_DIE");
                    Steamworks.SteamUserStats.StoreStats();
                }
            }
        }
        else
        {
            currentState.winnerName = "Nobody";
        }

        gameManager.ClearSpawnedObjects();
        spawningState.GetComponent<SpawningStructuresAndPlayersState>().currentState.spawnedPlayers.Clear();
        machine.Next();
    }

    public struct EndState : IPredictedData<EndState>
    {
        public string winnerName;

        public void Dispose() { }
        /// <summary>
        /// A name can't be blended, so Add, Negate and Scale return their first argument unchanged.
        /// </summary>
        public EndState Add(EndState a, EndState b) => a;
        public EndState Negate(EndState a) => a;
        public EndState Scale(EndState a, float b) => a;
        public bool PurrEquals(EndState other) => other.winnerName == winnerName;
    }
}
