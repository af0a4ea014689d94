/*
 * Starts play in a level either at once or after an intro animation, and opens or closes the
 * tutorial panel. A restart or time attack mode skips the intro and tutorial; otherwise the
 * animation's OnLevelStarted event shows the tutorial when one is assigned, or starts play.
 * InitializeGame enables GameMaster and GUIMaster, stops the camera orbit and, when it closes the
 * tutorial, restores the GUI, unpauses and raises music volume. ShowTutorial reopens the tutorial
 * during play, pausing the game and lowering the music.
 */
using UnityEngine;

public class LevelStart : MonoBehaviour
{
    #region Public Variables

    public GameObject tutorial;

    /// <summary>
    /// Static so other code can read it; true whenever a tutorial object is assigned in this level.
    /// </summary>
    public static bool isTutorial = false;

    #endregion

    #region Monobehaviour Functions

    void Start()
    {
        isTutorial = tutorial ? true : false;

        // Restart and time attack both skip the intro animation and the tutorial.
        if (GUIMaster.isRestartPressed || TimeAttackMode.isTimeAttackMode)
        {
            CameraController.instance.PlayMusic(CameraController.instance.levelMusic, 1, true);
            InitializeGame();
        }
        else
            animation.Play();
    }

    #endregion

    #region Animation Events

    /// <summary>
    /// Runs as an animation event fired by the intro animation started in Start.
    /// </summary>
    void OnLevelStarted()
    {
        if (!TimeAttackMode.isTimeAttackMode && tutorial && !GUIMaster.isRestartPressed)
        {
            // Music plays at a quarter of full volume while the tutorial is shown.
            CameraController.instance.PlayMusic(CameraController.instance.levelMusic, 0.25f, true);
            tutorial.SetActive(true);
        }
        else
        {
            CameraController.instance.PlayMusic(CameraController.instance.levelMusic, 1, true);
            InitializeGame();
        }
    }

    #endregion

    #region Private Helpers

    public void InitializeGame()
    {
        CameraController.instance.isOrbiting = false;
        GameMaster.instance.enabled = true;
        GUIMaster.instance.enabled = true;

        // Matches the tutorial branch of OnLevelStarted, so this block runs when InitializeGame is
        // what closes the tutorial.
        if (!TimeAttackMode.isTimeAttackMode && isTutorial && !GUIMaster.isRestartPressed)
        {
            if (GUIMaster.instance.myAudio.isPlaying)
                GUIMaster.instance.myAudio.Stop();

            GUIMaster.instance.PlayOneShot(GUIMaster.instance.clickButtonSFX);

            tutorial.SetActive(false);
            GUIMaster.instance.ShowGUI(true);
            GameMaster.instance.isGamePaused = false;
            CameraController.instance.myAudio.volume = 1;
        }

        // Cleared here so the next start that is not a restart plays the intro again.
        GUIMaster.isRestartPressed = false;
    }

    #endregion

    #region Buttons Functions

    public void ShowTutorial()
    {
        // Does nothing while the game is already paused, so the tutorial cannot be opened twice.
        if (GameMaster.instance.isGamePaused)
            return;

        if (GUIMaster.instance.myAudio.isPlaying)
            GUIMaster.instance.myAudio.Stop();

        GUIMaster.instance.PlayOneShot(GUIMaster.instance.clickButtonSFX);

        tutorial.SetActive(true);
        GUIMaster.instance.ShowGUI(false);
        GameMaster.instance.isGamePaused = true;
        CameraController.instance.myAudio.volume = 0.25f;
    }

    #endregion
}
