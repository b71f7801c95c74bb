using UnityEngine;

/// <summary>
/// Makes MapDatabase assets creatable from the editor's Create menu.
/// </summary>
[CreateAssetMenu(fileName = "MapDatabase", menuName = "Bladesmiths/Maps Database")]
public class MapDatabase : ScriptableObject
{
    [PurrNet.PurrScene, SerializeField]
    public string[] maps;
}
