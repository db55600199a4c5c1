using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace AdventureRPG
{
    /// <summary>
    /// Shared base for the menus. It animates the title in and out with two timers, moves a
    /// highlight through Entries and passes the chosen index to MenuSelected. Entries must be set
    /// before the first Update, and ItemPositions must be at least as long as Entries, or drawing
    /// fails.
    /// </summary>
    public abstract class BaseMenuState : BaseGameState, IStartMenuState
    {
        // Gamepad states used to determine button presses.
        private GamePadState currentGamePadState;
        private GamePadState previousGamePadState;

        // The current option as selected by the player.
        protected int selected;

        // The index offset of the cursor (used for menu animations).
        private int cursorOffset;

        public bool leaveMenu = false;
        /// <summary>
        /// Rises by 7 per update while leaveMenu is set. The game starts once it reaches 500, which
        /// takes 72 updates.
        /// </summary>
        public int exitChangeTimer = 0;
        public bool startGame = false;
        /// <summary>
        /// Falls by 7 per update, starting at 500. Draw subtracts it from the title's y, so the
        /// title slides down from 400 px above the screen to y = 100. It reaches 0 after 72 updates
        /// (504 / 7).
        /// </summary>
        public int enterChangeTimer = 500;
        public bool enterMenu = true;

        protected Texture2D texture;

        private RenderTarget2D mapRenderTarget;
        private Texture2D blockTexture;
        private Texture2D woodFloorTexture;
        // An array of the options to make it easier to work with them all

        public bool drawCursor = true;
        public Texture2D[] Entries = null;
        public int[] ItemPositions = null; //y positions of the items

        private Texture2D[] zombieTextures;
        private Texture2D selectedTexture;

        /// <summary>
        /// Matches the fixed x of 640 that Draw uses to center the title.
        /// </summary>
        protected Point menuSize = new Point(1280, 720);

        private List<Rectangle> mapBoundRects;

        private Random rand = new Random();


        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <param name="game">The game instance</param>
        public BaseMenuState(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Called when the user cancels the menu.
        /// </summary>
        protected abstract void CancelMenu();

        /// <summary>
        /// Called when the user has selected a menu entry.
        /// </summary>
        /// <param name="playerIndex">The player who selected the menu entry.</param>
        /// <param name="selected">The menu item the player selected.</param>
        public abstract void MenuSelected(PlayerIndex playerIndex, int selected);

        /// <summary>
        /// Updates this class.  Contains logic for user input.
        /// </summary>
        /// <param name="gameTime">The current gametime.</param>
        public override void Update(GameTime gameTime)
        {
            // While the Guide overlay is open, input is ignored and both animation timers stand
            // still.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            if (enterMenu)
            {
                enterChangeTimer -= 7;

                if (enterChangeTimer <= 0)
                {
                    enterMenu = false;
                    enterChangeTimer = 0;
                }
            }

            if (leaveMenu)
            {
                exitChangeTimer += 7;
                if (exitChangeTimer >= 500)
                {
                    leaveMenu = false;
                    this.startGame = true;
                    // startGame is handled just below in this same update, so the state change
                    // happens on the update the timer crosses 500. exitChangeTimer is then back at
                    // 0.
                    exitChangeTimer = 550;

                }
            }
            if (startGame)
            {
                OurGame.sound.Play("EngineStart");
                // The state change comes first so that PlayingState is current when StartGame
                // runs.
                GameManager.ChangeState(OurGame.PlayingState.Value, PlayerIndexInControl);
              
                OurGame.PlayingState.StartGame();
                exitChangeTimer = 0;
                startGame = false;
            }

            // Check for user up input (configured for keyboard OR gamepad.)
            PlayerIndex player;
            // D-pad and stick count only on the update they go from released to pressed, or cross
            // from zero. A held direction moves the highlight once, not every update. Left and
            // right move the highlight the same way as up and down.
            if (Input.KeyboardState.WasKeyPressed(Keys.Up) ||
                (currentGamePadState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.Y > 0 && previousGamePadState.ThumbSticks.Left.Y <= 0))
            {
                // Decrement the selected value to move up in the list.
                OurGame.sound.Play("Click");
                selected--;
            }

            // Check for user down input (configured for keyboard OR gamepad.)
            if (Input.KeyboardState.WasKeyPressed(Keys.Down) ||
                (currentGamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.Y < 0 && previousGamePadState.ThumbSticks.Left.Y >= 0))
            {
                // Increment the selected value to move down the list
                OurGame.sound.Play("Click");
                selected++;
            }

            // Check for user left input (configured for keyboard OR gamepad.)
            if (Input.KeyboardState.WasKeyPressed(Keys.Left) ||
                (currentGamePadState.DPad.Left == ButtonState.Pressed && previousGamePadState.DPad.Left == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.X < 0 && previousGamePadState.ThumbSticks.Left.X >= 0))
            {
                // Decrement the selected value to move up in the list.
                OurGame.sound.Play("Click");
                selected--;
            }

            // Check for user right input (configured for keyboard OR gamepad.)
            if (Input.KeyboardState.WasKeyPressed(Keys.Right) ||
                (currentGamePadState.DPad.Right == ButtonState.Pressed && previousGamePadState.DPad.Right == ButtonState.Released)||
                (currentGamePadState.ThumbSticks.Left.X > 0 && previousGamePadState.ThumbSticks.Left.X <= 0))
            {
                // Increment the selected value to move down the list
                OurGame.sound.Play("Click");
                selected++;
            }

            // Check for wrapping up
            if (selected < 0)
                // Circle round to the last
                selected = Entries.Length - 1;

            // Check for wrapping down
            if (selected >= Entries.Length)
                // Go back to the start
                selected = 0;

            // Begin a menu option selection if the player
            // presses Space or A
            if (Input.WasPressed(
                PlayerIndexInControl,
                Buttons.A, Keys.Space,
                out player))
            {
                // Make the player who hit the key the active player.
                PlayerIndexInControl = player;

                // Respond to selection
                MenuSelected(player, selected);
            }


            // Save the previous gamepad state for comparison in the Update method.
            previousGamePadState = currentGamePadState;
            // Read the current gamepad state.
            currentGamePadState = Input.GamePads[(int)player];

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the menu on screen.
        /// </summary>
        /// <param name="gameTime">The current gametime.</param>
        public override void Draw(GameTime gameTime)
        {
            // Find the center of the screen
            Viewport viewport = GraphicsDevice.Viewport;
           
            // Draw the background
            Vector2 background = new Vector2((viewport.Width - texture.Width) / 2,
                (GraphicsDevice.Viewport.Height - texture.Height) / 2);

            Vector2 position = new Vector2(640, 300);

            OurGame.SpriteBatch.Begin();
            
            int yPos = 100;
            if (!leaveMenu)
            {
                // The black copy is drawn 2 px up and left before the colored copy, so the colored
                // text lands on top as a drop shadow.
                float x = 640 - OurGame.bigShlopFont.MeasureString("DOOMed Zombies").X / 2.0f;
                OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, "DOOMed Zombies", new Vector2(x - 2, (yPos - enterChangeTimer - 2)), Color.Black);
                OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, "DOOMed Zombies", new Vector2(x, (yPos - enterChangeTimer)), Color.Red);
            }
            else
            {
                // While leaving, the title gives way to the driving message, drawn with the same
                // shadow.
                int startX = (int)(GraphicsDevice.Viewport.Width / 2.0f - OurGame.bigShlopFont.MeasureString("Driving to the city...").X / 2.0f);
                OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, "Driving to the city...", new Vector2(startX - 2, (yPos - enterChangeTimer - 2)), Color.Black);
                OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, "Driving to the city...", new Vector2(startX, yPos - enterChangeTimer), Color.LimeGreen);
            }

            Vector2 center = new Vector2(viewport.Width / 2, GraphicsDevice.Viewport.Height / 2);

            if (Entries != null && ItemPositions != null)
            {
                // The highlight is drawn before the entries so the entry textures sit over it. It
                // uses the selected entry's size.
                Rectangle rect = new Rectangle((int)(center.X - Entries[selected].Width / 2), ItemPositions[selected], Entries[selected].Width, Entries[selected].Height);
                OurGame.SpriteBatch.Draw(selectedTexture, rect, Color.Green);
                // Loop around for each option
                for (int i = 0; i < Entries.Length; i++)
                {
                    // Width / 2 is integer division. For example, a 301 px texture on a 1280 px
                    // viewport is placed at x = 640 - 150 = 490.
                    int middle = (int)(center.X - Entries[i].Width / 2);
                    
                    position.Y = ItemPositions[i];
                    position.X = middle;
                    
                    // Check whether to draw as selected
                    if (selected == i)
                    {
                        OurGame.SpriteBatch.Draw(Entries[i], position, Color.Yellow);
                    }
                    else
                    {
                        OurGame.SpriteBatch.Draw(Entries[i], position, Color.Red);
                    }
                }
            }
                // Counts down once per draw. A value of 120 shows the message for 120 draws. It
                // keeps falling below zero afterwards, so only setting it positive again brings
                // the message back.
                if (OurGame.menuMessageDisplay-- > 0)
                {
                    Vector2 stringSize = OurGame.shlopFont.MeasureString(OurGame.menuMessage);
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, OurGame.menuMessage,
                                   new Vector2(GraphicsDevice.Viewport.Width / 2 - stringSize.X / 2,
                                               600), OurGame.menuMessageColor);
           }
                OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        protected void DrawMenuItem(GameTime gameTime, ref Vector2 position, int i, Texture2D text)
        {
            Color colour = Color.White;

           

            Vector2 offset = new Vector2(0, OurGame.shlopFont.LineSpacing / 2);

            Vector2 drawPos;

            drawPos = new Vector2(position.X - 2, position.Y);
            
            position.Y += OurGame.shlopFont.LineSpacing;
        }


        protected override void LoadContent()
        {
            // Builds a 1280x720 opaque black background only if a subclass has not set one first.
            if (texture == null)
            {
                texture = new Texture2D(GraphicsDevice, menuSize.X, menuSize.Y, true,
                                             SurfaceFormat.Color);

                uint[] data = new uint[menuSize.X * menuSize.Y];

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = new Color(0f, 0f, 0f, 1f).PackedValue;
                }

                texture.SetData(data);
            }

            selectedTexture = Content.Load<Texture2D>("Textures\\WhiteSquare");

            base.LoadContent();
        }
    }
}
