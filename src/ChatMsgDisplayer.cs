using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One speech bubble that sits above a point in the lobby or follows a ball in game.
/// </summary>
public class ChatMsgDisplayer : MonoBehaviour 
{
	public Text TextChat;
	public Image ImgChat;

	public Image ImgCursor;

	private static float BALL_PADDING = 30.0f;
	private static float DEFAULT_TEXT_HEIGHT = 65.0f;

	public string Text
	{
		set {
			TextChat.text = value;
			_updateDisplay();
		}
	}

	private Ball m_followBall;
	private int m_followBallIndex;
	private bool m_prevBallIsDead;
	private Vector2 m_prevBallPos = Vector2.zero;

	public void Awake()
	{
		gameObject.SetActive(false);
	}

	public void OnDestroy()
	{
		TextChat = null;
		ImgChat = null;
		ImgCursor = null;
		m_followBall = null;
	}

	public void PositionDisplayerInPlayersRoom(Vector3 position, bool isLeft)
	{
		RectTransform chatBoxTransform = gameObject.GetComponent<RectTransform> ();
		RectTransform cursorTransform = ImgCursor.GetComponent<RectTransform> ();

		float newPosX = 0.0f;
		float newPosY = 0.0f;
		float extraXOffset = 0.0f; 

		// Scales offsets by the screen height against the reference height, e.g. 1.5 on a screen
		// 1.5 times as tall.
		float multiplier = Screen.height * 1.0f / UIConstants.REFERENCE_SCREEN_H;
		// The cursor's height is counted at 45% so the arrow tip overlaps the box edge a little.
		float halfHeight = chatBoxTransform.rect.height * 0.5f + cursorTransform.rect.height * 0.45f;

		// Shift up 
		float posOffset = (halfHeight + BALL_PADDING) * multiplier;
		newPosY = position.y + posOffset;
		newPosX = position.x;

		// begin to center the display against the container
		if (isLeft)
		{
		    // When the user is on the LHS then the item won't get pushed off screen
			if (System.Math.Abs (position.x) - chatBoxTransform.rect.width * 0.5f < 0)
			{
				extraXOffset = chatBoxTransform.rect.width * 0.2f;
				newPosX = position.x + extraXOffset;
			}
		}

		// reset position of arrow
		ImgCursor.transform.localPosition = new Vector3 (extraXOffset * -1, halfHeight * -1);

		// position the gameobject
		chatBoxTransform.localPosition = new Vector3 (newPosX, newPosY);
	}

	public void PositionForBall(Ball ball, int ballIndex)
	{
		m_followBall = ball;
		m_followBallIndex = ballIndex;
		m_prevBallPos = ball.BallRigidbody2D.position;
		m_prevBallIsDead = ball.IsDead;

		Vector3 pos;

		// A dead ball has no useful position, so the bubble sits at a fixed spot in that player's
		// quarter, 83% up the screen.
		if (ball.IsDead)
		{
			pos = new Vector3(Screen.width * (ballIndex == 0 ? 0.25f : 0.75f), Screen.height * 0.83f);
		}
		else
		{
			pos = Main.instance.PlayGameObjs.MainCamera.camera.WorldToScreenPoint (ball.BallRigidbody2D.position);
		}
		PositionDisplayerInGame (pos);
	}

	// This refers to the CHAT in the actual game
	// The position of this display is relative to the passed in position
	public void PositionDisplayerInGame (Vector3 ballPosition)
	{
		RectTransform chatBoxTransform = gameObject.GetComponent<RectTransform> ();
		RectTransform cursorTransform = ImgCursor.GetComponent<RectTransform> ();

		// Starts off Left, else we need to move right

		// get the the multiplier to take east account of 
		var padding = 0.70f;
		var multiplierWidth = Screen.width * 1.0f / UIConstants.REFERENCE_SCREEN_W;
		var multiplierHeight = Screen.height * 1.0f / UIConstants.REFERENCE_SCREEN_H;

		// Get the half width and height of the item * the padding
		var halfWidth =  chatBoxTransform.rect.width * 0.5f * padding;
		var halfHeight = chatBoxTransform.rect.height * 0.5f + cursorTransform.rect.height * 0.45f;

		// The y pos to place the dislplayer relative to the ball
		var yPosOffset = (halfHeight + BALL_PADDING) * multiplierHeight;

		// hit left edge, display to right
		var isRight = !(ballPosition.x + chatBoxTransform.rect.width * 0.8f * multiplierWidth >= Screen.width);
		var isLeft = !(ballPosition.x - chatBoxTransform.rect.width * 0.8f * multiplierWidth <= 0);

		// hit top edge, display below
		var isBelow = !(ballPosition.y + chatBoxTransform.rect.height * 0.8f * multiplierHeight >= Screen.height * 0.80f); // So that the top of screen doesn't look like a boundary
		var isAbove = !(ballPosition.y - chatBoxTransform.rect.height * 0.8f * multiplierHeight <= 0);

		// pos default shows to the lower right of the ball
		float newPosX = 0.0f;
		float newPosY = 0.0f;

		// Checked in this order; if no pair matches, the box lands at (0, 0) and the arrow keeps
		// its last pose.
		if (isBelow && isRight)
		{
			// left
			ImgCursor.transform.rotation = Quaternion.identity;
			ImgCursor.transform.localPosition = new Vector3 (halfWidth * -1, halfHeight * -1);

			// move up and right
			newPosY = ballPosition.y + yPosOffset;
			newPosX = ballPosition.x + halfWidth * multiplierWidth;
		}
		else if (isBelow && isLeft)
		{
			// right
			ImgCursor.transform.rotation = Quaternion.identity;
			ImgCursor.transform.localPosition = new Vector3 (halfWidth, halfHeight * -1);

			// move up and left
			newPosY = ballPosition.y + yPosOffset;
			newPosX = ballPosition.x - halfWidth * multiplierWidth;
		}
		else if (isAbove && isRight)
		{
			// left
			ImgCursor.transform.rotation = Quaternion.Euler (0,0,180);
			ImgCursor.transform.localPosition = new Vector3 (halfWidth * -1, halfHeight);

			// move down and right
			newPosY = ballPosition.y - yPosOffset;
			newPosX = ballPosition.x + halfWidth * multiplierWidth;
		}
		else if (isAbove && isLeft)
		{
			// right
			ImgCursor.transform.rotation = Quaternion.Euler (0,0,180);
			ImgCursor.transform.localPosition = new Vector3 (halfWidth, halfHeight);

			// move down and left
			newPosY = ballPosition.y - yPosOffset;
			newPosX = ballPosition.x - halfWidth * multiplierWidth;
		}

		// Sets the world position, unlike the lobby layout, which uses localPosition.
		chatBoxTransform.position = new Vector3 (newPosX, newPosY);
	}

	public void SetColour(Color colour)
	{
		ImgChat.color = colour;
		ImgCursor.color = colour;
	}

	public void Update ()
	{
		if (m_followBall == null)
		{
			return;
		}

		// Only repositions when the ball moved or changed dead state, to avoid redoing layout
		// every frame.
		if (m_followBall.BallRigidbody2D.position != m_prevBallPos || m_followBall.IsDead != m_prevBallIsDead)
		{
			PositionForBall (m_followBall, m_followBallIndex);
			m_prevBallPos = m_followBall.BallRigidbody2D.position;
			m_prevBallIsDead = m_followBall.IsDead;
		}

	}
	
	private void _updateDisplay()
	{
		RectTransform chatRectTransform = ImgChat.GetComponent<RectTransform>();
		RectTransform textTransform = TextChat.GetComponent<RectTransform>();

		// NOTE: this is needed to include the text that may be below the chat bit
		chatRectTransform.sizeDelta = new Vector2 (TextChat.preferredWidth * 1.40f, DEFAULT_TEXT_HEIGHT * 1.20f);
		textTransform.sizeDelta = new Vector2 (TextChat.preferredWidth, DEFAULT_TEXT_HEIGHT);
		// Setting the text is what first shows the bubble, since Awake hides it.
		gameObject.SetActive(true);
	}

}
