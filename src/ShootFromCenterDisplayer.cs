/*
 * Pulsing circle marker built from four quarter sprites around the object's origin. Show positions
 * and scales it, then activates it. Update then fades alpha in to MinAlpha, pulses it between
 * MinAlpha and MaxAlpha, and after PulseTime seconds fades it out, deactivates the object and
 * raises SignalOnHidden. Hide starts the fade-out early. A Show made before Start is stored and
 * applied once Start has measured the sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using static ObvoVan.Gem;

public class ShootFromCenterDisplayer: MonoBehaviour
{
    public delegate void SignalOnHiddenHandler();

    public Color Colour = Color.white;
    public float MinAlpha = 0.2f;
    public float MaxAlpha = 0.7f;
    public float PulseSpeed = 5f;
    public float PulseTime = 5f;
    
    public List<SpriteRenderer> CircleQuarters = new List<SpriteRenderer>();
    
    private Transform m_transform;

    private Vector3 m_toShowPos = Vector3.zero;
    private float m_toShowRadius = 1f;

    private float m_currPulseRadians;
    private float m_currPulseTime;

    private float m_initialRadius;
    
    private bool m_isStarting;
    private bool m_isEnding;

    public event SignalOnHiddenHandler SignalOnHidden;

    public bool IsShowing
    {
        get{return gameObject.activeSelf;}
    }
    
    public void Start()
    {
        m_transform = transform;

        // Quarter i turns by 90·i degrees and is offset by just under half its sprite size so the
        // pieces meet at the centre. Quarter 0 sits at (+x,+y), 1 at (-x,+y), 2 at (-x,-y) and 3
        // at (+x,-y).
        int numBgs = CircleQuarters.Count;
        for (int i = 0; i < numBgs; i++)
        {
            Sprite sprite = CircleQuarters[i].sprite;
            Transform trans = CircleQuarters[i].transform;

            Bounds bounds = sprite.bounds;
            int rotationOffset = 90*i;
            float xOffset = rotationOffset == 0 || rotationOffset == 270 ? bounds.size.x*0.4999f : -bounds.size.x*0.4999f;
            float yOffset = rotationOffset == 0 || rotationOffset == 90 ? bounds.size.y*0.4999f : -bounds.size.y*0.4999f;
            
            trans.rotation = Quaternion.AngleAxis(rotationOffset, Vector3.forward);
            trans.localPosition = new Vector3(xOffset, yOffset);

            // The last quarter's width becomes the reference radius that _set divides by.
            m_initialRadius = bounds.size.x;
        }

        _set(m_toShowPos, m_toShowRadius);

    }

    public void OnDestroy()
    {
        SignalOnHidden = null;
        CircleQuarters = null;
        m_transform = null;
    }
    
    public void OnEnable(){
	    Colour.a = 0f;
        m_currPulseTime = 0;
        m_currPulseRadians = 0;
        m_isStarting = true;
        m_isEnding = false;
    }

    public void Show(Vector3 center, float radius)
    {
        if (m_transform == null)
        {
            m_toShowPos = center;
            m_toShowRadius = radius;
        }
        else
        {
            _set(center, radius);
        }

        if (gameObject.activeSelf)
        {
            m_currPulseTime = 0;
            m_isEnding = false;

            // When the marker is already visible, the timer restarts and fade-in runs again only
            // if alpha is still below MinAlpha.
            m_isStarting = Colour.a < MinAlpha;
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (!IsShowing)
        {
            return;
        }
        m_isStarting = false;
        m_isEnding = true;
    }
    
    public void Update()
    {
        if (m_isStarting)
        {
            // Fades run at half the pulse speed. With PulseSpeed 5, alpha changes by 2.5 per
            // second, so reaching MinAlpha 0.2 takes 0.08 s.
            Colour.a += Time.deltaTime * PulseSpeed * 0.5f;
            if (Colour.a >= MinAlpha)
            {
                Colour.a = MinAlpha;
                m_isStarting = false;
            }
        }
        else if (m_isEnding)
        {
        	Colour.a -= Time.deltaTime * PulseSpeed * 0.5f;
			if (Colour.a <= 0)
			{
				Colour.a = 0;
				m_isEnding = false;
				gameObject.SetActive(false);
				
				if (SignalOnHidden != null)
				{
					SignalOnHidden();
				}
				return;
			}
        }
        else
        {
			m_currPulseRadians += Time.deltaTime * PulseSpeed;
			if (m_currPulseRadians > Mathf.PI * 2)
			{
				m_currPulseRadians -= Mathf.PI * 2;	
			}
	        
			// Maps the cosine to a 0 to 1 range that is 0 at 0 radians, so alpha rises from
			// MinAlpha to MaxAlpha over half a cycle. With PulseSpeed 5, one cycle lasts about
			// 1.26 s.
			float pulsePercentage = 1 - (Mathf.Cos(m_currPulseRadians) + 1) * 0.5f;
	        Colour.a = MinAlpha + (MaxAlpha - MinAlpha) * pulsePercentage;
		}
        
        foreach(SpriteRenderer sprRenderer in CircleQuarters)
        {
            sprRenderer.color = Colour;
        }
        
        m_currPulseTime += Time.deltaTime;
        if (m_currPulseTime > PulseTime)
        {
            m_isEnding = true;
        }
    }

    private void _set(Vector3 pos, float radius)
    {
        m_transform.position = pos;
        // Scale is the radius over the measured width; a width of 2 and a radius of 3 give a scale
        // of 1.5. With no quarters the width stays 0 and the scale is 1.
        float scale = m_initialRadius != 0 ? radius/m_initialRadius : 1;
        m_transform.localScale = new Vector3(scale, scale, 1);
    }
}
