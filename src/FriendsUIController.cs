/*
 * Runs the friends screen. Awake shows the player ID and hides every panel; then either
 * InitFacebookConnect shows a connect panel or InitFriendsList builds a recycled scrolling list.
 * The list keeps a logical list of rows in m_allLogicalFriends: first the installed social and
 * non-social friends, sorted by _sortFriendsInstalled, then a null entry for the invite-all row,
 * then the uninstalled social friends. Only as many display rows exist as StackPool yields, and
 * Update moves them from one end to the other as the grid scrolls, rebinding each to the entry at
 * m_currentIndex plus its slot. Every few seconds Update asks UserDB to refresh friend statuses,
 * and a refresh or a friend being added or removed rebuilds the logical list through
 * _reloadFriends.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ObvoVan.Gem;

public class FriendsUIController : UIControllerBase
{
    public delegate void SignalOnFriendsListInitedHandler();
    public event SignalOnFriendsListInitedHandler SignalOnFriendsListInited;
    
    public Text TxtTitle;
    public Text TxtPlayerID;

    public Button BtnBack;
    public ScrollRect ScrollContainer;

    public GameObject ConnectToFacebookContainer;
    public Button BtnFacebookConnect;
    public Text TxtButtonFacebook;
    public Text TxtRecommended;
    public Text TxtFacebookPost;
    public Text TxtPlayWithFriends;
    public Text TxtStats;
    public Text TxtDevices;

    public FriendSearchDisplayer FriendSearchDisplayer;
    public GameObject FriendInviteDisplayer;
    public Image ImgDropShadow;
    public Image ImgDropShadowBottom;

    public StackPool StackPool;
    public GridLayoutGroup GridLayout;
    
    /// <summary>
    /// Reused vector for writing the grid's rounded position back each frame.
    /// </summary>
    private Vector3 m_vecGridLayoutPosition = Vector3.zero;

    private bool m_listIsInited = false;
    /// <summary>
    /// One entry per list row in display order. The entry at m_inviteDisplayerIndex is null and
    /// stands for the invite-all row.
    /// </summary>
    private List<UserDTO> m_allLogicalFriends;
    /// <summary>
    /// Keys of installed and non-social friends whose statuses Update asks UserDB to refresh.
    /// </summary>
    private List<string> m_allFriendsKeyNeedUpdate;
    /// <summary>
    /// Pooled row components ordered top to bottom. There can be fewer of them than logical rows,
    /// and the other rows are shown by rebinding these.
    /// </summary>
    private List<FriendDisplayer> m_allDisplayFriends;

    /// <summary>
    /// Logical index bound to the top pooled row.
    /// </summary>
    private int m_currentIndex = 0;
    private float m_sizeObjectY;

    // Facebook disclaimer
    public PopupAcceptPermissions PopupAcceptPermissions;

    /// <summary>
    /// Grid y at the last recycle. Update measures the live y against it to decide when to move a
    /// row.
    /// </summary>
    private float m_gridLayoutPositionY;
    /// <summary>
    /// Scrolling is enabled only when the list has at least this many rows.
    /// </summary>
    private static int M_NUM_MAX_DISPLAYED = 11;

    /// <summary>
    /// Total rows, counting the invite-all row.
    /// </summary>
    private int m_numTotalFriends = 0;

    /// <summary>
    /// Rounded starting y, used as the lower limit; dragging the grid below it is stopped in
    /// Update.
    /// </summary>
    private float m_initialGridLayoutPositionY;
    /// <summary>
    /// Upper limit for the grid y, derived from the full content height.
    /// </summary>
    private float m_gridLayoutMaxPositionY;

    /// <summary>
    /// Seconds between status refresh requests.
    /// </summary>
    private static int M_DELAY_BETWEEN_UPDATE_FRIENDS = 10;
    private float m_currentTime = 0f;
    /// <summary>
    /// Stays -1 until the invite-all row is created.
    /// </summary>
    private int m_inviteDisplayerIndex = -1;

    /// <summary>
    /// Sets the title and player ID texts and hides the shadows, list, connect panel and search
    /// until InitFacebookConnect or InitFriendsList chooses what to show.
    /// </summary>
    public void Awake()
    {
        ImgDropShadow.gameObject.SetActive(false);
        ImgDropShadowBottom.gameObject.SetActive(false);

        TxtTitle.gameObject.SetActive(true);
        TxtTitle.text = Localise.Get(LocaliseConstants.FRIENDS_TITLE);
        TxtPlayerID.gameObject.SetActive(true);

        string playerID = Localise.Get(LocaliseConstants.FRIENDS_PLAYER_ID);
        // Appending string.Empty turns the GolfUID into text for the tag replacement.
        playerID = playerID.Replace(LocaliseConstants.FRIENDS_PLAYER_ID_TAG, Main.instance.Player.GolfUID + string.Empty);
        TxtPlayerID.text = playerID;
        
        if (ScrollContainer != null)
        {
            ScrollContainer.gameObject.SetActive(false);
        }

        if (ConnectToFacebookContainer != null)
        {
            ConnectToFacebookContainer.SetActive(false);
        }

        if (FriendSearchDisplayer != null)
        {
            FriendSearchDisplayer.gameObject.SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribing is skipped when Main no longer exists, and each event source is checked
        // for null, so teardown does not throw.
        if (Main.HasInstance)
        {
            if (Main.instance.Player != null && Main.instance.Player.Friends != null)
            {
                Main.instance.Player.Friends.SignalOnAddFriend -= _onAddFriend;
                Main.instance.Player.Friends.SignalOnRemoveFriend -= _onRemoveFriend;
            }
            if (Main.instance.UserDB != null)
            {
                Main.instance.UserDB.SignalOnUserStatusesUpdated -= _friendsAreUpdated;
            }
        }

        SignalOnFriendsListInited = null;

        TxtTitle = null;
        TxtPlayerID = null;
        BtnBack = null;
        ConnectToFacebookContainer = null;
        BtnFacebookConnect = null;
        TxtButtonFacebook = null;
        TxtRecommended = null;
        TxtFacebookPost = null;
        TxtPlayWithFriends = null;
        TxtStats = null;
        TxtDevices = null;
        FriendSearchDisplayer = null;
        ImgDropShadow = null;
        ImgDropShadowBottom = null;
        StackPool = null;
        GridLayout = null;
        PopupAcceptPermissions = null;

        m_allLogicalFriends = null;
        m_allFriendsKeyNeedUpdate = null;
        m_allDisplayFriends = null;
    }

    /// <summary>
    /// Shows the connect panel in place of the list. Each text is filled only if it is assigned.
    /// </summary>
    public void InitFacebookConnect()
    {
        if (ScrollContainer != null)
        {
            ScrollContainer.gameObject.SetActive(false);
        }

        if (TxtButtonFacebook != null)
        {
            TxtButtonFacebook.text = Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_CONNECT);
        }
        if (TxtRecommended != null)
        {
            TxtRecommended.text = Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_RECOMMENDED);
        }
        if (TxtFacebookPost != null)
        {
            TxtFacebookPost.text = Localise.Get(LocaliseConstants.LOGIN_FACEBOOK_POST_INFO);
        }
        if (TxtPlayWithFriends != null)
        {
            TxtPlayWithFriends.text = Localise.Get(LocaliseConstants.LOGIN_PLAY_WITH_FRIENDS);
        }
        if (TxtStats != null)
        {
            TxtStats.text = Localise.Get(LocaliseConstants.LOGIN_FOLLOW_STATS);
        }
        if (TxtDevices != null)
        {
            TxtDevices.text = Localise.Get(LocaliseConstants.LOGIN_PLAY_ON_DEVICES);
        }

        if (ConnectToFacebookContainer != null)
        {
            ConnectToFacebookContainer.SetActive(true);
        }
    }

    public void HideFacebookConnect()
    {
        if (ConnectToFacebookContainer != null)
        {
            ConnectToFacebookContainer.SetActive(false);
        }
    }

    public void InitFriendsList()
    {
        // Removing before adding stops repeated InitFriendsList calls from stacking handlers. The
        // remove handler below is guarded the same way.
        Main.instance.Player.Friends.SignalOnAddFriend -= _onAddFriend;
        Main.instance.Player.Friends.SignalOnAddFriend += _onAddFriend;

        FriendSearchDisplayer.gameObject.SetActive(true);
        
        Main.instance.Player.Friends.SignalOnRemoveFriend -= _onRemoveFriend;
        Main.instance.Player.Friends.SignalOnRemoveFriend += _onRemoveFriend;

        // Facebook
        if (ConnectToFacebookContainer != null)
        {
            ConnectToFacebookContainer.SetActive(false);
        }
        // scrollrect
        ScrollContainer.gameObject.SetActive(true);
        
        // Cell height plus spacing.y is the step of one row, both for recycling and for the height
        // limits.
        m_sizeObjectY = GridLayout.cellSize.y;
        
        m_allLogicalFriends = new List<UserDTO>();
        m_allFriendsKeyNeedUpdate = new List<string>();
        m_allDisplayFriends = new List<FriendDisplayer>();
        m_numTotalFriends = 0;
        
        // The installed social and non-social friends are copied into a new list before sorting,
        // so the player's own lists keep their order.
        int max = Main.instance.Player.Friends.AllSocialFriendsInstalled.Count 
        + Main.instance.Player.Friends.AllNonSocialFriends.Count ;

        List<UserDTO> copyOfFriends = new List<UserDTO>();
        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllNonSocialFriends)
        {
            copyOfFriends.Add(userDTO);
        }

        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllSocialFriendsInstalled)
        {
            copyOfFriends.Add(userDTO);
        }

        copyOfFriends.Sort(_sortFriendsInstalled);

        m_numTotalFriends += max;

        // Each friend gets a logical entry even when the pool runs dry. Entries without a row are
        // shown later by recycling.
        for (int i = 0; i < max; i++)
        {
            _createFriendInviteDisplayer(copyOfFriends[i],true);
        }
        
        // The invite-all row sits between installed and uninstalled friends and counts as one row.
        _createBtnInviteFriend();
        m_numTotalFriends++;


        max = Main.instance.Player.Friends.AllSocialFriendsUnInstalled.Count;
        m_numTotalFriends += max;

        for (int i = 0; i < max; i++)
        {
            // Uninstalled friends are passed needUpdate false, so their statuses are never
            // refreshed.
            _createFriendInviteDisplayer(Main.instance.Player.Friends.AllSocialFriendsUnInstalled[i], false);
        }

        // A value of 1 puts the list at its top.
        ScrollContainer.verticalNormalizedPosition = 1;

        // The starting grid y becomes the first recycle threshold, and its rounded value becomes
        // the lower limit.
        m_gridLayoutPositionY = GridLayout.transform.localPosition.y;

        m_initialGridLayoutPositionY = Mathf.Round(m_gridLayoutPositionY);

        m_vecGridLayoutPosition = new Vector3(GridLayout.transform.localPosition.x, GridLayout.transform.localPosition.y);

        m_listIsInited = true;

        // For example, 10 rows leaves scrolling off, while 11 turns it on.
        ScrollContainer.enabled = M_NUM_MAX_DISPLAYED <= m_numTotalFriends;

        // Full content height is padding plus rows times (cell + spacing). With padding 10 and 10,
        // 20 rows, cell 100 and spacing 10, that is 20 + 20 × 110 = 2220, and with a starting y of
        // 0 the upper limit is 2220.
        float final = GridLayout.padding.top + GridLayout.padding.bottom + m_numTotalFriends * (m_sizeObjectY + GridLayout.spacing.y);

        m_gridLayoutMaxPositionY = Mathf.Round(final - m_initialGridLayoutPositionY);
        
        if (ImgDropShadowBottom != null)
        {
            // The bottom shadow is shown exactly when the list can scroll.
            ImgDropShadowBottom.gameObject.SetActive(ScrollContainer.enabled);
        }
        
        if(SignalOnFriendsListInited != null)
        {
            SignalOnFriendsListInited();
        }
    }

    public void Update()
    {
        // Nothing runs until InitFriendsList has built the lists.
        if (!m_listIsInited)
        {
            return;
        }

        // Accumulates frame time, so a refresh fires roughly every M_DELAY_BETWEEN_UPDATE_FRIENDS
        // seconds and then the timer resets.
        m_currentTime += Time.deltaTime;
        if (m_currentTime >= M_DELAY_BETWEEN_UPDATE_FRIENDS)
        {
            // update user, as a safe guards
            if (m_allFriendsKeyNeedUpdate != null
                && m_allFriendsKeyNeedUpdate.Count > 0 )
            {
                    // The handler subscribes before the request because _friendsAreUpdated removes
                    // itself, which gives each request one callback.
                    Main.instance.UserDB.SignalOnUserStatusesUpdated += _friendsAreUpdated;
                    Main.instance.UserDB.UpdateUserStatuses(m_allFriendsKeyNeedUpdate);
            
            }
            else
            {
                // With no keys to refresh, calling the handler with false only removes a
                // subscription and skips the reload.
                _friendsAreUpdated(false);
            }
            m_currentTime = 0;
        }
        // Shadows and recycling are handled only while scrolling is enabled.
        if (!ScrollContainer.enabled)
        {
            return;
        }
        float current = ScrollContainer.verticalNormalizedPosition;

        if (ImgDropShadow != null)
        {
            // At or near the top (normalized 0.99 or more) the top shadow is hidden, otherwise it
            // is shown. The IsActive checks avoid calling SetActive every frame.
            if (current >= 0.99f && ImgDropShadow.IsActive())
            {
                ImgDropShadow.gameObject.SetActive(false);

            }
            else if(current < 0.99f && !ImgDropShadow.IsActive())
            {
                ImgDropShadow.gameObject.SetActive(true);
            }

        }

        // Rounding the grid y to whole units keeps the threshold comparisons below stable.
        m_vecGridLayoutPosition.y = Mathf.Round(GridLayout.transform.localPosition.y);
        GridLayout.transform.localPosition = m_vecGridLayoutPosition;
        // Recycling window: when the grid drops below the last recycle point, one pooled row is
        // moved from the bottom to the top. When it rises more than one row (cell height plus
        // spacing) above that point, a row is moved from the top to the bottom.
        // m_gridLayoutPositionY moves one row each time so the next step is measured from there.
        if (GridLayout.transform.localPosition.y < m_gridLayoutPositionY)
        {
            // When the first logical row is already in the top pooled row, nothing can come in
            // from above. Mathf.Lerp clamps t to 1, so a t of 10 snaps straight to the lower
            // limit, and zeroing velocity stops the drag.
            if (m_currentIndex == 0)
            {
                if (GridLayout.transform.localPosition.y < m_initialGridLayoutPositionY)
                {
                    ScrollContainer.velocity = Vector2.zero;
                    m_vecGridLayoutPosition.y = Mathf.Lerp(GridLayout.transform.localPosition.y, m_initialGridLayoutPositionY, 10);
                    GridLayout.transform.localPosition = m_vecGridLayoutPosition;
                }
                // Returning here skips the downward check for this frame.
                return;
            }
            else
            {
                _updatePoolObjects(true);
                // The threshold moves one row down, so the next recycle needs another full row of
                // travel.
                m_gridLayoutPositionY -= m_sizeObjectY + GridLayout.spacing.y;
            }
        }

        if (GridLayout.transform.localPosition.y > m_gridLayoutPositionY + (m_sizeObjectY + GridLayout.spacing.y))
        {
            // Once the bottom pooled row shows the last logical row, nothing more can come in from
            // below. For example, with 20 rows and 12 pooled, that happens at m_currentIndex 8,
            // and from then on only the upper limit clamp applies.
            if (m_currentIndex + StackPool.PooledAmount >= m_numTotalFriends)
            {
                if (GridLayout.transform.localPosition.y > m_gridLayoutMaxPositionY)
                {
                    ScrollContainer.velocity = Vector2.zero;
                    m_vecGridLayoutPosition.y = Mathf.Lerp(GridLayout.transform.localPosition.y, m_gridLayoutMaxPositionY, 10);
                    GridLayout.transform.localPosition = m_vecGridLayoutPosition;
                }
            }
            else
            {
                _updatePoolObjects(false);
                // The threshold moves one row up, matching the row that was moved.
                m_gridLayoutPositionY += m_sizeObjectY + GridLayout.spacing.y;
            }
        }
        
    }

    /// <summary>
    /// Moves one pooled row to the other end and rebinds it. isTop true brings in entry
    /// m_currentIndex - 1 above the first row; false brings in the next entry below the last row.
    /// </summary>
    private void _updatePoolObjects(bool isTop)
    {
        if (isTop)
        {
            if (m_currentIndex - 1 >= 0
                && m_allLogicalFriends.Count > m_currentIndex)
            {
                m_currentIndex--;

                // The bottom row is reused: it is placed one row step above the current top row.
                var obj = m_allDisplayFriends[m_allDisplayFriends.Count - 1];

                obj.gameObject.transform.localPosition = new Vector3(m_allDisplayFriends[0].gameObject.transform.localPosition.x,
                    m_allDisplayFriends[0].gameObject.transform.localPosition.y + m_sizeObjectY + GridLayout.spacing.y);

                obj.Friend = m_allLogicalFriends[m_currentIndex];

                // Shifts every row one slot toward the end and then puts the moved row first. For
                // example, [A, B, C] with C moved becomes [C, A, B].
                var current = m_allDisplayFriends[0];
                for (var i = 1; i < m_allDisplayFriends.Count; i++)
                {
                    var temp = m_allDisplayFriends[i];
                    m_allDisplayFriends[i] = current;
                    current = temp;
                }

                // If the rebound entry is the null placeholder, the row switches to invite-all
                // mode and gets the invite-all click listener.
                if (m_currentIndex == m_inviteDisplayerIndex)
                {
                    // it's the invite btn
                    obj.IsInviteDisplayer = true;
                    obj.BtnInviteAll.onClick.AddListener(_onFbInviteAllFriends);
                }

                m_allDisplayFriends[0] = obj;
            }
        }
        else
        {
            // Requiring more entries than m_currentIndex + PooledAmount keeps the new index in
            // range. With 20 entries, a pool of 12 and m_currentIndex 5, it moves to 6 and binds
            // entry 17.
            if (m_allLogicalFriends.Count > m_currentIndex + StackPool.PooledAmount)
            {

                m_currentIndex++;

                // The top row is reused: it is taken out of the list and placed one row step below
                // the last row.
                var obj = m_allDisplayFriends[0];
                m_allDisplayFriends.RemoveAt(0);

                obj.gameObject.transform.SetParent(ScrollContainer.content, false);

                obj.gameObject.transform.localPosition = new Vector3(m_allDisplayFriends[m_allDisplayFriends.Count - 1].gameObject.transform.localPosition.x,
                    m_allDisplayFriends[m_allDisplayFriends.Count - 1].gameObject.transform.localPosition.y - (m_sizeObjectY + GridLayout.spacing.y));

                // After the increment the bottom slot holds entry m_currentIndex + PooledAmount -
                // 1.
                obj.Friend = m_allLogicalFriends[m_currentIndex + (StackPool.PooledAmount - 1)];

                if (m_currentIndex + (StackPool.PooledAmount - 1) == m_inviteDisplayerIndex)
                {
                    // it's the invite btn
                    obj.IsInviteDisplayer = true;
                    obj.BtnInviteAll.onClick.AddListener(_onFbInviteAllFriends);
                }

                m_allDisplayFriends.Add(obj);
            }
        }
    }

    /// <summary>
    /// Always records the logical entry, and records the key when needUpdate is set and the key is
    /// not null. If StackPool has nothing left it stops there, and that entry is shown only through
    /// recycling.
    /// </summary>
    private void _createFriendInviteDisplayer(UserDTO friend,bool needUpdate)
    {
        // create entry in friend list
        m_allLogicalFriends.Add(friend);
        if (needUpdate && friend.Key != null)
        {
            m_allFriendsKeyNeedUpdate.Add(friend.Key);
        }

        GameObject obj = StackPool.Pop();

        if (obj == null)
        {
            return;
        }

        obj.transform.SetParent(ScrollContainer.content, false);
        obj.transform.localScale = Vector3.one;

        var friendDisplayer = obj.GetComponent<FriendDisplayer>();
        if (friendDisplayer != null)
        {
            friendDisplayer.Friend = friend;
            // Invite and challenge clicks from the row are routed to this controller.
            friendDisplayer.SignalOnInviteFriend += _onFBInviteFriend;
            friendDisplayer.SignalOnChallengeFriend += _onPlayWithFriend;

            m_allDisplayFriends.Add(friendDisplayer);
        }

        obj.SetActive(true);
    }

    /// <summary>
    /// Adds the null placeholder entry and remembers its index, which later rebinding compares
    /// against to restore invite-all mode.
    /// </summary>
    private void _createBtnInviteFriend()
    {
        m_allLogicalFriends.Add(null);
        m_inviteDisplayerIndex = m_allLogicalFriends.Count - 1;

        GameObject obj = StackPool.Pop();

        if (obj == null)
        {
            return;
        }

        obj.transform.SetParent(ScrollContainer.content, false);
        obj.transform.localScale = Vector3.one;

        var friendDisplayer = obj.GetComponent<FriendDisplayer>();
        if (friendDisplayer != null)
        {
            m_allDisplayFriends.Add(friendDisplayer);
            friendDisplayer.IsInviteDisplayer = true;
            friendDisplayer.BtnInviteAll.onClick.AddListener(_onFbInviteAllFriends);
        }

        obj.SetActive(true);
    }

    /// <summary>
    /// Converts every invitable social user into a UserDTO and sends them all in one invite. It
    /// does nothing when there is no social user or no invitable list.
    /// </summary>
    private void _onFbInviteAllFriends()
    {
        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

        List<SocialUser> allInvitable = Main.instance.Social.User != null ? Main.instance.Social.User.InvitableFriends : null;
        if (allInvitable == null)
        {
            return;
        }

        int count = allInvitable.Count;
        List<UserDTO> invitableFriends = new List<UserDTO>();
        for (int i = 0; i < count; i++)
        {
            UserDTO userDto = new UserDTO();
            userDto.FromSocialUser(allInvitable[i], false);
            invitableFriends.Add(userDto);
        }

        Main.instance.Social.InviteFriends(invitableFriends, false, false);
    }

    private void _onFBInviteFriend(UserDTO friend)
    {
        // A null friend is ignored before any sound or invite happens.
        if (friend == null)
        {
            return;
        }

        SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

        // FB invite
        List<UserDTO> friends = new List<UserDTO>();
        friends.Add(friend);

        Main.instance.Social.InviteFriends(friends, false, true);
    }


    /// <summary>
    /// Stores a new key list holding only this friend on the CoursesChoose state, then changes to
    /// that scene.
    /// </summary>
    private void _onPlayWithFriend(UserDTO friend)
    {
        // play with friend
        StateCoursesChoose state = (StateCoursesChoose)ObvoVan.Gem.FSM.GetState("CoursesChoose");
        
        state.FriendsKeyChallenged = new List<string>();
        state.FriendsKeyChallenged.Add(friend.Key);

        ObvoVan.Gem.Scene.ChangeScene("CoursesChoose", false);
    }

    private void _friendsAreUpdated(bool hasBeenUpdated)
    {
        // Removing the handler first means each subscription made in Update is answered once.
        Main.instance.UserDB.SignalOnUserStatusesUpdated -= _friendsAreUpdated;
        
        // Only a reported change triggers a reload.
        if (hasBeenUpdated)
        {
            _reloadFriends();
        }
    }

    /// <summary>
    /// Rebuilds m_allLogicalFriends in the same order as InitFriendsList but creates no rows. Each
    /// pooled row i is rebound to entry m_currentIndex + i when that entry exists, and rows past
    /// the end keep their old binding. m_allFriendsKeyNeedUpdate is not rebuilt here; the add and
    /// remove handlers maintain it.
    /// </summary>
    private void _reloadFriends()
    {
        m_allLogicalFriends.Clear();
        var i = 0;
        // Sort list
        int max = Main.instance.Player.Friends.AllSocialFriendsInstalled.Count + Main.instance.Player.Friends.AllNonSocialFriends.Count;
        m_numTotalFriends = max;


        List<UserDTO> copyOfFriends = new List<UserDTO>();
        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllNonSocialFriends)
        {
            copyOfFriends.Add(userDTO);
        }

        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllSocialFriendsInstalled)
        {
            copyOfFriends.Add(userDTO);
        }

        copyOfFriends.Sort(_sortFriendsInstalled);

        for (i = 0; i < max; i++)
        {
            m_allLogicalFriends.Add(copyOfFriends[i]);
        }
        
        m_allLogicalFriends.Add(null);
        m_inviteDisplayerIndex = m_allLogicalFriends.Count - 1;
        m_numTotalFriends++;

        max = Main.instance.Player.Friends.AllSocialFriendsUnInstalled.Count;
        m_numTotalFriends += max;

        for (i = 0; i < max; i++)
        {
            m_allLogicalFriends.Add(Main.instance.Player.Friends.AllSocialFriendsUnInstalled[i]);
        }

        max = m_allDisplayFriends.Count;
        int count = m_allLogicalFriends.Count;
        for (i = 0; i < max; i++)
        {
            if (m_currentIndex + i < count)
            {
                m_allDisplayFriends[i].Friend = m_allLogicalFriends[m_currentIndex + i];
                if(m_currentIndex + i == m_inviteDisplayerIndex)
                {
                    // invite button
                    m_allDisplayFriends[i].IsInviteDisplayer = true;
                    // The listener is removed before it is added so rebinding does not stack click
                    // handlers.
                    m_allDisplayFriends[i].BtnInviteAll.onClick.RemoveListener(_onFbInviteAllFriends);
                    m_allDisplayFriends[i].BtnInviteAll.onClick.AddListener(_onFbInviteAllFriends);
                }
            }
        }

        // Scrolling and the upper limit are recomputed because the row count may have changed.
        ScrollContainer.enabled = M_NUM_MAX_DISPLAYED <= m_numTotalFriends;

        float final = GridLayout.padding.top + GridLayout.padding.bottom + m_numTotalFriends * (m_sizeObjectY + GridLayout.spacing.y);

        m_gridLayoutMaxPositionY = Mathf.Round(final - m_initialGridLayoutPositionY);
    
    }

    /// <summary>
    /// Orders by tiers: available for a match first, then connected, then social account users,
    /// then by nickname. Two friends in the same flagged tier are ordered by nickname without
    /// checking later tiers. For example, an available friend sorts before a friend who is
    /// connected but not available.
    /// </summary>
    private int _sortFriendsInstalled(UserDTO a, UserDTO b)
    {
        if (a.IsAvailabeForMatch || b.IsAvailabeForMatch)
        {
            if (a.IsAvailabeForMatch && !b.IsAvailabeForMatch)
            {
                return -1;
            }
            else if (!a.IsAvailabeForMatch && b.IsAvailabeForMatch)
            {
                return 1;
            }
            else
            {
                return _sortByNickname(a, b);
            }
        }
        if (a.IsConnected || b.IsConnected)
        {
            if (a.IsConnected && !b.IsConnected)
            {
                return -1;
            }
            else if (!a.IsConnected && b.IsConnected)
            {
                return 1;
            }
            else
            {
                return _sortByNickname(a, b);
            }

        }

        if (a.IsFacebookUser || b.IsFacebookUser)
        {
            if (a.IsFacebookUser && !b.IsFacebookUser)
            {
                return -1;
            }
            else if (!a.IsFacebookUser && b.IsFacebookUser)
            {
                return 1;
            }
            else
            {
                return _sortByNickname(a, b);
            }
        }
        
        return _sortByNickname(a, b);
    }

    private int _sortByNickname(UserDTO a, UserDTO b)
    {
        string original = a.NicknameSort;
        string compared = b.NicknameSort;
        // Culture-aware compare that ignores nonspacing marks, so accented and plain letters
        // compare equal.
        int res = string.Compare(original, compared, CultureInfo.CurrentCulture, CompareOptions.IgnoreNonSpace);
        if (res < 0)
        {
            return -1;
        }
        else if (res > 0)
        {
            return 1;
        }
        // Equal nicknames are broken by GolfUID, smaller first.
        return a.GolfUID < b.GolfUID ? -1 : 1 ;
    }

    private void _onAddFriend(UserDTO friend)
    {
        if (friend != null)
        {
            // The new friend's key joins the status refresh before the list is rebuilt.
            m_allFriendsKeyNeedUpdate.Add(friend.Key);

            _reloadFriends();
        }
    }

    private void _onRemoveFriend(string friendKey)
    {
        if (friendKey != null)
        {
            // List.Remove drops the first matching key and does nothing if the key is absent.
            m_allFriendsKeyNeedUpdate.Remove(friendKey);

            _reloadFriends();
        }
    }
}
