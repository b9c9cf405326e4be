/*
 * Keeps a stack of reusable copies of one prefab. Awake creates PooledAmount inactive copies, Pop
 * hands one out or, when empty and AllowGrowth is set, creates a new one, and Push puts an object
 * back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StackPool : MonoBehaviour {

    public GameObject PooledObject;
    public int PooledAmount = 20;
    public bool AllowGrowth = true;

    private Stack<GameObject> m_pooledObjects;

    private void Awake() {
        m_pooledObjects = new Stack<GameObject>();
        for (int i = 0; i < PooledAmount; ++i) {
            GameObject clone = (GameObject)Instantiate(PooledObject);
            clone.SetActive(false);
            this.Push(clone);
        }
    }

    /// <summary>
    /// Returns null when the stack is empty and AllowGrowth is false. With the default 20, the 21st
    /// Pop without a Push creates a new copy.
    /// </summary>
    public GameObject Pop() {
        if (m_pooledObjects.Count > 0) {
            return m_pooledObjects.Pop();
        } else if (AllowGrowth) {
            GameObject clone = (GameObject)Instantiate(PooledObject);
            return clone;
        }
        return null;
    }

    /// <summary>
    /// The object is stored as given; its active state is not changed here.
    /// </summary>
    public void Push(GameObject obj) {
        m_pooledObjects.Push(obj);
    }
}
