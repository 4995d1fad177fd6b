/*
 * Sets a yes/no dialog's header to one of two inspector texts, chosen by the stored YesNoQuestion;
 * ChangeState stores the value and refreshes at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageYesNoController : MonoBehaviour
{
    public YesNoQuestion question;

    public Text headerText;

    public string quitConfirmText;
    public string clearScoreConfirmText;

    public void ChangeState(YesNoQuestion newQuestion)
    {
        question = newQuestion;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        // Any other question value leaves the header text as it was.
        switch (question)
        {
            case YesNoQuestion.ClearScoreConfirm:
                headerText.text = clearScoreConfirmText;
                break;
            case YesNoQuestion.QuitConfirm:
                headerText.text = quitConfirmText;
                break;
        }
    }
}
