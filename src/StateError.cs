using UnityEngine;
using static ObvoVan.Gem;

/// <summary>
/// Sends the message passed as arg to the client logger, then always changes to Disconnect with
/// "Init".
/// </summary>
public class StateError : ObvoVan.State 
{
  public StateError() : base("Error") 
  {}
  
  //! States the entering to this scene
  public override void Begin(object arg) 
  {
    // Log this
    string message = arg as string;
    // Null, non-string or blank args are not logged, but the state still moves on.
    if (message != null && message.Trim().Length > 0 && Main.HasInstance && Main.instance.ClientLogger != null)
    {
      Main.instance.ClientLogger.Send(message, LogLevel.ERROR);
    }

    // Move on
    FSM.ChangeState("Disconnect", "Init");
  }
}
