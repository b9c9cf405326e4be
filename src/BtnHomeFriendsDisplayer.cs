/*
 * Home button for friends that shows how many friends are connected and refreshes that count every
 * 10 seconds. For a Facebook user, Start builds the list of friend keys and the first count. It
 * does so at once if all friends are loaded, or otherwise when the friends-loaded signal fires.
 * After that, Update asks UserDB for fresh statuses, and _friendsAreUpdated recounts when they
 * arrive. If the player isn't a Facebook user, the count is never shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BtnHomeFriendsDisplayer : BtnHomeDisplayer {

    /// <summary>
    /// Seconds between status refresh requests.
    /// </summary>
    private static int M_DELAY_BETWEEN_UPDATE_FRIENDS = 10;

    public Text TxtNumFriends;
    public GameObject ContainerNumFriends;

    /// <summary>
    /// Stays false until _initFriendsCount runs, which keeps Update from polling.
    /// </summary>
    private bool m_displayNumFriends;
    private float m_currentTime;
    private List<string> m_allFriendsKeyNeedUpdate;

    public override void Start() {
        // count friends
        if (Main.HasInstance && Main.instance.Player != null) {
            if (Main.instance.Player.IsFacebookUser) {
                if(Main.instance.Social.IsAllFriendsLoaded) {
                    _initFriendsCount();
                } else {
                    // Counting waits until the friends finish loading; OnDestroy removes this
                    // handler.
                    Main.instance.Player.Friends.SignalOnLoadFriends += _initFriendsCount;
                }
            } else {
                m_displayNumFriends = false;
            }
        }

        base.Start();
    }

    public override void OnDestroy() {
        if (Main.HasInstance) {
            if (Main.instance.UserDB != null) {
                Main.instance.UserDB.SignalOnUserStatusesUpdated -= _friendsAreUpdated;
            }

            if (Main.instance.Player != null && Main.instance.Player.Friends != null) {
                Main.instance.Player.Friends.SignalOnLoadFriends -= _initFriendsCount;
            }
        }

        TxtNumFriends = null;
        ContainerNumFriends = null;
        m_allFriendsKeyNeedUpdate = null;
        base.OnDestroy();
    }

    public override void Update() {
        base.Update();

        if (!m_displayNumFriends) return;

        m_currentTime += Time.deltaTime;
        // The timer is reset to zero rather than reduced by 10, so any time past 10 s is dropped.
        if (m_currentTime >= M_DELAY_BETWEEN_UPDATE_FRIENDS) {
            if (m_allFriendsKeyNeedUpdate != null && m_allFriendsKeyNeedUpdate.Count > 0) {
                // The handler removes itself when it runs, which pairs it with this subscription.
                Main.instance.UserDB.SignalOnUserStatusesUpdated += _friendsAreUpdated;
                Main.instance.UserDB.UpdateUserStatuses(m_allFriendsKeyNeedUpdate);
            } else {
                // With no keys there is nothing to request. Calling with false only unsubscribes
                // and leaves the display as it is.
                _friendsAreUpdated(false);
            }

            m_currentTime = 0f;
        }
    }

    private void _friendsAreUpdated(bool hasBeenUpdated) {
        Main.instance.UserDB.SignalOnUserStatusesUpdated -= _friendsAreUpdated;

        // Counts connected users across both friend lists. For example, 2 connected non-social
        // friends and 1 connected installed social friend show "3"; a total of 0 hides the badge.
        if (hasBeenUpdated) {
            int numFriend = 0;
            foreach (UserDTO userDTO in Main.instance.Player.Friends.AllNonSocialFriends) {
                if (userDTO.IsConnected) {
                    numFriend++;
                }
            }

            foreach (UserDTO userDTO in Main.instance.Player.Friends.AllSocialFriendsInstalled) {
                if (userDTO.IsConnected) {
                    numFriend++;
                }
            }

            TxtNumFriends.text = numFriend + "";
            ContainerNumFriends.SetActive(numFriend > 0);
        }
    }

    private void _initFriendsCount() {
        // Keys from both lists are gathered for the later status requests. Null keys are skipped,
        // and duplicates are not removed.
        m_allFriendsKeyNeedUpdate = new List<string>();

        int numFriend = 0;
        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllNonSocialFriends) {
            if (userDTO.Key != null) {
                m_allFriendsKeyNeedUpdate.Add(userDTO.Key);
            }

            if (userDTO.IsConnected) {
                numFriend++;
            }
        }

        foreach (UserDTO userDTO in Main.instance.Player.Friends.AllSocialFriendsInstalled) {
            if (userDTO.Key != null) {
                m_allFriendsKeyNeedUpdate.Add(userDTO.Key);
            }

            if (userDTO.IsConnected) {
                numFriend++;
            }
        }

        TxtNumFriends.text = numFriend + "";
        ContainerNumFriends.SetActive(numFriend > 0);
        m_displayNumFriends = true;
    }
}
