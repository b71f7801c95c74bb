/*
 * Keeps one scene-wide manager that records the predicted objects added by the spawning state so
 * they can be deleted together, and reports which connected players still have a player object
 * registered in PlayerManager. LateAwake replaces any earlier instance, points the UI canvas at
 * the main camera and starts an empty ID list. ClearSpawnedObjects deletes each recorded ID
 * through the prediction hierarchy. Its predicted State has no fields, so Simulate does nothing
 * and the blend methods return their first argument.
 */
using PurrNet.Packing;
using PurrNet.Prediction;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : PredictedIdentity<GameManager.State>
{
    /// <summary>
    /// Assigned in LateAwake; a newer manager destroys the previous instance's GameObject, so the
    /// last one to wake is kept.
    /// </summary>
    public static GameManager Instance;

    [HideInInspector]
    public List<PredictedObjectID?> spawnedObjects;

    [SerializeField]
    private GameObject spawningState;
    public SpawningStructuresAndPlayersState GetSpawningState()
    {
        return spawningState.GetComponent<SpawningStructuresAndPlayersState>();
    }

    protected override void LateAwake()
    {
        if (Instance != null)
            PurrNet.UnityProxy.Destroy(Instance.gameObject);
        Instance = this;

        if (MainCamera.instance != null)
            transform.Find("UI").GetComponent<Canvas>().worldCamera = MainCamera.instance.mainCamera;

        spawnedObjects = new List<PredictedObjectID?>();
    }

    public void ClearSpawnedObjects()
    {
        // Null entries are skipped, and the list is emptied afterwards in every case.
        for (int i = spawnedObjects.Count - 1; i >= 0; i--)
        {
            if (spawnedObjects[i] != null)
                predictionManager.hierarchy.Delete(spawnedObjects[i].Value);
        }
        spawnedObjects.Clear();
    }

    protected override void Simulate(ref State state, float delta)
    {
        
    }

    public ulong[] AlivePlayers()
    {
        List<ulong> players = new();
        for (int i = 0; i < predictionManager.players.players.Count; i++)
        {
            ulong userID = predictionManager.players.players[i].id.value;
            // A player counts as alive only when PlayerManager holds a non-null entry for their
            // id.
            if (PlayerManager.players.ContainsKey(userID) && PlayerManager.players[userID] != null)
            {
                players.Add(userID);
            }
        }
        return players.ToArray();
    }

    /// <summary>
    /// Linear search returning the position in the array, or -1 if absent; for example, player 7 in
    /// [3, 7, 9] gives 1.
    /// </summary>
    public int GetIndexForPlayer(ulong player, ulong[] alivePlayers)
    {
        for (int i = 0; i < alivePlayers.Length; i++)
        {
            if (alivePlayers[i] == player)
            {
                return i;
            }
        }
        return -1;
    }
    
    public struct State : IPredictedData<State>
    {
        public void Dispose()
        {
        }

        public State Add(State a, State b)
        {
            return a;
        }

        public State Negate(State a)
        {
            return a;
        }

        public State Scale(State a, float b)
        {
            return a;
        }
        
        public bool PurrEquals(State other) => true;
    }
}
