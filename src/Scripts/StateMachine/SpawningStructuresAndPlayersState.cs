/*
 * Runs the spawning phase of a predicted state machine. Enter seeds Unity's random generator from
 * the prediction manager's seed. On the server it also shuffles each group of spawn points and
 * creates ores, mushrooms, smelters and structures through the prediction hierarchy, adding every
 * created ID to GameManager.spawnedObjects. A 1.5-second TimerModule then calls StartGame, which
 * spawns player objects on the server and advances the machine on every peer. The predicted
 * SpawnState keeps each spawned player's lives and spawn position plus a version counter; the
 * shuffled point lists and their cursors are plain fields shared by the spawn methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PurrNet;
using PurrNet.Modules;
using PurrNet.Packing;
using PurrNet.Pooling;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using PurrNet.Utils;
using UnityEngine;

public class SpawningStructuresAndPlayersState : PredictedStateNode<SpawningStructuresAndPlayersState.SpawnState>
{
    /// <summary>
    /// Its spawnedObjects list receives every ID created here, so the game manager can delete them
    /// all later.
    /// </summary>
    [SerializeField] private GameManager gameManager;
    [SerializeField] private GameObject spawningObjectsText;

    [Header("Players")]
    [SerializeField] private int playerLives = 3;
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private Transform playerSpawnPointsParent;
    /// <summary>
    /// When false, OnPlayerUnloadedScene returns at once and a disconnected player's object is left
    /// in the world.
    /// </summary>
    [SerializeField, PurrLock] private bool _destroyOnDisconnect;

    /// <summary>
    /// Filled and shuffled in Enter only on the server, so the spawn methods that index this list
    /// rely on Enter having run there first.
    /// </summary>
    private List<Transform> playerSpawnPoints;
    /// <summary>
    /// Cursor that advances modulo the list size, so spawn points are reused when there are more
    /// players than points; with 3 points and 5 players the indices go 0, 1, 2, 0, 1. It is not
    /// reset in Enter.
    /// </summary>
    private int currentPlayerSpawnPoint = 0;

    [Header("Smelters")]
    [SerializeField] private GameObject[] smelterPrefabs;
    [SerializeField] private Transform smelterSpawnPointsParent;

    /// <summary>
    /// Shuffled smelter points; SpawnSmelters places one smelter on each of them.
    /// </summary>
    private List<Transform> smelterSpawnPoints;
    private int currentSmelterSpawnPoint = 0;

    [Header("Ores")]
    [SerializeField] private int oreCount;
    [SerializeField] private GameObject[] orePrefabs;
    [SerializeField] private Transform oreSpawnPointsParent;

    /// <summary>
    /// Shuffled ore points; oreCount can exceed their number because the cursor wraps.
    /// </summary>
    private List<Transform> oreSpawnPoints;
    private int currentOreSpawnPoint = 0;

    [Header("Mushrooms")]
    [SerializeField] private int mushroomCount;
    [SerializeField] private GameObject[] mushroomPrefabs;
    [SerializeField] private Transform mushroomSpawnPointsParent;

    private List<Transform> mushroomSpawnPoints;
    private int currentMushroomSpawnPoint = 0;

    [Header("Structures")]
    [SerializeField] private GameObject[] structurePrefabs;
    [SerializeField] private Transform structureSpawnPointsParent;

    private List<Transform> structureSpawnPoints;
    private int currentStructureSpawnPoint = 0;

    /// <summary>
    /// Started in Enter; when it ends it calls StartGame.
    /// </summary>
    private TimerModule waitTimer;

    /// <summary>
    /// The spawning text is shown only for a verified view, while Exit hides it unconditionally.
    /// </summary>
    public override void ViewEnter(bool isVerified)
    {
        if (isVerified)
            spawningObjectsText.SetActive(true);
    }

    public override void ViewExit(bool isVerified)
    {
        if (isVerified)
            spawningObjectsText.SetActive(false);
    }
    
    public override void Exit()
    {
        spawningObjectsText.SetActive(false);
    }

    /// <summary>
    /// The player-removed hook is attached only if the players module exists; Destroyed detaches it
    /// with the same check.
    /// </summary>
    protected override void LateAwake()
    {
        waitTimer = new TimerModule(this);
        waitTimer.onTimerEnded += StartGame;

        if (predictionManager.players)
        {
            predictionManager.players.onPlayerRemoved += OnPlayerUnloadedScene;
        }
    }

    protected override void Destroyed()
    {
        if (predictionManager && predictionManager.players)
        {
            predictionManager.players.onPlayerRemoved -= OnPlayerUnloadedScene;
        }
    }

    /// <summary>
    /// Detaches the timer callback so a destroyed node is not asked to start the game.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (waitTimer != null)
        {
            waitTimer.onTimerEnded -= StartGame;
        }
        playerSpawnPoints?.Clear();
        smelterSpawnPoints?.Clear();
        oreSpawnPoints?.Clear();
        mushroomSpawnPoints?.Clear();
    }

    /// <summary>
    /// Only the server creates players, but machine.Next runs on every peer so the state advances
    /// everywhere.
    /// </summary>
    private void StartGame()
    {
        if (isServer)
            SpawnPlayers();
        machine.Next();
    }

    public override void Enter()
    {
        // Enter draws from this stream in a fixed order: shuffles of the player, smelter, ore,
        // mushroom and structure points, then ore, mushroom, smelter and structure picks.
        // Reordering these calls changes every placement for the same seed.
        UnityEngine.Random.InitState((int)predictionManager.random.seed); // Need this to make sure every spawn is in the same place on each client

        if (isServer)
        {
            playerSpawnPoints = playerSpawnPointsParent.GetChildrenAsList();
            // OrderBy with a random key per element shuffles the list.
            playerSpawnPoints = playerSpawnPoints.OrderBy(i => UnityEngine.Random.value).ToList();

            // With DontSpawnStuff set, only the player spawn points are prepared and no world
            // objects are created.
            if (!DebugTools.instance.DontSpawnStuff)
            {
                smelterSpawnPoints = smelterSpawnPointsParent.GetChildrenAsList();
                smelterSpawnPoints = smelterSpawnPoints.OrderBy(i => UnityEngine.Random.value).ToList();

                oreSpawnPoints = oreSpawnPointsParent.GetChildrenAsList();
                oreSpawnPoints = oreSpawnPoints.OrderBy(i => UnityEngine.Random.value).ToList();

                mushroomSpawnPoints = mushroomSpawnPointsParent.GetChildrenAsList();
                mushroomSpawnPoints = mushroomSpawnPoints.OrderBy(i => UnityEngine.Random.value).ToList();

                structureSpawnPoints = structureSpawnPointsParent.GetChildrenAsList();
                structureSpawnPoints = structureSpawnPoints.OrderBy(i => UnityEngine.Random.value).ToList();
                
                // Ores and mushrooms are spawned by count and cycle through their points, while
                // smelters and structures get one object per point.
                for (int i = 0; i < oreCount; i++)
                {
                    SpawnOre();
                }

                for (int i = 0; i < mushroomCount; i++)
                {
                    SpawnMushroom();
                }
                SpawnSmelters();
                SpawnStructures();
            }
        }

        // The timer starts on every peer, not just the server.
        waitTimer.StartTimer(1.5f);
    }

    /// <summary>
    /// On disconnect, deletes the player's object, drops it from spawnedObjects and PlayerManager,
    /// and removes their PlayerInfo from the spawn state.
    /// </summary>
    private void OnPlayerUnloadedScene(PlayerID player)
    {
        if (!_destroyOnDisconnect)
            return;
        // Only players that received a PlayerInfo in this state are handled.
        if (currentState.ContainsPlayer(player))
        {
            ulong userID = player.id.value;

            if (PlayerManager.players.ContainsKey(userID))
            {
                PredictedObjectID objectID = PlayerManager.players[userID].id.objectId;
                // Removing the ID from the game manager's list keeps ClearSpawnedObjects from
                // trying to delete the object a second time.
                gameManager.spawnedObjects.Remove(objectID);
                hierarchy.Delete(objectID);
                PlayerManager.players.Remove(userID);
            }
            for (int i = 0; i < currentState.spawnedPlayers.Count; i++)
            {
                if (currentState.spawnedPlayers[i].player == player)
                {
                    currentState.spawnedPlayers.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Reads viewState, the state shown locally, rather than currentState, and returns 0 when the
    /// local player has no entry.
    /// </summary>
    public int GetLocalPlayerLivesCount()
    {
        PlayerID localPlayer = predictionManager.localPlayerForced;
        foreach (SpawningStructuresAndPlayersState.PlayerInfo playerInfo in viewState.spawnedPlayers)
        {
            if (playerInfo.player == localPlayer)
            {
                return playerInfo.lives;
            }
        }
        return 0;
    }

    /// <summary>
    /// Places one structure on each shuffled point, starting at a random prefab and cycling through
    /// the array; with 3 prefabs, a start of 2 and 4 points, the prefabs used are 2, 0, 1, 2.
    /// </summary>
    public void SpawnStructures()
    {
        if (DebugTools.instance.DontSpawnStuff)
            return;
        int current = UnityEngine.Random.Range(0, structurePrefabs.Length);

        for (int i = 0; i < structureSpawnPoints.Count; i++)
        {
            PredictedObjectID? objectID;
            if (structureSpawnPoints.Count > 0)
            {
                Transform spawn = structureSpawnPoints[currentStructureSpawnPoint];
                currentStructureSpawnPoint = (currentStructureSpawnPoint + 1) % structureSpawnPoints.Count;

                // The integer Range gives a yaw in whole degrees from 0 to 359.
                Quaternion rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f);

                objectID = predictionManager.hierarchy.Create(structurePrefabs[current], spawn.position, rotation);
            }
            else
            {
                objectID = predictionManager.hierarchy.Create(structurePrefabs[current]);
            }

            // A failed Create ends the whole loop, so the remaining points stay empty.
            if (objectID == null)
                return;
            gameManager.spawnedObjects.Add(objectID);

            current++;
            if (current >= structurePrefabs.Length)
                current = 0;
        }
    }

    /// <summary>
    /// Same cycling as SpawnStructures, but each smelter takes its spawn point's own rotation.
    /// </summary>
    public void SpawnSmelters()
    {
        if (DebugTools.instance.DontSpawnStuff)
            return;
        int current = UnityEngine.Random.Range(0, smelterPrefabs.Length);

        for (int i = 0; i < smelterSpawnPoints.Count; i++)
        {
            PredictedObjectID? objectID;
            if (smelterSpawnPoints.Count > 0)
            {
                Transform spawn = smelterSpawnPoints[currentSmelterSpawnPoint];
                currentSmelterSpawnPoint = (currentSmelterSpawnPoint + 1) % smelterSpawnPoints.Count;

                objectID = predictionManager.hierarchy.Create(smelterPrefabs[current], spawn.position, spawn.rotation);
            }
            else
            {
                objectID = predictionManager.hierarchy.Create(smelterPrefabs[current]);
            }

            if (objectID == null)
                return;
            gameManager.spawnedObjects.Add(objectID);

            current++;
            if (current >= smelterPrefabs.Length)
                current = 0;
        }
    }

    /// <summary>
    /// Creates one mushroom at the next point with a randomly chosen prefab; it does nothing on
    /// clients or with DontSpawnStuff set.
    /// </summary>
    public void SpawnMushroom()
    {
        if (!isServer)
        {
            return;
        }

        if (DebugTools.instance.DontSpawnStuff)
            return;
        PredictedObjectID? objID;
        if (mushroomSpawnPoints.Count > 0)
        {
            Transform spawn = mushroomSpawnPoints[currentMushroomSpawnPoint];
            currentMushroomSpawnPoint = (currentMushroomSpawnPoint + 1) % mushroomSpawnPoints.Count;
            int current = UnityEngine.Random.Range(0, mushroomPrefabs.Length);

            // Whichever prefab sits at index 0 of mushroomPrefabs gets the 0.23-unit lift, so the
            // order of that array matters.
            if (current == 0) // This is the lava mushroom that needs to be higher up
            {
                objID = predictionManager.hierarchy.Create(mushroomPrefabs[current], spawn.position + Vector3.up * 0.23f, spawn.rotation);
            }
            else
            {
                objID = predictionManager.hierarchy.Create(mushroomPrefabs[current], spawn.position, spawn.rotation);
            }
        }
        else
        {
            objID = predictionManager.hierarchy.Create(mushroomPrefabs[UnityEngine.Random.Range(0, mushroomPrefabs.Length)]);
        }
        if (objID == null)
            return;
        gameManager.spawnedObjects.Add(objID);
    }

    /// <summary>
    /// Creates one random ore prefab at the next point with no rotation; it runs only on the
    /// server.
    /// </summary>
    public void SpawnOre()
    {
        if (!isServer)
        {
            return;
        }

        if (DebugTools.instance.DontSpawnStuff)
            return;
        PredictedObjectID? objID;
        if (oreSpawnPoints.Count > 0)
        {
            Transform spawn = oreSpawnPoints[currentOreSpawnPoint];
            currentOreSpawnPoint = (currentOreSpawnPoint + 1) % oreSpawnPoints.Count;
            objID = predictionManager.hierarchy.Create(orePrefabs[UnityEngine.Random.Range(0, orePrefabs.Length)], spawn.position, Quaternion.identity);
        }
        else
        {
            objID = predictionManager.hierarchy.Create(orePrefabs[UnityEngine.Random.Range(0, orePrefabs.Length)]);
        }
        if (objID == null)
            return;
        gameManager.spawnedObjects.Add(objID);
    }

    /// <summary>
    /// For each player the prediction manager lists, creates an owned player object at the next
    /// point, records a PlayerInfo with the starting lives, and hands ownership to that player.
    /// </summary>
    public void SpawnPlayers()
    {
        for (int i = 0; i < predictionManager.players.currentState.players.Count; i++)
        {
            PlayerID player = predictionManager.players.currentState.players[i];
            // Returns instead of skipping, so players listed after one who is already spawned are
            // not handled in this call.
            if (currentState.ContainsPlayer(player))
            {
                return;
            }

            PredictedObjectID? objID;
            Vector3 spawnPosition;
            if (playerSpawnPoints.Count > 0)
            {
                Transform spawn = playerSpawnPoints[currentPlayerSpawnPoint];
                currentPlayerSpawnPoint = (currentPlayerSpawnPoint + 1) % playerSpawnPoints.Count;
                spawnPosition = spawn.position;
                objID = predictionManager.hierarchy.Create(playerPrefab, spawn.position, Quaternion.identity, player);
            }
            else
            {
                // Without spawn points, the recorded spawn position is the prefab's own transform
                // position.
                spawnPosition = playerPrefab.transform.position;
                objID = predictionManager.hierarchy.Create(playerPrefab, player);
            }
            if (objID == null)
                return;
            gameManager.spawnedObjects.Add(objID);
           
            currentState.spawnedPlayers.Add(
                new PlayerInfo()
                {
                    lives = playerLives,
                    player = player,
                    spawnPosition = spawnPosition
                }
            );
            // stateVersion is part of SpawnState.PurrEquals, so bumping it marks the state as
            // changed.
            currentState.IncrementVersion();
            predictionManager.SetOwnership(objID, player);
        }
    }

    /// <summary>
    /// Creates a player object at the given position and records its ID. It does not add a
    /// PlayerInfo or set ownership, and it returns null if creation fails.
    /// </summary>
    public PredictedObjectID? SpawnPlayer(PlayerID player, Vector3 spawnPosition)
    {
        PredictedObjectID? objID = predictionManager.hierarchy.Create(playerPrefab, spawnPosition, Quaternion.identity, player);
        if (objID == null)
            return null;
        gameManager.spawnedObjects.Add(objID);
        return objID;
    }

    /// <summary>
    /// Each initial state gets a fresh DisposableList, which SpawnState.Dispose releases.
    /// </summary>
    protected override SpawnState GetInitialState()
    {
        return new SpawnState()
        {
            spawnedPlayers = DisposableList<PlayerInfo>.Create(),
        };
    }

    public GameObject playerPrefabReference => playerPrefab;

    public struct PlayerInfo : IPurrEquatable<PlayerInfo>
    {
        public PlayerID player;
        public int lives;
        public Vector3 spawnPosition;
        
        /// <summary>
        /// Two entries are equal only when the player, lives and spawn position all match.
        /// </summary>
        public bool PurrEquals(PlayerInfo other) => other.player == player && other.lives == lives && other.spawnPosition == spawnPosition;
    }
    /// <summary>
    /// Add, Negate and Scale return their first argument, so this state is never blended. Equality
    /// compares the player list and the version.
    /// </summary>
    public struct SpawnState : IPredictedData<SpawnState>, IDuplicate<SpawnState>
    {
        public DisposableList<PlayerInfo> spawnedPlayers;
        public uint stateVersion;

        public void IncrementVersion()
        {
            stateVersion++;
        }

        public bool ContainsPlayer(PlayerID player)
        {
            for (int i = 0; i < spawnedPlayers.Count; i++)
            {
                if (spawnedPlayers[i].player == player)
                    return true;
            }
            return false;
        }

        public void Dispose()
        {
            spawnedPlayers.Dispose();
        }

        public SpawnState Add(SpawnState a, SpawnState b)
        {
            return a;
        }

        public SpawnState Negate(SpawnState a)
        {
            return a;
        }

        public SpawnState Scale(SpawnState a, float b)
        {
            return a;
        }
        
        public bool PurrEquals(SpawnState other) => PurrEquality<DisposableList<PlayerInfo>>.Equals(other.spawnedPlayers, spawnedPlayers) && other.stateVersion == stateVersion;
        
        public SpawnState Duplicate()
        {
            // Copying the struct alone would leave both states pointing at one list, so the list
            // field is replaced with a PurrCopy duplicate.
            SpawnState copy = this;
            copy.spawnedPlayers = PurrCopy<DisposableList<PlayerInfo>>.Duplicate(ref spawnedPlayers);
            return copy;
        }
    }
}
