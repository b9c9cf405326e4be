/*
 * Cycles an image through the sprites under Resources "Avatars/assets_avatar" at Speed changes per
 * second. Each sprite is drawn without repeat until the pool is empty, and then the pool is
 * refilled. About one change in five shows TempAvatar instead, never twice in a row.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RandomizeAvatarDisplayer : MonoBehaviour
{
    #region Public attributes
    public float Speed = 10f;
    public Sprite TempAvatar;
    public Image ImageSource;
    #endregion
    #region Private attributes
    private Sprite[] m_allAvatars;
    private List<Sprite> m_avatarsRemains; // all the avatars that will be removed of this list when they appeared
    private float m_currTime;
    private float m_timeLimit;
    private bool m_isAvatar; // is TempAvatar or is the real avatar
    #endregion
    #region MonoBehaviour functions
    public void Start()
    {
        m_allAvatars = Resources.LoadAll<Sprite>("Avatars/assets_avatar");
        m_avatarsRemains = new List<Sprite>();
        _addAvatarsOnTempList();
    }

    public void OnDestroy()
    {
        ImageSource = null;
        m_allAvatars = null;
        m_avatarsRemains = null;
        TempAvatar = null;
    }
    #endregion
    #region Public functions
    public void SetAvatarTemp()
    {
        if (ImageSource != null)
        {
            ImageSource.sprite = TempAvatar;
        }
    }
    #endregion
    #region Private functions
    public void Update()
    {
        if (m_avatarsRemains != null && m_avatarsRemains.Count == 0)
        {
            _addAvatarsOnTempList();
        }
        m_currTime += Time.deltaTime;
        // m_timeLimit starts at 0, so the first frame switches at once. After that, Speed 10 gives
        // a change every 0.1 seconds, and subtracting the limit keeps any leftover time.
        if (m_currTime >= m_timeLimit)
        {
            m_timeLimit = 1f / Speed;
            m_currTime -= m_timeLimit;
            ImageSource.sprite = _getRandomizeAvatar();
        }
    }

    private void _addAvatarsOnTempList()
    {
        foreach (Sprite avatar in m_allAvatars)
        {
            m_avatarsRemains.Add(avatar);
        }
    }

    private Sprite _getRandomizeAvatar()
    {
        Sprite result;
        // Range(0, 5) gives 0 to 4, so a 0 picks TempAvatar about one time in five, unless it was
        // just shown.
        int randomize = Random.Range(0, 5);
        if (randomize != 0 || m_isAvatar)
        {
            m_isAvatar = false;
            randomize = Random.Range(0, m_avatarsRemains.Count - 1);
            result = m_avatarsRemains[randomize];
            // Removing the drawn sprite keeps it from reappearing until Update refills the list.
            m_avatarsRemains.Remove(result);
        }
        else
        {
            m_isAvatar = true;
            result = TempAvatar;
        }
        return result;
    }
    #endregion
}
