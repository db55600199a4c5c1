using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using XELibrary4;
using DPSF;
using DPSF.ParticleSystems;

namespace AdventureRPG {
    /// <summary>
    /// Runs the ammo store on top of the shared menu. Each Update copies weapon names, owned ammo
    /// and clip costs into the arrays handed to the base, so the base draws current values. Buying
    /// adds 50 rounds to the selected weapon when the score covers its clip cost, and Back or
    /// Escape pops the screen. Weapons and MaxUnlockedWeapon must be set before the first Update,
    /// and weapons needs at least five items.
    /// </summary>
    public sealed class StoreState : OldBaseMenuState, IStoreState {

        SpriteFont fontArial;
        Weapon[] weapons;        
        int maxUnlockedWeapon = 0;

        Texture2D backgroundImage;

        string[] entries = new string[] { "", "", "", "", "" };
        int[] ammoCounts = new int[5];
        int[] clipCosts = new int[5];

        /// <summary>
        /// The base fields point at these same arrays, so filling them in Update changes what the
        /// base Draw lists.
        /// </summary>
        public StoreState(Game game) : base(game) {
            game.Services.AddService(typeof(IStoreState), this);
            Entries = entries;
            EntryCounts = ammoCounts;
            EntryPrices = clipCosts;
        }

        protected override void LoadContent() {
            GraphicsDevice graphics = base.GraphicsDevice;
            fontArial = Content.Load<SpriteFont>(@"Fonts\ArialFont");
            backgroundImage = Content.Load<Texture2D>(@"Textures\PurchaseAmmoScreen");
            base.LoadContent();
        }        

        public override void Update(GameTime gameTime) {
            for (int i = 0; i < entries.Length; i++) {
                entries[i] = weapons[i].Name;
                ammoCounts[i] = OurGame.PlayingState.Ammo[i];
                clipCosts[i] = weapons[i].ClipCost;
            }
            // Limits the rows drawn and the cursor wrap to unlocked weapons.
            maxEntry = maxUnlockedWeapon;
            PlayerIndex playerIndex;
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.Back, Keys.Escape, out playerIndex)) {
                OurGame.gameManager.PopState();
            }            
            // Score 300 with clip cost 120 gives 50 more rounds and leaves 180; score 100 changes
            // nothing. This runs before base.Update moves the cursor, so it uses the row selected
            // on the previous frame.
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out playerIndex)) {
                if (selected <= maxUnlockedWeapon) {
                    if (OurGame.PlayingState.Score >= weapons[selected].ClipCost) {
                        OurGame.PlayingState.Ammo[selected] += 50;
                        OurGame.PlayingState.Score -= weapons[selected].ClipCost;
                    }
                }
            }            
            base.Update(gameTime);
        }

        public int MaxUnlockedWeapon {
            set { maxUnlockedWeapon = value; }
        }
        public Weapon[] Weapons { set { weapons = value; } }

        /// <summary>
        /// Background and headings go in one batch; base.Draw then opens its own batch for the rows
        /// and cursor, so those appear on top.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            
            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.Draw(backgroundImage, Vector2.Zero, Color.White);
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Cost     Ammo Type     Inventory", new Vector2(380, 230), Color.Black);
            // Drawn black and then yellow 2 pixels lower and right, giving the cash figure a
            // shadow.
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Current Cash\n   $" + OurGame.PlayingState.Score, new Vector2(898, 298), Color.Black);
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, "Current Cash\n   $" + OurGame.PlayingState.Score, new Vector2(900, 300), Color.Yellow);
            OurGame.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Opens no batch of its own, so it must be called between SpriteBatch.Begin and End.
        /// </summary>
        public void DrawAmmoAmounts() {
            int Yval = 200;
            for (int i = 0; i < OurGame.PlayingState.Ammo.Length; i++) {                
                OurGame.SpriteBatch.DrawString(OurGame.shlopFont, OurGame.PlayingState.Ammo[i]+"", new Vector2(100, Yval), Color.White);
                // One 43 px line per row: y 200, 243, 286 and on.
                Yval += 43;
            }
        }

        /// <summary>
        /// Only records who accepted; the purchase itself is handled in Update.
        /// </summary>
        public override void MenuSelected(PlayerIndex playerIndex, int selected) {
            PlayerIndexInControl = playerIndex;
        }

        protected override void CancelMenu() {
            GameManager.PopState();
        }
    }
}
