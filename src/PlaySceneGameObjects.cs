/*
 * Finds and drives the play scene's aiming visuals: a shot arrow drawn as a LineRenderer with a
 * wider border LineRenderer behind it, a percentage text for aim force, a start-shoot marker and
 * the camera controller. FindGameObjects must run first; until then the other methods find null
 * references and return early. For the local player ShowArrow draws the arrow at once, while for
 * another player it only sets a target that Update eases toward, so Update has to be called every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySceneGameObjects
{
////VARS
	//data
	private float m_currStartW;
	private float m_currEndW;
	private float m_nextEndW;

	private Vector3 m_currStart = Vector3.zero;
	private Vector3 m_currEnd = Vector3.zero;
	private Vector3 m_nextStart = Vector3.zero;
	private Vector3 m_nextEnd = Vector3.zero;

	/// <summary>
	/// Added to the arrow's points but not the border's, so the two lines sit 0.1 apart on z.
	/// </summary>
	private Vector3 m_arrowZBump = new Vector3(0, 0, 0.1f);
	
	/// <summary>
	/// Border widths are the arrow widths times this: arrow widths 0.2 and 0.1 give a border of 0.3
	/// and 0.15, which leaves a rim around the arrow.
	/// </summary>
	private float m_borderMult = 1.5f;

	private bool m_isMainPlayer;

	/// <summary>
	/// Set by FindGameObjects even when some lookups failed, so later calls return true without
	/// searching again until ClearReferences clears it.
	/// </summary>
	private bool m_hasBeenFind;

	private int m_aimForceInt = -1;

	
	 //game objects
	public CameraController MainCamera {get; private set;}
	
	public LineRenderer Arrow {get; private set;}

	public LineRenderer ArrowBorder {get; private set;}

	public Text TxtAimForceFeedback {get; private set;}

	public GameObject StartShootPos {get; private set;}


////PROPS
	public bool IsArrowEnabled
	{
		get
		{
			return (Arrow != null ? Arrow.enabled : false);
		}
		// Hiding the arrow also zeroes the stored positions, so the next ShowArrow snaps to its
		// points instead of sliding from where the last arrow was.
		set
		{
			if (Arrow != null)
				Arrow.enabled = value;

			if (ArrowBorder != null)
				ArrowBorder.enabled = value;

			//reset
			if (!value)
				ResetPos();
		}
	}
	
	public bool IsArrowTxtFeedbackEnabled
	{
		get
		{
			return (TxtAimForceFeedback != null ? TxtAimForceFeedback.gameObject.activeSelf : false);
		}
		set
		{
			if (TxtAimForceFeedback != null)
				TxtAimForceFeedback.gameObject.SetActive(value);
		}
	}

////PUBLIC
	public void Update()
	{
		// The local player's arrow is placed directly by ShowArrow, so only another player's arrow
		// is animated here.
		if(m_isMainPlayer || Arrow == null || ArrowBorder == null) return;

		if(m_currStart != m_nextStart || m_currEnd != m_nextEnd || m_currEndW != m_nextEndW)
		{
			// Each frame closes 8% of the remaining gap: going from 0 toward 10 gives 0.8, then
			// 1.536, then about 2.21. The start width is not animated and keeps the value from the
			// last snap in ShowArrow.
			m_currStart = Vector3.Lerp(m_currStart, m_nextStart, 0.08f);
			m_currEnd = Vector3.Lerp(m_currEnd, m_nextEnd, 0.08f);
			m_currEndW = Mathf.Lerp(m_currEndW, m_nextEndW, 0.08f);

			Arrow.SetWidth(m_currStartW, m_currEndW);
			ArrowBorder.SetWidth(m_currStartW*m_borderMult, m_currEndW*m_borderMult);
			
			Arrow.SetPosition(0, m_currStart + m_arrowZBump);
			Arrow.SetPosition(1, m_currEnd + m_arrowZBump);
			
			ArrowBorder.SetPosition(0, m_currStart);
			ArrowBorder.SetPosition(1, m_currEnd);
		}
	}

	public void Destroy()
	{
		ClearReferences();
	}

	public void ClearReferences()
	{
		MainCamera = null;
		Arrow = null;
		ArrowBorder = null;
		TxtAimForceFeedback = null;
		StartShootPos = null;

		m_hasBeenFind = false;
	}

	/// <summary>
	/// Returns true only when all five objects were found; the arrow, border, text and marker that
	/// are found start hidden.
	/// </summary>
	public bool FindGameObjects()
	{
		if (m_hasBeenFind)
			return true;

		bool t_didFindAll = true;

		//camera
		GameObject t_mainCameraGO = GameObject.FindWithTag("MainCamera");
		MainCamera = t_mainCameraGO != null ? t_mainCameraGO.GetComponent<CameraController>() : null;
		if (MainCamera == null)
		{
			Debug.LogError("[PlaySceneGameObjects] Couldn't find the CameraController on the main camera; did you forget to add it?");
			t_didFindAll = false;
		}

		//arrow
		GameObject t_arrowGO = GameObject.Find("BallArrow");
		Arrow = t_arrowGO != null ? t_arrowGO.GetComponent<LineRenderer>() : null;
		if (Arrow == null) 
		{
			Debug.LogError("[PlaySceneGameObjects] Couldn't find the Arrow LineRenderer");
			t_didFindAll = false;
		}
		else
			Arrow.enabled = false;

		//arrow border
		GameObject t_arrowBorderGO = GameObject.Find("BallArrowBorder");
		ArrowBorder = t_arrowBorderGO != null ? t_arrowBorderGO.GetComponent<LineRenderer>() : null;
		if (ArrowBorder == null) 
		{
			Debug.LogError("[PlaySceneGameObjects] Couldn't find the Arrow border LineRenderer");
			t_didFindAll = false;	
		}
		else
			ArrowBorder.enabled = false;
	
		//txt
		GameObject t_txtAimForceFeedbackGO = GameObject.Find("TxtBallPower");
		TxtAimForceFeedback = t_txtAimForceFeedbackGO != null ? t_txtAimForceFeedbackGO.GetComponent<Text>() : null;
		if (TxtAimForceFeedback == null) 
		{
			Debug.LogError("[PlaySceneGameObjects] Couldn't find the Arrow text feedback");
			t_didFindAll = false;	
		}
		else
		{
			TxtAimForceFeedback.text = string.Empty;
			TxtAimForceFeedback.gameObject.SetActive(false);
		}

		//start shoot pos
		StartShootPos = GameObject.Find("StartShootPos");
		if (StartShootPos == null)
		{
			Debug.LogError("[PlaySceneGameObjects] Couldn't find the start shoot pos game object");
			t_didFindAll = false;
		}
		else
		{
			StartShootPos.SetActive(false);
		}
		
		m_hasBeenFind = true;
		return t_didFindAll;
	}
	
	public void SetArrowColour(Color start, Color end, Color borderStart, Color borderEnd)
	{
		if (Arrow != null && ArrowBorder != null)
		{
			Arrow.SetColors(start, end);
			ArrowBorder.SetColors(borderStart, borderEnd);
		}
	}

	public void ShowArrow(
		Vector3 from, 
		Vector3 to, 
		float startWidth, 
		float endWidth)
	{
		if (Arrow == null || ArrowBorder == null)
			return;

		//show at new width
		Arrow.SetWidth(startWidth, endWidth);
		ArrowBorder.SetWidth(startWidth*m_borderMult, endWidth*m_borderMult);

		//set current - if the main player is making the shot, want to set instantly (as sync is less important), but otherwise, want to animate
		if (m_isMainPlayer || m_currStart == Vector3.zero)
		{
			m_currStart = from;
			m_currEnd = to;

			m_currStartW = startWidth;
			m_currEndW = endWidth;

			Arrow.SetPosition(0, m_currStart + m_arrowZBump);
			Arrow.SetPosition(1, m_currEnd + m_arrowZBump);
			
			ArrowBorder.SetPosition(0, m_currStart);
			ArrowBorder.SetPosition(1, m_currEnd);
		}

		//set next
		m_nextStart = from;
		m_nextEnd = to;
		
		m_nextEndW = endWidth;
	}

	/// <summary>
	/// forcePC is a fraction: 0.456 rounds to 46 and shows as "46%"; the text is rewritten only
	/// when that whole number changes.
	/// </summary>
	public void ShowAimForceFeedback(float forcePC, Vector3 screenPos)
	{
		if (TxtAimForceFeedback == null)
			return;

		bool t_wasAlreadyActive = IsArrowTxtFeedbackEnabled;

		//lets only text when have changed
		int t_txtInt = Mathf.RoundToInt(forcePC*100);
		if (m_aimForceInt != t_txtInt)
		{
			m_aimForceInt = t_txtInt;
			TxtAimForceFeedback.text = m_aimForceInt + "%";
		}

		TxtAimForceFeedback.gameObject.SetActive(true);
			
		if (t_wasAlreadyActive == false)
		{
			TxtAimForceFeedback.rectTransform.position = screenPos;
		}
		else
		{
			TxtAimForceFeedback.rectTransform.position = Vector3.Lerp(
				TxtAimForceFeedback.rectTransform.position,
				screenPos,
				1);
		}
	}

	public void ResetPos()
	{
		m_currStart = Vector3.zero;
		m_currEnd = Vector3.zero;
		m_nextStart = Vector3.zero;
		m_nextEnd = Vector3.zero;

		m_currStartW = 0;
		m_currEndW = 0;
	}

	public void CurrPlayerChange(bool isMain)
	{
		m_isMainPlayer = isMain;
		ResetPos();
	}

	/// <summary>
	/// The marker is placed only while hidden, so calls made while it shows keep the first position
	/// until HideStartShootPos; z is forced to 2 in local space.
	/// </summary>
	public void ShowStartShootPos(Vector3 startPos)
	{
		if (StartShootPos == null || StartShootPos.activeSelf)
			return;

		startPos.z = 2;
		StartShootPos.transform.localPosition = startPos;
		StartShootPos.SetActive(true);
	}

	public void HideStartShootPos()
	{
		if (StartShootPos != null && StartShootPos.activeSelf)
			StartShootPos.SetActive(false);
	}
}
