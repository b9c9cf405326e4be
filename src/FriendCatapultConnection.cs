/*
 * Sends friend-list requests through the shared Gem.Catapult client and turns the replies into
 * typed events. GetFriends, AddSocialFriends and RemoveFriend pass a reply callback to Publish.
 * AddFriend passes none; SignalOnAddFriend is raised only from the handler the constructor
 * registers under the same AddFriend event name. Each handler returns early when nobody listens
 * and hands null to subscribers when validation fails, and Destroy clears the events and removes
 * that registration.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

public class FriendCatapultConnection
{
    //-------------------------------------
    // DELEGATES
    //-------------------------------------
    public delegate void SignalOnGetFriendsHandler( List<UserDTO> friends );
    public event SignalOnGetFriendsHandler SignalOnGetFriends;
    
    public delegate void SignalOnAddSocialFriendsHandler( List<UserDTO> friends );
    public event SignalOnAddSocialFriendsHandler SignalOnAddSocialFriends;

    public delegate void SignalOnAddFriendHandler( UserDTO friend );
    public event SignalOnAddFriendHandler SignalOnAddFriend;

    public delegate void SignalOnRemoveFriendHandler( string friendKey );
    public event SignalOnRemoveFriendHandler SignalOnRemoveFriend;


    //-------------------------------------
    // CONSTRUCTOR
    //-------------------------------------
    public FriendCatapultConnection()
    {
        // Registered with false as the last argument; the registration lasts until Destroy removes
        // it by name.
        Gem.Catapult.AddCallback( "com.obvovan.microgolfmulti.server.event.user.AddFriend", _onAddFriend, false );
    } 


    //-------------------------------------
    // PUBLIC METHODS
    //-------------------------------------
    public void Destroy()
    {
        SignalOnAddFriend = null;
        SignalOnGetFriends = null;
        SignalOnAddSocialFriends = null;
        SignalOnRemoveFriend = null;

        // The events are cleared even when Gem is gone; only the callback removal depends on it.
        if( Gem.HasInstance && Gem.Catapult!=null )
        {
            Gem.Catapult.RemoveCallback( "com.obvovan.microgolfmulti.server.event.user.AddFriend" );
        }   
    }

    public void GetFriends()
    {
        Gem.Catapult.Publish( "com.obvovan.microgolfmulti.server.event.user.GetFriends", null, _onGetFriends );
    }

    public void AddSocialFriends( List<string> socialIDs = null )
    {
        AddSocialFriendsDTO dto = new AddSocialFriendsDTO();
        // socialIDs defaults to null and is handed to the DTO unchanged.
        dto.AddSocialIDs( socialIDs );
        
        Gem.Catapult.Publish( "com.obvovan.microgolfmulti.server.event.user.AddSocialFriends", dto, _onAddSocialFriends );
    }

    public void AddFriend( string playerKey )
    {
        // A null key publishes nothing and raises no event.
        if ( playerKey != null )
        {
            Gem.Catapult.Publish( "com.obvovan.microgolfmulti.server.event.user.AddFriend", playerKey, null );
        }
    }

    public void RemoveFriend(string playerKey)
    {
        if ( playerKey != null )
        {
            Gem.Catapult.Publish( "com.obvovan.microgolfmulti.server.event.user.RemoveFriend", playerKey, _onRemoveFriend );
        }
    }


    //-------------------------------------
    // PRIVATE METHODS
    //-------------------------------------
    private void _onGetFriends( CEventDTO dto )
    {
        // With no subscriber, the reply is dropped before it is validated.
        if ( SignalOnGetFriends == null) { return; }

        // The attachment is cast to a list only after Validate succeeds; otherwise subscribers get
        // null instead of a failed cast.
        List<UserDTO> friends = dto.Validate<UserDTO>(true, true) ? (List<UserDTO>)dto.Attachment : null;
        SignalOnGetFriends(friends);
    }

    private void _onAddSocialFriends( CEventDTO dto )
    {
        if ( SignalOnAddSocialFriends == null) { return; }

        List<UserDTO> friends = dto.Validate<UserDTO>(true, true) ? (List<UserDTO>)dto.Attachment : null;
        SignalOnAddSocialFriends(friends);
    }

    private void _onAddFriend( CEventDTO dto )
    {
        if ( SignalOnAddFriend == null) { return; }

        UserDTO friend = dto.Validate<UserDTO>(true, true) ? (UserDTO)dto.Attachment : null;
        if ( friend != null )
        {
            // Once extracted, the user is detached from the event dto, so the dto no longer refers
            // to it.
            dto.Attachment = null;
        }

        SignalOnAddFriend(friend);
    }

    private void _onRemoveFriend( CEventDTO dto )
    {
        if ( SignalOnRemoveFriend == null) { return; }
        
        // Same pattern with a string payload: the removed friend's key, or null when validation
        // fails.
        string friendKey = dto.Validate<string>(true, true) ? (string)dto.Attachment : null;
        SignalOnRemoveFriend(friendKey);
    }
}
