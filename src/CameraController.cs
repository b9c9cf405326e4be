using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for controlling the in-game Camera within PlayMode, sets it up to cover the entire map and moves it into the correct default position above the map.
/// </summary>
public class CameraController : MonoBehaviour
{
	//---------------------
	//- Inspector
	//---------------------
	/// <summary>
	/// Reference to the CanvasScale used on Tablets.
	/// </summary>
	public CanvasScaler CanvasScalerTab;
	/// <summary>
	/// Reference to the CanvasScale used on Phones.
	/// </summary>
	public CanvasScaler CanvasScalerPhone;
	
	//---------------------
	//- Private Vars
	//---------------------
	/// <summary>
	/// Cached Transform reference.
	/// </summary>
	private Transform m_transform;
	/// <summary>
	/// Cached Camera reference.
	/// </summary>
	private Camera m_camera;
	/// <summary>
	/// The menu bar height in pixels.
	/// </summary>
	private float m_menuBarHeightPixels;
	/// <summary>
	/// The menu bar height in Unity units.
	/// </summary>
	private float m_menuBarHeightUnity;

	//----------------------
	//- Properties
	//----------------------
	/// <summary>
	/// Gets the menu bar height in pixels.
	/// </summary>
	/// <value>The height in pixels (texture size).</value>
	public float MenuBarHeightPixels { get { return m_menuBarHeightPixels; } }

	/// <summary>
	/// Gets the camera.
	/// </summary>
	/// <value>The Camera instance.</value>
	public Camera camera { get { return m_camera; }}

	//-----------------
	//- Lifecycle
	//-----------------
	public void Awake()
	{
		m_transform = transform;
		m_camera = GetComponent<Camera>();

		// This records the scene rotation before FrameMap can turn the camera for portrait.
		Constants.CAMERA_ROTATION = m_transform.localRotation.eulerAngles;

		// Computed once. The phone scaler is used in portrait.
		if ( m_menuBarHeightPixels == 0 )
		{
			CanvasScaler canvasScaler = ( Main.instance.IsPortrait ) ? CanvasScalerPhone : CanvasScalerTab;
			float scaleFactor = Screen.height / canvasScaler.referenceResolution.y;
			// This reduces to 15% of screen height whatever the reference resolution, e.g. 162 px
			// on a 1080 px screen.
			m_menuBarHeightPixels = canvasScaler.referenceResolution.y * 0.15f * scaleFactor;
		}

		// The scalers are only needed above, so the references are dropped here.
		CanvasScalerTab = null;
		CanvasScalerPhone = null;

		_updateBounds();
	}

	public void OnDestroy()
	{
		CanvasScalerTab = null;
		CanvasScalerPhone = null;
		m_transform = null;
		m_camera = null;
	}

	//----------------
	//- Public Methods
	//----------------
	/// <summary>
	/// Frames the map so the entire map is visible.
	/// </summary>
	/// <param name="level">Level instance.</param>
	/// <param name="holder">Holder GameObject containing all the Tile GameObjects.</param>
	public void FrameMap( Level level, GameObject holder )
	{
		if ( !Main.instance.IsPortrait )
		{
			// 'zoom sizing'
			float hh = level.Width / m_camera.aspect * 0.5f;
			// The map height must fit in the share of the screen above the bar. For example, a 15%
			// bar gives scale 0.85, so a 20-unit-high level needs half-height 20 / 0.85 / 2 ≈
			// 11.8.
			float mapScreenHeight = ( Screen.height - m_menuBarHeightPixels );
			float scale = mapScreenHeight / Screen.height;
			float sw = level.Height / scale * 0.5f;
			// The larger half-height is kept so both dimensions fit.
			m_camera.orthographicSize = ( sw > hh ) ? sw : hh;
			
			// center it on the map
			if ( m_menuBarHeightUnity == 0 )
			{
				// calc height equivalent w.r.t new screen
				Vector3 hvMiddle = m_camera.ScreenToWorldPoint( new Vector3( 0, 0, m_camera.nearClipPlane ) );
				// The bar height in world units is measured once, at the first orthographic size,
				// and reused by later calls even if the size changes.
				Vector3 hvBottom = m_camera.ScreenToWorldPoint( new Vector3( 0, m_menuBarHeightPixels, m_camera.nearClipPlane ) );
				m_menuBarHeightUnity = hvMiddle.y - hvBottom.y;
			}

			// The centre is offset by half the bar so the map sits centred in the area above it. z
			// is fixed at 10.
			m_transform.position = new Vector3( level.Width * 0.5f, (level.Height * 0.5f) - ( m_menuBarHeightUnity * 0.5f ), 10f );
		}
		else
		{
			// 'zoom sizing'
			float hh = level.Height / m_camera.aspect * 0.5f;
			// Portrait swaps width and height because the camera is turned 90 degrees about z
			// below.
			float mapScreenHeight = ( Screen.height - m_menuBarHeightPixels );
			float scale = mapScreenHeight / Screen.height;
			float sw = level.Width / scale * 0.5f;
			m_camera.orthographicSize = ( sw > hh ) ? sw : hh;
			
			// center it on the map
			if ( m_menuBarHeightUnity == 0 )
			{
				// calc height equivalent w.r.t new screen
				Vector3 hvMiddle = m_camera.ScreenToWorldPoint( new Vector3( 0, 0, m_camera.nearClipPlane ) );
				Vector3 hvBottom = m_camera.ScreenToWorldPoint( new Vector3( 0, m_menuBarHeightPixels, m_camera.nearClipPlane ) );
				m_menuBarHeightUnity = hvMiddle.y - hvBottom.y;
			}
			
			// With that rotation, the bar offset applies along x instead of y.
			m_transform.position = new Vector3( (level.Width * 0.5f) + ( m_menuBarHeightUnity * 0.5f ), level.Height * 0.5f, 10f );

			Quaternion toRot = Quaternion.Euler(new Vector3( 0f, 180f, 90f )); // Rotate 180 degrees, on an angle of 90 degrees (portrait mode)
			// Slerp clamps t to 1, so this sets toRot immediately.
			m_transform.rotation = Quaternion.Slerp( this.transform.rotation, toRot, 10f );
		}

		_updateBounds();
	}

	//---------------------
	//- Private Methods
	//---------------------
	/// <summary>
	/// Update the Camera bounds, based on the default orthogonal size and the distance from the ground.
	/// </summary>
	private void _updateBounds()
	{
		float height = m_camera.orthographicSize * 2f;
		float width = height * m_camera.aspect;
		// For example, orthographic size 10 at y 8 gives height 20 and groundDist 2, so the bounds
		// centre is at y 9 and the height is 18.
		float groundDist = ( height * 0.5f ) - m_transform.position.y;
		// This is written into the shared Constants.CAMERA_BOUNDS for other code to read.
		Constants.CAMERA_BOUNDS.center = new Vector3( m_transform.position.x, m_transform.position.y + ( groundDist * 0.5f ) );
		Constants.CAMERA_BOUNDS.size = new Vector3( width, height - groundDist );
	}

}
