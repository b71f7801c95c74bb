/*
 * Declares a View subtype that adds no behaviour to its base class.
 */
using PurrLobby;

public class EmptyView : View
{
}
