/*
 * Polls the keyboard each frame and forwards the input to the game and UI singletons. Escape
 * reaches the UI as the ESCAPE button in every state except WaitingForMoveEnd, and the arrow keys
 * request moves only in WaitingForMove.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class InputManager : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        
        if (GameManager.Instance.GetCurrentGameState() != GameplayState.WaitingForMoveEnd)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UI_Manager.Instance.ReactOnButton("ESCAPE");
            }
        }

        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForMove)
        {

            // The else-if chain lets at most one arrow key count per frame, and Up is checked
            // first.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                GameManager.Instance.MakeAMove(MoveDirection.UP);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                GameManager.Instance.MakeAMove(MoveDirection.DOWN);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                GameManager.Instance.MakeAMove(MoveDirection.RIGHT);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                GameManager.Instance.MakeAMove(MoveDirection.LEFT);
            }


        }
    }
}
