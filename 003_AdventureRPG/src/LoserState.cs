/*
 * Game-over screen that scrolls a block of result and credit lines upward across a black
 * background. Each Update writes the buildings-cleared and zombies-killed totals into two fixed
 * lines and moves the text up one pixel. Pressing A returns to the start menu, and in trial mode
 * the buy screen is pushed on top. The scroll position restarts whenever this state becomes the
 * active one.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using XELibrary4;
using DPSF;
#endregion

namespace AdventureRPG
{
    public sealed class LoserState : BaseGameState, ILoserState
    {
        SpriteFont fontArial;
        GraphicsDeviceManager graphics;
        Texture2D gameOverSceenTextute;

        int yPos;

        List<int> coloredLines;

        /// <summary>
        /// Index 0 is drawn in the large font. Indexes 7 and 18 are blank slots overwritten with
        /// the two totals on every Update, so moving lines shifts those slots and the colorLines
        /// entries.
        /// </summary>
        string[] credits = { 
                               "DOOMED ZOMBIES",
                               "",
                               "",
                               "",
                               "You were able",
                               "to clear",
                               "",
                               "",
                               "",
                               "buildings",
                               "",
                               "before the zombies",
                               "overran the city.",
                               "",
                               "",
                               "",
                               "Total Zombies Killed:",
                               "",
                               "",
                               "",
                               "",
                               "",
                               "Credits",
                               "",
                               "Sam Rowan",
                               "social.example/samcodes",
                               "Programming",
                               "Zombie Voices",
                               "Graphics",
                               "",
                               "",
                               "Jamie Rowan",
                               "Playtesting",
                               "Zombie Voices",
                               "",
                               "",
                               "Chris Dalton",
                               "social.example/chrisdalton",
                               "Intro Music",
                               "In Game Music",
                               "",
                               "",
                               "Pat Quinn",
                               "Boom Operator",
                               "",
                               "",
                               "Additional Graphics",
                               "www.turbosquid.com",
                               "free-3d-textures.com",
                               "Dynamic Particle Systems Framework",
                               "www.xnaparticles.com"
                           };

        Random rand = new Random();
        
        /// <summary>
        /// Indexes into credits that are drawn yellow instead of red; they must stay aligned with
        /// the credits array.
        /// </summary>
        int [] colorLines = {7,18,24,25,31,36,37,42,46};  
        

        public LoserState(Game game)
            :base(game)
        {
            // Registers this instance under ILoserState so other states can look it up from the
            // game's services.
            game.Services.AddService(typeof(ILoserState), this);
        }

        public override void Initialize()
        {
            coloredLines = new List<int>();
            foreach (int lineNumber in colorLines)
                coloredLines.Add(lineNumber);

            base.Initialize();
        }

        protected override void LoadContent()
        {
            GraphicsDevice gDevice = GraphicsDevice;

            base.LoadContent();
        }
        public override void Update(GameTime gameTime)
        {
            credits[7] = OurGame.buildingsCleared.ToString();
            credits[18] = OurGame.totalZombiesKilled.ToString();

            PlayerIndex pi;
            // A counts only from the controlling player, while B is accepted from any player
            // because null is passed. pi receives whoever pressed.
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out pi) ||
                Input.WasPressed(null, Buttons.B, Keys.B, out pi))
            {
                PlayerIndexInControl = pi;

                GameManager.ChangeState(OurGame.StartMenuState.Value, PlayerIndexInControl);
                // The start menu becomes the current state first, so in trial mode the buy screen
                // sits on top of it.
                if (Guide.IsTrialMode)
                {
                    GameManager.PushState(OurGame.BuyScreenState.Value, PlayerIndexInControl);
                }
            }

          
            // The comparison uses the value before the decrement, so the text moves up one pixel
            // per update. Starting from 720, the condition first holds once yPos reaches -2921,
            // 3641 updates later, and the scroll restarts at 720.
            if (yPos-- < -2920)
            {
                yPos = 720;
            }
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            OurGame.SpriteBatch.Begin();

            int yPosition = yPos;
            OurGame.SpriteBatch.DrawString(OurGame.controllerFont, "'", new Vector2(950, 530), Color.White, 0, Vector2.Zero,.45f, SpriteEffects.None, 1);

            // The label matches the press result: in trial mode the next screen is the buy screen,
            // otherwise the main menu.
            if (Guide.IsTrialMode)
            {
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Next", new Vector2(930, 600), Color.Red);
            }
            else 
            {
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Main Menu", new Vector2(910, 600), Color.Red);
            }


            for (int i = 0; i < credits.Length; i++)
            {
                // Each line is centred horizontally: half the viewport width minus half the
                // measured text width. On a 1280-wide viewport, a 300-pixel line starts at x 490.
                int xx = OurGame.GraphicsDevice.Viewport.Width / 2;
                
                Color fontColor = Color.Red;
               
                if (i == 0)
                {
                    xx = xx - (int)(OurGame.bigShlopFont.MeasureString(credits[i]).X / 2);
                    OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, credits[i], new Vector2(xx, yPosition), Color.Red);
                    // The title line advances 75 pixels and the others 45, so the block's layout
                    // depends on line order.
                    yPosition += 75;
                }
                else
                {
                    if (coloredLines.Contains(i))
                    {
                        fontColor = Color.Yellow;
                    }

                    xx = xx - (int)(OurGame.shlopFont.MeasureString(credits[i]).X / 2);
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, credits[i], new Vector2(xx, yPosition), fontColor);
                    yPosition += 45;
                }
                
            }

            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        private void drawHUD()
        {
          
        }

        /// <summary>
        /// Whenever this state becomes the current one, the scroll is reset to y 720 so the credits
        /// start over from the same place.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
           
            if (GameManager.State == Value)
            {
                yPos = 720;
               
            }

            base.StateChanged(sender, e);
        }

    }
}
