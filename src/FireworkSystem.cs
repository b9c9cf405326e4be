/*
 * Spawns random firework particle prefabs at random points inside a container at random intervals.
 * The Contener setter computes bounds centred on the container's origin, and Update accumulates
 * time and spawns one firework each time the current interval elapses.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireworkSystem : MonoBehaviour {
	
	private const float m_zPos = -100.0f;

	public List<ParticleSystem> Firework;
	public float MinSpeed = 1.0f;
	public float MaxSpeed = 1.5f;
	
	private GameObject m_contener;
	private float m_minPosX;
	private float m_maxPosX;
	private float m_minPosY;
	private float m_maxPosY;
	
	private float m_currTime;
	private float m_timeLimit;
	
	/// <summary>
	/// Must be assigned before the first spawn, since _addParticle parents new fireworks to it. A
	/// 800 by 600 rect gives x in -400..400 and y in -300..300.
	/// </summary>
	public GameObject Contener {
		set {
			m_contener = value;
			RectTransform t = m_contener.GetComponent<RectTransform>();
			m_minPosX = t.rect.width * -0.5f;
			m_maxPosX = t.rect.width * 0.5f;
			m_minPosY = t.rect.height * -0.5f;
			m_maxPosY = t.rect.height * 0.5f;
		}
	}
	
	public void Start() {
		// With the default speeds of 1.0 to 1.5, the interval lies between about 0.67 and 1
		// second.
		m_timeLimit = 1 / Random.Range(MinSpeed, MaxSpeed);
	}

    public void OnDestroy() {
        Firework = null;
        m_contener = null;
    }
	
	public void Update() {
		m_currTime += Time.deltaTime;
		if (m_currTime >= m_timeLimit) {
			// Subtracting rather than resetting keeps the overshoot, so frame length does not
			// stretch the average interval.
			m_currTime -= m_timeLimit;
			m_timeLimit = 1 / Random.Range(MinSpeed, MaxSpeed);
			_addParticle();
		}
	}
	
	private void _addParticle() {
		// The integer overload of Random.Range excludes its upper bound, so the index stays within
		// 0 to Count - 1.
		ParticleSystem newPart = Instantiate(Firework[ Random.Range(0, Firework.Count)]);
		newPart.gameObject.transform.SetParent(m_contener.transform);
		newPart.gameObject.transform.localPosition = new Vector3( Random.Range(m_minPosX, m_maxPosX), Random.Range(m_minPosY, m_maxPosY), m_zPos);
	}
	
}
