using UnityEngine;

/// <summary>
/// Shows the bonus button as switched on while its bonus waits to be used.
/// </summary>
public class ButtonToggleBonus : MonoBehaviour
{
    public BonusType bonusType;
    public GameObject activeState;

    public void Refresh()
    {
        activeState.SetActive(GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed
            && GameManager.Instance.GetCurrentBonus() == bonusType);
    }
}
