/*
 * Runs the main menu. Each button callback plays a hover or click clip and updates static flags
 * shared with the audio and time attack code. Buttons that change scene start a coroutine that
 * shows the loading label, deactivates this object's children and waits one click-clip length
 * before loading. Awake runs before Start and puts level-selection music in place of the menu
 * music. Start reads encrypted preferences to unlock time attack and the leaderboard. Every public
 * handler returns at once while this component is disabled.
 */
using UnityEngine;
using System.Collections;

public class MainMenuHandler : MonoBehaviour {
  public AudioClip hoverButtonSFX, clickButtonSFX;
  public UISprite soundSprite, timeAttackLabel;
  public UILabel loadingLabel;
  public GameObject leaderboard;
  public BoxCollider timeAttackSpriteCollider;

  private AudioSource myAudio;
  private AudioMaster audioMaster;
  private UISprite leaderboardSprite;
  private GameObject myGameObject;

  private void Awake()
  {
    // AudioMaster is found by object name, so an object named AudioMaster must exist when this
    // menu wakes.
    audioMaster = GameObject.Find("AudioMaster").GetComponent<AudioMaster>();

    // If an object named MusicLevelSelection exists, it replaces the current Music object. It is
    // renamed to Music so that the later GameObject.Find("Music") calls in this class reach it,
    // and AudioMaster is pointed at its source.
    GameObject musicLevelSelection = GameObject.Find("MusicLevelSelection");
    if (musicLevelSelection)
    {
      Destroy(GameObject.Find("Music"));
      musicLevelSelection.transform.name = "Music";
      audioMaster.musicSource = musicLevelSelection.audio;
    }
  }

  // Use this for initialization
  private void Start () {
    myAudio = audio;
    myGameObject = gameObject;

    // Only the music mute flag is checked here, although OnSoundClick always sets the sound and
    // music flags together.
    if (AudioMaster.isMusicMute)
    {
      soundSprite.spriteName = "SoundOff";
    }

    // Time attack stays locked unless the key exists and holds 1. The leaderboard also needs a
    // stored player name, and this is the only place leaderboardSprite is assigned, which the
    // leaderboard hover handlers rely on.
    if (EncryptedPlayerPrefs.HasKey("Game Completed") && EncryptedPlayerPrefs.GetInt("Game Completed", 0) == 1)
    {
      timeAttackLabel.color = Color.white;
      timeAttackSpriteCollider.enabled = true;
      
      if (EncryptedPlayerPrefs.HasKey("PlayerName"))
      {
        leaderboard.SetActive(true);
        leaderboardSprite = leaderboard.GetComponent<UISprite>();
      }
    }
  }

  public void OnButtonHover()
  {
    if (!enabled) return;

    PlayOneShot(hoverButtonSFX);
  }

  /// <summary>
  /// Unlike AudioSource.PlayOneShot, this does nothing while the source is already playing, so
  /// quick repeated hovers don't restart the clip. It also replaces the source's assigned clip.
  /// </summary>
  private void PlayOneShot(AudioClip clip)
  {
    if (!myAudio.isPlaying)
    {
      myAudio.clip = clip;
      myAudio.Play();
    }
  }

  public void OnLevelsClick()
  {
    if (!enabled) return;

    // Stopping first cuts off a hover clip that is still playing, so the click is heard alone.
    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);
    
    // Static flag that other scenes read to tell normal play from time attack.
    TimeAttackMode.isTimeAttackMode = false;

    StartCoroutine(WaitForSFX("Level Selection"));
  }

  public void OnTimeAttackClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    TimeAttackMode.isTimeAttackMode = true;
    TimeAttackMode.HardReset();

    // The menu music is destroyed before time attack starts at Level 1, while Credits only stops
    // it.
    Destroy(GameObject.Find("Music"));
    
    StartCoroutine(WaitForSFX("Level 1"));
  }

  public void OnCreditsClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    GameObject.Find("Music").audio.Stop();

    StartCoroutine(WaitForSFX("Credits"));
  }

  public void OnExitClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    // Quit happens at once, without waiting for the click clip, and the call has no effect in the
    // editor.
    Application.Quit();
  }

  public void OnFacebookLogoClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    Application.OpenURL("www.facebook.com/pages/Studio-Page/000000000000000?ref=hl");
  }

  public void OnTwitterLogoClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    Application.OpenURL("www.twitter.com/StudioAccount");
  }

  public void OnGooglePlusLogoClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    Application.OpenURL("www.plus.google.com/u/0/000000000000000000000/");
  }

  public void OnGameSiteClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    Application.OpenURL("www.game-site.example");
  }

  public void OnSoundClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    // The toggle direction comes from the current sprite name. The sound and music mute flags move
    // together, and AudioMaster then applies both.
    if (soundSprite.spriteName == "SoundOn")
    {
      soundSprite.spriteName = "SoundOff";

      AudioMaster.isSoundMute = true;
      AudioMaster.isMusicMute = true;
    }
    else
    {
      soundSprite.spriteName = "SoundOn";

      AudioMaster.isSoundMute = false;
      AudioMaster.isMusicMute = false;
    }

    audioMaster.UpdateSound();
    audioMaster.UpdateMusic();
  }

  public void OnLeaderboardHover()
  {
    if (!enabled) return;
    OnButtonHover();

    leaderboardSprite.spriteName = "CupHover";
  }

  public void OnLeaderboardUnhover()
  {
    if (!enabled) return;

    leaderboardSprite.spriteName = "CupNormal";
  }

  public void OnLeaderboardClick()
  {
    if (!enabled) return;

    if (myAudio.isPlaying) myAudio.Stop();
    myAudio.PlayOneShot(clickButtonSFX);

    StartCoroutine(WaitForSFX("Leaderboard"));
  }

  /// <summary>
  /// Showing the label and deactivating the children before the wait keeps further buttons from
  /// being pressed. The wait lasts clickButtonSFX.length seconds so the click can finish before the
  /// scene changes.
  /// </summary>
  private IEnumerator WaitForSFX(string levelName)
  {
    loadingLabel.enabled = true;
    DisableChildren(myGameObject.transform);

    yield return new WaitForSeconds(clickButtonSFX.length);

    Application.LoadLevel(levelName);
  }

  private void DisableChildren(Transform parent)
  {
    // Only direct children are deactivated. Their descendants become inactive through the
    // hierarchy.
    foreach (Transform child in parent)
    {
      child.gameObject.SetActive(false);
    }
  }
}
