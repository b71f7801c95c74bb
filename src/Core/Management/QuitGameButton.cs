/*
 * Quits the running application when QuitGame is called.
 */
using UnityEngine;

public class QuitGameButton : MonoBehaviour
{
    public void QuitGame()
    {
        Application.Quit();
    }
}
