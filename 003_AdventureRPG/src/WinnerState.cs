/*
 * Shows the victory and credits screen. The credits scroll upward one pixel per Update from the
 * bottom of the screen, each line centred, with the kill count written into the text every frame.
 * Entering the state resets the scroll through StateChanged. Pressing A, or Back or B from any
 * player, returns to the start menu, and in trial mode pushes the buy screen on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XELibrary4;
using DPSF;
using DPSF.ParticleSystems;

namespace AdventureRPG {
    public sealed class WinnerState : BaseGameState, IWinnerState {

        SpriteFont fontArial;
        GraphicsDeviceManager graphics;        

        Texture2D gameOverSceenTextute;

        int yPos;

        List<int> coloredLines;
        /// <summary>
        /// Index 11 is overwritten with the kill count in Update; the empty strings serve as
        /// spacing lines.
        /// </summary>
        string[] credits = new string[] {
        "Congratulations", "", "", "", "You were able", "to save the city", "from the zombie infestation.", "", 
        "", "Total Zombies Killed:", "", "", "", "", "",
        "Credits","","David Dorrenex","twitter.com/JalroLix","Programming","Zombie Voices","Graphics","","",
        "Julian Dorrenex","Playtesting","Zombie Voices","","",
        "Edwin Pelbedor","facebook.com/bravevia","Intro Music","In Game Music","","",
        "Zach Tallabex", "Boom Operator","","","Additional Graphics","www.turbosquid.com","free-3d-textures.com",
        "Dynamic Particle Systems Framework","www.xnaparticles.com"};
        /// <summary>
        /// Indices drawn in yellow instead of red; Initialize copies them into coloredLines so Draw
        /// can call Contains per line.
        /// </summary>
        int[] colorLines = new int[] { 11, 17, 18, 24, 29, 30, 35, 39 };
        Random rand = new Random();

        public WinnerState(Game game)
            : base(game) {            
                game.Services.AddService(typeof(IWinnerState), this);
        }

        public override void Initialize() {
            coloredLines = new List<int>();
            foreach (int i in colorLines) {
                coloredLines.Add(i);
            }
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            GraphicsDevice graphics = base.GraphicsDevice;
            base.LoadContent();
        }
        

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime) {
            credits[11] = OurGame.totalZombiesKilled + "";
            PlayerIndex playerIndex;
            // A counts only from the controlling player, while null lets Back or B come from any
            // player.
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out playerIndex) ||
                Input.WasPressed(null, Buttons.Back, Keys.B, out playerIndex)) {
                PlayerIndexInControl = playerIndex;

                // The start menu replaces this screen first; in trial mode the buy screen is then
                // pushed above it, so it shows first.
                GameManager.ChangeState(OurGame.StartMenuState.Value, PlayerIndexInControl);
                if (Guide.IsTrialMode) {
                    GameManager.PushState(OurGame.BuyScreenState.Value, PlayerIndexInControl);
                }
            }
            // yPos is compared before the decrement, so starting from 720 it resets after 3641
            // Updates, when the compare sees -2921.
            if (yPos-- < -2920) {
                yPos = 720;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime) {
            GraphicsDevice.Clear(Color.Black);

            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.DrawString(OurGame.controllerFont, "'", new Vector2(950, 530), Color.White, 0, Vector2.Zero, .45f, SpriteEffects.None, 1f);
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Main Menu", new Vector2(910, 600), Color.Red);

            // The first line advances 75 pixels and each of the other 43 advances 45, so the
            // 44-line block is 2010 pixels tall and leaves the top of the screen before the reset.
            int pos = yPos;

            int x;

            for(int i = 0; i < credits.Length; i++) {
                // Each line starts at half the viewport width and moves left by half its width
                // measured in its own font.
                x = OurGame.GraphicsDevice.Viewport.Width / 2;
                if (i == 0) {
                    x -= (int)(OurGame.bigShlopFont.MeasureString(credits[i]).X / 2);
                    OurGame.SpriteBatch.DrawString(OurGame.bigShlopFont, credits[i], new Vector2(x, pos), Color.Red);
                    pos += 75;
                }
                else {
                    Color lineColor = Color.Red;
                    if (coloredLines.Contains(i))
                        lineColor = Color.Yellow;
                    x -= (int)(OurGame.shlopFont.MeasureString(credits[i]).X / 2);
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont, credits[i], new Vector2(x, pos), lineColor);
                    pos += 45;
                }
            }
            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        private void drawHUD() {
            
        }

        /// <summary>
        /// Restarting at y 720 puts the first line at the bottom of a 720-pixel screen each time
        /// this screen becomes the current state.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e) {
            if (GameManager.State == Value) {
                yPos = 720;
            }
            base.StateChanged(sender, e);
        }
    }
}
