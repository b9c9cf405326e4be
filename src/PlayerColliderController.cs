/*
 * Turns 2D collisions into sounds and hit effects. Slow contacts (relative speed under 5) play a
 * sound on enter, and faster ones play on exit, where speeds of 50 or more also report a contact
 * point to the game UI. Both paths share PlayCollideSound for the volume.
 */
using UnityEngine;
using static ObvoVan.Gem;

public class PlayerColliderController : MonoBehaviour {

  //! Constants.
  private const float M_MIN_VEL               = 5.0f;
  private const float M_MIN_VEL_COLLISION_FX  = 50.0f;
  private const float M_MAX_VEL               = 200.0f;
  private const float M_MIN_PC                = 0.2f;

  //! Static methods.
  public static void PlayCollideSound(AudioClip sound, float relCollisionVel) {
    // Volume is the speed divided by 200 and clamped to [0.2, 1]: a speed of 100 gives 0.5, while
    // 10 gives 0.05 and is raised to 0.2.
    float soundPC = relCollisionVel / M_MAX_VEL;
    soundPC = (soundPC < M_MIN_PC) ? M_MIN_PC : ((soundPC > 1) ? 1 : soundPC);
    SoundManager.PlaySound(sound, soundPC);
  }

  //! Unity methods.
  void OnCollisionEnter2D(Collision2D collision) {
    float relCollisionVel = collision.relativeVelocity.magnitude;
    if (relCollisionVel < M_MIN_VEL) {
      AudioClip sound = (collision.transform.tag == "Ball") ? Main.instance.MainSounds.SOUND_TOUCH_BALL : Main.instance.MainSounds.SOUND_TOUCH_WALL;
      PlayCollideSound(sound, relCollisionVel);
    }
  }

  private void OnCollisionExit2D(Collision2D collision) {
    float relCollisionVel = collision.relativeVelocity.magnitude;
    if (relCollisionVel >= M_MIN_VEL) {
      if (relCollisionVel >= M_MIN_VEL_COLLISION_FX) {
        // Falls back to this object's position when the collision reports no contact points.
        Vector2 point = (collision.contacts.Length > 0) ? collision.contacts[0].point : (Vector2)transform.position;
        ((GameUIController)Main.instance.CurrUIController).HasCollision(point);
      }
      AudioClip sound = (collision.transform.tag == "Ball") ? Main.instance.MainSounds.SOUND_TOUCH_BALL : Main.instance.MainSounds.SOUND_TOUCH_WALL;
      PlayCollideSound(sound, relCollisionVel);
    }
  }
}
