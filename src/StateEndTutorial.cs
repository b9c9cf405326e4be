/*
 * After a tutorial, either returns to the course chooser when an invited game is waiting, or picks
 * a first course and asks the server for a game on it. It falls back to the course chooser if no
 * course is found or loading fails. The load-failure handler is attached in Begin and removed in
 * End.
 */
using UnityEngine;

/// <summary>
/// Simply changes to the courses list scene right away.
/// </summary>
public class StateEndTutorial : ObvoVan.State {
   public StateEndTutorial()
      : base ("EndTutorial") {
   }

   override public void Begin(object arg) {
      base.Begin(arg);

      Main.instance.ManageRaycasts(true);
      if (Main.instance.Player.GetFirstInvitedGame() != null) { //we're coming back from an invite
         ObvoVan.Gem.Scene.ChangeScene("CoursesChoose", false);
      }
      else { //we're coming from the first section; find the first course and continue
         Course firstCourse     = null;
         int    firstEntryFee   = int.MaxValue;

         var courses = ObvoVan.Gem.LocalDB.GetByLocation<Course>("Course.");
         if (courses != null && courses.Count > 0) {
            // A ONE_V_ONE course is taken at once, even over a cheaper one already seen; otherwise
            // the cheapest course that can be chosen is kept, so fees 50 then 20 keep the 20
            // course unless a ONE_V_ONE course appears later.
            foreach (var course in courses) {
               if (course.Type == (int)GameType.ONE_V_ONE) {
                  firstCourse = course;
                  break;
               }
               else if (course.CanBeChosen && course.EntryFee < firstEntryFee) {
                  firstCourse   = course;
                  firstEntryFee = course.EntryFee;
               }
            }
         }

         if (firstCourse == null) {
            Debug.LogError("[StateEndtutorial] Couldn't find the first course that isn't a tutorial"
                           + " from a total of " + (courses != null ? courses.Count : 0) + " courses; movingn to the choose courses scene");
            ObvoVan.Gem.Scene.ChangeScene("CoursesChoose", false);
         }
         else {
            Main.instance.Player.SignalOnGameLoadFail += _onFailGameLoad;
            Main.instance.Player.FindServerGame(firstCourse);
         }
      }
   }

   override public void End() {
      if (Main.HasInstance && Main.instance.Player != null) {
         Main.instance.Player.SignalOnGameLoadFail -= _onFailGameLoad;
      }
   }

   private void _onFailGameLoad() {
      Debug.LogWarning("[StateEndTutorial] Couldn't find game; moving to the choose courses screen");
      ObvoVan.Gem.Scene.ChangeScene("CoursesChoose", false);
   }
}
