/*
 * Wraps the shared Gem.Catapult client. Connect attaches _onCatapultConnect and starts the
 * connection. That handler either raises SignalCantConnect, or raises SignalOnPlayer and attaches
 * the disconnect, maintenance, error and socket-exception listeners, which forward to the matching
 * public events. _removeCatapultSignals detaches every listener; it runs before each Connect,
 * after a disconnect and in Destroy, so handlers do not pile up across reconnects. m_isConnecting
 * covers the span from Connect until the connect response or a disconnect, and the constructor
 * registers the class-name mapping and the error parser.
 */
using System;
using UnityEngine;
using ObvoVan;


public class CatapultConnection
{
	//-------------------------------------
	// PROPERTIES
	//-------------------------------------
	public string SessionToken { 
		// Read through to Gem.Catapult on every access; nothing is cached in this object.
		get { return Gem.Catapult.SessionToken; }
	}
	
	/// <summary>
	/// Reset to false at the start of every Connect and set true by a maintenance notification; it
	/// stays true across a disconnect until the next Connect.
	/// </summary>
	public bool IsMaintenanceScheduled { get; private set; }

    /// <summary>
    /// Set in Connect and cleared in both the connect callback and the disconnect handler; together
    /// with Gem.Catapult.IsConnecting it turns a second Connect during a pending attempt into a
    /// logged no-op.
    /// </summary>
    private bool m_isConnecting = false;

    //-------------------------------------
    // CONSTRUCTOR / DESTRUCTOR
    //-------------------------------------
    public CatapultConnection()
    {
        // Register the classes used in catapult to have the same names in the client and server side
        _registerClasses();
        // A static assignment, so each new instance replaces the parser with a fresh ErrorTypes.
        CError.CustomErrorParser = new ErrorTypes();
    }

    /// <summary>
    /// Tears down in this order: detach the listeners, disconnect with FROM_CLIENT if connected,
    /// then drop every subscriber of this object's events. Because the listeners go first,
    /// _onCatapultDisconnect does not run for this disconnect, so the local DB is not cleared and
    /// SignalOnDisconnect is not raised here.
    /// </summary>
    public void Destroy()
	{
		// When Gem or its client is absent, only the event reset below runs.
		if (Gem.HasInstance && Gem.Catapult!=null)
		{
			// Remove listeners
			_removeCatapultSignals();
			
			// Then disconnect :)
			if( Gem.Catapult.IsConnected ) {
				Gem.Catapult.Disconnect( CDisconnectReason.FROM_CLIENT );
			}
		}
		
		// Clearing the events drops every subscriber, so no later call from this object reaches
		// them.
		SignalCantConnect = null;
		SignalOnPlayer = null; 
		SignalOnDisconnect = null;
		SignalOnMaintenance = null;
		SignalOnError = null;
		SignalOnSocketException = null;
	}
	
	
	//-------------------------------------
    // SIGNALS
    //-------------------------------------
	public delegate void SignalCantConnectHandler(CConnectResponse response);
	/// <summary>
	/// Receives the failing response, or FAIL_BAD_USER when the connected user is not a Player.
	/// </summary>
	public event SignalCantConnectHandler SignalCantConnect;
	
	public delegate void SignalOnPlayerHandler(Player player);
	/// <summary>
	/// Raised once per successful connect; it is cleared on disconnect, so subscribers must
	/// subscribe again before the next Connect.
	/// </summary>
	public event SignalOnPlayerHandler SignalOnPlayer;

	public delegate void SignalOnDisconnectHandler(CDisconnectReason reason);
	/// <summary>
	/// Unlike SignalCantConnect and SignalOnPlayer, this event and the three below survive a
	/// disconnect and are cleared only by Destroy.
	/// </summary>
	public event SignalOnDisconnectHandler SignalOnDisconnect;
	
	public delegate void SignalOnMaintenanceHandler();
	/// <summary>
	/// The CMaintenanceStatus received is not passed on; subscribers learn only that
	/// IsMaintenanceScheduled became true.
	/// </summary>
	public event SignalOnMaintenanceHandler SignalOnMaintenance;
    
	public delegate void SignalOnErrorHandler(string eventName, CError error);
	public event SignalOnErrorHandler SignalOnError;
	
	public delegate void SignalOnSocketExceptionHandler(string message);
	public event SignalOnSocketExceptionHandler SignalOnSocketException;

	
	//-------------------------------------
    // CATAPULT CONNECT
    //-------------------------------------
	
	public void Connect( CConnectParams connectParams )
	{
        // Either flag alone is enough to reject the call, and no event is raised for the ignored
        // request.
        if ( m_isConnecting || Gem.Catapult.IsConnecting )
        {
            Debug.LogWarning("[CatapultConnection] We're currently in the middle of connecting, ignoring");
            return;
        }

		// We are already connected
		if( Gem.Catapult.IsConnected ) {
			// Already connected: the call returns silently, so neither SignalOnPlayer nor
			// SignalCantConnect fires for it.
			return;
		}
		
		// Detaching everything first means a repeated Connect leaves a single _onCatapultConnect
		// subscription and no listeners from a previous session.
		_removeCatapultSignals();
		Gem.Catapult.SignalOnConnect += _onCatapultConnect;

        // Overrides whatever host the caller set; the caller's params object is itself modified.
        connectParams.Host = "catapult.obvovan.example";

        // Raised before the client call; _onCatapultConnect or _onCatapultDisconnect lowers it
        // again.
        m_isConnecting = true;
		IsMaintenanceScheduled = false;
		// Stamps the client with CatapultConstants.VERSION on each attempt.
		Gem.Catapult.Version = CatapultConstants.VERSION;
		Gem.Catapult.Connect( connectParams );
	}
	
	/// <summary>
	/// Unlike Destroy, this keeps the listeners attached, so a disconnect signal from Gem.Catapult
	/// still reaches _onCatapultDisconnect, which clears the local DB and raises
	/// SignalOnDisconnect.
	/// </summary>
	public void Disconnect( CDisconnectReason reason = CDisconnectReason.NONE )
	{
		if ( Gem.HasInstance && Gem.Catapult != null )
		{
			Gem.Catapult.Disconnect( reason );
		}
	}
	
	/// <summary>
	/// Handles a single connect response per Connect call, because it unsubscribes itself at the
	/// end whatever the outcome.
	/// </summary>
	private void _onCatapultConnect( CConnectResponse response )
	{
		Player player = null;

		// CHECK IF WE CONNECT
		m_isConnecting = false;
		// An OK response can still fail: if the connected user is not a Player, the response is
		// rewritten to FAIL_BAD_USER and the failure branch below handles it.
		if ( response == CConnectResponse.OK )
		{
            player = Gem.Catapult.User as Player;
		    if ( player == null )
		    {
		        Debug.LogError("[CatapultConnection] Can't convert the user (" + Gem.Catapult.User + ") to a Player");
				response = CConnectResponse.FAIL_BAD_USER;
            }
            else
            {
                if ( SignalOnPlayer != null )
                {
                    // Raised before the session listeners below are attached.
                    SignalOnPlayer( player );
                }
            }
        }

		// For example, OK with a non-Player user arrives here as FAIL_BAD_USER. No session
		// listeners are attached on this path, so later disconnect, error or maintenance signals
		// are not forwarded.
		if ( (response != CConnectResponse.OK) || (player == null) )
		{
			Debug.LogError("[CatapultConnection] Can't connect to catapult - response: " + response );
			if ( this.SignalCantConnect != null )
			{
				SignalCantConnect( response );
			}
		}
		else
		{
			// CONNECTED
            Gem.Catapult.SignalOnDisconnect     += _onCatapultDisconnect;
            // The session listeners are attached only on success, and _removeCatapultSignals takes
            // them off again.
            Gem.Catapult.SignalOnMaintenance    += _onCatapultMaintenance;
            Gem.Catapult.SignalOnError          += _onCatapultError;
            Gem.Catapult.SignalOnSocketException += _onCatapultException;
        }

		// Self-removal: a later connect response is handled only if Connect subscribes this method
		// again.
		Gem.Catapult.SignalOnConnect -= _onCatapultConnect;
    }
	
	
	//-------------------------------------
    // CATAPULT LISTENERS
    //-------------------------------------
	private void _onCatapultDisconnect( CDisconnectReason reason = CDisconnectReason.NONE )
	{
        // Subscribers to the connect-outcome events are dropped on every disconnect, while the
        // disconnect, maintenance, error and socket events keep theirs.
        SignalCantConnect       = null;
        SignalOnPlayer          = null;

        // Clear the local DB
        if ( Gem.HasInstance && (Gem.LocalDB != null) )
        {
            // Local data is wiped on every disconnect that reaches this handler, including one
            // requested through Disconnect.
            Gem.LocalDB.Clear();
        }

        m_isConnecting = false;
		// From here on, no Catapult listener is attached until the next Connect, so further
		// maintenance or error signals are not forwarded.
		_removeCatapultSignals();

        if (SignalOnDisconnect != null)
        {
            // Raised last, after the cleanup, so subscribers find an empty local DB and a cleared
            // m_isConnecting and can call Connect straight away.
            SignalOnDisconnect(reason);
        }
	}
	
	private void _onCatapultMaintenance( CMaintenanceStatus status )
	{	
		// The status contents are ignored; only the flag and the event change.
		IsMaintenanceScheduled = true;

		if( SignalOnMaintenance != null ) {
			SignalOnMaintenance();
		}
	}
	
	private void _onCatapultError( string eventName, CError error )
	{
		// A straight pass-through that keeps the event name unchanged.
		if( SignalOnError != null ) {
			SignalOnError( eventName, error );
		}
	}
	
	private void _onCatapultException( string message )
	{
		if( this.SignalOnSocketException != null ) {
			this.SignalOnSocketException( message );
		}
	}
	
	/// <summary>
	/// Detaches all five listeners; removing a handler that was never attached has no effect, so
	/// this can be called in any state.
	/// </summary>
	private void _removeCatapultSignals()
	{
		if ( !Gem.HasInstance || (Gem.Catapult == null) )
		{
			return;
		}

		Gem.Catapult.SignalOnConnect     -= _onCatapultConnect;
		Gem.Catapult.SignalOnDisconnect  -= _onCatapultDisconnect;
		Gem.Catapult.SignalOnMaintenance -= _onCatapultMaintenance;
		Gem.Catapult.SignalOnError       -= _onCatapultError;
		Gem.Catapult.SignalOnSocketException    -= _onCatapultException;
	}
	

	//-------------------------------------
    // CLASS REGISTER METHODS
    //-------------------------------------

	private void _registerClasses()
	{
		// Each line pairs one client type with one qualified name string, and the constructor runs
		// the whole list, so every instance registers the same pairs again.
		ClassUtil.RegisterClass( typeof( GetAchievementsProgressDTO ), "com.obvovan.microgolfmulti.server.event.achievements.dto.GetAchievementsProgressDTO" );
		ClassUtil.RegisterClass( typeof( NotifyNewUnlockedAchievementDTO ), "com.obvovan.microgolfmulti.server.event.achievements.dto.NotifyNewUnlockedAchievementDTO" );
		ClassUtil.RegisterClass( typeof( RedeemAchievementGiftDTO ), "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftDTO" );
		ClassUtil.RegisterClass( typeof( RedeemAchievementGiftRetDTO ), "com.obvovan.microgolfmulti.server.event.achievements.dto.RedeemAchievementGiftRetDTO" );
		ClassUtil.RegisterClass( typeof( GetDailyBonusDTO ), "com.obvovan.microgolfmulti.server.event.connect.dto.GetDailyBonusDTO" );
		ClassUtil.RegisterClass( typeof( GetGameDataDTO ), "com.obvovan.microgolfmulti.server.event.connect.dto.GetGameDataDTO" );
		ClassUtil.RegisterClass( typeof( NotifyNewPromotionDTO ), "com.obvovan.microgolfmulti.server.event.commercial.dto.NotifyNewPromotionDTO" );
		ClassUtil.RegisterClass( typeof( EndGameDTO ), "com.obvovan.microgolfmulti.server.event.game.dto.EndGameDTO" );
		ClassUtil.RegisterClass( typeof( LeaveGameDTO ), "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameDTO" );
		ClassUtil.RegisterClass( typeof( LeaveGameRetDTO ), "com.obvovan.microgolfmulti.server.event.game.dto.LeaveGameRetDTO" );
		ClassUtil.RegisterClass( typeof( PlayerIsReadyDTO ), "com.obvovan.microgolfmulti.server.event.game.dto.PlayerIsReadyDTO" );
		ClassUtil.RegisterClass( typeof( BallState ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.BallState" );
		ClassUtil.RegisterClass( typeof( NotifyChatDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatDTO" );
		ClassUtil.RegisterClass( typeof( NotifyChatPlayersRoomDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyChatPlayersRoomDTO" );
		ClassUtil.RegisterClass( typeof( NotifyEndShotDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyEndShotDTO" );
		ClassUtil.RegisterClass( typeof( NotifyGameFinishedDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyGameFinishedDTO" );
		ClassUtil.RegisterClass( typeof( NotifyMoveOnDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyMoveOnDTO" );
		ClassUtil.RegisterClass( typeof( NotifyPlayerActionDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerActionDTO" );
		ClassUtil.RegisterClass( typeof( NotifyPlayerJoinedDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerJoinedDTO" );
		ClassUtil.RegisterClass( typeof( NotifyPlayerLeftDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerLeftDTO" );
		ClassUtil.RegisterClass( typeof( NotifyInvitedGameDTO ), "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyInvitedGameDTO" );
		ClassUtil.RegisterClass( typeof( ResyncGameDTO ), "com.obvovan.microgolfmulti.server.event.game.resync.dto.ResyncGameDTO" );
		ClassUtil.RegisterClass( typeof( PurchaseInGameItemDTO ), "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemDTO" );
		ClassUtil.RegisterClass( typeof( PurchaseInGameItemRetDTO ), "com.obvovan.microgolfmulti.server.event.purchase.dto.PurchaseInGameItemRetDTO" );
		ClassUtil.RegisterClass( typeof( VerifyPurchaseDTO ), "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseDTO" );
		ClassUtil.RegisterClass( typeof( VerifyPurchaseRetDTO ), "com.obvovan.microgolfmulti.server.event.purchase.dto.VerifyPurchaseRetDTO" );
		ClassUtil.RegisterClass( typeof( PlayerRankingDTO ), "com.obvovan.microgolfmulti.server.event.ranking.dto.PlayerRankingDTO" );
		ClassUtil.RegisterClass( typeof( RankingDTO ), "com.obvovan.microgolfmulti.server.event.ranking.dto.RankingDTO" );
		ClassUtil.RegisterClass( typeof( FacebookDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.FacebookDTO" );
		ClassUtil.RegisterClass( typeof( GetUserDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.GetUserDTO" );
		ClassUtil.RegisterClass( typeof( GetUserRetDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.GetUserRetDTO" );
		ClassUtil.RegisterClass( typeof( GetUserStatusesDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesDTO" );
		ClassUtil.RegisterClass( typeof( GetUserStatusesRetDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.GetUserStatusesRetDTO" );
		ClassUtil.RegisterClass( typeof( UpdateFBDetailsDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.UpdateFBDetailsDTO" );
		ClassUtil.RegisterClass( typeof( UserDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.UserDTO" );
		ClassUtil.RegisterClass( typeof( UserStatusDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.UserStatusDTO" );
		ClassUtil.RegisterClass( typeof( InvitationStatusDTO ), "com.obvovan.microgolfmulti.server.event.user.dto.InvitationStatusDTO" );
		ClassUtil.RegisterClass( typeof( GameAchievement ), "com.obvovan.microgolfmulti.server.model.achievements.GameAchievement" );
		ClassUtil.RegisterClass( typeof( PlayerAchievement ), "com.obvovan.microgolfmulti.server.model.achievements.PlayerAchievement" );
		ClassUtil.RegisterClass( typeof( Course ), "com.obvovan.microgolfmulti.server.model.course.Course" );
		ClassUtil.RegisterClass( typeof( Game ), "com.obvovan.microgolfmulti.server.model.game.Game" );
		ClassUtil.RegisterClass( typeof( GamePlayer ), "com.obvovan.microgolfmulti.server.model.game.GamePlayer" );
		ClassUtil.RegisterClass( typeof( BallResync ), "com.obvovan.microgolfmulti.server.model.game.resync.BallResync" );
		ClassUtil.RegisterClass( typeof( GamePlayerResync ), "com.obvovan.microgolfmulti.server.model.game.resync.GamePlayerResync" );
		ClassUtil.RegisterClass( typeof( GameResync ), "com.obvovan.microgolfmulti.server.model.game.resync.GameResync" );
		ClassUtil.RegisterClass( typeof( League ), "com.obvovan.microgolfmulti.server.model.league.League" );
		ClassUtil.RegisterClass( typeof( Vec3 ), "com.obvovan.microgolfmulti.server.model.math.Vec3" );
		ClassUtil.RegisterClass( typeof( Vec3Int ), "com.obvovan.microgolfmulti.server.model.math.Vec3Int" );
		ClassUtil.RegisterClass( typeof( InGameProduct ), "com.obvovan.microgolfmulti.server.model.purchase.InGameProduct" );
		ClassUtil.RegisterClass( typeof( StoreProduct ), "com.obvovan.microgolfmulti.server.model.purchase.StoreProduct" );
		ClassUtil.RegisterClass( typeof( Player ), "com.obvovan.microgolfmulti.server.model.user.Player" );
		ClassUtil.RegisterClass( typeof( PlayerBall ), "com.obvovan.microgolfmulti.server.model.user.PlayerBall" );
		ClassUtil.RegisterClass( typeof( PlayerStats ), "com.obvovan.microgolfmulti.server.model.user.PlayerStats" );
		ClassUtil.RegisterClass( typeof( PlayerStatsGameType ), "com.obvovan.microgolfmulti.server.model.user.PlayerStatsGameType" );
	}
}
