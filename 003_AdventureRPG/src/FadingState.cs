using System;
using System.Linq;

// XNA and GamerServices Libraries
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using XELibrary4;

/*
 * FadingState: A subclass of BaseGameState. 
 * 
 * Use properties in other classes inherited from this class to specify how
 * long to do a fade and what kind of fade to do.
 * You can also use this as a template to make other change level fades, such
 * as melt or pixelate.
 */
namespace AdventureRPG
{
    /// <summary>
    /// Overlay state pushed on top of gameplay: fades a white texture tinted by Color toward
    /// opaque, shows a banner chosen by FadeCode, then after four seconds pops back or switches to
    /// the loser or winner state.
    /// </summary>
    public sealed class FadingState : BaseGameState, IFadingState
    {
        #region Fields
        Texture2D fadeTexture;

        private Texture2D gameOverTexture;
        float fadeAmount;   // 1.0 is black screen

        double fadeStartTime;

        int tempVolume;
        Color color;
        /// <summary>
        /// Codes handled below: -1 game over, -2 victory with no banner, 1 returning to city, 2
        /// going up, 3 going down; any other value fades with no banner and pops like a level
        /// change.
        /// </summary>
        int fadeCode;       // Used in update to request a gameover if fadeCode
        // has a negative value (-1)
        bool newLevel;
        // Banners for level change fades
        Texture2D goingUpTexture, goingDownTexture, toCityTexture;

        #endregion

        #region Properties
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public int FadeCode
        {
            get { return fadeCode; }
            set { fadeCode = value; }
        }

        public bool NewLevel
        {
            get { return newLevel; }
            set { newLevel = value; }
        }
        #endregion


        #region Initialization
        /// <summary>
        /// Constructor for Fading state
        /// </summary>
        /// <param name="game">game</param>
        public FadingState(Game game)
            : base(game)
        {
            // Make this service accessible
            game.Services.AddService(typeof(IFadingState), this);
        }
        #endregion


        #region Update and Draw
        /// <summary>
        /// Update method for Fading state game state
        /// </summary>
        /// <param name="gameTime">game time</param>
        public override void Update(GameTime gameTime)
        {
            // Zero marks "not started"; StateChanged resets it so each fade measures its four
            // seconds from its own first Update.
            if (fadeStartTime == 0)
            {
                fadeStartTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // Stops any rumble left running from gameplay while the screen is covered.
            GamePad.SetVibration(OurGame.controllingPlayer, 0, 0);
            // At 0.25 per second alpha reaches 1.0 after four seconds, matching waitTime, so the
            // state change lands just as the screen goes fully opaque.
            fadeAmount += 0.25f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Wait for a bit (fade has finished), then do a state change
            const double waitTime = 4000;
            // Stays true on every Update once time is up; the state change is what ends the fade,
            // so each branch must leave this state.
            if (gameTime.TotalGameTime.TotalMilliseconds > fadeStartTime + waitTime)
            {
                if (fadeCode == -1)
                {
                    GameManager.ChangeState(OurGame.LoserState.Value, PlayerIndexInControl);
                }
                else if (fadeCode == -2)
                {
                    GameManager.ChangeState(OurGame.WinnerState.Value, PlayerIndexInControl);
                }
                else
                {
                    // Set before popping so the state underneath can see a level change was
                    // requested; nothing here clears it.
                    newLevel = true;
                    GameManager.PopState();
                }
            }
        }

        /// <summary>
        /// Draw method for the Fading state game state.
        /// </summary>
        /// <param name="gameTime">game time</param>
        public override void Draw(GameTime gameTime)
        {
            // Premultiplied: the hue is scaled by fadeAmount and alpha comes straight from it, so
            // Color sets the hue while the fade texture stays pure white.
            Vector4 vectorColor = color.ToVector4() * fadeAmount;
            vectorColor.W = fadeAmount;

            Vector2 origin = new Vector2(
                OurGame.GraphicsDevice.Viewport.Width / 2,
                OurGame.GraphicsDevice.Viewport.Height / 2
                );
            // Top-left corner that centres the game-over banner on screen; integer halves, so odd
            // sizes drift by a pixel.
            origin.X -= gameOverTexture.Width / 2;
            origin.Y -= gameOverTexture.Height / 2;

            // Begin SpriteBatch
            OurGame.SpriteBatch.Begin();

            OurGame.SpriteBatch.Draw(fadeTexture, Vector2.Zero, new Color(vectorColor));

            Vector2 center;

            center = new Vector2(
                OurGame.GraphicsDevice.Viewport.Width / 2,
                OurGame.GraphicsDevice.Viewport.Height / 2);

            switch (fadeCode)
            {
                case -1:
                    OurGame.SpriteBatch.Draw(gameOverTexture, origin, Color.White);
                    break;
                // Level banners sit centred horizontally and 100 pixels above the screen middle,
                // e.g. a 400-wide banner on 1280x720 is drawn at (440, 260).
                case (int)FadeCodes.GoingUp:
                    OurGame.SpriteBatch.Draw(
                        goingUpTexture,
                        center + new Vector2(-goingUpTexture.Width / 2, -100),
                        Color.White);
                    break;
                case (int)FadeCodes.GoingDown:
                    OurGame.SpriteBatch.Draw(
                        goingDownTexture,
                        center + new Vector2(-goingDownTexture.Width / 2, -100),
                        Color.White);
                    break;
                case (int)FadeCodes.GotoCity:
                    OurGame.SpriteBatch.Draw(
                        toCityTexture,
                        center + new Vector2(-toCityTexture.Width / 2, -100),
                        Color.White);
                    break;
                case -2:
                    // Do Nothing for awhile
                    break;

            }
            // End SpriteBatch
            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// This ensures that we're faded in to black when we go to this game state.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        protected override void StateChanged(object sender, EventArgs e)
        {
            // Only resets when this state became the active one, so a second fade restarts from
            // clear rather than from the previous fade's opaque end.
            if (GameManager.State == Value)
            {
                fadeAmount = 0;
                fadeStartTime = 0d;
            }
        }
        #endregion

        #region Content Loader
        /// <summary>
        /// Content loader method.
        /// </summary>
        protected override void LoadContent()
        {
            // Create texture
            fadeTexture = CreateFadeTexture(GraphicsDevice.Viewport.Width,
                GraphicsDevice.Viewport.Height);
            // Use textures for banners in level change fades
            gameOverTexture = Content.Load<Texture2D>("Textures\\GameOverBanner");
            goingUpTexture = Content.Load<Texture2D>("Textures\\GoingUp");
            goingDownTexture = Content.Load<Texture2D>("Textures\\GoingDown");
            toCityTexture = Content.Load<Texture2D>("Textures\\Returning");
            base.LoadContent();
        }

        /// <summary>
        /// Utility method to create the fading texture.
        /// </summary>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <returns>the created Texture2D</returns>
        Texture2D CreateFadeTexture(int width, int height)
        {
            Texture2D texture;
            // Sized to the viewport at load time; a later resolution change leaves the overlay at
            // the old size.
            texture = new Texture2D(GraphicsDevice, width, height, false,
                SurfaceFormat.Color);

            int pixelCount = width * height;
            Color[] pixels = new Color[pixelCount];
            Random rand = new Random();
            for (int pixel = 0; pixel < pixelCount; pixel++)
            {
                // Solid white so the SpriteBatch tint fully decides the fade colour.
                pixels[pixel] = Color.White;
            }

            texture.SetData(pixels);
            return texture;
        }
        #endregion
    }
}
