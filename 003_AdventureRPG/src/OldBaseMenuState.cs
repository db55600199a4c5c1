/*
 * Provides a shared vertical menu for game states. Update turns keyboard, D-pad and left-stick
 * input into a wrapped selection index and calls the subclass's MenuSelected on accept. Draw lays
 * out rows from the public Entries, EntryCounts and EntryPrices arrays plus a swaying cursor.
 * Subclasses fill those arrays and maxEntry, which caps how many rows are drawn and reachable.
 * LoadContent must run before Draw, since Draw centres on the size of texture and draws
 * arrowTexture.
 */
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Linq;
using XELibrary4;

namespace AdventureRPG {
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public abstract class OldBaseMenuState : BaseGameState, IStartMenuState {
        protected abstract void CancelMenu();
        public abstract void MenuSelected(PlayerIndex playerIndex, int selected);
        /// <summary>
        /// Index of the highlighted row; Update wraps it after each single step up or down.
        /// </summary>
        protected int selected;

        /// <summary>
        /// Both snapshots are compared before being refreshed at the end of Update, so a pad press
        /// is acted on one frame after it is read.
        /// </summary>
        GamePadState currentGamePadState;
        GamePadState previousGamePadState;

        public bool drawCursor = true;
        public bool enterMenu = true;
        int cursorOffset = 0;
        protected Texture2D texture;
        protected Texture2D arrowTexture;
        protected Point menuSize = new Point(1280, 720);

        public string[] Entries;
        public int[] EntryCounts;
        public int[] EntryPrices;
        /// <summary>
        /// Highest row index drawn and selectable; rows past it stay hidden even if Entries is
        /// longer.
        /// </summary>
        public int maxEntry = 0;
        public OldBaseMenuState(Game game) : base(game) { }

        public override void Update(GameTime gameTime) {            
            // Menu input is ignored while the system Guide overlay is open, but base.Update still
            // runs.
            if (!Guide.IsVisible) {
                PlayerIndex playerIndex;

                // Move to the previous menu entry?
                if (Input.KeyboardState.WasKeyPressed(Keys.Up) || currentGamePadState.DPad.Up == ButtonState.Pressed && previousGamePadState.DPad.Up == ButtonState.Released || currentGamePadState.ThumbSticks.Left.Y > 0 && previousGamePadState.ThumbSticks.Left.Y <= 0)
                {
                    OurGame.sound.Play("gun_mono");
                    selected--;
                }

                // Move to the next menu entry?
                if (Input.KeyboardState.WasKeyPressed(Keys.Down) || currentGamePadState.DPad.Down == ButtonState.Pressed && previousGamePadState.DPad.Down == ButtonState.Released || currentGamePadState.ThumbSticks.Left.Y < 0 && previousGamePadState.ThumbSticks.Left.Y >= 0) {
                    OurGame.sound.Play("gun_mono");
                    selected++;
                }

                if (selected < 0) {
                    // With 5 entries and maxEntry 2, moving up from 0 gives -1, which wraps here
                    // to 2; moving down from 2 gives 3, which equals min(5, 3) and wraps back to 0
                    // below.
                    selected = Math.Min(Entries.Length - 1, maxEntry);
                }
                if (selected == (Math.Min(Entries.Length, maxEntry + 1))) {
                    selected = 0;
                }

                // Accept the menu?
                if (Input.WasPressed(PlayerIndexInControl, Buttons.A, Keys.Space, out playerIndex)) {
                    OurGame.sound.Play("fletcher_02");
                    PlayerIndexInControl = playerIndex;
                    MenuSelected(playerIndex, selected);
                }

                previousGamePadState = currentGamePadState;
                // The pad read next is the one for the index WasPressed wrote out.
                currentGamePadState = Input.GamePads[(int)playerIndex];
            }
            base.Update(gameTime);
        }


        public override void Draw(GameTime gameTime) {
            Viewport viewport = GraphicsDevice.Viewport;
            
            // Centres texture in the viewport; a 1280x720 texture on a 1280x720 viewport gives (0,
            // 0), putting the first row at (480, 300).
            Vector2 position = new Vector2(
                (viewport.Width - texture.Width) / 2,
                (GraphicsDevice.Viewport.Height - texture.Height) / 2);
         
            Vector2 bottomPosition = new Vector2( 
                position.X + 480,
                position.Y + 300);

            OurGame.SpriteBatch.Begin();            
            int gamerRowY = 100;
            if (OurGame.networkSession != null) {
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, OurGame.networkSession.AllGamers.ToString(), new Vector2(100, 70), Color.Red);
                // Every gamer advances the row by 30 pixels, but only gamers whose Tag is a Player
                // get a gamertag drawn, leaving a gap for the rest.
                foreach (NetworkGamer gamer in OurGame.networkSession.AllGamers) {
                    Player player = gamer.Tag as Player;
                    if (player != null)
                        OurGame.SpriteBatch.DrawString(OurGame.shlopFont, gamer.Gamertag, new Vector2(100, gamerRowY), Color.Yellow);
                    gamerRowY += 30;
                }
            }               
                    

            // Draw each menu entry in turn.
            if (Entries != null) {                
                // Only rows up to maxEntry are drawn. EntryCounts and EntryPrices must be at least as
                // long as the rows drawn, or indexing throws.
                for (int i = 0; i < Math.Min(Entries.Length, maxEntry+1); i++) {                    
                    // Three columns share one row: the name at +10, the count at +250 and
                    // the price at -100.
                    Vector2 pos = bottomPosition + new Vector2(10, 0);              
                    DrawMenuItem(gameTime, ref pos, i, Entries[i], Color.Green);

                    pos = bottomPosition + new Vector2(250, 0);                                        
                    DrawMenuItem(gameTime, ref pos, i, EntryCounts[i].ToString(), Color.Yellow);

                    pos = bottomPosition + new Vector2(-100, 0);
                    DrawMenuItem(gameTime, ref pos, i, "$ " + EntryPrices[i].ToString(), Color.Yellow);

                    bottomPosition.Y += OurGame.shlopFont.LineSpacing;
                }
            }
            
            // Draw the cursor
            bottomPosition.X = position.X + 250 + (int)(5 * Math.Sin(MathHelper.ToRadians(cursorOffset += 15)));
            // Rows are spaced by the font's LineSpacing, while the cursor steps a fixed 43 pixels
            // per selected index.
            bottomPosition.Y = position.Y + 295 + selected * 43;
            OurGame.SpriteBatch.Draw(arrowTexture, new Vector2(bottomPosition.X, bottomPosition.Y), Color.White);

            // The counter drops once per Draw, so the message shows for as many frames as the
            // value it was set to, centred horizontally at y 625.
            if (OurGame.menuMessageDisplay-- > 0) {
                Vector2 size = OurGame.shlopFont.MeasureString(OurGame.menuMessage);
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, OurGame.menuMessage, new Vector2(GraphicsDevice.Viewport.Width / 2 - size.X / 2, 625), OurGame.menuMessageColor);
            }
            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws text twice, a dark slate gray copy 2 pixels left and then the coloured copy over
        /// it, as a shadow. The origin at half LineSpacing makes position the vertical middle of
        /// the line; null text draws as empty.
        /// </summary>
        protected void DrawMenuItem(GameTime gameTime, ref Vector2 position, int i, string text, Color color) {
            Vector2 origin = new Vector2(0, OurGame.shlopFont.LineSpacing / 2);
            Vector2 backPosition = new Vector2(position.X - 2, position.Y);
            if (text == null) {
                text = "";
            }
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, text, backPosition, Color.DarkSlateGray, 0, origin, 1.0f, 0, 0.0f);
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, text, position, color, 0, origin, 1.0f, 0, 0.0f);
        }
        protected override void LoadContent() {
            arrowTexture = Content.Load<Texture2D>(@"Textures\RevolverIcon");

            // Built only when no texture was assigned before this runs: 1280x720 with mipmaps,
            // filled with opaque black.
            if (texture == null) {
                // Create a texture
                texture = new Texture2D(base.GraphicsDevice, menuSize.X, menuSize.Y, true, SurfaceFormat.Color);

                Color[] color = new Color[menuSize.X * menuSize.Y];
                for (int j = 0; j < color.Length; j++)
                    color[j] = new Color(0.0f, 0, 0, 1.0f);

                texture.SetData(color);
            }

            base.LoadContent();
        }
    }
}
