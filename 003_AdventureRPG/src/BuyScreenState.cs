using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace AdventureRPG {
    /// <summary>
    /// Game state that offers the full version for purchase while in trial mode.
    /// </summary>
    public sealed class BuyScreenState : BaseGameState, IBuyScreenState {
        SpriteFont fontArial;
        bool displayNotSignedin = false;
        bool displayNotAllowed = false;
        int displayCounter = 0;
        Texture2D backgroundTexture;

        /// <summary>
        /// Registered as a service so other states can reach it through the interface.
        /// </summary>
        public BuyScreenState(Game game)
            : base(game) {
                game.Services.AddService(typeof(IBuyScreenState), this);            
        }

        protected override void LoadContent() {
            backgroundTexture = Content.Load<Texture2D>("Textures\\BuyScreen");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime) {
            // Vibration is cleared every update so no rumble carries over from gameplay into this
            // screen.
            OurGame.killAllVibration();
            // Once the full version is bought, the game leaves this screen for the main menu.
            if (!Guide.IsTrialMode) {
                OurGame.sound.StopAll();
                GameManager.ChangeState(OurGame.StartMenuState.Value, OurGame.controllingPlayer);    //and accept the change back to main menu
            }

            PlayerIndex playerIndexPressed;
            // About 180 updates after an error the banners are hidden. The counter keeps going
            // down after that.
            if (displayCounter-- < 0) {
                displayNotSignedin = false;
                displayNotAllowed = false;
            }

            int gamerID = -1;

            // Display the buy menu
            if (!Guide.IsVisible && Input.WasPressed(PlayerIndexInControl, Buttons.A, Keys.A, out playerIndexPressed)) {
                try {
                    // gamerIndex maps the controlling pad to a SignedInGamers slot; -1 means no
                    // profile is signed in.
                    gamerID = OurGame.gamerIndex[(int)OurGame.controllingPlayer];
                    // If the user is signed into live, has Live gold access, and is the user
                    // with focus... (confusing!), show offer to purchase
                    if (gamerID != -1 && Gamer.SignedInGamers[gamerID].IsSignedInToLive && Gamer.SignedInGamers[gamerID].Privileges.AllowPurchaseContent) {
                        Guide.ShowMarketplace(playerIndexPressed);
                    } else {
                        OurGame.sound.Play("ErrorSound");
                        // If the user isn't Logged in, show him a banner teling him how to login
                        if (gamerID != -1 && Gamer.SignedInGamers[gamerID].IsSignedInToLive && !Gamer.SignedInGamers[gamerID].Privileges.AllowPurchaseContent) {
                            displayNotAllowed = true;
                            displayCounter = 180;
                        } else {
                            displayNotSignedin = true;
                            displayCounter = 180;
                        }
                    }
                } catch (Exception) {
                    OurGame.sound.Play("ErrorSound");
                    displayNotSignedin = true;
                    displayCounter = 180;
                }
            }

            // Return to main menu.
            if (!Guide.IsVisible && Input.WasPressed(PlayerIndexInControl, Buttons.B, Keys.B, out playerIndexPressed)) {
                OurGame.sound.StopAll();
                // Pops this state, then switches to the main menu.
                GameManager.PopState();    //go ahead and remove this state
                GameManager.ChangeState(OurGame.StartMenuState.Value, playerIndexPressed);    //and accept the change back to main menu
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // Centres the background; a background larger than the viewport gets a negative offset
            // and is cropped evenly on both sides.
            Vector2 backgroundTexturePos = new Vector2((-backgroundTexture.Width + viewport.Width) / 2,
                                       (-backgroundTexture.Height + viewport.Height) / 2);

            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.Draw(backgroundTexture, backgroundTexturePos, Color.White);

        if (displayNotSignedin) {  /* Draw text onscreen saying they are not signed in to LIVE. */
                // 640 assumes a 1280-pixel-wide screen for centring, not the real viewport width.
                float xoffset = 640 - OurGame.shlopFont.MeasureString("You must be signed into LIVE to purchase the full version.").X/2;
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "You must be signed into LIVE to purchase the full version.", new Vector2(xoffset, 525), Color.Yellow);
        } else if (displayNotAllowed) {
                float xoffset = 640 - OurGame.shlopFont.MeasureString("Your profile is not allowed to purchase content.").X/2;
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Your profile is not allowed to purchase content.", new Vector2(xoffset, 525), Color.Yellow);
        }

            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
