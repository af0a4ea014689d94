/*
 * Fetches two ranked score lists, "PlayerTime" and "PlayerMoves", from the App42 score board
 * service and shows the top entries in a fixed set of rank slots. Start builds the shared static
 * service, requests both categories and fills the slots with placeholders. Each
 * LeaderboardCallBack writes its results into timeScore or movesScore through the static instance.
 * Once both arrays hold data, Update runs a coroutine that draws the time list and then the moves
 * list, each for a short delay, and repeats this while the screen is open. A failed fetch shows a
 * countdown and requests that category again, while the static SavePlayerScore sends scores from
 * elsewhere and loads this scene once two saves have returned.
 */
using UnityEngine;
using System.Collections;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using System;
using System.Collections.Generic;

public class Leaderboard : MonoBehaviour
{
    #region Public Variables

    public GameObject loading;
    public GameObject background;

    public AudioClip clickButtonSFX;

    public UILabel playerRankLabel;
    public UILabel titleLabel;

    public int maxPlayers = 5;
    public float retryTime = 3;
    /// <summary>
    /// Seconds each category stays on screen before the other one is drawn.
    /// </summary>
    public float pupolateDelay = 1.5f;

    /// <summary>
    /// One slot per displayed row; each needs RankSprite, RankNameLabel and RankScoreLabel
    /// children, and the fill loops index it up to maxPlayers.
    /// </summary>
    public Transform[] ranks = new Transform[5];

    /// <summary>
    /// Both start empty and are replaced only by LeaderboardCallBack.OnSuccess; Update draws
    /// nothing until both hold at least one entry.
    /// </summary>
    public Game.Score[] timeScore = new Game.Score[0];
    public Game.Score[] movesScore = new Game.Score[0];

    #endregion

    #region Private Variables

    /// <summary>
    /// Static so the static SavePlayerScore and InitializeLeaderboardService share it; it must be
    /// built before any save or fetch.
    /// </summary>
    private static ScoreBoardService leaderboardService;

    private AudioSource myAudio;
    private GameObject myGameObject;

    /// <summary>
    /// True while the PopulateLeaderboard coroutine runs, so Update does not start a second one on
    /// top of it.
    /// </summary>
    private bool isAlreadyInCoroutine;

    /// <summary>
    /// Counts successful saves across callback objects; the scene loads once it reaches two.
    /// </summary>
    private static int saveCounter;

    #endregion

    #region Public Static Variables

    public static string apiKey = "YOUR_APP42_API_KEY";
    public static string secretKey = "YOUR_APP42_SECRET_KEY";

    /// <summary>
    /// Set in Start; the nested callback classes hold no reference to the component and reach its
    /// arrays, labels and coroutines only through this.
    /// </summary>
    public static Leaderboard instance;

    #endregion

    #region Monobehaviour Functions

    void Start()
    {
        // Renamed so later GameObject.Find("Music") calls, such as the one in LevelMaster.Awake,
        // no longer match this object.
        GameObject musicObject = GameObject.Find("Music");
        if (musicObject)
            musicObject.name = "MusicLevelSelection";

        myAudio = audio;
        myGameObject = gameObject;
        instance = this;

        // The service must exist before the two GetLeaderboard calls that follow.
        InitializeLeaderboardService();

        GetLeaderboard("PlayerTime");
        GetLeaderboard("PlayerMoves");

        // Placeholder text stays in the slots until both result arrays arrive and Update draws
        // them.
        SetDefaultSettings();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(WaitForSFX("Main Menu"));
        }
        // After each cycle ends Update starts another, so the view keeps alternating between the
        // two categories.
        if (isAlreadyInCoroutine)
            return;

        if (timeScore.Length > 0 && movesScore.Length > 0)
            StartCoroutine(PopulateLeaderboard());
    }

    #endregion

    #region Buttons Functions

    public void OnBackClick()
    {
        if (myAudio.isPlaying)
            myAudio.Stop();

        // WaitForSFX delays the scene load by the clip's length so the click is heard before the
        // scene changes.
        myAudio.PlayOneShot(clickButtonSFX);
        StartCoroutine(WaitForSFX("Main Menu"));
    }

    #endregion

    #region Private Helpers

    IEnumerator WaitForSFX(string levelName)
    {
        // Hides the screen's children and background and shows the loading object during the wait.
        DisableChildren(myGameObject.transform);
        background.SetActive(false);
        loading.SetActive(true);
        yield return new WaitForSeconds(clickButtonSFX.length);

        Application.LoadLevel(levelName);
    }

    void DisableChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Service Initialization Functions

    public static void InitializeLeaderboardService()
    {
        App42API.Initialize(apiKey, secretKey);
        leaderboardService = App42API.BuildScoreBoardService();
    }

    #endregion

    #region Leaderboard Fuctions

    public static void SavePlayerScore(string scoreCatagoryName, string playerName, double playerScore)
    {
        // The outcome is handled by SaveUserScoreCallBack, which decides when to open the
        // leaderboard scene.
        leaderboardService.SaveUserScore(scoreCatagoryName, playerName, playerScore, new SaveUserScoreCallBack());
    }

    public void GetLeaderboard(string scoreCatagoryName)
    {
        Dictionary<string, string> otherMetaHeaders = new Dictionary<string, string>();
        // Ascending order by score, so the lowest time or the fewest moves ranks first.
        otherMetaHeaders.Add("orderByAscending", "score");
        leaderboardService.SetOtherMetaHeaders(otherMetaHeaders);
        // The category is handed to the callback so it knows which array to fill and which request
        // to retry.
        leaderboardService.GetTopRankings(scoreCatagoryName, new LeaderboardCallBack(scoreCatagoryName));
    }

    public class LeaderboardCallBack : App42CallBack
    {
        public string scoreCatagoryName = string.Empty;

        public LeaderboardCallBack(string scoreCatagoryName)
        {
            this.scoreCatagoryName = scoreCatagoryName;
        }

        public void OnSuccess(object response)
        {
            Game game = (Game)response;

            IList<Game.Score> scores = game.GetScoreList();

            // Any category other than "PlayerTime" is stored in movesScore.
            if (scoreCatagoryName == "PlayerTime")
            {
                // The array is sized to the result count; an empty result leaves it empty, so
                // Update keeps waiting.
                instance.timeScore = new Game.Score[scores.Count];
                scores.CopyTo(instance.timeScore, 0);
            }
            else
            {
                instance.movesScore = new Game.Score[scores.Count];
                scores.CopyTo(instance.movesScore, 0);
            }
        }

        public void OnException(Exception exception)
        {
            // Retries on the scene component after a timed message sequence instead of giving up.
            instance.StartCoroutine(instance.OnFailedSequence(scoreCatagoryName));
        }
    }

    public class SaveUserScoreCallBack : App42CallBack
    {
        public SaveUserScoreCallBack() { }

        public void OnSuccess(object response)
        {
            // For example, saving a time score and a moves score for one run gives two successes:
            // the count reaches 2, is reset and the scene loads.
            saveCounter++;

            if (saveCounter >= 2)
            {
                saveCounter = 0;
                Application.LoadLevel("Leaderboard");
            }
        }

        public void OnException(Exception exception)
        {
            // A failed save still opens the leaderboard scene, and saveCounter starts over for the
            // next pair.
            saveCounter = 0;
            Application.LoadLevel("Leaderboard");
        }
    }

    /// <summary>
    /// Shows about five and a half seconds of messages in the title label, then requests the
    /// category again; another failure starts the sequence over.
    /// </summary>
    public IEnumerator OnFailedSequence(string categoryName)
    {
        instance.titleLabel.text = "Please check your connection.";
        yield return new WaitForSeconds(1.5f);
        instance.titleLabel.text = "Reconnecting in...";
        yield return new WaitForSeconds(1f);
        instance.titleLabel.text = "3";
        yield return new WaitForSeconds(1f);
        instance.titleLabel.text = "2";
        yield return new WaitForSeconds(1f);
        instance.titleLabel.text = "1";
        yield return new WaitForSeconds(1f);
        instance.titleLabel.text = "Retreiving Server Info...";
        instance.GetLeaderboard(categoryName);
    }

    /// <summary>
    /// Resets every slot, marks the player's own row, then writes names and scores for the top
    /// entries of the chosen category.
    /// </summary>
    public void PopulateLeaderboard(string scoreCatagoryName)
    {
        Game.Score[] scoreList;

        if (scoreCatagoryName == "PlayerTime")
        {
            scoreList = timeScore;
            titleLabel.text = "Best Players Time";
        }
        else
        {
            scoreList = movesScore;
            titleLabel.text = "Best Players Moves";
        }

        SetDefaultSettings();

        // With no stored player name the rank search below stops at once, and the rank label keeps
        // the "not found" text from SetDefaultSettings.
        string playerName = EncryptedPlayerPrefs.HasKey("PlayerName") ? EncryptedPlayerPrefs.GetString("PlayerName", string.Empty) : string.Empty;

        // Clears any red highlight left by the previous category before marking the player again.
        for (int i = 0; i < maxPlayers; i++)
        {
            instance.ranks[i].FindChild("RankSprite").GetComponent<UISprite>().color = Color.black;
        }

        for (int i = 0; i < scoreList.Length; i++)
        {
            if (playerName == string.Empty)
                break;

            if (scoreList[i].userName == playerName)
            {
                // Example: the player at index 2 of 8 entries reads "Your rank is 3/8", and slot 2
                // turns red because 2 is below maxPlayers 5.
                instance.playerRankLabel.text = "Your rank is " + (i + 1) + "/" + scoreList.Length;

                if (i < maxPlayers)
                {
                    instance.ranks[i].FindChild("RankSprite").GetComponent<UISprite>().color = Color.red;
                }
                break;
            }
        }

        // Fills at most maxPlayers slots; with fewer entries the remaining slots keep their
        // placeholder text.
        for (int i = 0; i < scoreList.Length; i++)
        {
            if (i == maxPlayers)
                break;

            UILabel nameLabel = instance.ranks[i].FindChild("RankNameLabel").GetComponent<UILabel>();
            UILabel scoreLabel = instance.ranks[i].FindChild("RankScoreLabel").GetComponent<UILabel>();

            nameLabel.text = (i + 1) + "- " + scoreList[i].userName;

            if (scoreCatagoryName == "PlayerTime")
            {
                // The value is treated as seconds; for example 3725 becomes 01:02:05.
                TimeSpan timeSpan = TimeSpan.FromSeconds(scoreList[i].value);
                scoreLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
                scoreLabel.text = scoreList[i].value.ToString();
        }
    }

    /// <summary>
    /// Covers every element of ranks, not just maxPlayers, writing "n- Undefined" and "?" into each
    /// slot.
    /// </summary>
    void SetDefaultSettings()
    {
        playerRankLabel.text = "Your rank is not found.";

        for (int i = 0; i < ranks.Length; i++)
        {
            UILabel nameLabel = instance.ranks[i].FindChild("RankNameLabel").GetComponent<UILabel>();
            UILabel scoreLabel = instance.ranks[i].FindChild("RankScoreLabel").GetComponent<UILabel>();

            nameLabel.text = ((i + 1) + "- " + "Undefined");
            scoreLabel.text = "?";
        }
    }

    /// <summary>
    /// Draws both categories in turn while isAlreadyInCoroutine stays true, then clears it so
    /// Update can start the next cycle.
    /// </summary>
    public IEnumerator PopulateLeaderboard()
    {
        isAlreadyInCoroutine = true;
        PopulateLeaderboard("PlayerTime");
        yield return new WaitForSeconds(pupolateDelay);
        PopulateLeaderboard("PlayerMoves");
        yield return new WaitForSeconds(pupolateDelay);
        isAlreadyInCoroutine = false;
    }

    #endregion
}
