using UnityEngine;
using ObvoVan;


/// <summary>
/// <para>Cleaning up the game's data, to go back to a menu or the game.</para>
/// </summary>
public class StateCleanUpGame : ObvoVan.State
{
    /** Default ctor. */
    public StateCleanUpGame() : base("CleanUpGame")
    {
    }

    public override void Begin(object arg)
    {
        // Clean up the game data
        Game game = Main.instance.Player.CurrGame;
        // The game is destroyed first, but the local reference is still read below to pick the
        // next scene.
        if (game != null)
            game.Destroy();

        // If we finished a tuto
        if (game != null && GameTypeExtension.IsTuto(game.TypeAsGameType))
        {
            // Set that we finished the tutorial
            PlayerSave playerSave = PlayerSave.Get();
            playerSave.HasPlayedTuto = true;

            // Save
            playerSave.Save();

            // Clean up the tutorial
            if (Main.instance.Tuto != null)
            {
                Main.instance.Tuto.Destroy();
                // This is cleared after Destroy so a later tutorial does not reuse the old
                // instance.
                Main.instance.Tuto = null;
            }
        }

        // Reset the player for the next game
        Main.instance.Player.ResetForGame(true);

        // If we scheduled a maintenance, disconnect, to avoid issues
        if (Main.instance.CatapultConnect.IsMaintenanceScheduled)
        {
            // When maintenance is scheduled, disconnecting takes the place of every scene change
            // below.
            Main.instance.DisconnectForMaintenance();
        }
        else
        {
            // The branches are checked in order. Tutorial, training and friend games take priority
            // over where the player came from.
            if (game != null && GameTypeExtension.IsTuto(game.TypeAsGameType))
            {
                FSM.ChangeState("EndTutorial");
            }
            else if (game != null && GameTypeExtension.IsTraining(game.TypeAsGameType))
            {
                // Go back to the courses choice screen
                Gem.Scene.ChangeScene("CoursesChoose");
            }
            else if (game != null && game.FriendKey != null && game.FriendKey != Main.instance.Player.Key)
            {
                // Go back to the friends screen
                Gem.Scene.ChangeScene("Friends");
            }
            else if (FSM != null && FSM.PrevState != null && FSM.PrevState.Name == "PlayersRoom")
            {
                // If we went from the players' room, go back there
                StatePlayersRoom prevState = (StatePlayersRoom)FSM.PrevState;
                if (prevState.BackToHome)
                {
                    Gem.Scene.ChangeScene("Home");
                }
                else
                {
                    Gem.Scene.ChangeScene("CoursesChoose");
                }
            }
            else
            {
                // Go back to the courses choice screen
                Gem.Scene.ChangeScene("CoursesChoose");
            }
        }
    }
}
