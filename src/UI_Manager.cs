/*
 * Switches the game's UI between named screen states. A state name picks which screen GameObjects
 * stay on, every other screen in a fixed list is switched off, and screens that newly appear get
 * their animator reset. The chosen state is stored in currentState, which the mobile back button
 * later reads to pick a hide trigger, a flow-animator flag or a pause change. The gameplay canvas
 * that each state shows or hides is whatever ChangeUIByGameMode last put in canvasGameplayCurrent,
 * or its inspector value before that. Button names arriving as strings are routed either to the
 * back action or to GameManager state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Tetraswipe;


// Manages UI animations (flipping from one state/screen to another).

public enum UI_State
{
    // Socaial Screen
    MenuSocialStartupLogin,

    // Menu Screens
    MenuMain,
    MenuSettings,
    MenuAbout,
    MenuTutorial,
    MenuVK,
    MenuVKFriends,

    // Gameplay Screens
    GameplayPrepare,
    GameplayNewGame,
    GameplayMain,
    GameplayPause,
    GameplayGameOver,
    GameplayRate,

    // Confirm
    ClearScoreConfirm,
    QuitConfirm
}

public class UI_Manager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last manager to wake is the one
    /// referenced.
    /// </summary>
    public static UI_Manager Instance;
    /// <summary>
    /// Written only by ChangeActiveUI and read by BackButtonAction; an unrecognised state name
    /// leaves it unchanged.
    /// </summary>
    public UI_State currentState;

    public GameObject canvasMessages;

    public GameObject canvasUIEffects;
    public GameObject canvasGameplayCurrent;
    public GameObject canvasGameplayZen;

    public GameObject gameplayPause;
    public GameObject gameplayGameOver;
    public GameObject gameplayRate;

    public GameObject menuSocialStartupLogin;
    public GameObject menuMain;
    public GameObject menuSettings;
    public GameObject menuAbout;
    public GameObject menuTutorial;
    public GameObject menuVK;
    public GameObject menuVKFriends;

    public GameObject messageYesNo;

    /// <summary>
    /// Flow animator: back actions set its Bool_Quit and Bool_ToMainMenu flags and HideVK-style
    /// triggers, and TriggerGameState fires any named trigger on it.
    /// </summary>
    public Animator gameStateController;

    void Awake()
    {
        Instance = this;
    }


    // Game-mode based UI functions ////
    public void ChangeUIByGameMode()
    {
        ChangeUIByGameMode(GameManager.Instance.GetCurrentGameMode());
    }

    public void ChangeUIByGameMode(GameMode newGameMode)
    {
        // Hiding the Zen canvas first means the canvas chosen below starts hidden until a gameplay
        // state turns it on.
        canvasGameplayZen.SetActive (false);

        // Every mode, ZEN or any other value, resolves to the Zen canvas.
        switch (newGameMode)
        {
            case (GameMode.ZEN):
                canvasGameplayCurrent = canvasGameplayZen;
                break;

            // Default UI is Zen.
            default:
                canvasGameplayCurrent = canvasGameplayZen;
                break;
        }
    }

    // UI "State Machine" /////
    public void ChangeActiveUI(string stateName)
    {
        // All screens are active.
        canvasMessages.SetActive (true);
        canvasUIEffects.SetActive(true);

        // All UI screens.
        List<GameObject> allUI = new List<GameObject>();

        // These are the eleven screens being toggled; any of them not in activeUI for the chosen
        // state is switched off, so a new screen must be added here and to each state that should
        // show it.
        allUI.Add (gameplayPause);
        allUI.Add (gameplayGameOver);
        allUI.Add (gameplayRate);

        allUI.Add (menuSocialStartupLogin);
        allUI.Add (menuMain);
        allUI.Add (menuSettings);
		allUI.Add (menuAbout);
        allUI.Add (menuTutorial);
        allUI.Add (menuVK);
        allUI.Add (menuVKFriends);

        allUI.Add(messageYesNo);

        // Left empty for GameplayPrepare, GameplayNewGame and GameplayMain, so those states hide
        // all eleven screens and show at most the gameplay canvas.
        List<GameObject> activeUI = new List<GameObject>();

        // Change UI state.
        switch (stateName)
        {
            // SOCIAL (SocialStartupLogin + Main menu).
            case ("MenuSocialStartupLogin"):
                // Case labels must match the UI_State names exactly; an unknown name matches no
                // case, so currentState and the screens stay as they were, while the toggle
                // refresh and leaderboard cancel below still run.
                currentState = UI_State.MenuSocialStartupLogin;
                canvasGameplayCurrent.SetActive(false);

                // The main menu stays on beneath the login panel, the same layering that Settings
                // and About use.
                activeUI.Add(menuMain);
                activeUI.Add(menuSocialStartupLogin);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("MenuMain"):
                currentState = UI_State.MenuMain;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuMain);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("MenuSettings"):
                currentState = UI_State.MenuSettings;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuMain);
                activeUI.Add(menuSettings);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("MenuAbout"):
                currentState = UI_State.MenuAbout;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuMain);
                activeUI.Add(menuAbout);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("MenuTutorial"):
                currentState = UI_State.MenuTutorial;
                canvasGameplayCurrent.SetActive(true);  // "Pause" shows gamemplay canvas.

                // Only the tutorial panel is listed, so the main menu is hidden while the gameplay
                // canvas shows behind it; the matching UnPauseGame is in the MenuTutorial
                // back-button branch.
                activeUI.Add(menuTutorial);

                TurnUIOnOff(allUI, activeUI);

                // Start Tutorial.
                GameManager.Instance.PauseGame();
                break;

            case ("MenuVK"):
                currentState = UI_State.MenuVK;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuVK);

                TurnUIOnOff(allUI, activeUI);

                // Occasionally proceed to VKFriendsList.
                VKManager.Instance.UpdateVKVisuals();
                break;

            case ("MenuVKFriends"):
                currentState = UI_State.MenuVKFriends;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuVKFriends);

                TurnUIOnOff(allUI, activeUI);
                break;



                // GAMEPLAY
            case ("GameplayPrepare"):
                currentState = UI_State.GameplayPrepare;
                // The gameplay canvas stays off while preparing and is turned on from
                // GameplayNewGame onward.
                canvasGameplayCurrent.SetActive(false);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("GameplayNewGame"):
                currentState = UI_State.GameplayNewGame;
                canvasGameplayCurrent.SetActive(true);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("GameplayMain"):
                currentState = UI_State.GameplayMain;
                canvasGameplayCurrent.SetActive(true);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("GameplayPause"):
                currentState = UI_State.GameplayPause;
                canvasGameplayCurrent.SetActive(true);

                // The pause panel is layered over the visible gameplay canvas rather than
                // replacing it.
                activeUI.Add(gameplayPause);

                TurnUIOnOff(allUI, activeUI);
                break;

            case ("GameplayGameOver"):
                currentState = UI_State.GameplayGameOver;
                canvasGameplayCurrent.SetActive(true);

                activeUI.Add(gameplayGameOver);

                // Results are filled in only after the game-over panel has been switched on.
                TurnUIOnOff(allUI, activeUI);

                // Show Gameover stats.
                gameplayGameOver.GetComponent<PanelGameOverManager>().ShowGameoverResults();
                break;

            case ("GameplayRate"):
                currentState = UI_State.GameplayRate;
                canvasGameplayCurrent.SetActive(true);

                activeUI.Add(gameplayRate);

                TurnUIOnOff(allUI, activeUI);

                break;

                // CONFIRM
            case ("ClearScoreConfirm"):
                currentState = UI_State.ClearScoreConfirm;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuMain);
                activeUI.Add(menuSettings);
                activeUI.Add(messageYesNo);

                // The shared messageYesNo panel is switched on first and then told which question
                // to ask; QuitConfirm uses the same panel with a different YesNoQuestion.
                TurnUIOnOff(allUI, activeUI);

                // Change messageYesNo.
                messageYesNo.GetComponent<MessageYesNoController>().ChangeState(YesNoQuestion.ClearScoreConfirm);
                break;

            case ("QuitConfirm"):
                currentState = UI_State.QuitConfirm;
                canvasGameplayCurrent.SetActive(false);

                activeUI.Add(menuMain);
                activeUI.Add(messageYesNo);

                TurnUIOnOff(allUI, activeUI);

                // Change messageYesNo.
                messageYesNo.GetComponent<MessageYesNoController>().ChangeState(YesNoQuestion.QuitConfirm);
                break;
        }

        // Update ON/OFF togglers
        ButtonToggleAudio[] toggles = FindObjectsOfType<ButtonToggleAudio>();
        // This runs after TurnUIOnOff, so activeInHierarchy already reflects the new state and
        // only buttons on screens now shown are refreshed.
        foreach (ButtonToggleAudio btn in toggles)
            if (btn.gameObject.activeInHierarchy)
                btn.Refresh();

        ButtonToggleGPGS[] gpgsToggles = FindObjectsOfType<ButtonToggleGPGS>();
        foreach (ButtonToggleGPGS btn in gpgsToggles)
            if (btn.gameObject.activeInHierarchy)
                btn.Refresh();  // Includes Refresh Shown or Hidden.

        // Refresh leaderboards
        LeaderBoardManager.Instance.CancelLeaderboardsCoroutines();
    }

    /// <summary>
    /// Each listed screen is set on exactly when activeUI contains it, and Reset fires only when a
    /// screen goes from off to on. Example: going from MenuMain to MenuSettings leaves menuMain's
    /// animation running and resets only menuSettings.
    /// </summary>
    private void TurnUIOnOff(List<GameObject> allUI, List<GameObject> activeUI)
    {
        foreach (GameObject screen in allUI)
        {
            bool shouldBeOn = activeUI.Contains(screen);

            // activeInHierarchy is read before SetActive, so it describes the previous state; a
            // screen under an inactive parent also counts as off and gets Reset.
            bool shouldDoAnimation = (shouldBeOn == true && screen.activeInHierarchy == false);

            // Actually show/hide the UI.
            screen.SetActive(shouldBeOn);

            // Trigger animation by going to "Start".
            if (shouldDoAnimation)
            {
                Animator anim = screen.GetComponent<Animator>();
                // Screens without an Animator are just toggled.
                if (anim != null)
                    anim.SetTrigger("Reset");
            }
        }
    }


    // Handle escape/back button from Mobile.
    private void BackButtonAction()
    {
        // Back behaviour follows the last state ChangeActiveUI recorded; GameplayPrepare and
        // GameplayNewGame have no case, so back does nothing there.
        switch (currentState)
        {
            case UI_State.MenuSocialStartupLogin:
                // Menu panels close through their own Hide trigger; currentState is not changed
                // here.
                menuSocialStartupLogin.GetComponent<Animator>().SetTrigger("Hide");
                break;
            case UI_State.MenuMain:
                // On the main menu, back sets the flow animator's quit flag instead of hiding a
                // panel.
                gameStateController.SetBool("Bool_Quit", true);
                break;
            case UI_State.MenuSettings:
                menuSettings.GetComponent<Animator>().SetTrigger("Hide");
                break;
            case UI_State.MenuAbout:
                menuAbout.GetComponent<Animator>().SetTrigger("Hide");
                break;
            case UI_State.MenuTutorial:
                menuTutorial.GetComponent<Animator>().SetTrigger("Hide");

                // Unpause game.
                GameManager.Instance.UnPauseGame();
                break;
            case UI_State.MenuVK:
                gameStateController.SetTrigger("HideVK");
                break;
            case UI_State.MenuVKFriends:
                gameStateController.SetTrigger("HideVKFriends");
                break;
            case UI_State.GameplayMain:
                // Pause and show Pause menu.
                GameManager.Instance.PauseGame();
                // Pauses first, then plays the ShowPause transition through TriggerGameState.
                TriggerGameState("ShowPause");
                break;
            case UI_State.GameplayPause:
                gameplayPause.GetComponent<Animator>().SetTrigger("Hide");
                GameManager.Instance.UnPauseGame();
                break;
            case UI_State.GameplayGameOver:
                // Hide Gameover, go to Main menu.
                gameStateController.SetBool("Bool_ToMainMenu", true);
                break;
            case UI_State.GameplayRate:
                gameplayRate.GetComponent<Animator>().SetTrigger("Hide");
                GameManager.Instance.UnPauseGame();
                break;



            // Both confirm states answer back with the panel's NO trigger, as if the player had
            // declined.
            case UI_State.ClearScoreConfirm:
                // Close Menu
                messageYesNo.GetComponent<Animator>().SetTrigger("NO");
                break;

            case UI_State.QuitConfirm:
                messageYesNo.GetComponent<Animator>().SetTrigger("NO");
                break;
        }
    }

    // Trigger Gameplay state animation (some animations (MainMenu, GameOver) require different gameState animation).
    public void TriggerGameState(string trigger)
    {
        // Sets TRIGGER.
        gameStateController.SetTrigger(trigger);
    }

    // Buttons - extra functions.
    public void ReactOnButton(string buttonName)
    {
        // Names are matched exactly and in upper case; PAUSE, CONTINUE and HOME only ask
        // GameManager to change state, while ESCAPE reuses the back-button logic.
        switch (buttonName)
        {
            case "ESCAPE":
                BackButtonAction();
                break;
            case "PAUSE":
                // Animation handled by FSM.
                GameManager.Instance.ChangeState(GameplayState.Paused);
                break;
            case "CONTINUE":
                GameManager.Instance.ChangeState(GameplayState.Playing);
                break;
            case "HOME":
                GameManager.Instance.ChangeState(GameplayState.GameOver);
                break;
            default:
                // Unknown names are only logged; nothing else changes.
                Quasarlog.Log("Button action not found!");
                break;
        }
    }
}
