using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ionic.Zlib;
using static ObvoVan.Gem;
using ObvoVan;
//This class was generated automatically, please DO NOT change any code here
//as this code will be deleted on next code generation
//Created on 08/02/2016  10:00:54


public class NotifyPlayerActionDTO : NotifyEndShotDTO
{


		/// Field name: actionType
		/// Field type: Playeraction
		/// Type description: 
		/// Field description: 
		public int ActionType;
	/// Field name: posOrDir
		/// Field type: Vec3Int
		/// Type description: 
		/// Field description: 
		public Vec3Int PosOrDir;
	/// Field name: force
		/// Field type: Precision1
		/// Type description: 
		/// Field description: 
		public int Force;
	/// Field name: wasAiming
		/// Field type: Boolean
		/// Type description: 
		/// Field description: 
		public Boolean WasAiming;


	



	#region Constructors
	public NotifyPlayerActionDTO() : base()
	{
		// ServerClassName must match the server's class name exactly, or the server cannot map the
		// message to its type.
		this.ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyPlayerActionDTO";
	}


		
		#endregion





		
		#region Methods

		public override void Destroy()
		{
		    base.Destroy();

    		this.PosOrDir = null;
	// armadillo: available for customization
	    // called when destroying objects    
		}

	    /// <summary>
	    /// Reuses this instance for a place-ball action: force is the negated server form of 1f,
	    /// aiming is off and any ball states are cleared, so nothing from a previous action is
	    /// sent.
	    /// </summary>
	    public void PlaceBall(string gameKey, Vec3Int ballPos)
	    {
	        this.ActionType = 1;// ActionPlayerType.PLACE_BALL;
	        this.GameKey = gameKey;
	        this.ProxyPlayerKey = null;
	        this.Force = -FloatExtensions.ToServerInt(1f);
	        this.WasAiming = false;
	        // PosOrDir is copied into when it exists, so one DTO can be reused across actions
	        // without a new vector each time; the caller keeps ownership of ballPos.
	        if (this.PosOrDir != null)
	        {
	            this.PosOrDir.From(ballPos);
	        }
	        else
	        {
	            this.PosOrDir = new Vec3Int(ballPos.X, ballPos.Y, ballPos.Z);
	        }

	        this.ClearBallStates();
	    }

	    /// <summary>
	    /// forcePCI is stored as given, with no conversion through FloatExtensions.ToServerInt.
	    /// </summary>
	    public void AimBall(string gameKey, Vec3Int ballDir, int forcePCI)
	    {
	        this.ActionType = 2;// ActionPlayerType.AIM_BALL;
	        this.GameKey = gameKey;
	        this.ProxyPlayerKey = null;
	        this.Force = forcePCI;
	        this.WasAiming = true;
	        if (this.PosOrDir != null)
	        {
	            this.PosOrDir.From(ballDir);
	        }
	        else
	        {
	            this.PosOrDir = new Vec3Int(ballDir.X, ballDir.Y, ballDir.Z);
	        }

	        this.ClearBallStates();
	    }

	    /// <summary>
	    /// Only a shot carries ball states; every other action clears them.
	    /// </summary>
	    public void ShootBall(string gameKey, Vec3Int ballDir, int force, List<BallState> ballStates)
	    {
	        this.ActionType = 3;// ActionPlayerType.SHOOT_BALL;
	        this.GameKey = gameKey;
	        this.ProxyPlayerKey = null;
	        this.Force = force;
	        this.WasAiming = true;
	        if (this.PosOrDir != null)
	        {
	            this.PosOrDir.From(ballDir);
	        }
	        else
	        {
	            this.PosOrDir = new Vec3Int(ballDir.X, ballDir.Y, ballDir.Z);
	        }

	        this.AddBallStates(ballStates);
	    }

	    /// <summary>
	    /// PosOrDir is zeroed only when it already exists, so a DTO whose first action is a timeout
	    /// sends a null position.
	    /// </summary>
	    public void Timeout(string gameKey, bool wasAiming)
	    {
	        this.ActionType = 4;// ActionPlayerType.TIMEOUT;
	        this.GameKey = gameKey;
	        this.ProxyPlayerKey = null;
	        this.Force = -FloatExtensions.ToServerInt(1f);
	        this.WasAiming = wasAiming;
	        if (this.PosOrDir != null)
	        {
	            this.PosOrDir.SetTo(0, 0, 0);
	        }

	        this.ClearBallStates();
	    }

	    /// <summary>
	    /// Timeout clears ProxyPlayerKey, so the proxy key must be set after the call, as here, or
	    /// it is lost.
	    /// </summary>
	    public void TimeoutProxy(string gameKey, string proxyPlayerKey)
	    {
	        this.Timeout(gameKey, false);
	        this.ProxyPlayerKey = proxyPlayerKey;
	    }

	    public override string ToString()
	    {
	        // ActionType is cast to PlayerActionType, so a value outside that enum prints as a
	        // bare number.
	        return string.Format("[NotifyPlayerActionDTO type: {0}]", (PlayerActionType)this.ActionType);
	    }
	#endregion


	}
