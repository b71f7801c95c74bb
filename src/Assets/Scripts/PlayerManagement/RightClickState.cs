/// <summary>
/// Four right-click states: none, interact, a start-drop step and a drop step.
/// </summary>
public enum RightClickState
{
    None,
    Interact,
    StartDrop,
    Drop
}
