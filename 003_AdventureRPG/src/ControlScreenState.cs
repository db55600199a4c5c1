using System;

// XNA and GamerServices Libraries
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using XELibrary4;

/*
 * ControlScreenState: A subclass of BaseGameState that allows the user to view the
 * control screen in the MenuState.
 */
namespace AdventureRPG
{
    /// <summary>
    /// Help screen that cycles through the pages with A, cross-fading out of the previous page, and
    /// pops back with B.
    /// </summary>
    public sealed class ControlScreenState : BaseGameState, IControlScreenState
    {
        #region Fields

        SpriteFont fontArial;
        Texture2D[] controlScreenTexture;
        /// <summary>
        /// Must match the length of controlScreenTexture set in LoadContent, or changeScreen
        /// indexes past the array.
        /// </summary>
        int numScreens = 2;
        int currentScreen;
        TimeSpan prevTime;
        int fadeCounter;
        int prevScreen;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor for ControlScreen state
        /// </summary>
        /// <param name="game"></param>
        public ControlScreenState(Game game)
            : base(game)
        {
            // Make this service accessible
            game.Services.AddService(typeof(IControlScreenState), this);
        }
        #endregion

        #region Content Loader
        /// <summary>
        /// Content loader method
        /// </summary>
        protected override void LoadContent()
        {
            //Locate assets in the Content dir
            GraphicsDevice tempDevice = GraphicsDevice;

            controlScreenTexture = new Texture2D[numScreens];
            controlScreenTexture[0] = Content.Load<Texture2D>("Textures\\ControlScreen");
            controlScreenTexture[1] = Content.Load<Texture2D>("Textures\\HUDInfo");
            base.LoadContent();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Update method for controlscreen state
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // While the system Guide is open, input is ignored so presses meant for it do not page
            // or close this screen.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            PlayerIndex playerIndex;

            // Check for user inputs for menu navigation:
            if (Input.WasPressed(PlayerIndexInControl, Buttons.B,
                Keys.B, out playerIndex))
            {
                // No return follows, so A pressed in the same frame still changes the page after
                // the pop is requested.
                GameManager.PopState();
            }

            if (Input.WasPressed(PlayerIndexInControl, Buttons.A,
                Keys.A, out playerIndex))
            {
                prevTime = gameTime.TotalGameTime;
                changeScreen();
            }



            base.Update(gameTime);
        }

        /// <summary>
        /// Draw method for ControlScreen State
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.Draw(controlScreenTexture[currentScreen], Vector2.Zero, Color.White);

            // The fade runs per Draw call, not per elapsed time: 255 down by 4 takes 64 frames,
            // about a second at 60 fps.
            if (fadeCounter > 0)
            {
                fadeCounter -= 4;
                // Previous page drawn over the new one with equal colour and alpha, suiting
                // premultiplied alpha, so it fades out evenly.
                OurGame.SpriteBatch.Draw(controlScreenTexture[prevScreen], Vector2.Zero, new Color(fadeCounter, fadeCounter, fadeCounter, fadeCounter));
            }
            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion

        #region Utility methods
        // Method to change the current Screen when A is pressed.
        private void changeScreen()
        {
            prevScreen = currentScreen;
            currentScreen++;
            // Wraps to the first page after the last one.
            if (currentScreen >= numScreens)
            {
                currentScreen = 0;
            }
            if (prevScreen >= numScreens)
            {
                prevScreen = 0;
            }
            // Starts the cross-fade with the previous page fully opaque.
            fadeCounter = 255;
        }
        #endregion
    }
}
