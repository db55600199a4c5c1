using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace AdventureRPG {
    /// <summary>
    /// Loadout screen: the player browses weapons, assigns unlocked ones to the primary and
    /// secondary slots, and buys the next locked weapon with score used as cash.
    /// </summary>
    public sealed class LoadoutState : BaseGameState, ILoadoutState {
        private SpriteFont font;
        private Weapon[] weapons;
        private int[] loadout;
        /// <summary>
        /// Weapons with index up to and including this value are unlocked; weapons are bought
        /// strictly in index order.
        /// </summary>
        private int maxUnlockedWeapon = 1;
        /// <summary>
        /// Number of weapons the player can cycle through; weaponScales has six columns, so a value
        /// above 6 would index past the table.
        /// </summary>
        private int maxWeapon = 5;
        private bool isNewGame;
        string[] weaponTypeText = { "Primary", "Secondary" };

        // Used for pad and keyboard checks to see changes occur exactly once per press on the controller.
        GamePadState previousGamePadState, currentGamePadState;

        // Keeps track of the weapon displayed or focused for switch or purchase at any point.
        int displayedWeapon;

        bool cashChanged;
        int playerCash;

        // Which loadout slot (0 = primary, 1 = secondary) currently has focus.
        int slotWithFocus;
        
        // Contains scale factors that are used for scaling the weapons up and down.
        // Row 0 is the regular Scale, row 1 is for the Console Holder display.
        float[,] weaponScales = {
                {1.5f, .7f, .5f, 1.0f, 1.0f, 1.5f},
                {1.2f, .4f, .4f, .7f, .7f, 1.2f}
                                 };

        // Keeps track of how long to play the Unlocked message on the screen after buying a new weapon
        int unlockedTimer;

        Texture2D backgroundTexture;

        // Weapon Unlocked Flags.
        bool semiAutoUnlocked;
        bool shotgunUnlocked;
        bool assaultRifleUnlocked;
        bool revolverUnlocked;

        // Base camera arguments for first person shooter style weapon/scope display
        Matrix projection;
        Matrix view;
        // Used to keep track of weapon's rotation for display
        int rotationAngle;

        int prevPlayerLevel;

        Vector3 cameraUpVector = Vector3.Up;


        public LoadoutState(Game game)
            : base(game)
        {
            // Registered under the interface type, unlike the message dialog, which registers
            // under its concrete type.
            game.Services.AddService(typeof(ILoadoutState), this);
        }

        public override void Initialize()
        {
            // A new game resets unlocks to the first two weapons and puts weapon 0 in the primary
            // slot and weapon 1 in the secondary slot. Loadout must already be assigned before
            // this runs.
            if (isNewGame)
            {
                semiAutoUnlocked = shotgunUnlocked = assaultRifleUnlocked = revolverUnlocked = false;
                maxUnlockedWeapon = 1;

                loadout[0] = 0;
                loadout[1] = 1;

                isNewGame = false;
            }

            base.Initialize();
        }

        protected override void LoadContent()
        {
            font = OurGame.shlopFont;

            backgroundTexture = Content.Load<Texture2D>("Textures\\LoadOutScreen");

            base.LoadContent();
        }

        /// <summary>
        /// Ensure the displayed weapon is neither slot's current weapon. With fewer than three
        /// weapons this loop never ends, because every index is in a slot.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Make certain that the displayedWeapon isn't in conflict with either weapon's slot in the loadout
            while (displayedWeapon == loadout[slotWithFocus] ||
                displayedWeapon == loadout[getOtherSlot()] )
                        {
                            displayedWeapon++;
                            if (displayedWeapon >= maxWeapon)
                            {
                                displayedWeapon = 0;
                            }
                        }

            PlayerIndex playerIndex;

            // Choices are done and the user returns to the menu
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.Start, Keys.Enter, out playerIndex))
            {
                // Start or Enter leaves the screen, but the rest of this update still runs.
                GameManager.PopState();
            }

            // Call up Shop screen to buy new weapons
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.Y, Keys.Y, out playerIndex))
            {
                // The store receives the same array and unlock level; changes the store makes to
                // maxUnlockedWeapon are not read back here.
                OurGame.StoreState.Weapons = weapons;
                OurGame.StoreState.MaxUnlockedWeapon = maxUnlockedWeapon;
                GameManager.PushState(OurGame.StoreState.Value, playerIndex);
            }

            // Code to toggle which weapon is being set as either primary or secondary --
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.RightShoulder, Keys.OemPeriod, out playerIndex))  // Period == '>' on QWERTY keyboard
            {
                slotWithFocus++;
                if (slotWithFocus > 1)
                {
                    slotWithFocus = 0;
                }
            }
            else if (Input.WasPressed(OurGame.controllingPlayer, Buttons.LeftShoulder, Keys.OemComma, out playerIndex))  // Comma == '<' on QWERTY keyboard
            {
                slotWithFocus--;
                if (slotWithFocus < 0)
                {
                    slotWithFocus = 1;
                }
            }

            // Code to switch options between weapons available --
            if (Input.KeyboardState.WasKeyPressed(Keys.Right) ||
                (currentGamePadState.DPad.Right == ButtonState.Pressed &&
                 previousGamePadState.DPad.Right == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.X > 0.1 &&
                 previousGamePadState.ThumbSticks.Left.X <= 0.1))
            {
                OurGame.sound.Play("Click");

                // Steps right with wraparound, skipping both slotted weapons, so at least three
                // weapons are needed for the loop to end.
                do {
                        displayedWeapon++;
                        if (displayedWeapon >= maxWeapon)
                        {
                            displayedWeapon = 0;
                        }
                    }
                    // Thumbstick movement counts only when it crosses the 0.1 threshold, so
                    // holding the stick moves one step.
                    while (displayedWeapon == loadout[slotWithFocus] ||
                           displayedWeapon == loadout[getOtherSlot()] );

            }

            if (Input.KeyboardState.WasKeyPressed(Keys.Left) ||
                (currentGamePadState.DPad.Left == ButtonState.Pressed &&
                 previousGamePadState.DPad.Left == ButtonState.Released) ||
                (currentGamePadState.ThumbSticks.Left.X < -0.1 &&
                 previousGamePadState.ThumbSticks.Left.X >= -0.1))
            {
                OurGame.sound.Play("Click");

                do {
                    displayedWeapon--;
                    if (displayedWeapon < 0)
                    {
                        displayedWeapon = maxWeapon - 1;
                    }
                }
                    // Cycle through the weapons until one is found that isn't in EITHER player slot
                    // Prevents all possibility of double weapon situation
                    while (displayedWeapon == loadout[slotWithFocus] ||
                           displayedWeapon == loadout[getOtherSlot()] );
            }

            // Code to select which weapon to put into the loadout --
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.A, Keys.A, out playerIndex))
            {
                // Only unlocked weapons may be slotted. Slotting the displayed weapon makes it
                // equal a loadout entry, and the check at the top of the next update moves the
                // display on.
                if (displayedWeapon <= maxUnlockedWeapon)
                {
                    loadout[0] = displayedWeapon;
                }
                else
                {
                    OurGame.sound.Play("ErrorSound");   //no such weapon to choose
                }
            }

            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.B, Keys.B, out playerIndex))
            {
                if (displayedWeapon <= maxUnlockedWeapon)
                {
                    loadout[1] = displayedWeapon;
                }
                else
                {
                    OurGame.sound.Play("ErrorSound");   //no such weapon to choose
                }
            }

            // Code to select weapon slots --

            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.B, Keys.B, out playerIndex))
            {
                if (displayedWeapon <= maxUnlockedWeapon)
                {
                    loadout[1] = displayedWeapon;
                }
                else
                {
                    OurGame.sound.Play("ErrorSound");   //no such weapon to choose
                }
            }

            // Code to purchase the upgrade to new weapons.
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.X, Keys.X, out playerIndex))
            {
                // Buying is disabled in trial mode.
                if (!Guide.IsTrialMode)
                {
                    // Can buy the next weapon, as long as there's cash
                    if (displayedWeapon == maxUnlockedWeapon + 1)
                    {
                        // Score doubles as cash. Example: with 500 score and a cost of 300, the
                        // purchase leaves 200 and unlocks one more index.
                        if (OurGame.PlayingState.Score >= weapons[displayedWeapon].WeaponCost)
                        {
                            OurGame.PlayingState.Score -= weapons[displayedWeapon].WeaponCost;

                            // Shows the unlocked banner drawn in Draw for two seconds of frames.
                            maxUnlockedWeapon++;
                            unlockedTimer = 120;
                        }
                        else
                        {
                            OurGame.sound.Play("ErrorSound");   //not enough cash
                        }
                    }
                    else if (displayedWeapon <= maxUnlockedWeapon)
                    {
                        OurGame.sound.Play("ErrorSound");   //already bought
                    }
                    else if (displayedWeapon > maxUnlockedWeapon + 1)
                    {
                        OurGame.sound.Play("ErrorSound");   //must upgrade in order
                    }
                }
                else
                {
                    OurGame.sound.Play("ErrorSound");   //buy screen is disabled in trial mode
                }
                
            }

            // No changes to the loadout below this point, just state updates

            previousGamePadState = currentGamePadState;
            // The previous/current pair is rotated after the input checks, so the d-pad and stick
            // edge tests above compare the state from one and two updates ago.
            currentGamePadState = Input.GamePads[(int)OurGame.controllingPlayer];


            // Camera calculations for the first person weapon/scope display...
            float aspectRatio = (float)Game.GraphicsDevice.Viewport.Width /
                (float)Game.GraphicsDevice.Viewport.Height;
            // Field of view of 45 degrees, near plane 0.1 and far plane 250, rebuilt every update
            // in case the viewport aspect ratio changes.
            Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio,
                0.1f, 250.0f, out projection);
            Vector3 cameraPosition = Vector3.Zero;
            // Look straight ahead, as if we are looking down the sights.
            Vector3 cameraLookAtVector = new Vector3(0.0f, 0.0f, -5.0f);
            Matrix.CreateLookAt(ref cameraPosition, ref cameraLookAtVector,
                ref cameraUpVector, out view);

            base.Update(gameTime);
        }

        /// <summary>
        /// Returns 0 or 1, opposite of whatever the slot with focus is.
        /// </summary>
        /// <returns></returns>
        private int getOtherSlot()
        {
            if (slotWithFocus == 0)
                return 1;

            return 0;
        }
         
        public override void Draw(GameTime gameTime)
        {

            // Clear everything and draw the background
            GraphicsDevice.Clear(Color.DarkGray);

            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);
            OurGame.SpriteBatch.End();

                // For rotating the model of the weapon that is being displayed. -----
                Matrix transforms;
                Vector3 weaponPosition = new Vector3(0.7f, 0.4f, -10.0f);

                // Rotation advances one degree per drawn frame, so speed depends on frame rate;
                // the int is converted to radians, so wrapping is harmless.
                rotationAngle++;

                // Set scale based on lookup table that was set up for easy recalibration.
                float weaponScale = weaponScales[0, displayedWeapon];

                // FULL-SIZE WEAPON AT RIGHT SIDE OF SCREEN
                transforms = (Matrix.CreateScale(weaponScale) *
                    Matrix.CreateRotationX(MathHelper.Pi * -.5f) *
                    Matrix.CreateRotationY(
                    MathHelper.ToRadians((float)rotationAngle)) *
                    Matrix.CreateTranslation(weaponPosition));

                DrawObject(weapons[displayedWeapon].Model, ref transforms, projection, view);

                // For displaying the weapons slots on the console in first person style ------

                Vector3 slotWeaponPosition = new Vector3(-5f, 1.2f, -10f);

                // Set scale based on lookup table that was set up for easy recalibration.
                weaponScale = weaponScales[1, loadout[0]];

                // SMALL PRIMARY WEAPON ON CONSOLE AT LEFT
                transforms = (Matrix.CreateScale(weaponScale) *
                    Matrix.CreateRotationX(MathHelper.Pi * -.5f) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(-90f)) *
                    Matrix.CreateTranslation(slotWeaponPosition));

                DrawObject(weapons[loadout[0]].Model, ref transforms, projection, view);

                // Adjust the position for the secondary weapon
                slotWeaponPosition = new Vector3(-5f, -.2f, -10f);

                // Set scale based on lookup table that was set up for easy recalibration.
                weaponScale = weaponScales[1, loadout[1]];

                // SMALL SECONDARY WEAPON ON CONSOLE AT LEFT
                transforms = (Matrix.CreateScale(weaponScale) *
                    Matrix.CreateRotationX(MathHelper.Pi * -.5f) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(-90f)) *
                    Matrix.CreateTranslation(slotWeaponPosition));

                DrawObject(weapons[loadout[1]].Model, ref transforms, projection, view);

                // Set up all the places that the names are going to be written to (text)
                // And then draw them out.

                OurGame.SpriteBatch.Begin();

                // Label the console's weapon slots

                OurGame.SpriteBatch.DrawString(font, weaponTypeText[0] + ": ",

                                        new Vector2(98, 148), Color.Black);
                // Each label is drawn twice: black offset by (-2,-2) as a drop shadow, then
                // coloured on top.
                OurGame.SpriteBatch.DrawString(font, weapons[loadout[0]].Name,
                                    new Vector2(98 + font.MeasureString(weaponTypeText[0] + ": ").X, 148), Color.Black);
                
                OurGame.SpriteBatch.DrawString(font, 

                                        weaponTypeText[0] + ": ",

                                        new Vector2(100, 150), Color.Green);
                OurGame.SpriteBatch.DrawString(font, weapons[loadout[0]].Name,
                                    new Vector2(100 + font.MeasureString(weaponTypeText[0] + ": ").X, 150), Color.Yellow);


                // Secondary
                OurGame.SpriteBatch.DrawString(font, 

                                        weaponTypeText[1] + ": ",
                                        
                                        new Vector2(98, 298), Color.Black);
                OurGame.SpriteBatch.DrawString(font, weapons[loadout[1]].Name,
                                    new Vector2(98 + font.MeasureString(weaponTypeText[1] + ": ").X, 298), Color.Black);
                
                OurGame.SpriteBatch.DrawString(font, 
                                        
                                        weaponTypeText[1] + ": ",
                                        
                                        new Vector2(100, 300), Color.Green);
                OurGame.SpriteBatch.DrawString(font, weapons[loadout[1]].Name,
                                    new Vector2(100 + font.MeasureString(weaponTypeText[1] + ": ").X, 300), Color.Yellow);

                // Players Cash
                OurGame.SpriteBatch.DrawString(font, "Player's current Cash: ",
                                        new Vector2(98, 488), Color.Black);
                OurGame.SpriteBatch.DrawString(font, "$" + OurGame.PlayingState.Score,
                                        new Vector2(223, 528), Color.Black);
                OurGame.SpriteBatch.DrawString(font, "Player's current Cash: ",
                                        new Vector2(100, 490), Color.Green);
                OurGame.SpriteBatch.DrawString(font, "$" + OurGame.PlayingState.Score,
                                        new Vector2(225, 530), Color.Yellow);

                // Name of Weapon that is currently focused

                if (displayedWeapon > maxUnlockedWeapon)
                {
                    // Locked weapons show the cost outside trial mode and a trial notice in trial
                    // mode.
                    if (!Guide.IsTrialMode)
                    {
                        // Changing the integer coordinate position affects the line of the text, lines get wider
                        // causing a tapered down look. Calculations ensure that the lines are the same width
                        int lockedTextX = (int)OurGame.shlopFont.MeasureString("Locked.  Cost is: " +
                            weapons[displayedWeapon].WeaponCost).X;
                        // Centres the text horizontally and then shifts it 75 pixels right.
                        // Example: width 1280 and text 300 give 640 - 150 + 75 = 565.
                        lockedTextX = (int)((double)GraphicsDevice.Viewport.Width / 2 - lockedTextX / 2d);
                        lockedTextX += 75;  //a little more shifted right...

                        OurGame.SpriteBatch.DrawString(OurGame.shlopFont,
                        "Locked.  Cost is: " + weapons[displayedWeapon].WeaponCost, 
                        new Vector2(lockedTextX - 2, 233), Color.Green, MathHelper.ToRadians(22.5f),
                        Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.shlopFont,
                        "Locked.  Cost is: " + weapons[displayedWeapon].WeaponCost, new Vector2(lockedTextX, 235),
                        Color.Red, MathHelper.ToRadians(22.5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // Changing the integer coordinate position affects the line of the text, lines get wider
                        // causing a tapered down look. Calculations ensure that the lines are the same width
                        int lockedTextX = (int)OurGame.shlopFont.MeasureString("Locked in Trial Mode").X;
                        lockedTextX = (int)((double)GraphicsDevice.Viewport.Width / 2 - lockedTextX / 2d);
                        lockedTextX += 75;  //a little more shifted right...

                        OurGame.SpriteBatch.DrawString(OurGame.shlopFont,
                        "Locked in Trial Mode", new Vector2(lockedTextX - 2, 233),
                        Color.Green, MathHelper.ToRadians(22.5f), Vector2.Zero,
                        1.0f, SpriteEffects.None, 0);
                        OurGame.SpriteBatch.DrawString(OurGame.shlopFont,
                        "Locked in Trial Mode", new Vector2(lockedTextX, 235),
                        Color.Red, MathHelper.ToRadians(22.5f), Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                    }
                }

                //Label the huge version of the weapon on screen (directly in front of the console)
                int xoffset = (int)font.MeasureString(weapons[displayedWeapon].Name).X;
                xoffset = (int)((double)GraphicsDevice.Viewport.Width / 2 - (int)((float)xoffset / 2));

                OurGame.SpriteBatch.DrawString(font,
                weapons[displayedWeapon].Name,
                new Vector2(xoffset + 48, 388), Color.Black);
                OurGame.SpriteBatch.DrawString(font,
                weapons[displayedWeapon].Name,
                new Vector2(xoffset + 50, 390), Color.Green);

                // Write out the "New Unlocked" message if something was recently unlocked
                if (unlockedTimer > 0)
                {
                    // Counts down once per drawn frame, so the banner's duration is measured in
                    // frames.
                    unlockedTimer--;
                    int xx = (int)OurGame.shlopFont.MeasureString(weapons[maxUnlockedWeapon].Name + " has been unlocked!").X;
                    xx = (int)((double)GraphicsDevice.Viewport.Width / 2 - xx / 2d);
                    OurGame.SpriteBatch.DrawString(OurGame.shlopFont,
                        weapons[maxUnlockedWeapon].Name + " has been unlocked!", 
                        new Vector2(xx, 450), Color.Black);
                }
                OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        // Draws a model with adjusted transforms (world origin, lookat, up, and etc.)
        private void DrawObject(Model model, ref Matrix world, Matrix projection, Matrix view)
        {
            // Absolute bone transforms are copied out so each mesh sits at its own bone within the
            // world matrix.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect basicEffect in mesh.Effects)
                {
                    // Fog values are set but take no effect while FogEnabled is false.
                    basicEffect.FogEnabled = false;
                    basicEffect.FogColor = new Vector3(0.1f, 0.1f, 0.1f);
                    basicEffect.FogStart = 5.0f;
                    basicEffect.FogEnd = 150.0f;

                    // Strong ambient and emissive light keep the models bright from any rotation
                    // angle.
                    basicEffect.EnableDefaultLighting();
                    basicEffect.PreferPerPixelLighting = false;
                    basicEffect.AmbientLightColor = new Vector3(0.8f, 0.8f, 0.8f);
                    basicEffect.EmissiveColor = new Vector3(0.7f, 0.7f, 0.7f);

                    basicEffect.World = transforms[mesh.ParentBone.Index] * world;
                    basicEffect.Projection = projection;
                    basicEffect.View = view;
                }

                mesh.Draw();
            }
        }

        public Weapon[] Weapons
        {
            set { weapons = value; }
        }

        /// <summary>
        /// The same array is shared with the caller, so changes to the slots are seen by whoever
        /// set it.
        /// </summary>
        public int[] Loadout
        {
            get { return loadout; }
            set { loadout = value; }
        }

        public int MaxWeapon
        {
            set { maxWeapon = value; }
        }

        public bool IsNewGame
        {
            set { isNewGame = value; }
        }

    }
}
