/*
 * Each physics step snaps the rigidbody's position and velocity to two decimals. It then zeroes
 * velocity below the Ball's MinVel, unless that Ball is putted.
 */
using UnityEngine;

public class PlayerRoundPosition : MonoBehaviour {

  // Ball reference.
  private Ball      m_ball;
  private Rigidbody2D m_rigidbody;
  // Rigidbody stops below this.
  private float       m_minVel;

  public void Start() {
    m_rigidbody = GetComponent<Rigidbody2D>();
    m_ball = this.gameObject.GetComponent<Ball>();
    m_minVel = (m_ball != null) ? m_ball.MinVel : 0;
  }

  public void OnDestroy() {
    m_rigidbody = null;
    m_ball = null;
  }

  public void FixedUpdate () {
    // Round position.
    Vector2 position = m_rigidbody.position;
    // Rounds to hundredths: 1.2345 becomes 123.45, rounds to 123, then back to 1.23.
    float nextPosX    = Mathf.Round(position.x * 100.0f) / 100.0f;
    float nextPosY    = Mathf.Round(position.y * 100.0f) / 100.0f;
    m_rigidbody.position = new Vector2(nextPosX, nextPosY);

    // Round velocity.
    Vector2 velocity = m_rigidbody.velocity;
    float nextVelX    = Mathf.Round(velocity.x * 100.0f) / 100.0f;
    float nextVelY    = Mathf.Round(velocity.y * 100.0f) / 100.0f;
    m_rigidbody.velocity = new Vector2(nextVelX, nextVelY);

    // Stop if velocity is too small.
    if (m_rigidbody.velocity.magnitude < m_minVel) {
      // Without a Ball component MinVel is 0, so the check above never passes; with one, a putted
      // ball keeps its slow velocity.
      if (m_ball == null || !m_ball.IsPutted) {
        m_rigidbody.velocity = Vector2.zero;
      }
    }
	}
}
