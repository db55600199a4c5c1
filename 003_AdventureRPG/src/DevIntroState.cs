#region Includes

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XELibrary4;
using System.Threading;
#endregion

namespace AdventureRPG
{
    public sealed class DevIntroState : BaseGameState, IDevIntroState
    {
        private SpriteFont devFont;
        private Vector2 textPos;
        private int colorValue = 255;
        /// <summary>
        /// Counts Update calls, not seconds. At 60 updates per second, 180 keeps the splash up for
        /// about three seconds.
        /// </summary>
        private int screenTimer = 180;
        private Texture2D devIntroTexture;

        public DevIntroState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IDevIntroState), this);
        }

        protected override void LoadContent()
        {
            GraphicsDevice graphicsDevice = GraphicsDevice;

            //Load Intro Stuff
            devFont = OurGame.shlopFont;
            // Draw stretches it to the full viewport, so its aspect ratio follows the screen.
            devIntroTexture = Content.Load<Texture2D>("Textures\\DevSplash");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // if the guide is active, we do not want to process any additional
            // player input (keyboard, gamepad) because those controls should
            // work on the dashboard
            // in this state, we also don't want to update any logic in our
            // game
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            //Decrement Timer
            screenTimer--;

            //Skip Intro
            PlayerIndex player;
            if (Input.WasPressed(null, Buttons.A, Keys.A, out player))
            {
                GameManager.ChangeState(OurGame.TitleIntroState.Value);
            }
            else if (screenTimer < 0)
            {
                GameManager.ChangeState(OurGame.TitleIntroState.Value);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            //Start Sprite Batch
            OurGame.SpriteBatch.Begin();

            //Draw Backdrop
            OurGame.SpriteBatch.Draw(devIntroTexture, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
            
            //End Sprite Batch
            OurGame.SpriteBatch.End();

            //Call Draw in Game Component
            base.Draw(gameTime);
        }
    }
}
