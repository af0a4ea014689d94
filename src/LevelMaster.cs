/*
 * Builds the level selection screen from a grid of buttons: each child of rows is a page, and each
 * column inside it is named after the level scene it opens. Awake unlocks level 1, restores the
 * saved page, creates looping menu music when none is found, and styles each button as locked or
 * unlocked from EncryptedPlayerPrefs keys built from the column name. ShowArrow then leaves only
 * the current page's widgets enabled and clickable and shows or hides the page arrows. The arrow
 * buttons change currentRow, save it and call ShowArrow again. A level click destroys the menu
 * music and loads the column's scene once the click sound has played.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelMaster : MonoBehaviour
{
    #region Public Variables

    public Transform rows;

    public GameObject nextArrow;
    public GameObject previousArrow;

    public UIWidget container;

    public AudioClip mainMenuMusic;
    public AudioClip clickButtonSFX;

    public UILabel loadingLabel;

    public static Transform lastSelectedLevel;

    #endregion

    #region Private Variables

    private AudioSource myAudio;
    private GameObject myGameObject;

    /// <summary>
    /// One-based page number: row i is shown when i equals currentRow - 1, and the value is saved
    /// under "CurrentRow".
    /// </summary>
    public static int currentRow = 1;

    #endregion

    #region Monobehaviour Functions

    void Awake()
    {
        // Level 1 is written as unlocked every time the screen opens, so it can never be locked.
        EncryptedPlayerPrefs.SetInt("Level 1 State", 1);

        if (!EncryptedPlayerPrefs.HasKey("Level 1 Percentage"))
            EncryptedPlayerPrefs.SetFloat("Level 1 Percentage", 0);

        // On the first visit page 1 is chosen and saved; later visits reopen the last page viewed.
        if (!EncryptedPlayerPrefs.HasKey("CurrentRow"))
        {
            currentRow = 1;
            EncryptedPlayerPrefs.SetInt("CurrentRow", currentRow);
        }
        else
            currentRow = EncryptedPlayerPrefs.GetInt("CurrentRow", 1);

        EncryptedPlayerPrefs.SetInt("CurrentRow", currentRow);

        myGameObject = gameObject;
        myAudio = audio;

        // The music object is created only when none is named "Music", for instance after the
        // leaderboard or this screen renamed the previous one.
        GameObject musicObject = GameObject.Find("Music");

        if (!musicObject)
        {
            musicObject = new GameObject("Music");
            musicObject.AddComponent<DontDestroyThis>();
            AudioSource music = musicObject.AddComponent<AudioSource>();
            music.loop = true;
            music.playOnAwake = true;
            music.volume = 0.4f;
            music.clip = mainMenuMusic;
            music.Play();
        }
        
        // Walks every page and every column, including pages that ShowArrow later hides.
        for (int i = 0; i < rows.childCount; i++)
        {
            Transform row = rows.GetChild(i);

            for (int j = 0; j < row.childCount; j++)
            {
                Transform column = row.GetChild(j);
                UISprite background = column.FindChild("Background").GetComponent<UISprite>();
                GameObject forground = column.FindChild("Forground").gameObject;
                GameObject lockObject = column.FindChild("Lock").gameObject;

                UILabel label = column.FindChild("Label").GetComponent<UILabel>();

                UISprite progressBarFG = forground.transform.FindChild("ProgressBarFG").GetComponent<UISprite>();
                UILabel progressBarPercentage = forground.transform.FindChild("ProgressBarPercentage").GetComponent<UILabel>();

                // Keys come from the column name; for example a column "Level 3" reads "Level 3
                // State" and "Level 3 Percentage".
                string progressBarPercentageString = column.name + " Percentage";
                string levelState = column.name + " State";

                // A missing key counts as 0, and only the value 1 marks a level as unlocked.
                int levelStateInt = EncryptedPlayerPrefs.HasKey(levelState) ? EncryptedPlayerPrefs.GetInt(levelState, 0) : 0;
                float levelPercentage = 0f;

                if (EncryptedPlayerPrefs.HasKey(progressBarPercentageString))
                    levelPercentage = EncryptedPlayerPrefs.GetFloat(progressBarPercentageString, 0f);

                if (levelStateInt == 1)
                {
                    background.color = Color.white;
                    UIHover uiHover = background.GetComponent<UIHover>();
                    // Hover stays off here; ShowArrow turns it on for unlocked buttons on the
                    // current page.
                    uiHover.enabled = false;
                    uiHover.normalColor = Color.white;

                    label.color = Color.white;
                    background.GetComponent<BoxCollider>().enabled = true;

                    // The stored 0 to 100 value maps to a 0 to 1 fill; for example 40 gives a 0.4
                    // fill, drawn blue.
                    progressBarFG.fillAmount = levelPercentage / 100;
                    progressBarPercentage.text = levelPercentage + " %";

                    forground.SetActive(true);
                    lockObject.SetActive(false); 

                    // 50 and above is green, 25 up to 50 is blue, anything lower is red.
                    if (levelPercentage >= 50)
                    {
                        progressBarFG.color = Color.green;
                    }
                    else if (levelPercentage >= 25)
                    {
                        progressBarFG.color = Color.blue;
                    }
                    else
                    {
                        progressBarFG.color = Color.red;
                    }
                }
                else
                {
                    background.color = Color.black;
                    UIHover uiHover = background.GetComponent<UIHover>();
                    uiHover.enabled = false;
                    uiHover.normalColor = Color.black;

                    label.color = new Color(.25f,.25f,.25f, 1f);
                    // With its collider off a locked button cannot be clicked.
                    background.GetComponent<BoxCollider>().enabled = false;

                    forground.SetActive(false);
                    // The active state of Lock is what ShowArrow later checks to tell locked
                    // buttons from unlocked ones.
                    lockObject.SetActive(true);
                }
            }
        }

        // Applies page visibility after every button has been styled.
        ShowArrow();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject musicObject = GameObject.Find("Music");
            if (musicObject)
                musicObject.name = "MusicLevelSelection";

            Application.LoadLevel("Main Menu");
        }
    }

    /// <summary>
    /// Plays the clip only when the source is silent, replacing its assigned clip.
    /// </summary>
    void PlayOneShot(AudioClip clip)
    {
        if (!myAudio.isPlaying)
        {
            myAudio.clip = clip;
            myAudio.Play();
        }
    }

    #endregion

    #region Buttons Functions

    public void OnArrowBackClick()
    {
        if (myAudio.isPlaying)
            myAudio.Stop();

        myAudio.PlayOneShot(clickButtonSFX);

        GameObject musicObject = GameObject.Find("Music");
        if (musicObject)
            musicObject.name = "MusicLevelSelection";

        // The music is renamed rather than destroyed, so it no longer matches
        // GameObject.Find("Music") in later scenes.
        StartCoroutine(WaitForSFX("Main Menu"));
    }

    public void OnLevelClick(GameObject sender)
    {
        GameObject levelMusic = GameObject.Find("Music");

        // The menu music is removed before a level scene loads.
        if (levelMusic)
            Destroy(levelMusic); 

        if (myAudio.isPlaying)
            myAudio.Stop();

        myAudio.PlayOneShot(clickButtonSFX);
        // The scene name is the name of the clicked object's parent, the column, such as "Level
        // 3".
        StartCoroutine(WaitForSFX(sender.transform.parent.name));
    }

    public void OnNextButtonClick()
    {
        if (myAudio.isPlaying)
            myAudio.Stop();

        myAudio.PlayOneShot(clickButtonSFX);

        // No bound is checked here; ShowArrow hides the next arrow on page 5 and the previous
        // arrow on page 1, which keeps the arrows within pages 1 to 5.
        currentRow++;
        EncryptedPlayerPrefs.SetInt("CurrentRow", currentRow);

        ShowArrow();
    }

    public void OnPreviousButtonClick()
    {
        if (myAudio.isPlaying)
            myAudio.Stop();

        myAudio.PlayOneShot(clickButtonSFX);

        currentRow--;
        EncryptedPlayerPrefs.SetInt("CurrentRow", currentRow);

        ShowArrow();
    }

    public void ShowArrow()
    {
        for (int i = 0; i < rows.childCount; i++)
        {
            Transform row = rows.GetChild(i);

            for (int j = 0; j < row.childCount; j++)
            {
                Transform column = row.GetChild(j);
                UISprite background = column.FindChild("Background").GetComponent<UISprite>();
                GameObject forground = column.FindChild("Forground").gameObject;

                UISprite lockObject = column.FindChild("Lock").GetComponent<UISprite>();
                
                UILabel labelObject =  column.FindChild("Label").GetComponent<UILabel>();

                UISprite progressBarBG = forground.transform.FindChild("ProgressBarBG").GetComponent<UISprite>();
                UISprite progressBarFG = forground.transform.FindChild("ProgressBarFG").GetComponent<UISprite>();
                UILabel progressBarPercentage = forground.transform.FindChild("ProgressBarPercentage").GetComponent<UILabel>();

                // Pages are hidden by disabling their components, not their GameObjects, so the
                // Lock active state set in Awake is kept.
                if (i == currentRow - 1)
                {
                    background.enabled = true;
                    lockObject.enabled = true;
                    labelObject.enabled = true;
                    progressBarBG.enabled = true;
                    progressBarFG.enabled = true;
                    progressBarPercentage.enabled = true;

                    // An active Lock object marks a locked level, which stays unclickable even on
                    // the shown page.
                    if (lockObject.gameObject.activeSelf)
                    {
                        background.GetComponent<BoxCollider>().enabled = false;
                        UIHover uiHover = background.GetComponent<UIHover>();
                        uiHover.enabled = false;
                        uiHover.normalColor = Color.black;
                    }
                    else
                    {
                        background.GetComponent<BoxCollider>().enabled = true;
                        UIHover uiHover = background.GetComponent<UIHover>();
                        uiHover.enabled = true;
                        uiHover.normalColor = Color.white;
                    }
                }
                else
                {
                    background.enabled = false;
                    lockObject.enabled = false;
                    labelObject.enabled = false;
                    progressBarBG.enabled = false;
                    progressBarFG.enabled = false;
                    progressBarPercentage.enabled = false;
                    background.GetComponent<BoxCollider>().enabled = false;
                    UIHover uiHover = background.GetComponent<UIHover>();
                    uiHover.enabled = false;
                    uiHover.normalColor = Color.black;
                }
            }
        }

        // Next is offered below page 5 and previous above page 1.
        nextArrow.SetActive(currentRow < 5);
        previousArrow.SetActive(currentRow > 1);
    }

    #endregion

    #region Private Helpers

    IEnumerator WaitForSFX(string levelName)
    {
        // The label stays enabled while its own children and the screen's children are hidden
        // during the wait.
        loadingLabel.enabled = true;
        DisableChildren(myGameObject.transform);
        DisableChildren(loadingLabel.transform);

        nextArrow.SetActive(false);
        previousArrow.SetActive(false);
        // Waits for the click sound's length before the scene is replaced.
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
}
