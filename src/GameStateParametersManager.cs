using UnityEngine;

/// <summary>
/// Sets parameters of the game state controller for the game's code.
/// </summary>
public class GameStateParametersManager : MonoBehaviour
{
    public static GameStateParametersManager Instance;

    public Animator gameStateController;

    void Awake()
    {
        Instance = this;
    }

    public void SetTrigger(string triggerName)
    {
        gameStateController.SetTrigger(triggerName);
    }
}
