using UnityEngine;
using static ObvoVan.Gem;
using System.Collections.Generic;

/// <summary>
/// Course choice screen, used both for normal play and for challenging a friend.
/// </summary>
public class StateCoursesChoose : ObvoVan.State 
{
  // Input
  public List<string> FriendsKeyChallenged;       //! if this is defined, we're chalenging a friend here
  
  // References
  private CoursesChooseUIController m_coursesUIController;

  /********************
  * PUBLIC METHODS
  ********************/
  public StateCoursesChoose() : base("CoursesChoose") 
  {}
  
  public override void Destroy() 
  {
    base.Destroy();
    // End is called from Destroy so signals and listeners are released even if the state is torn
    // down without exiting.
    End();
  }
  
  //! States the entering to this scene
  public override void Begin(object arg = null) 
  {
    Main.instance.Tracking.TrackVisitChooseCourse();
    
    // Play
    SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
    
    // Enable the courses
    m_coursesUIController = (CoursesChooseUIController) Main.instance.CurrUIController;
    m_coursesUIController.SignalOnSelectCourse += _onSelectCourse;
    m_coursesUIController.Courses = LocalDB.GetByLocation<Course>("Course.");
    // Only the first friend key is used, both here and when finding the game.
    m_coursesUIController.InitCourses(FriendsKeyChallenged != null && FriendsKeyChallenged.Count > 0);
    if (FriendsKeyChallenged != null && FriendsKeyChallenged.Count > 0)
    {
      m_coursesUIController.InitChallengeContainer(FriendsKeyChallenged[0]);
    }
    m_coursesUIController.BtnBackHome.onClick.AddListener(_onClickBackHome);
    
    // Enable the UI
    Main.instance.ManageRaycasts(true);
    m_coursesUIController.EnableCourses(true);
    
    // Check if we should ask for rating
    Main.instance.CheckIfShouldAskForRating();
  }

  //! States the exiting this scene
  public override void End() 
  {
    if (m_coursesUIController != null)
    {
      m_coursesUIController.SignalOnSelectCourse -= _onSelectCourse;
      m_coursesUIController.BtnBackHome.onClick.RemoveAllListeners();
    }
    
    if (Main.HasInstance && Main.instance.Player != null)
    {
      Main.instance.Player.SignalOnGameLoadFail -= _onGameLoadFail;
    }
    
    // Cleared on exit, so the next visit is a normal course choice unless the list is set again.
    FriendsKeyChallenged = null;
    m_coursesUIController = null;
  }

  //! Routine 
  public override void Update() 
  {
    base.Update();

    // Go back with the back button
    if (Input.GetKeyDown(KeyCode.Escape)) 
    {
      _onClickBackHome();
    }
  }
  /********************
  * PRIVATE METHODS
  ********************/


  /********************
  * CALLBACKS
  ********************/
  //! EVENT CALLBACK: back to home
  private void _onClickBackHome() 
  {
    // Raycasts are off while a request is pending, so back is ignored then.
    if (Main.HasInstance && !Main.instance.AreRaycastsActive) 
    {
      return;
    }

    // Go back
    m_coursesUIController.EnableCourses(false);
    SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
    if (m_coursesUIController != null)
    {
      m_coursesUIController.BtnBackHome.onClick.RemoveAllListeners();
    }
    
    if (!Scene.IsChangingScene) 
    {
      // Any non-null list, even an empty one, returns to Friends.
      if (FriendsKeyChallenged == null)
      {
        Scene.ChangeScene("Home", false);
      }
      else 
      {
        Scene.ChangeScene("Friends", false);
      }
    }
  }

  //! EVENT CALLBACK: when the player has selected the course
  private void _onSelectCourse(Course course)
  {
    // If it's training, go a special screen
    if (course.IsTraining)
    {
      Main.instance.Tracking.TrackTraining();
      FSM.ChangeState("ChooseTraining");
      return;
    }
    
    // See if we'll be able to afford it
    Player player = Main.instance.Player;
    if (!player.CanAffordCourse(course))
    {
      Debug.Log("[StateCoursesChoose] Player has not enough money ("+ player.MoneyPrimary +"/"+ player.MoneySecondary +") to pay the entry fee: "+ course.EntryFee +" "+ course.EntryFeeType);
      Main.instance.Tracking.TrackCourseCantAfford(course.Key);
      
      // Go to the shop
      StateShop shop = (StateShop) FSM.GetState("Shop");
      if (shop != null)
      {
        shop.MoneyTypeNeed = (MoneyType)course.EntryFeeType;
        // The whole fee in the course's fee currency: the shop compares it with the balance.
        shop.MoneyNeed     = course.EntryFee;
      }
      Scene.ChangeScene("Shop", false);
      return;
    }
    
    // Courses stay disabled while the server finds a game. They are re-enabled only by a failed
    // non-challenge search.
    m_coursesUIController.EnableCourses(false);
    Main.instance.Tracking.TrackChooseCourse(course, player.CurrLevel, player.MoneyPrimary, player.MoneySecondary);

    // Find a game with this course key and play that level
    string friendKeyChallenged = (FriendsKeyChallenged != null && FriendsKeyChallenged.Count > 0) ? FriendsKeyChallenged[0] : null;
    // Subscribed before the request; _onGameLoadFail removes itself.
    Main.instance.Player.SignalOnGameLoadFail += _onGameLoadFail;
    Main.instance.Player.FindServerGame(course, friendKeyChallenged);
  }
  
  
  //! API CALLBACK: when finding or creating a game fails, API: POST - /games/find/course/:courseKey
  private void _onGameLoadFail() 
  {
    Main.instance.Player.SignalOnGameLoadFail -= _onGameLoadFail;
    
    // A failed challenge returns to Friends instead of letting the player pick again.
    if (FriendsKeyChallenged != null && FriendsKeyChallenged.Count > 0)
    {
      Debug.LogWarning("[StateCoursesChoose] Couldn't create a challenge friend game; going back to the choose friends scene");
      Scene.ChangeScene("Friends", false);
    }
    else 
    {
      Debug.LogWarning("[StateCoursesChoose] Couldn't find game; letting the player pick another one");
      m_coursesUIController.EnableCourses(true);
    }
  }
}
