/*
 * Runs the achievements screen. On entry it plays the home music, takes the current UI controller
 * as an AchievementsUIController and wires the back button. If the player, their achievements or
 * the game achievement list is missing, it leaves at once through _onClickBack. Otherwise it draws
 * the cached progress, subscribes to the progress, new-achievement and redeem signals, and asks
 * for fresh progress. Redeeming turns raycasts off until the redeem callback turns them back on,
 * then adds the money difference and refreshes that achievement. End unsubscribes each handler,
 * checking every reference first.
 */
using UnityEngine;
using static ObvoVan.Gem;

public class StateAchievements : ObvoVan.State 
{
  // References
  private AchievementsUIController m_achievementUIController;

  /********************
  * PUBLIC METHODS
  ********************/
  public StateAchievements() : base("Achivements") 
  {}
  
  //! States the entering to this scene
  public override void Begin(object arg = null) 
  {
    base.Begin(arg);
    
    // Play
    SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
    
    // Get the achievements controller
    m_achievementUIController = (AchievementsUIController) Main.instance.CurrUIController;
    m_achievementUIController.Init();
    m_achievementUIController.BtnBack.onClick.AddListener(_onClickBack);
    
    // Check the player
    if (Main.instance.Player == null || Main.instance.Player.Achievements == null)
    {
      Debug.LogError("[StateAchievement] Can't show the achievements as either the player is null ("+ (Main.instance.Player == null) +") or the achievements are");
      // Leaving here means no achievement signals were subscribed, so the matching removals in End
      // have nothing to remove.
      _onClickBack();
      return;
    }

    // Get the metadata
    System.Collections.Generic.List<GameAchievement> gameAchievements = Main.instance.Player.Achievements.GameAchievements;
    if (gameAchievements == null || gameAchievements.Count == 0)
    {
      Debug.LogError("[StateAchievement] Can't show the achievements, as there are none");
      _onClickBack();
      return;
    }

    // Init the UI
    m_achievementUIController.AddAchievements(gameAchievements);
    // This first draw uses the cached PlayerAchievements; the reply to the request below refreshes
    // it again.
    m_achievementUIController.UpdateProgress(Main.instance.Player.Achievements.PlayerAchievements);

    // Listen to events
    Main.instance.Player.Achievements.SignalOnGetAchievementsProgress += _onGetAchievementsProgress;
    // The progress handler is subscribed on the line above before the request, so a reply raised
    // during this call is still received.
    Main.instance.Player.Achievements.GetAllAchievementsProgress();
    Main.instance.Player.Achievements.SignalOnNewAchievement += _onNewAchievement;
    Main.instance.Player.Achievements.SignalOnRedeemAchievement += _onRedeemAchievement;
    m_achievementUIController.SignalOnRedeem += _onClickRedeemAchievement;
  }

  //! States the exiting this scene
  public override void End() 
  {
    if (m_achievementUIController != null)
    {
      if (m_achievementUIController.BtnBack != null) 
      {
        m_achievementUIController.BtnBack.onClick.RemoveAllListeners();
      }
      
      m_achievementUIController.SignalOnRedeem -= _onClickRedeemAchievement;
    }
    
    // Each link in the chain is checked because End can run after Main, the player or their
    // achievements are gone.
    if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.Achievements != null) 
    {
      Main.instance.Player.Achievements.SignalOnGetAchievementsProgress -= _onGetAchievementsProgress;
      Main.instance.Player.Achievements.SignalOnNewAchievement -= _onNewAchievement;
      Main.instance.Player.Achievements.SignalOnRedeemAchievement -= _onRedeemAchievement;
    }
  }
  
  //! Routine 
  public override void Update() 
  {
    base.Update();
    
    // Go back with the back button
    if (Input.GetKeyDown(KeyCode.Escape)) 
    {
      _onClickBack();
    }
  }
  /********************
  * PRIVATE METHODS
  ********************/
  /********************
  * CALLBACKS
  ********************/
  //! API CALLBACK: API: GET - player/achievements
  private void _onGetAchievementsProgress()
  {
    // Check if we're still listening to this callback
    if (!Main.HasInstance || Main.instance.Player == null || Main.instance.Player.Achievements == null)
    {
      return;
    }

    // Stop, listening to this callback
    Main.instance.Player.Achievements.SignalOnGetAchievementsProgress -= _onGetAchievementsProgress;
    
    // The handler has already removed itself, so only the first progress reply after Begin updates
    // the list; later replies are not handled here.
    if (m_achievementUIController != null)
    {
      m_achievementUIController.UpdateProgress(Main.instance.Player.Achievements.PlayerAchievements);
      m_achievementUIController.InitList();
    }
  }
  
  //! EVENT CALLBACK: when the player gets a new achievement
  private void _onNewAchievement(PlayerAchievement playerAchievement)
  {
    if (m_achievementUIController != null)
    {
      // This passes -1 as the level, while the redeem path passes the achievement's
      // GetCurrLevel().
      m_achievementUIController.UpdateProgress(playerAchievement, -1);
    }
  }
  
  //! API CALLBACK: API: POST - player/achievements/:type/redeem
  private void _onRedeemAchievement(PlayerAchievement playerAchievement, bool success, long newMoneySecondary)
  {
    // Raycasts come back on before any check, so a failed redeem still unlocks the input that
    // _onClickRedeemAchievement turned off.
    Main.instance.ManageRaycasts(true);
    
    if (!success || !Main.HasInstance || Main.instance.Player == null)
    {
      return;
    }

    // Get the difference
    long startMoney  = Main.instance.Player.MoneySecondary;
    // The difference is taken from the old balance. For example, a balance of 500 and a server
    // total of 650 give 150, which is queued for animation and leaves the balance at 650. A lower
    // server total gives a negative difference.
    long diffMoney   = (newMoneySecondary - startMoney);

    // Set the number and money
    Main.instance.Player.NumSecondaryMoneyWinToAnimate += diffMoney;
    Main.instance.Player.MoneySecondary = Main.instance.Player.MoneySecondary + diffMoney;

    // Update the achievement
    if (m_achievementUIController != null && playerAchievement != null)
    {
      m_achievementUIController.UpdateProgress(playerAchievement, playerAchievement.GetCurrLevel());
    }
  }

  //! EVENT CALLBACK: when we click the redeem button of an achievement
  private void _onClickRedeemAchievement(PlayerAchievement playerAchievement) 
  {
    // These checks run before raycasts are turned off, so a rejected click never leaves the screen
    // locked.
    if (!Main.HasInstance || Main.instance.Player == null || 
        Main.instance.Player.Achievements == null || playerAchievement.Type==AchievementType.NONE)
    {
      return;
    }
    
    Main.instance.ManageRaycasts(false);

    Debug.Log("[StateAchievements] Redeeming "+ playerAchievement.GetCurrLevel() +" on the achievement "+ playerAchievement);
    // The result comes back through SignalOnRedeemAchievement into _onRedeemAchievement.
    Main.instance.Player.Achievements.RedeemAchievement(playerAchievement.Type, playerAchievement.GetCurrLevel());
  }
  
  //! EVENT CALLBACK: when back button is pressed
  private void _onClickBack() 
  {
    SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
    _moveOn();
  }
  
  //! Move on to game
  private void _moveOn() 
  {
    // This ignores back requests while a scene change is already running, so repeated Escape
    // presses start only one change. The click sound in _onClickBack still plays each time.
    if (Scene.IsChangingScene) 
    {
      return;
    }
    
    ObvoVan.State prevState = FSM.PrevState;
    
    // With no previous state, the screen also returns to Balls. Any other previous state leads
    // Home.
    if (prevState == null || prevState.Name == "Balls") 
    {
      Scene.ChangeScene("Balls", false);
    } 
    else 
    {
      Scene.ChangeScene("Home", false);
    }
  }
}
