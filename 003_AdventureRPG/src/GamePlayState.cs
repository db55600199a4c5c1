/*
 * Provides the base class for the game's states and the title screen state. BaseGameState gives
 * each state the game's ContentManager and the game cast to AdventureRPG. TitleIntroState loads
 * the start screen texture, keeps the menu music playing and blinks a prompt. On Start or A it
 * records the pressing player and moves to the start menu state. On Back or Escape it opens a
 * confirm box that can exit the game. Input is ignored while the Guide overlay is visible.
 */
using SkinnedModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XELibrary4;
using DunGen;
using DPSF.ParticleSystems;

namespace AdventureRPG
{
    public class BaseGameState : GameState
    {
        protected AdventureRPG OurGame;
        protected ContentManager Content;
        public BaseGameState(Game game)
            : base(game)
        {
            Content = game.Content;
            // The cast throws InvalidCastException when the Game is not an AdventureRPG, so every
            // state needs that game type.
            OurGame = (AdventureRPG)game;
        }
    }

    public sealed class TitleIntroState : BaseGameState, ITitleIntroState
    {
        /// <summary>
        /// Order matters: the message box callback exits only when index 0 is chosen.
        /// </summary>
        private static readonly string[] yesnoButtons = { "Exit to Dashboard.", "Return to Game" };

        Texture2D startScreenTexture;

        bool gameFlash;

        public TitleIntroState(Game game) : base(game)
        {
            // The service container rejects a second registration of the same type, so only one
            // instance can be built per game.
            game.Services.AddService(typeof(ITitleIntroState), this);
        }
        
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            startScreenTexture = Content.Load<Texture2D>(@"Textures\StartScreen");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (!OurGame.sound.IsPlaying("MenuMusic"))
            {
                OurGame.sound.Play("MenuMusic");
            }

            // This toggles only on updates whose millisecond part is an exact multiple of 100, for
            // example at 1.300 s but not at 1.316 s, so the blink depends on which frames land on
            // those values.
            if (gameTime.TotalGameTime.Milliseconds % 100 == 0)
            {
                gameFlash = !gameFlash;
            }

            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            PlayerIndex aPlayer;
            if (Input.WasPressed (null, Buttons.Start, Keys.Space, out aPlayer) ||
                Input.WasPressed (null, Buttons.A, Keys.A, out aPlayer))
            {
                // aPlayer holds the index reported by whichever WasPressed call matched, and the
                // start menu opens with that player in control.
                OurGame.controllingPlayer = aPlayer;
                GameManager.ChangeState(OurGame.StartMenuState.Value, OurGame.controllingPlayer);
            }

            if (!Guide.IsVisible )
            {
                if (Input.WasPressed (null, Buttons.Back, Keys.Escape, out aPlayer) && !Guide.IsVisible)
                {
                    Guide.BeginShowMessageBox(aPlayer, "Exit", "Are you sure you wish to exit the game?", yesnoButtons, 0, MessageBoxIcon.Alert, asyncResult =>
                        {
                            if (Guide.EndShowMessageBox(asyncResult)==0)
                                OurGame.Exit(); 
                            return;
                    }, null);
                }
            }

            base.Update(gameTime);

        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            OurGame.SpriteBatch.Begin();

            OurGame.SpriteBatch.Draw(startScreenTexture, Vector2.Zero, Color.White);

            if (gameFlash)
            {
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Press Start!", new Vector2(550, 600), Color.White);
            }
            OurGame.SpriteBatch.End();


            base.Draw(gameTime);
        }
    }
}
