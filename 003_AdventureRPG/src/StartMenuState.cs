/*
 * Main start menu built on BaseMenuState, with two layouts chosen by trial mode. The trial layout
 * has four entries (Play, Controls, Purchase, Title) and the full layout has three (Play,
 * Controls, Title). Each frame, Update keeps the menu music running and picks the entry and
 * position arrays before the base class handles cursor movement and selection. MenuSelected then
 * sends each index to the switch for the current mode. Choosing Play sets leaveMenu, and the base
 * class counts that into the start of PlayingState.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace AdventureRPG
{
    public sealed class StartMenuState : BaseMenuState, IStartMenuState
    {
        /// <summary>
        /// Neither string array is referenced anywhere in this class.
        /// </summary>
        private static readonly string[] exitReturnButtons = { "Exit to Dashboard.", "Return to Game" };
        private static readonly string[] marketYesNoButtons = { "Take me to marketplace", "Exit to title screen" };
        private Microsoft.Xna.Framework.Graphics.Texture2D[] nonTrialEntries = null;
        private Microsoft.Xna.Framework.Graphics.Texture2D[] trialEntries = null;
        /// <summary>
        /// Screen y positions for each entry, spaced 70 pixels apart; index i here matches index i
        /// in the entry array of the same mode.
        /// </summary>
        private int[] nonTrialPositions = { 250, 320, 390 };
        private int[] trialPositions = { 250, 320, 390, 460 };
        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <param name="game">The game instance</param>
        public StartMenuState(Game game)
            : base(game)
        {
            // Registering here lets other components find this menu through the game's services by
            // its interface.
            game.Services.AddService(typeof(IStartMenuState), this);

            // Update reassigns Entries every frame from the trial flag, so the array chosen at
            // construction does not last.
            this.Entries = nonTrialEntries;
        }

        /// <summary>
        /// Loads the background texture and the menu entry textures.
        /// </summary>
        protected override void LoadContent()
        {
            this.texture = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\MainMenu");

            // Both arrays are created here, so the entry layouts exist only once content has
            // loaded.
            nonTrialEntries = new Microsoft.Xna.Framework.Graphics.Texture2D[3];
            trialEntries = new Microsoft.Xna.Framework.Graphics.Texture2D[4];

            trialEntries[0] = nonTrialEntries[0] = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\Play");
            trialEntries[1] = nonTrialEntries[1] = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\Controls");

            // Title is the last entry in both layouts, at index 2 in the full list and at index 3
            // in the trial list.
            nonTrialEntries[2] = trialEntries[3] = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\Title");
            trialEntries[2] = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Textures\\Purchase");
            
            base.LoadContent();
        }

        /// <summary>
        /// Updates the main menu
        /// </summary>
        /// <param name="gameTime">The current gametime.</param>
        public override void Update(GameTime gameTime)
        {
            // Volume is scaled by ten, so a musicVolume of 7 gives 0.7.
            OurGame.sound.SetVolume("Music",OurGame.musicVolume / 10.0f);

            // This runs before the Guide check, so the music swap happens even while the Guide
            // overlay is showing.
            if (OurGame.sound.IsPlaying("CityMusic") ||
                OurGame.sound.IsPlaying("DungeonMusic"))
            {
                OurGame.sound.StopAll();
            }

            if (!OurGame.sound.IsPlaying("MenuMusic"))
            {
                OurGame.sound.Play("MenuMusic");
            }

            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // The arrays are chosen before base.Update runs, so its wrap-around uses the length of
            // the active list.
            if (Guide.IsTrialMode)
            {
                Entries = trialEntries;
                ItemPositions = trialPositions;
            }
            else
            {
                Entries = nonTrialEntries;
                ItemPositions = nonTrialPositions;
            }


            PlayerIndex player;
            // Back or Escape behaves like choosing the last entry, which is Title in either
            // layout.
            if (Input.WasPressed(
                PlayerIndexInControl,
                Buttons.B,
                Microsoft.Xna.Framework.Input.Keys.Escape, out player))
            {
                if (Guide.IsTrialMode)
                {
                    MenuSelected(player, 3);
                }
                else
                {
                    MenuSelected(player, 2);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Called when the user has selected a menu entry.
        /// </summary>
        /// <param name="playerIndex">The player who selected the menu entry.</param>
        /// <param name="selected">The menu item the player selected.</param>
        public override void MenuSelected(PlayerIndex playerIndex, int selected)
        {
            // Records the selecting player before the switch, so pushed states get that player as
            // their controller.
            PlayerIndexInControl = playerIndex;

            if (Guide.IsTrialMode)
            {
                TrialMenuSwitch(playerIndex, selected);
            }
            else
            {
                NonTrialMenuSwitch(playerIndex, selected);
            }
        }
        /// <summary>
        /// Handles the three-entry layout. An index outside 0–2 matches no case and does nothing.
        /// </summary>
        private void NonTrialMenuSwitch(PlayerIndex playerIndex, int selected)
        {
            switch (selected)
            {
                case 1:
                    // Pushing keeps this menu on the stack beneath the controls screen.
                    GameManager.PushState(OurGame.ControlScreenState.Value, PlayerIndexInControl);
                    break;
                case 0:
                    OurGame.controllingPlayer = playerIndex;
                    // Sets off the exit animation. Base Update adds 7 per frame until the timer
                    // reaches 500, which takes 72 frames, then changes to PlayingState.
                    exitChangeTimer = 0;
                    leaveMenu = true;
                    break;
                case 2:
                    // ChangeState replaces this menu, whereas the Controls entry pushes its screen
                    // on top.
                    GameManager.ChangeState(OurGame.TitleIntroState.Value, playerIndex);
                    break;

            }
        }

        /// <summary>
        /// Handles the four-entry layout, with Purchase inserted at index 2 and Title moved to 3.
        /// </summary>
        private void TrialMenuSwitch(PlayerIndex playerIndex, int selected)
        {
            switch (selected)
            {
                case 1:
                    GameManager.PushState(OurGame.ControlScreenState.Value, PlayerIndexInControl);
                    break;
                case 0:
                    OurGame.controllingPlayer = playerIndex;
                    exitChangeTimer = 0;
                    leaveMenu = true;
                    break;
                case 2:
                    GameManager.PushState(OurGame.BuyScreenState.Value, PlayerIndexInControl);

                    break;
                case 3:
                    GameManager.ChangeState(OurGame.TitleIntroState.Value, playerIndex);
                    break;

            }
        }

        /// <summary>
        /// Called when the user cancels the menu.
        /// </summary>
        protected override void CancelMenu()
        {
            // Unlike the Title menu entry, this passes null as the controlling player.
            GameManager.ChangeState(OurGame.TitleIntroState.Value, null);
        }

        /// <summary>
        /// Runs whenever the game state changes; the else branch covers this menu becoming the
        /// current state.
        /// </summary>
        protected override void StateChanged(object sender, System.EventArgs e)
        {
            base.StateChanged(sender, e);

            // If the menu is no longer the current screen
            if (GameManager.State != this.Value)
                base.Visible = true;

            else
            {
                // Restarts the slide-in. Base Update subtracts 7 per frame from 500, so the
                // heading drawn at 100 minus the timer moves down into place.
                enterMenu = true;
                enterChangeTimer = 500;
                foreach (SignedInGamer user in SignedInGamer.SignedInGamers)
                {
                    // The presence value set for each signed-in gamer depends on whether
                    // PlayingState is still somewhere on the state stack.
                    if (GameManager.ContainsState(OurGame.PlayingState.Value))
                    {
                        user.Presence.PresenceMode = (GamerPresenceMode)48;
                    }
                    else
                    {
                        user.Presence.PresenceMode = (GamerPresenceMode)46;
                    }
                }
            }
        }

    }
}
