using UnityEngine;
using static ObvoVan.Gem;
using System.Collections.Generic;

/// <summary>
/// Transient state. It starts the first training course straight away, or goes Home with a notice
/// when there is none.
/// </summary>
public class StateChooseTraining : ObvoVan.State 
{
  /********************
  * PUBLIC METHODS
  ********************/
  public StateChooseTraining() : base("ChooseTraining") 
  {}
  
  //! States the entering to this scene
  public override void Begin(object arg) 
  {
    base.Begin(arg);
    
    // Get the training course
    Course trainingCourse = null;
    List<Course> courses = LocalDB.GetByLocation<Course>("Course.");
    if (courses.Count > 0)
    {
      // The first course flagged IsTraining wins.
      foreach (Course course in courses)
      {
        if (!course.IsTraining)
        {
          continue;
        }
        
        trainingCourse = course;
        break;
      }
    }
    
    // Check if we can actually do this, first
    if (trainingCourse == null)
    {
      Debug.LogError("[StateChooseTraining] Couldn't find the training course from a total of "+ courses.Count +" courses; asking if the player wants to open the link for MicroGolf solo");
      
      // Tell the player, except on iOS
      if (Application.platform != RuntimePlatform.IPhonePlayer)
      {
        // The notice is shown on every platform except iOS.
        AndroidMessage.Create(
          Localise.Get(LocaliseConstants.HOME_TRAINING_TITLE_ANDROID), 
          Localise.Get(LocaliseConstants.HOME_TRAINING_MSG_ANDROID)
        );
      }
      FSM.ChangeState("Home");
      return;
    }
    
    // Load the training course. This will load a nice animation
    Game newGame = Game.CreateSinglePlayerGame(Main.instance.Player, trainingCourse, GameType.TRAINING);
    // LoadAndPlayGame drives the move to the game; this state changes no scene itself on success.
    Main.instance.Player.LoadAndPlayGame(newGame);
  }

  //! CALLBACK: when the dialog to open the solo game is closed
  private void _onDialogOpenMicroGolf(UnionAssets.FLE.CEvent e)
  {
    (e.dispatcher as IOSDialog).removeEventListener("complete", _onDialogOpenMicroGolf);
    // Data 1 opens the store page. Any other answer just goes Home.
    if ((int) e.data == 1)
    {
      Application.OpenURL("https://itunes.apple.com/app/id947909207");
    }
    FSM.ChangeState("Home");
  }
}
