/*
 * Hands out map names from a shuffled playlist built from the serialized map database, so every
 * map is played once before any repeats. The first instance to wake becomes the static singleton
 * and survives scene loads. GetNextMap refills and reshuffles the playlist whenever it runs empty,
 * and it remembers the last map it returned so that a new round does not open with that same map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPool : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake is kept here; the static members dereference it without a null
    /// check, so GetNextMap needs an awakened instance.
    /// </summary>
    private static MapPool _instance;
    [SerializeField] private MapDatabase _mapDatabase;

    /// <summary>
    /// Maps still to play in this round; the front entry is taken next.
    /// </summary>
    private readonly List<string> _playlist = new();
    private string _lastMap;

    /// <summary>
    /// True only after GetNextMap has returned a non-empty name.
    /// </summary>
    public static bool hasLastMap => _instance && !string.IsNullOrEmpty(_instance._lastMap);

    private void Awake()
    {
        if (_instance)
        {
            PurrNet.UnityProxy.Destroy(gameObject);
            return;
        }

        _instance = this;
        PurrNet.UnityProxy.DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// When the maps are A, B and C, C was the last map and the shuffle gives [C, A, B], the swap
    /// below turns it into [B, A, C]. An empty database leaves the playlist empty, so the read of
    /// index 0 throws.
    /// </summary>
    public static string GetNextMap()
    {
        if (_instance._playlist.Count == 0)
        {
            _instance._playlist.AddRange(_instance._mapDatabase.maps);
            Shuffle(_instance._playlist);

            // Prevent immediate replay
            if (_instance._mapDatabase.maps.Length > 1 &&
                _instance._playlist[0] == _instance._lastMap)
            {
                (_instance._playlist[0], _instance._playlist[^1]) =
                (_instance._playlist[^1], _instance._playlist[0]);
            }
        }

        string next = _instance._playlist[0];
        _instance._playlist.RemoveAt(0);
        _instance._lastMap = next;
        return next;
    }
    
    /// <summary>
    /// Fisher–Yates shuffle. Range's upper bound is exclusive, so i + 1 lets an element stay where
    /// it is.
    /// </summary>
    private static void Shuffle(List<string> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int r = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[r]) = (list[r], list[i]); 
        }
    }
}
