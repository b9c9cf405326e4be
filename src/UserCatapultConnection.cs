/*
 * Sends user account requests (FB link checks and merges, user lookups, statuses, details,
 * invitation status and push registration) through Gem.Catapult. Each public method builds a
 * request and publishes it together with a private callback. Most callbacks validate the reply and
 * raise the matching event, passing empty, false or null values when the reply is invalid.
 * Invitation status and push registration replies write to the player or PlayerSave instead of
 * raising an event, and the details reply is only validated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserCatapultConnection
{
	public delegate void SignalOnCheckFBExistHandler(string facebookID, bool isExist);
	public delegate void SignalOnMergeFBHandler(FacebookDTO facebookDTO);
	public delegate void SignalOnGetUserHandler(UserDTO userDTO, PlayerStats stats);
	public delegate void SignalOnGetUserStatusesHandler(List<UserStatusDTO> statuses);
	public delegate void SignalOnUpdateFBDetailsHandler(bool success);


	public event SignalOnCheckFBExistHandler SignalOnCheckFBExist;
	public event SignalOnMergeFBHandler SignalOnMergeFB;
	public event SignalOnGetUserHandler SignalOnGetUser;
	public event SignalOnGetUserStatusesHandler SignalOnGetUserStatuses;
	public event SignalOnUpdateFBDetailsHandler SignalOnUpdateFBDetails;


	public UserCatapultConnection()
	{

	}


	/// <summary>
	/// Clearing the events drops every subscriber.
	/// </summary>
	public void Destroy()
	{
		SignalOnCheckFBExist = null;
		SignalOnMergeFB = null;

		SignalOnGetUser = null;
		SignalOnGetUserStatuses = null;
		
		SignalOnUpdateFBDetails = null;
	}


	public void CheckFBExist(string facebookID)
	{
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.CheckFBExist", facebookID, _onCheckFBExist);
	}


	public void MergeFBAccount(FacebookDTO facebookDTO)
	{
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.MergeFBAccount", facebookDTO, _onMergeFacebook);
	}
	

	/// <summary>
	/// Every parameter is optional; unset values are sent as they are, with golfUID as -1.
	/// </summary>
	public void GetUser(string key = null, string facebookID = null, long golfUID = -1, bool shouldIncludeStats = true)
	{
		GetUserDTO dto = new GetUserDTO();
		dto.Key = key;
		dto.FacebookID = facebookID;
		dto.GolfUID = golfUID;
		dto.ShouldIncludeStats = shouldIncludeStats;
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.GetUser", dto, _onGetUser);
	}
	
	
	// Careful with this - only call it when exactly necessary...
	public void GetUserStatuses(List<string> keys)
	{
		// A null or empty list is answered at once with an empty list and no server call, so
		// listeners are raised before this method returns.
		if (keys == null || keys.Count == 0)
		{
			if (SignalOnGetUserStatuses != null) SignalOnGetUserStatuses(new List<UserStatusDTO>());
			return;
		}
		
		GetUserStatusesDTO dto = new GetUserStatusesDTO();
		dto.AddKeys(keys);
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.GetUserStatuses", dto, _onGetUserStatuses);
	}
	
	
	public void UpdateInvitationStatus(InvitationUserStatus invitationStatus)
	{
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.UpdateInvitationStatus", (int) invitationStatus, _onUpdateInvitationStatus);
	}
	
	
	public void UpdateDetails(string country, string language)
	{
		UpdateDetailsDTO dto = new UpdateDetailsDTO();
		dto.Country = country;
		dto.Language = language;
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.UpdateDetails", dto, _onUpdateDetails);
	}
	
	
	public void UpdateFBDetails(string golfNickname, string imageURL)
	{
		UpdateFBDetailsDTO dto = new UpdateFBDetailsDTO();
		dto.GolfNickname = golfNickname;
		dto.ImageURL = imageURL;
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.user.UpdateFBDetails", dto, _onUpdateFBDetails);
	}


	public void RegisterForPush(string token, string platform, string deviceType)
	{
		ObvoVan.CMobileDeviceDTO dto = new ObvoVan.CMobileDeviceDTO();
		dto.Token = token;
		dto.Platform = platform;
		dto.Type = deviceType;
		ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.push.RegisterForPush", dto, _onRegisterForPush);
	}

	
	// 
	// Callbacks
	// 
	private void _onCheckFBExist(ObvoVan.CEventDTO dto)
	{
		// With no subscriber the reply is dropped unread.
		if (SignalOnCheckFBExist == null) return;
		
		// These defaults are what listeners receive when the reply is invalid.
		string facebookID = string.Empty;
		bool isExist = false;
		
		if (dto.Validate<FacebookDTO>(true, true))
		{
			FacebookDTO checkDTO = (FacebookDTO) dto.Attachment;
			facebookID = checkDTO.FacebookID;
			isExist = checkDTO.IsExist;
		}
		
		SignalOnCheckFBExist(facebookID, isExist);
	}
	
	
	private void _onMergeFacebook(ObvoVan.CEventDTO dto)
	{
		if (SignalOnMergeFB == null) return;
		
		// A null argument tells listeners that the merge reply was invalid.
		FacebookDTO facebookDTO = dto.Validate<FacebookDTO>(true, true) ? (FacebookDTO) dto.Attachment : null;
		SignalOnMergeFB(facebookDTO);
	}
	
	
	private void _onGetUser(ObvoVan.CEventDTO dto)
	{
		if (SignalOnGetUser == null) return;
		
		UserDTO userDTO = null;
		PlayerStats stats = null;
		if (dto.Validate<GetUserRetDTO>(true, true))
		{
			GetUserRetDTO retDTO = (GetUserRetDTO) dto.Attachment;
			userDTO = retDTO.UserDTO;
			stats = retDTO.PlayerStats;
			// The attachment is cleared only after its user and stats have been taken out.
			dto.Attachment = null;
		}
		
		SignalOnGetUser(userDTO, stats);
	}
	
	
	private void _onGetUserStatuses(ObvoVan.CEventDTO dto)
	{
		if (SignalOnGetUserStatuses == null) return;
		
		GetUserStatusesRetDTO retDTO = dto.Validate<GetUserStatusesRetDTO>(true, true) ? (GetUserStatusesRetDTO) dto.Attachment : null;
		// An invalid reply becomes an empty list, so listeners are never passed null here.
		List<UserStatusDTO> statuses = (retDTO != null) ? retDTO.Statuses : new List<UserStatusDTO>() ;
		dto.Attachment = null;
		
		SignalOnGetUserStatuses(statuses);
	}
	
	
	private void _onUpdateInvitationStatus(ObvoVan.CEventDTO dto)
	{
		// The player's invitation status changes only when the reply is valid and a player exists;
		// the attachment is cleared in every case.
		if (dto.Validate<InvitationStatusDTO>(true, true))
		{
			if (Main.HasInstance && Main.instance.Player != null)
			{
				InvitationStatusDTO invitationDTO = (InvitationStatusDTO) dto.Attachment;
				Main.instance.Player.InvitationStatus = invitationDTO.InvitationStatus;
			}
		}
		
		dto.Attachment = null;
	}
	
	
	/// <summary>
	/// The reply is validated, but its result is unused.
	/// </summary>
	private void _onUpdateDetails(ObvoVan.CEventDTO dto)
	{
		// Nothing, really...
		dto.Validate<bool>(true, true);
	}
	
	
	private void _onUpdateFBDetails(ObvoVan.CEventDTO dto)
	{
		bool success = false;
		if (dto.Validate<bool>(true, true))
			success = (bool) dto.Attachment;

		// success stays false when the reply is invalid, so listeners cannot tell an invalid reply
		// from a refusal.
		if (SignalOnUpdateFBDetails != null)
			SignalOnUpdateFBDetails(success);
	}
	
	
	private void _onRegisterForPush(ObvoVan.CEventDTO dto)
	{
		bool success = false;
		if (dto.Validate<bool>(true, true))
			success = (bool) dto.Attachment;
			
		// An invalid reply counts as a failure, just like a false one.
		if (!success)
		{
			Debug.LogError("[UserCatapultConnection] We couldn't register for remote push notifications");
			
			// That will prevent the user profile from refreshing too many times, or even looping, as this won't work
			PlayerSave playerSave = PlayerSave.Get();
			playerSave.HasAskedForRemoteNotifications = false;
			playerSave.Save();
		}
	}
}
