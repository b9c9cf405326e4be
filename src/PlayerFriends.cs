using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Represents the friends of the player - which is a combination of the Catapult friends (friends the user saved to the db) and the Social Media network
public class PlayerFriends
{
    public SignalOnAddFriendHandler SignalOnAddFriend;
    public SignalOnLoadFriendsHandler SignalOnLoadFriends;
    public SignalOnRemoveFriendHandler SignalOnRemoveFriend;

    // Similar to the QUICK_STORE_TIME in the My Pro shot server, we don't want to spam the server so we only make this request
    // if the time between the last time is greater or equal to this constant (currently 5 minutes)
    private const double M_MIN_GET_SERVER_FRIENDS_TIME_MS = 5 * 60 * 1000;

    private FriendCatapultConnection m_catapult;
    private UserDB m_userDB;

    // All the friends, in order of how they should be displayed in the Challenge Friends screen (and/or otherwise)
    private List<UserDTO> m_friendsSorted;

    private List<UserDTO> m_serverFriends;              // The server friends ("Server Friends" property) when we last received an updated list
    
    private bool m_needSortFriends;

    private bool m_isAddingSocialFriendsOnServer;   // If we're adding the list of social friends to the server, this is true

    // Set to true once (and forever) when we check the Social.User for friends to add them locally
    private bool m_hasAddedSocialFriendsLocally;

    // We limit the send-to-server of social friends on the catapult server to m_syncLimit ids at once
    // - extra ids are kept here and we retry after each time we send a packet
    private List<string> m_remainingSocialIDs;

    // Loading statuses
    private FriendLoadingStatus m_socialLoadStatus;
    private FriendLoadingStatus m_serverLoadStatus;

    // The social ID of the user we loaded friends for - we check this because we might have multiple users in the same session
    // (once token logging is added), which can cause issues if we don't check it matches
    private string m_socialUserID;
    /// <summary>
    /// The most social IDs sent in one AddSocialFriends request.
    /// </summary>
    private int m_syncLimit = 10;
    private DateTime m_lastGetServerFriendsTS = DateTime.MinValue;

    public FriendLoadingStatus LoadStatus
    {
        // A change of social user marks social friends as not loaded, which lets LoadFriends start
        // again.
        get
        {
            // If logged out/socialUser changes, but we still have a status of loaded/loading - reset it so we can reload friends
            if(Main.instance.Social.UserID != m_socialUserID)
            {
                m_socialLoadStatus = FriendLoadingStatus.NOT_LOADED;
            }

            // From the above if, it's safe to assume the user IDs match and we should return the load status
            if (m_socialLoadStatus == m_serverLoadStatus && (m_socialLoadStatus == FriendLoadingStatus.LOADED || m_socialLoadStatus == FriendLoadingStatus.LOADING))
            {
                return m_socialLoadStatus;
            }

            return FriendLoadingStatus.NOT_LOADED;
        }
    }

    public bool HasFriends
    {
        get { return m_friendsSorted != null && m_friendsSorted.Count > 0; }
    }

    // Returns a list of social friends (on any social network) that are installed with our app
    public List<UserDTO> AllSocialFriendsInstalled
    {
        get 
        {
            List<UserDTO> socialFriends = new List<UserDTO>();
            // Throws after Destroy(), because m_friendsSorted is then null.
            foreach (UserDTO f in m_friendsSorted)
            {
                if(f.IsFacebookUser && f.IsSocialFriend && f.HasInstalledApp)
                    socialFriends.Add(f);
            }

            return socialFriends;
        }
    }

    public int NumAllSocialFriendsInstalled
    {
        get
        {
            int num = 0;
            foreach (UserDTO f in m_friendsSorted)
            {
                if (f.IsFacebookUser && f.IsSocialFriend && f.HasInstalledApp)
                    num++;
            }

            return num;
        }
    }

    // Returns a list of social friends (on any social network) that are NOT installed with our app
    public List<UserDTO> AllSocialFriendsUnInstalled
    {
        get
        {
            List<UserDTO> socialFriends = new List<UserDTO>();
            foreach (UserDTO f in m_friendsSorted)
            {
                if (f.IsFacebookUser && f.IsSocialFriend && !f.HasInstalledApp)
                    socialFriends.Add(f);
            }

            return socialFriends;
        }
    }

    public int NumAllSocialFriendsUnInstalled
    {
        get
        {
            int num = 0;
            foreach (UserDTO f in m_friendsSorted)
            {
                if (f.IsFacebookUser && f.IsSocialFriend && !f.HasInstalledApp)
                    num++;
            }

            return num;
        }
    }

    // Returns a list of all non-social friends
    public List<UserDTO> AllNonSocialFriends
    {
        get
        {
            List<UserDTO> friends = new List<UserDTO>();
            foreach (UserDTO f in m_friendsSorted)
            {
                if (!f.IsFacebookUser || !f.IsSocialFriend)
                    friends.Add(f);
            }

            return friends;
        }
    }

    public int NumAllNonSocialFriends
    {
        get
        {
            int num = 0;
            foreach (UserDTO f in m_friendsSorted)
            {
                if (!f.IsFacebookUser || !f.IsSocialFriend)
                    num++;
            }

            return num;
        }
    }

    public PlayerFriends()
    {
        m_friendsSorted = new List<UserDTO>();

        m_userDB = Main.instance.UserDB;

        m_catapult = Main.instance.CatapultFriend;
        // These handlers stay subscribed until Destroy() is called.
        m_catapult.SignalOnGetFriends += _onGetServerFriends;
        m_catapult.SignalOnAddFriend += _onAddFriend;
        m_catapult.SignalOnAddSocialFriends += _onAddSocialFriendsOnServer;
        m_catapult.SignalOnRemoveFriend += _onRemoveFriend;
    }

    public void Destroy()
    {
        if(m_friendsSorted != null)
        {
            m_friendsSorted.Clear();
        }

        if (m_catapult != null)
        {
            m_catapult.SignalOnGetFriends -= _onGetServerFriends;
            m_catapult.SignalOnAddFriend -= _onAddFriend;
            m_catapult.SignalOnAddSocialFriends -= _onAddSocialFriendsOnServer;
            m_catapult.SignalOnRemoveFriend -= _onRemoveFriend;
        }

        if (Main.HasInstance && Main.instance.Social != null)
        {
            Main.instance.Social.SignalOnFriendsLoaded -= _onSocialFriendsLoaded;
        }

        // Clear signals to avoid dangling references
        SignalOnAddFriend = null;
        SignalOnLoadFriends = null;
        SignalOnRemoveFriend = null;
        m_catapult = null;
        m_friendsSorted = null;
        m_userDB = null;
        m_remainingSocialIDs = null;
    }

    public bool IsSocialFriend(string friendKey = null, string facebookID = null, long golfUID = -1)
    {
        UserDTO friend = m_userDB.GetUser(friendKey, facebookID, golfUID);
        return friend != null && friend.IsFacebookUser && friend.IsSocialFriend;
    }

    public bool CanAddOrRemoveAsFriend(string playerKey)
    {
        // If we can't add/remove friends through the server if we're already a social friend (they're always added by default)
        return !IsSocialFriend(playerKey);
    }

    // Returns true if the user currently has a friend we know about - only use some paramters when using this - if using client keys all should be null apart from key (will only use key)
    public bool HasFriend(string key = null, long golfUID = -1, string facebookID = null)
    {
        // At least one identifier must be given, and any one of them matching is enough.
        if(key == null && golfUID == -1 && facebookID == null)
        {
            Debug.LogError("[PlayerFriends] Can't check if the player has a friend, as none of the parameters passed are good");
            return false;
        }

        foreach (UserDTO f in m_friendsSorted)
        {
            if ((key != null && f.Key == key) || (golfUID != -1 && f.GolfUID == golfUID) || (facebookID != null && f.FacebookID == facebookID))
            {
                return true;
            }
        }

        return false;
    }

    // Adds a friend with a given client ID (aka key)
    public void AddFriend(string friendKey)
    {
        if(friendKey == null)
        {
            Debug.LogError("[PlayerFriends] Can't add a friend, as the key passed is null");
            if (SignalOnAddFriend != null) SignalOnAddFriend(null);
            return;
        }

        // Check if this is a Social friend - if so we're automatically friends
        // (currently we do it in-app and have to assume that it's valid)
        if (!CanAddOrRemoveAsFriend(friendKey))
        {
            // Invoke the signal with a copy of the local Facebook + other Social User - letting the front-end know we've added it locally right away
            // - this isn't reliable if someone changes their name/photo (as social friends are always added, even if they were talking followers before)
            // - but rare enough a case that it's not that big an issue
            UserDTO friend = m_userDB.GetUser(friendKey);
            Debug.LogError("[PlayerFriends] Can't add " + friend + " as a friend, as we're social friends (added by default)");
            // The listener is still told with the local copy, which may be null if the user isn't
            // in the db.
            if (SignalOnAddFriend != null) SignalOnAddFriend(friend);
            return;
        }

        m_catapult.AddFriend(friendKey);
    }

    // Removes a friend from the players list of friends - only works if they aren't a social friend, otherwise we invoke the Signal() with the key, to let the front-end know we can't remove them
    // - front-end should have checked this already so would have also not tried to remove the user, so this is just for completetion
    public void RemoveFriend(string friendKey)
    {
        if (friendKey == null)
        {
            Debug.LogError("[PlayerFriends] Can't remove a friend, as the key passed is null");
            if (SignalOnRemoveFriend != null) SignalOnRemoveFriend(null);
            return;
        }

        if (!CanAddOrRemoveAsFriend(friendKey))
        {
            Debug.LogError("[PlayerFriends] Can't remove " + m_userDB.GetUser(friendKey) + " as a friend, as we're social friends");
            if (SignalOnRemoveFriend != null) SignalOnRemoveFriend(friendKey);
            return;
        }

        m_catapult.RemoveFriend(friendKey);
    }

    public void UpdateVictoriesAgainst(string playerKey)
    {
        UserDTO user = m_userDB.GetUser(playerKey);
        if(user != null)
        {
            user.NumVictoriesAgainst++;
        }
    }

    public void UpdateDefeatsAgainst(string playerKey)
    {
        UserDTO user = m_userDB.GetUser(playerKey);
        if(user != null)
        {
            user.NumDefeatsAgainst++;
        }
    }

    public void LoadFriends()
    {
        // LoadStatus is read first because it also clears the social status when the user has
        // changed.
        if (LoadStatus == FriendLoadingStatus.LOADING) return;

        m_socialUserID = Main.instance.Social.UserID;
        m_socialLoadStatus = FriendLoadingStatus.NOT_LOADED;
        m_serverLoadStatus = FriendLoadingStatus.NOT_LOADED;
        m_isAddingSocialFriendsOnServer = false;

        // If the Social User is still loading friends - listen to the status
        // Otherwise, add them right now
        if (Main.instance.Social.User != null && !Main.instance.Social.IsAllFriendsLoaded)
        {
            // Unsubscribed inside _onSocialFriendsLoaded, so each load listens once.
            Main.instance.Social.SignalOnFriendsLoaded += _onSocialFriendsLoaded;
            Main.instance.Social.LoadFriends();
        }
        else
        {
            // Called synchronously, and the social user ID was stored just before, so the user
            // check inside passes.
            _onSocialFriendsLoaded(true);
        }

        // A DateTime.MinValue timestamp always passes, so the first load always asks the server.
        if ((DateTime.Now - m_lastGetServerFriendsTS).TotalMilliseconds >= M_MIN_GET_SERVER_FRIENDS_TIME_MS)
        {
            m_lastGetServerFriendsTS = DateTime.Now;
            // Get the latest friends from the server
            m_catapult.GetFriends();
        }
        else
        {
            // There's been too short a period since we last received the server friends list (300s) by default, so don't spam the server and reuse the last known friends
            _onGetServerFriends(null);
        }
    }

    #region Handle Load +ve/-ve Results

    // Called when the Social User finished loading friends (in the SDK)
    private void _onSocialFriendsLoaded(bool success)
    {
        // Drops results for a user other than the one the load started for, leaving the
        // subscription in place.
        if (Main.instance.Social.UserID != m_socialUserID)
        {
            return;
        }

        // Unsubscribe from the event
        Main.instance.Social.SignalOnFriendsLoaded -= _onSocialFriendsLoaded;

        // Add the social friends - one for the MemberUser - and one for any invitable friends we haven't invited
        _addSocialFriendsLocally();

        // Add any of the social friends to the server
        m_isAddingSocialFriendsOnServer = _addSocialFriendsOnServer();

        m_socialLoadStatus = FriendLoadingStatus.LOADED;
        _checkIfFinishedLoadingFriends();
    }

    private void _onGetServerFriends(List<UserDTO> friends)
    {
        // Update the local db
        if (friends != null && friends.Count > 0)
        {
            m_serverFriends = _addOrUpdateFriends(friends);
        }

        m_serverLoadStatus = FriendLoadingStatus.LOADED;
        _checkIfFinishedLoadingFriends();
    }

    private void _checkIfFinishedLoadingFriends()
    {
        // Make sure we've loaded both the server and social friends before checking for any social friends that need to be added
        if (m_socialLoadStatus != FriendLoadingStatus.LOADED || m_serverLoadStatus != FriendLoadingStatus.LOADED)
        {
            return;
        }

        // This is done after we've loaded the serverFriends & finished loading the social ones
        if(!m_isAddingSocialFriendsOnServer)
        {
            List<SocialUser> socialFriends = Main.instance.Social.User != null ? Main.instance.Social.User.Friends : null;
            List<SocialUser> socialFriendsToAdd = new List<SocialUser>();
            
            // If we don't have any social friends, there's no point in checking
            if(socialFriends != null)
            {
                // If we don't have any server friends, we know all the Social ones need adding
                if(m_serverFriends != null)
                {
                    // Check for any friends missing - there shouldn't really ever be any, but could happen if a social friend is added (etc.)
                    foreach (SocialUser socialFriend in socialFriends)
                    {
                        bool needAdd = true;
                        foreach (UserDTO serverFriend in m_serverFriends)
                        {
                            // Straight clientID/FacebookID check to see if we already have the user as a server friend
                            if (serverFriend.FacebookID == socialFriend.ID)
                            {
                                needAdd = false;
                                break;
                            }
                        }

                        if (needAdd)
                        {
                            socialFriendsToAdd.Add(socialFriend);
                        }
                    }
                }
                else
                {
                    // The same list is passed on, so _addSocialFriendsOnServer receives the social
                    // user's own Friends list.
                    socialFriendsToAdd = socialFriends;
                }

                if (socialFriendsToAdd.Count > 0)
                {
                    Debug.Log("[PlayerFriends] We have " + socialFriendsToAdd.Count + " social friend(s) that aren't in our server friends, adding them");
                    _addSocialFriendsOnServer(socialFriendsToAdd);
                }
            }
        }

        if (SignalOnLoadFriends != null)
        {
            SignalOnLoadFriends();
        }
    }

    // If the Social User has friends (MemberUser + InvitableUsers) that we haven't added to our friends list locally, add them
    private void _addSocialFriendsLocally()
    {
        if (Main.instance.Social.User == null || !Main.instance.Social.User.HasFriends || m_hasAddedSocialFriendsLocally)
            return;
            
        // Set before adding, so the local add happens at most once for the lifetime of this
        // object, even if the social user changes.
        m_hasAddedSocialFriendsLocally = true;

        // Add the social friends and any invitable friends, then sort the list - this sets the UserDTO.IsFacebookUser to true
        _addSocialFriends(Main.instance.Social.User.Friends);
        _addSocialFriends(Main.instance.Social.User.InvitableFriends);
        m_friendsSorted.Sort(_sortByNickname);
    }

    private void _addSocialFriends(List<SocialUser> friends)
    {
        if (friends == null)
        {
            return;
        }

        // If the friends have socialUser.HasInstalledApp - they'll be the InvitedFriends (SDK users), not ones we need to add through clientcatapult (which makes sure not to resolve
        // any friends we've invited before in the FriendResolveHandler GetInitRequest() method)
        bool hasInstalledApp = false;

        // Add the social friends (as IsSocialFriend will force in-work friends to be added to the friend_cache and friends_own tables
        foreach (SocialUser socialUser in friends)
        {
            UserDTO socialFriend = new UserDTO();
            socialFriend.FromSocialUser(socialUser, hasInstalledApp);
            _addOrUpdateFriend(socialFriend);
        }
    }

    // Adds any social friends that haven't already been added to the Catapult server - only works if we have friends saved (otherwise it'll be null/has count of 0)
    // - returns true if we found social friends and are deffering to Catapult to finish loading
    private bool _addSocialFriendsOnServer(List<SocialUser> friendsToAdd = null)
    {
        // Early out if we don't have social ids to send - we don't need to if it's empty (when we don't have any friends etc)
        if (friendsToAdd == null && (Main.instance.Social.User == null || !Main.instance.Social.User.HasFriends || Main.instance.Player.HasSentSocialFriendsToServer))
        {
            return false;
        }

        // Discards any unsent batch from an earlier call.
        m_remainingSocialIDs = null;

        List<string> socialIDs = new List<string>();
        List<SocialUser> friends = friendsToAdd != null ? friendsToAdd : Main.instance.Social.User.Friends;

        if (friends != null)
        {
            // We only add the friends - not the invitable ones, as these are by default not registered for this game (which add/remove he server is)
            foreach (SocialUser user in friends)
            {
                socialIDs.Add(user.ID);
            }
        }

        // Check if we have any social ids to send - don't count as added until we do have them, otherwise they won't be sent ever (if this is called before Social.User is actually defined, as on some platforms it's after a login succesful returns)
        if (socialIDs.Count == 0)
        {
            return false;
        }

        // Set only once there are IDs to send, so an early call before the social user exists
        // doesn't block a later sync.
        Main.instance.Player.HasSentSocialFriendsToServer = true;

        // If we have more IDs than we're allowed to send, break off the rest (remainingIDs) and send up to the limit
        // (when the catapult server send their success packet, we'll retry with the remaining ids)
        if (socialIDs.Count > m_syncLimit)
        {
            int remainingCount = socialIDs.Count - m_syncLimit;
            m_remainingSocialIDs = socialIDs.GetRange(m_syncLimit, remainingCount);
            socialIDs.RemoveRange(m_syncLimit, remainingCount);
        }

        m_catapult.AddSocialFriends(socialIDs);

        return true;
    }

    // Gets and handles the result of _addSocialFriendsOnServer() - used to check if the server needs more ids to to be sent (above limit for a packet)
    private void _onAddSocialFriendsOnServer(List<UserDTO> friends)
    {
        // Update the local db
        if (friends != null && friends.Count > 0)
        {
            _addOrUpdateFriends(friends);
        }

        // Check if we have remaining IDs to send
        if (m_remainingSocialIDs != null)
        {
            int numRemaining = m_remainingSocialIDs.Count;

            // If there's less than the limit left, send all of them and remove all the values
            if (numRemaining <= m_syncLimit)
            {
                m_catapult.AddSocialFriends(m_remainingSocialIDs);
                m_remainingSocialIDs = null;
            }
                // Otherwise take the right number off from the end of the list and continue to use up the value
            else
            {
                // Take the last m_syncLimit ids off the end of the remaining list
                List<string> nextIDs = m_remainingSocialIDs.GetRange(numRemaining - m_syncLimit, m_syncLimit);
                m_remainingSocialIDs.RemoveRange(numRemaining - m_syncLimit, m_syncLimit);

                m_catapult.AddSocialFriends(nextIDs);
            }
        }
    }

    private void _onAddFriend(UserDTO friend)
    {
        // If we have a null friend, it can't be added
        if (friend == null)
        {
            if (SignalOnAddFriend != null) SignalOnAddFriend(null);
            return;
        }

        UserDTO localFriend = _addOrUpdateFriend(friend);
        
        // Sort the friends if a sort is needed (if the friend wasn't already in the list, or their nickname doesn't match any existing friend)
        if (m_needSortFriends)
        {
            m_friendsSorted.Sort(_sortByNickname);

            // Reset so we wait for _onAddOrUpdateFriend to set it to true
            m_needSortFriends = false;
        }

        if(Main.HasInstance && Main.instance.Tracking != null)
        {
            Main.instance.Tracking.TrackAddFriend();
        }

        if (SignalOnAddFriend != null) SignalOnAddFriend(localFriend);
    }

    private void _onRemoveFriend(string friendKey)
    {
        // We don't have a friend to remove
        if (friendKey == null)
        {
            if (SignalOnRemoveFriend != null) SignalOnRemoveFriend(null);
            return;
        }

        // Remove removes - doesn't update the list, and we know the list is already sorted alphabetically otherwise this wouldn't have been called
        for(int i = m_friendsSorted.Count - 1; i >= 0; i--)
        {
            if(m_friendsSorted[i].Key == friendKey)
            {
                m_friendsSorted.RemoveAt(i);
                break;
            }
        }

        if (SignalOnRemoveFriend != null) SignalOnRemoveFriend(friendKey);
    }

    #endregion

    private UserDTO _addOrUpdateFriend(UserDTO friend)
    {
        // Get the original friend if there is one
        UserDTO originalFriend = m_userDB.GetUser(friend.Key, friend.FacebookID);
        string originalNickname = originalFriend != null ? PlayerNicknameUtil.GetNicknameForDisplay(originalFriend) : null;

        UserDTO localFriend = m_userDB.AddOrUpdateUser(friend);

        // If we didn't already have the user, add them to the list of friends
        if (!m_friendsSorted.Contains(localFriend))
        {
            // The db is assumed to return the same instance for the same user, so Contains works
            // by reference.
            m_friendsSorted.Add(localFriend);
            m_needSortFriends = true;
        }
        // Otherwise update the current friends object with the new updated user - as we may have changed the nickname - if the nickname is different we need a sort
        else
        {
            string setNickname = PlayerNicknameUtil.GetNicknameForDisplay(localFriend);
            // Only sets the flag, so a sort needed earlier in the batch is kept.
            m_needSortFriends = m_needSortFriends || setNickname != originalNickname;
        }

        // If the local previous user local copy isn't the same as the one we saved, remove it
        if (friend != null && friend != localFriend)
        {
            // The incoming object is destroyed when the db keeps a different instance; callers
            // must not use it afterwards.
            friend.Destroy();
        }

        return localFriend;
    }

    /// <summary>
    /// Returns the db instances of the given users in input order; empty or null input gives an
    /// empty list.
    /// </summary>
    private List<UserDTO> _addOrUpdateFriends(List<UserDTO> friends)
    {
        List<UserDTO> locals = new List<UserDTO>();
        if (friends == null || friends.Count == 0)
        {
            return locals;
        }

        foreach (UserDTO user in friends)
        {
            locals.Add(_addOrUpdateFriend(user));
        }

        if (m_needSortFriends)
        {
            m_friendsSorted.Sort(_sortByNickname);
            m_needSortFriends = false;
        }

        return locals;
    }

    // Returns the sort order (>0 for b before a, <0 a before b)
    // - compares the friends "NicknameSort"
    // - if values match, the lower GolfUID is sorted to the front (golf UIDs should never equal, so it always resolves in a < or > comparison)
    private int _sortByNickname(UserDTO a, UserDTO b)
    {
        string nicknameA = a.NicknameSort;
        string nicknameB = b.NicknameSort;

        // Compare the culture info strings - the client and server can use different cultures and won't match otherwise
        int res = String.Compare(nicknameA, nicknameB, CultureInfo.CurrentCulture, CompareOptions.IgnoreNonSpace);
        if (res < 0)
        {
            return -1;
        }

        if (res > 0)
        {
            return 1;
        }

        // If we have an identical name, so fall back on golfUID - smallest is sorted to the start
        return a.GolfUID < b.GolfUID ? -1 : 1;
    }

    public delegate void SignalOnAddFriendHandler(UserDTO friend);
    public delegate void SignalOnLoadFriendsHandler();
    public delegate void SignalOnRemoveFriendHandler(string friendKey);
}
