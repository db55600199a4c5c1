/*
 * Pause menu state that runs the in-game settings menu. Each Update handles a confirm press on the
 * highlighted entry, moves the highlight on key, D-pad or thumbstick presses, wraps it around the
 * list, and leaves the menu on B or Resume. Settings are read and changed directly on OurGame's
 * shared fields: autoReload, invertYAxis, musicVolume and sfxVolume. Draw lays a half-transparent
 * overlay over the scene, then draws the title, the entries with the selected one pulsing in
 * yellow, and the current value of the selected setting.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XELibrary4;
using AdventureRPG;
#endregion

namespace AdventureRPG
{
    /// <summary>
    /// The pause menu state with the in-game settings
    /// </summary>
    public sealed class PausedState : BaseGameState, IPausedState
    {
        Player player;

        /// <summary>
        /// The order of these entries is relied on by index in Update and Draw: 0 resumes, 1 to 4
        /// are settings, and 5 is exit, so reordering means updating those checks too.
        /// </summary>
        string[] menuSelections = {
            "Resume",
            "Auto Reload",
            "Invert Y-Axis",
            "Music Lvl",
            "SFX LVL",
            "Exit"
        };

        /// <summary>
        /// Angle in degrees, advanced by 10 on every Draw to drive the sine pulse of the selected
        /// entry.
        /// </summary>
        private int pulseAngle = 0;
        /// <summary>
        /// Index into menuSelections, wrapped by Update so it stays within 0 to Length - 1.
        /// </summary>
        private int selected = 0;
        private Texture2D texture;
        /// <summary>
        /// Kept as a current/previous pair so D-pad and thumbstick moves only count on the frame a
        /// press or crossing starts.
        /// </summary>
        GamePadState currentGamePadState, previousGamePadState;

        public PausedState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IPausedState), this);
        }
        /// <summary>
        /// Labels for the exit confirmation box; index 0 ("Exit") is the only choice that actually
        /// leaves.
        /// </summary>
        private static readonly string[] exitGameButtons = new string[] { "Exit", "Return" };
        public override void Update(GameTime gameTime)
        {
            // Runs every frame while paused, so controller vibration stays off even while the
            // guide is open.
            OurGame.killAllVibration();

            // if the guide is active, we do not want to process any additional
            // player input (keyboard, gamepad) because those controls should
            // work on the dashboard
            // in this state, we also don't want to update any logic in our
            // game
            if (Guide.IsVisible)
            {
                // Music is silenced while the guide overlay is shown and restored below at
                // musicVolume / 10, so a level of 7 becomes 0.7.
                OurGame.sound.SetVolume("Music", 0.0f);
                base.Update(gameTime);
                return;
            }
            OurGame.sound.SetVolume("Music", OurGame.musicVolume / 10.0f);

            PlayerIndex player;
            if (Input.WasPressed(PlayerIndexInControl, Buttons.A,
                Keys.Enter, out player))
            {
                if (selected == 5 && !Guide.IsVisible)
                {
                    // The box is asynchronous; the delegate runs when it closes. Only the first
                    // button stops all sound and switches to the start menu. A null result or any
                    // other button leaves the game paused.
                    Guide.BeginShowMessageBox(
                        player,
                        "Leave the game?",
                        "If you exit the game, you will be returned to the main menu.  ",
                        exitGameButtons,
                        0,
                        MessageBoxIcon.Alert,
                        delegate(IAsyncResult result)
                        {
                            int? chosenButton = Guide.EndShowMessageBox(result);
                            if (chosenButton.HasValue && chosenButton.Value == 0)
                            {
                                OurGame.sound.StopAll();
                                GameManager.ChangeState(OurGame.StartMenuState.Value, PlayerIndexInControl);
                            }
                        },
                        null);
                    
                }
                // These are separate ifs, but none of them changes selected, so at most one branch
                // acts per press.
                if (selected == 0)
                {
                    GameManager.PopState();
                }
                if (selected == 1)
                {
                    OurGame.autoReload = !OurGame.autoReload;
                    OurGame.sound.Play("fletcher_02");
                }
                if (selected == 2)
                {
                    // Multiplying by -1 flips between 1 and -1, which Draw shows as "Non Inverted"
                    // and "Inverted". invertYSet records that the player made a choice.
                    OurGame.invertYAxis *= -1;
                    OurGame.invertYSet = true;
                    OurGame.sound.Play("fletcher_02");
                }
                if (selected == 3)
                {
                    // Cycles 0 to 10 and wraps, so 10 goes to 11 and then resets to 0, giving
                    // volumes from 0.0 to 1.0.
                    OurGame.musicVolume++;
                    if (OurGame.musicVolume > 10)
                        OurGame.musicVolume = 0;
                    OurGame.sound.SetVolume("Music", OurGame.musicVolume / 10.0f);
                }
                if (selected == 4)
                {
                    OurGame.sfxVolume++;
                    if (OurGame.sfxVolume > 10)
                        OurGame.sfxVolume = 0;
                    // Sets the "Default" category and plays a sample so the new effects level can
                    // be heard at once.
                    OurGame.sound.SetVolume("Default", OurGame.sfxVolume / 10.0f);
                    OurGame.sound.Play("fletcher_02");
                }
            }

			// move up in the menu
            if (Input.KeyboardState.WasKeyPressed(Keys.Up)
				||
				(currentGamePadState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up == ButtonState.Released) ||
				(currentGamePadState.ThumbSticks.Left.Y > 0.25f && previousGamePadState.ThumbSticks.Left.Y <= 0.25f))
            {
                // Moving up past entry 0 gives -1, which the wrap below turns into the last index.
                this.selected--;
                OurGame.sound.Play("gun_mono");
            }

			// move down in the menu
            if (Input.KeyboardState.WasKeyPressed(Keys.Down)
				||
				(currentGamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released) ||
				(currentGamePadState.ThumbSticks.Left.Y < -0.25f && previousGamePadState.ThumbSticks.Left.Y >= -0.25f)) 
			{
                this.selected++;
                OurGame.sound.Play("gun_mono");
            }

            // verify the selection is on the menu
            if (this.selected < 0)
            {
                // With six entries, -1 becomes 5 (Exit).
                this.selected = this.menuSelections.Length - 1;
            }
            // Moving down from 5 gives 6, which wraps back to 0.
            if (this.selected == this.menuSelections.Length)
            {
                this.selected = 0;
            }
            // B leaves the menu the same way the Resume entry does.
            if (Input.WasPressed(base.PlayerIndexInControl, Buttons.B, Keys.B, out player))
            {
                GameManager.PopState();
            }

            // The pad is sampled here at the end of Update, so the edge checks above compare the
            // readings from the two previous frames.
            this.previousGamePadState = this.currentGamePadState;
            this.currentGamePadState = Input.GamePads[(int)player];
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            var viewport = GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = OurGame.shlopFont.MeasureString(menuSelections[0]);
            // The menu is centred on the measured size of the first entry, then shifted by fixed
            // pixel offsets for the title and the list.
            Vector2 position = (viewportSize - textSize) / 2;
            Vector2 titlePosition = position;
            titlePosition.X += -180;
            titlePosition.Y += -230;
            position.X += -80;
            position.Y += -80;
            // Scale swings between 1.05 and 1.45 as the sine runs from -1 to 1.
            float selectedScale = (float)(1.25 + (0.2f * Math.Sin(MathHelper.ToRadians(this.pulseAngle += 10))));

            OurGame.SpriteBatch.Begin();
            // The overlay is drawn at the origin at its own size, on top of whatever was drawn
            // before this state.
            OurGame.SpriteBatch.Draw(this.texture, Vector2.Zero, Color.White);
            OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, "pause menu", titlePosition, Color.White);

            for (var i = 0; i < menuSelections.Length; i++)
            {
                float scale;
                Color color;
                float layerDepth;
                if (i == this.selected)
                {
                    scale = selectedScale;
                    color = Color.Yellow;
                    layerDepth = 1;
                }
                else
                {
                    scale = 1;
                    color = Color.Red;
                    layerDepth = 0;
                }                

                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, this.menuSelections[i], position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, layerDepth);
                // Entries are stacked 40 pixels apart, starting from the shifted centre point.
                position.Y += 40;
            }

            // The value readout uses fixed screen coordinates and does not follow the viewport
            // size.
            var Y = 550;
            var X = 700;

            //Current Slected Values
            if (selected > 0 && selected < 5)
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Current Value:", new Vector2(500, Y), Color.Yellow);

            switch (selected)
            {
                case 2:
                    var invertYString = "";

                    // Any value other than 1 or -1 shows as an empty string.
                    switch (OurGame.invertYAxis)
                    {
                        case 1: invertYString = "Non Inverted"; break;
                        case -1: invertYString = "Inverted"; break;
                        default: invertYString = ""; break;
                    }

                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, invertYString, new Vector2(X, Y), Color.Yellow);
                    break;
                case 1:
                    var autoReload = "";

                    if (OurGame.autoReload == true)
                    {
                        autoReload = "On";
                    }
                    else
                    {
                        autoReload = "Off";
                    }

                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, autoReload, new Vector2(X, Y), Color.Yellow);
                    break;

                case 3:
                    // The 0 to 10 level times 10 gives the percentage shown, for example 7 becomes
                    // "70%".
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, (OurGame.musicVolume * 10) + "%", 
                        new Vector2(X, Y), Color.Yellow);
                    break;

                case 4:
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, (OurGame.sfxVolume * 10) + "%", 
                        new Vector2(X, Y), Color.Yellow);
                    break;
            }

            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        private Player Player
        {
            get { return player; }
            set { player = value; }
        }

        protected override void LoadContent()
        {
            //Load Overlay Texture
            this.texture = base.Content.Load<Texture2D>("Textures/BlackHalfAlpha");
            // Base content loading runs after the overlay texture has been loaded.
            base.LoadContent();
        }
    }
}
