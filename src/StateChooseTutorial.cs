using UnityEngine;
using static ObvoVan.Gem;
using System.Collections.Generic;

/// <summary>
/// Transient state. It starts the first tutorial course, or with none, marks the tutorial as played
/// and goes to course choice.
/// </summary>
public class StateChooseTutorial : ObvoVan.State 
{
  /********************
  * PUBLIC METHODS
  ********************/
  public StateChooseTutorial() : base("ChooseTutorial") 
  {}
  
  //! States the entering to this scene
  public override void Begin(object arg) 
  {
    base.Begin(arg);

    // Get the tutorial course
    Course tutorialCourse = null;
    List<Course> courses = LocalDB.GetByLocation<Course>("Course.");
    if (courses.Count > 0)
    {
      foreach (Course course in courses)
      {
        if (!course.IsTutorial)
        {
          continue;
        }
        
        tutorialCourse = course;
        break;
      }
    }

    // Check if we can actually do this, first
    if (tutorialCourse == null)
    {
      Debug.LogError("[StateChooseTutorial] Couldn't find the tutorial course from a total of "+ courses.Count +" courses; marking the player as having done it");
      
      // Mark this as done
      PlayerSave playerSave = PlayerSave.Get();
      playerSave.HasPlayedTuto = true;
      // Saved before the scene change so the flag persists.
      playerSave.Save();
      
      // Move on
      Scene.ChangeScene("CoursesChoose", false);
      return;
    }
    
    // Load the tutorial course. This will load a nice animation
    Game newGame = Game.CreateSinglePlayerGame(Main.instance.Player, tutorialCourse, GameType.TUTORIAL);
    Main.instance.Player.LoadAndPlayGame(newGame);
  }
}
