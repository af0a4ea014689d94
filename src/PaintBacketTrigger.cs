/*
 * A rotating pickup that recolors the player cube. On each unpaused frame it spins around the
 * vertical axis. When a collider tagged Player enters, it sets that PlayerController's colorType
 * and fades the player's material toward the matching color over duration seconds. The fade
 * coroutine runs on this pickup, not on the player.
 */
using UnityEngine;
using System.Collections;

public class PaintBacketTrigger : MonoBehaviour {
  public PlayerController.ColorType colorType;
  public float duration = 1.0f,
               rotationSpeed = 60;

  private Transform myTransform;
  private AudioSource myAudio;

  private void Start()
  {
      myTransform = transform;
      myAudio = audio;
  }

  private void Update()
  {
    if (GameMaster.instance.isGamePaused) return;

    myTransform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
  }

  private void OnTriggerEnter(Collider other)
  {
    if (other.tag == "Player")
    {
      PlayerController playerController = other.GetComponent<PlayerController>();
      // A player that already has this color gets no sound and no fade.
      if (playerController.colorType == colorType) return;
      myAudio.PlayOneShot(myAudio.clip);

      playerController.colorType = colorType;
      // Only Red, Green and Blue have a case, so a White pickup changes colorType but leaves the
      // material as it is.
      switch (colorType)
      {
        case PlayerController.ColorType.Red:
          StartCoroutine(LerpColor(playerController.renderer.material, Color.red, duration));
          break;
        case PlayerController.ColorType.Green:
          StartCoroutine(LerpColor(playerController.renderer.material, Color.green, duration));
          break;
        case PlayerController.ColorType.Blue:
          StartCoroutine(LerpColor(playerController.renderer.material, Color.blue, duration));
          break;
      }
    }
  }

  /// <summary>
  /// Each frame t grows by deltaTime/duration, so with duration 1 at 60 fps the fade takes about 60
  /// steps. The loop's last Lerp uses a t just below or at 1, so the final assignment snaps to the
  /// exact end color.
  /// </summary>
  private IEnumerator LerpColor(Material owner, Color endColor, float duration)
  {
    Color startColor = owner.color;
    float t = 0f;
    while (t <= 1f)
    {
      owner.color = Color.Lerp(startColor, endColor, t);
      t += Time.deltaTime / duration;

      yield return new WaitForSeconds(0f);
    }
    owner.color = endColor;
  }
}
