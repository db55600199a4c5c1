/*
 * Runs the game itself, and Update takes each step in a set order. First it finishes any move that
 * a fade handed back. Then it checks for death, pause and input, runs either the city branch
 * (doors, store, ending) or the building branch (weapon, zombies, ladders), and last ages the
 * blood splatters. Every move between the city and a floor goes through Fade, which records
 * fadeMove and pushes FadingState; FinishMove carries the move out on the first Update after
 * FadingState sets NewLevel. The fields building and floor choose the scene, the levStats row and
 * the kill-counter slot, building * 5 + floor. StartGame must run before Update or Draw, because
 * it creates player, weapons and buildings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DPSF;
using XELibrary4;

namespace AdventureRPG
{
    /// <summary>
    /// The gameplay: the city with its five buildings and the store, the generated floors inside
    /// the buildings, and the overlays (pause, cut scenes, fades, loadout) pushed on top of it.
    /// It stays visible under those overlays but is only updated while it is the current state.
    /// </summary>
    public sealed class PlayingState : BaseGameState, IPlayingState
    {
        #region Fields
        /// <summary>
        /// Level spawn cells are multiplied by this to get world units in RaiseZombies, so cell (3,
        /// 4) becomes (6, 8).
        /// </summary>
        const int cubeSize = 2;
        /// <summary>
        /// Sets the stride of levStats and of ZombiesKilledPerLevel, so building 2, floor 3 uses
        /// slot 13. ExitOpen also uses it to find the top floor, which is floor 4.
        /// </summary>
        const int floorsPerBuilding = 5;
        /// <summary>
        /// Counted in Update calls, not in seconds: UpdateWeapon takes one off per update while a
        /// reload runs.
        /// </summary>
        const int reloadFrames = 60;
        /// <summary>
        /// The number of updates a zombie plays Die1 before it stops being alive and counts as a
        /// kill.
        /// </summary>
        const int deathFrames = 60;
        /// <summary>
        /// Given to every zombie as it rises.
        /// </summary>
        const int chaseDistance = 10;
        /// <summary>
        /// Near measures only the X/Z distance, so a ladder within 1.5 units counts at any height.
        /// </summary>
        const float ladderReach = 1.5f;
        /// <summary>
        /// SetFog and InView share this value, so anything past the dungeon fog's end is never sent
        /// to the renderer.
        /// </summary>
        const float dungeonFogEnd = 25;
        /// <summary>
        /// The weapon in hand: its size, and where it sits in front of the camera (low and to the right).
        /// </summary>
        const float weaponScale = 0.15f;
        /// <summary>
        /// Applied in camera space before the inverse view in DrawWeapon, so X points right, Y up
        /// and -Z ahead of the eye.
        /// </summary>
        static readonly Vector3 weaponOffset = new Vector3(0.22f, -0.18f, -0.5f);

        /// <summary>
        /// One row per floor, row building * 5 + floor: X how many zombies rise (at most 20), Y
        /// the kills that open the exit ladder, Z their health, W their speed.
        /// </summary>
        static readonly Vector4[] levStats = {
            new Vector4(6, 4, 50, 0.30f), new Vector4(7, 5, 55, 0.31f), new Vector4(8, 5, 60, 0.33f),
            new Vector4(9, 6, 65, 0.34f), new Vector4(10, 7, 70, 0.35f),
            new Vector4(8, 5, 70, 0.36f), new Vector4(9, 6, 75, 0.38f), new Vector4(10, 7, 80, 0.39f),
            new Vector4(11, 7, 85, 0.40f), new Vector4(12, 8, 90, 0.41f),
            new Vector4(10, 7, 90, 0.42f), new Vector4(11, 7, 95, 0.44f), new Vector4(12, 8, 100, 0.45f),
            new Vector4(13, 9, 105, 0.46f), new Vector4(14, 10, 110, 0.47f),
            new Vector4(12, 8, 110, 0.49f), new Vector4(13, 9, 115, 0.50f), new Vector4(14, 10, 120, 0.51f),
            new Vector4(15, 10, 125, 0.53f), new Vector4(16, 11, 130, 0.54f),
            new Vector4(14, 10, 130, 0.55f), new Vector4(15, 10, 135, 0.56f), new Vector4(16, 11, 140, 0.57f),
            new Vector4(18, 12, 150, 0.59f), new Vector4(20, 14, 160, 0.60f)
        };

        /// <summary>
        /// The clip each zombie type starts with: shambler, walker, chaser.
        /// </summary>
        static readonly string[] startClips = { "Shamble", "Walk1", "Run1" };

        /// <summary>
        /// Created anew in StartGame; it is null until then, and every property and update reads
        /// through it.
        /// </summary>
        Player player;
        Weapon[] weapons;
        Building[] buildings;
        /// <summary>
        /// The player's Scene switches between these two scenes. dungeonScene is reused for every
        /// floor, and EnterFloor swaps in that floor's boxes.
        /// </summary>
        WorldScene city = new WorldScene();
        WorldScene dungeonScene = new WorldScene();
        /// <summary>
        /// Player uses these boxes to find doors. GotoCity places the player in front of them, and
        /// DrawCity draws the doors from them.
        /// </summary>
        BoundingBox[] doorBoxes;
        Vector3[] blockCenters;
        /// <summary>
        /// The same half extents build each block's collision box and scale blockModel in DrawCity.
        /// </summary>
        Vector3 blockHalfSize = new Vector3(6, 5, 6);
        /// <summary>
        /// The store's counter, just behind where Player finds the store (storeLocation).
        /// </summary>
        Vector3 storeCenter = new Vector3(0.1f, 1.25f, 47.5f);
        /// <summary>
        /// Scales the store block in DrawCity and builds its collision box.
        /// </summary>
        Vector3 storeHalfSize = new Vector3(1.5f, 1.25f, 1);

        /// <summary>
        /// Each splatter owns a particle system registered with particleManager. Update removes
        /// both once ParticleTimer runs out, and StartGame removes those left from a previous game.
        /// </summary>
        List<BloodSplatter> splatters = new List<BloodSplatter>();
        ParticleSystemManager particleManager = new ParticleSystemManager();
        /// <summary>
        /// Used only to give each rising zombie a random yaw.
        /// </summary>
        Random rand = new Random();

        /// <summary>
        /// The building the player is in, or -1 in the city, and the floor within it.
        /// </summary>
        int building = -1, floor;
        /// <summary>
        /// The move asked of the last fade, carried out when it hands back with NewLevel.
        /// </summary>
        FadeCodes fadeMove;
        /// <summary>
        /// The door chosen in UpdateCity. It becomes building only when the NextLevel fade
        /// finishes, so building stays -1 and the city keeps drawing during the fade.
        /// </summary>
        int targetBuilding;
        /// <summary>
        /// buildingWasCleared carries a cleared building over to GotoCity, which then adds to
        /// buildingsCleared exactly once. lastMessageShown stops the closing cut scene from being
        /// pushed again.
        /// </summary>
        bool buildingWasCleared, lastMessageShown;

        /// <summary>
        /// All filled in LoadContent; StartGame and Draw depend on them.
        /// </summary>
        Model floorModel, doorModel, groundModel, blockModel, ladderModel;
        Model[] zombieModels, wallModels, weaponModels, decorationModels;
        /// <summary>
        /// Two textures of each kind, chosen for each floor by its FloorTextureIndex and
        /// CeilingTextureIndex.
        /// </summary>
        Texture2D[] floorTextures, ceilingTextures;
        Texture2D whiteTexture;
        #endregion

        /// <summary>
        /// Builds the city's collision boxes once, from fixed positions; the ground comes later, in
        /// LoadContent.
        /// </summary>
        public PlayingState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IPlayingState), this);

            // Five blocks along the street, the first straight ahead of the player's start, each with its door
            // box on the front face.
            blockCenters = new Vector3[5];
            doorBoxes = new BoundingBox[5];
            List<BoundingBox> sceneBoxes = new List<BoundingBox>();
            for (int i = 0; i < blockCenters.Length; i++)
            {
                // Y equals the half height, so each block stands on the ground: block 0 is centred
                // at (10, 5, -16) and block 4 at (90, 5, -16).
                blockCenters[i] = new Vector3(10 + 20 * i, blockHalfSize.Y, -16);
                sceneBoxes.Add(new BoundingBox(blockCenters[i] - blockHalfSize, blockCenters[i] + blockHalfSize));
                // The front face's Z. For block 0 it is -16 + 6 = -10, which gives a door box of x
                // 9..11, y 0..2.5, z -10..-9, just outside the block.
                float front = blockCenters[i].Z + blockHalfSize.Z;
                doorBoxes[i] = new BoundingBox(new Vector3(blockCenters[i].X - 1, 0, front),
                                               new Vector3(blockCenters[i].X + 1, 2.5f, front + 1));
            }
            // The store's box is added after the five blocks: x -1.4..1.6, y 0..2.5, z 46.5..48.5.
            sceneBoxes.Add(new BoundingBox(storeCenter - storeHalfSize, storeCenter + storeHalfSize));
            city.SceneBoxes = sceneBoxes;
        }

        protected override void LoadContent()
        {
            // Building picks one of five zombie models per zombie; the placeholder is one model.
            Model zombie = Content.Load<Model>(@"Models\Zombie");
            // Five slots, so the building generator's choice of model always lands on this one
            // model.
            zombieModels = new Model[] { zombie, zombie, zombie, zombie, zombie };
            wallModels = new Model[] { Content.Load<Model>(@"Models\BrickCube1"),
                Content.Load<Model>(@"Models\BrickCube2"), Content.Load<Model>(@"Models\BrickCube3") };
            floorModel = Content.Load<Model>(@"Models\FloorFlat");
            doorModel = Content.Load<Model>(@"Models\BlockDoor");
            groundModel = Content.Load<Model>(@"Models\Ground");
            blockModel = Content.Load<Model>(@"Models\BuildingBlock");
            ladderModel = Content.Load<Model>(@"Models\Ladder");
            // Indexed by SceneryObject.ObjectType, as ObjectType names them.
            decorationModels = new Model[] { Content.Load<Model>(@"Models\Bucket"), Content.Load<Model>(@"Models\Barrels"),
                Content.Load<Model>(@"Models\Barrel"), Content.Load<Model>(@"Models\Crate") };
            // Weapon0 to Weapon4 follow the same order as the weapons array built in StartGame and
            // the slots of TotalAmmo.
            weaponModels = new Model[5];
            for (int i = 0; i < weaponModels.Length; i++)
                weaponModels[i] = Content.Load<Model>(@"Models\Weapon" + i);
            floorTextures = new Texture2D[] { Content.Load<Texture2D>(@"Textures\Floor0"), Content.Load<Texture2D>(@"Textures\Floor1") };
            ceilingTextures = new Texture2D[] { Content.Load<Texture2D>(@"Textures\Ceiling0"), Content.Load<Texture2D>(@"Textures\Ceiling1") };
            whiteTexture = Content.Load<Texture2D>(@"Textures\WhiteSquare");

            // The lights never change, so they are set once here rather than on every draw.
            foreach (Model model in new[] { zombie, floorModel, doorModel, groundModel, blockModel, ladderModel }
                .Concat(wallModels).Concat(decorationModels))
                foreach (ModelMesh mesh in model.Meshes)
                    foreach (IEffectLights effect in mesh.Effects)
                        effect.EnableDefaultLighting();

            // The ground doubles as the city's height map. The 'as' cast leaves HeighMapInfo null
            // if the model's Tag holds no HeightMapInfo.
            city.HeightMapModel = groundModel;
            city.HeighMapInfo = groundModel.Tag as HeightMapInfo;

            base.LoadContent();
        }

        #region Properties
        /// <summary>
        /// The player's cash; the loadout and the store spend it.
        /// </summary>
        public int Score
        {
            // Reads through player, so it is valid only after StartGame.
            get { return player.Score; }
            set { player.Score = value; }
        }

        /// <summary>
        /// Rounds held for each of the five weapons, besides those in the clips.
        /// </summary>
        public int[] Ammo
        {
            // Indexed like weapons, so slot 0 is the revolver and slot 4 the assault rifle.
            get { return player.TotalAmmo; }
            set { player.TotalAmmo = value; }
        }
        #endregion

        #region New game
        /// <summary>
        /// Starts a new game in the city: a new player, weapons and buildings, then the opening
        /// cut scene, which hands over the first key.
        /// </summary>
        public void StartGame()
        {
            // These game-wide counters drive which door opens, the HUD goal line and the ending,
            // so each new game sets them back to zero.
            OurGame.totalZombiesKilled = 0;
            OurGame.buildingsCleared = 0;

            player = new Player(OurGame);
            player.Camera = new PlayerCamera(OurGame);
            player.Scene = city;
            player.DoorBoxes = doorBoxes;
            // Spare rounds at the start: 60 for the revolver and 20 for the scoped rifle. The
            // other three weapons start with none.
            player.TotalAmmo = new int[] { 60, 20, 0, 0, 0 };

            // Weapon 1 is the scoped rifle and weapon 3 the five-pellet shotgun, as Player reads
            // them; they unlock in this order.
            weapons = new Weapon[] {
                new Weapon(25, 100, 6, "Revolver", weaponModels[0], 20, "gun_mono", 50, 0, false),
                new Weapon(60, 200, 5, "Scoped Rifle", weaponModels[1], 45, "gun_mono", 100, 0, false),
                new Weapon(30, 90, 12, "Semi-Auto", weaponModels[2], 12, "gun_mono", 80, 1500, false),
                new Weapon(20, 60, 8, "Shotgun", weaponModels[3], 50, "gun_mono", 120, 3000, false),
                new Weapon(25, 75, 30, "Assault Rifle", weaponModels[4], 6, "gun_mono", 150, 5000, true)
            };
            // LoadoutState works on these weapons and on the player's loadout. IsNewGame marks the
            // first loadout of a run.
            OurGame.LoadoutState.Weapons = weapons;
            OurGame.LoadoutState.Loadout = player.Loadout;
            OurGame.LoadoutState.MaxWeapon = weapons.Length;
            OurGame.LoadoutState.IsNewGame = true;

            buildings = new Building[5];
            for (int i = 0; i < buildings.Length; i++)
            {
                buildings[i] = new Building();
                // Each building receives its index and the whole of levStats, along with the
                // models it builds its floors from.
                buildings[i].CreateBuilding(zombieModels, OurGame, i, wallModels, floorModel, doorModel,
                    GraphicsDevice, zombieModels, levStats);
                // Each decoration takes its model from its ObjectType, an index into the four
                // entries of decorationModels.
                foreach (Level level in buildings[i].Levels)
                    foreach (SceneryObject decoration in level.Decorations)
                        decoration.ObjectModel = decorationModels[decoration.ObjectType];
            }

            // Splatters left from a game that ended are removed from the particle manager as well
            // as from the list.
            foreach (BloodSplatter splatter in splatters)
                particleManager.RemoveParticleSystem(splatter.MyParticleSystem);
            splatters.Clear();

            // Every game starts in the city, with no pending clear or closing message.
            building = -1;
            buildingWasCleared = lastMessageShown = false;
            // Clears any NewLevel flag left by the last game's fade, so the first Update does not
            // run FinishMove on an old fadeMove.
            OurGame.FadingState.NewLevel = false;
            player.UpdateLocal(buildings, null, null);

            OurGame.sound.StopAll();
            OurGame.sound.Play("CityMusic");
            // CutSceneState reads DoorNumber: -1 here opens the game, buildingsCleared - 1 follows
            // each building (GotoCity), and buildings.Length closes it (UpdateCity).
            OurGame.CutSceneState.DoorNumber = -1;
            GameManager.PushState(OurGame.CutSceneState.Value, PlayerIndexInControl);
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // FadingState sets NewLevel when it hands back. Handling it first means the move is
            // done before this update reads input in the new place.
            if (OurGame.FadingState.NewLevel)
            {
                OurGame.FadingState.NewLevel = false;
                FinishMove();
            }

            // Death ends play with a dark red fade. A negative code leaves fadeMove alone and goes
            // only to FadingState.
            if (player.Health <= 0)
            {
                Fade(-1, Color.DarkRed);
                return;
            }

            PlayerIndex pressedBy;
            // Start or Escape pushes the pause screen. The early return skips the rest of the
            // update for this frame.
            if (Input.WasPressed(OurGame.controllingPlayer, Buttons.Start, Keys.Escape, out pressedBy))
            {
                GameManager.PushState(OurGame.PausedState.Value, PlayerIndexInControl);
                return;
            }

            // Music is restarted whenever it is not playing, for example after EnterFloor or
            // GotoCity calls StopAll.
            string music = building < 0 ? "CityMusic" : "DungeonMusic";
            if (!OurGame.sound.IsPlaying(music))
                OurGame.sound.Play(music);

            // Input is read before either branch, so ButtonA, ButtonX, ButtonY and the trigger
            // hold this frame's values.
            player.HandleInput(Input, OurGame.controllingPlayer, gameTime);

            if (building < 0)
                UpdateCity();
            else
                UpdateBuilding(gameTime);

            // Finished splatters leave both the list and the particle manager.
            for (int i = splatters.Count - 1; i >= 0; i--)
            {
                // ParticleTimer counts down once per update. The loop runs backwards so RemoveAt
                // does not skip the entry after a removed one.
                splatters[i].ParticleTimer--;
                if (splatters[i].ParticleTimer <= 0)
                {
                    particleManager.RemoveParticleSystem(splatters[i].MyParticleSystem);
                    splatters.RemoveAt(i);
                }
            }
            // Particles advance by real elapsed seconds, while the splatter timers above count
            // updates.
            particleManager.UpdateAllParticleSystems((float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Update(gameTime);
        }

        private void UpdateCity()
        {
            // The city passes no zombies to the player.
            player.UpdateLocal(buildings, null, null);

            // With all five buildings cleared, door and store input stop and only the ending runs.
            if (OurGame.buildingsCleared == buildings.Length)
            {
                // The second closing message follows the first, once that is dismissed, then the victory fade.
                if (lastMessageShown)
                {
                    // -2 is passed straight to FadingState and leaves fadeMove unchanged.
                    Fade(-2, Color.White);
                }
                else if (GameManager.State == Value)
                {
                    // The State check means nothing is pushed while another state is on top, as
                    // when GotoCity has already pushed the last building's cut scene earlier in
                    // the same Update.
                    lastMessageShown = true;
                    // DoorNumber 5, one past the last building, selects the closing message.
                    OurGame.CutSceneState.DoorNumber = buildings.Length;
                    GameManager.PushState(OurGame.CutSceneState.Value, PlayerIndexInControl);
                }
            }
            else if (player.ButtonA && player.AtDoor)
            {
                // Doors open in order: only the door numbered buildingsCleared opens. After two
                // buildings are cleared, only door 2 (the third) lets the player in.
                if (player.DoorNumber == OurGame.buildingsCleared)
                {
                    // Stored now and applied in FinishMove once the fade completes.
                    targetBuilding = player.DoorNumber;
                    Fade((int)FadeCodes.NextLevel, Color.Black);
                }
                else
                {
                    OurGame.sound.Play("ErrorSound");
                    // The message counts buildings from 1, while door numbers count from 0.
                    OurGame.MessageDialogState.Message = "This building is locked.\nClear building " +
                        (OurGame.buildingsCleared + 1) + " first.";
                    OurGame.MessageDialogState.IsError = true;
                    GameManager.PushState(OurGame.MessageDialogState.Value, PlayerIndexInControl);
                }
            }
            else if (player.ButtonA && player.AtStore)
            {
                // The store is the loadout screen.
                GameManager.PushState(OurGame.LoadoutState.Value, PlayerIndexInControl);
            }
        }

        private void UpdateBuilding(GameTime gameTime)
        {
            Level level = buildings[building].Levels[floor];
            // For example, building 2, floor 3 gives 13, the row (13, 9, 105, 0.46) of levStats.
            int levelIndex = building * floorsPerBuilding + floor;

            // This floor's zombies are passed to the player.
            player.UpdateLocal(buildings, level.Zombies, null);
            // The weapon updates before the zombies, so a zombie brought to 0 health this frame
            // begins dying in the loop below.
            UpdateWeapon(level);

            foreach (Zombie zombie in level.Zombies)
            {
                // Dead zombies, and slots that never rose, are skipped entirely.
                if (!zombie.IsAlive)
                    continue;

                // A dying zombie counts down deathFrames before it stops being alive. The kill,
                // the player's per-floor count and LiveZombies all change at that moment, not when
                // its health runs out.
                if (zombie.IsDying)
                {
                    zombie.DeathCounter--;
                    if (zombie.DeathCounter <= 0)
                    {
                        zombie.IsAlive = false;
                        OurGame.totalZombiesKilled++;
                        player.ZombiesKilledPerLevel[levelIndex]++;
                        level.LiveZombies--;
                    }
                }
                else if (zombie.Health <= 0)
                {
                    // Health at or below 0 starts the death clip and the countdown. The zombie no
                    // longer moves after this.
                    zombie.IsDying = true;
                    zombie.DeathCounter = deathFrames;
                    zombie.AnimationPlayer.StartClip(zombie.SkinningData.AnimationClips["Die1"]);
                }
                else
                {
                    // Only zombies that are alive and not dying move, and they react to the
                    // player.
                    zombie.Update(level.Zombies, level.BoundingBoxes, player, OurGame);
                }
                // Every zombie still alive advances its animation, dying ones included, and is
                // placed by ZombieWorld.
                zombie.AnimationPlayer.Update(gameTime.ElapsedGameTime, true, ZombieWorld(zombie));
            }

            // Reaching Y kills opens the exit ladder; the first floor needs 4 of its 6. Nothing
            // here sets LevelCleared back to false.
            if (player.ZombiesKilledPerLevel[levelIndex] >= level.ZombiesForNextLevel)
                level.LevelCleared = true;

            // LevelEmpty is set only once. If this was the building's last floor to empty, the
            // building is cleared and the return keeps this frame from using a ladder.
            if (!level.LevelEmpty && level.LiveZombies == 0)
            {
                level.LevelEmpty = true;
                if (buildings[building].BuildingCleared())
                {
                    buildingWasCleared = true;
                    Fade((int)FadeCodes.GotoCity, Color.Black);
                    return;
                }
            }

            if (player.ButtonA)
            {
                // When both ladders are within reach, the open exit wins. The start ladder goes
                // down a floor, or out to the city from the ground floor.
                if (ExitOpen(level) && Near(level.EndPoint))
                    Fade((int)FadeCodes.GoingUp, Color.Black);
                else if (Near(level.StartPoint))
                    Fade((int)(floor > 0 ? FadeCodes.GoingDown : FadeCodes.GotoCity), Color.Black);
            }
        }

        /// <summary>
        /// Fires, dry-fires, reloads and swaps the player's weapon. A semi-automatic weapon fires
        /// once per pull of the trigger.
        /// </summary>
        private void UpdateWeapon(Level level)
        {
            // Y flips WeaponIndex between 0 and 1 and cancels any reload in progress. The weapon
            // used below is whatever player.CurrentWeapon gives after the flip.
            if (player.ButtonY)
            {
                player.WeaponIndex = 1 - player.WeaponIndex;
                player.IsReloading = false;
            }

            Weapon weapon = weapons[player.CurrentWeapon];
            int[] ammo = player.TotalAmmo;
            if (player.IsReloading)
            {
                player.ReloadCounter--;
                if (player.ReloadCounter <= 0)
                {
                    // Only what the clip lacks is moved, and never more than is held. A 6-round
                    // clip holding 2, with 60 held, takes 4, leaving 56. With only 3 held it takes
                    // all 3.
                    int rounds = Math.Min(weapon.ClipSize - weapon.BulletsInClip, ammo[player.CurrentWeapon]);
                    weapon.BulletsInClip += rounds;
                    ammo[player.CurrentWeapon] -= rounds;
                    player.IsReloading = false;
                }
            }
            else if ((player.ButtonX || (OurGame.autoReload && weapon.BulletsInClip == 0)) &&
                weapon.BulletsInClip < weapon.ClipSize && ammo[player.CurrentWeapon] > 0)
            {
                // A reload starts on X, or on an empty clip when autoReload is on. Either way the
                // clip must not be full and rounds must be held.
                player.IsReloading = true;
                player.ReloadCounter = reloadFrames;
            }

            // The trigger counts as pulled past half travel.
            bool pulled = player.RightTrigger > 0.5f;
            // An automatic weapon fires while the trigger is held. Any other weapon needs it
            // released on the previous update. ShotTimer must be 0 and no reload may be running.
            if (pulled && (weapon.IsAutomatic || player.PrevRightTrigger <= 0.5f) &&
                player.ShotTimer == 0 && !player.IsReloading)
            {
                // DryFire keeps its value until the next attempt to fire, and the HUD shows the
                // reload hint from it.
                player.DryFire = weapon.BulletsInClip == 0;
                if (player.DryFire)
                {
                    OurGame.sound.Play("Click");
                }
                else
                {
                    // The shot may damage this floor's zombies and add splatters to the list and
                    // the particle manager.
                    player.FireWeapon(level, weapons, splatters, particleManager);
                    weapon.DecBulletsInClip();
                    // Holds off the next shot for the weapon's ShotDelay.
                    player.ShotTimer = weapon.ShotDelay;
                    player.RecoilCounter = 0;
                    OurGame.sound.Play(weapon.AudioCue);
                }
            }
            // Saved after the firing check, so the next update can tell a fresh pull from a held
            // trigger.
            player.PrevRightTrigger = player.RightTrigger;
        }
        #endregion

        #region Moves between the city and the floors
        private void Fade(int code, Color color)
        {
            // Only non-negative codes are moves. Negative ones are passed to FadingState without
            // touching fadeMove.
            if (code >= 0)
                fadeMove = (FadeCodes)code;
            OurGame.FadingState.FadeCode = code;
            OurGame.FadingState.Color = color;
            GameManager.PushState(OurGame.FadingState.Value, PlayerIndexInControl);
        }

        /// <summary>
        /// Carries out the move the last fade asked for, once the fade hands back.
        /// </summary>
        private void FinishMove()
        {
            // Codes other than these four leave the player where they are.
            switch (fadeMove)
            {
                case FadeCodes.NextLevel:
                    // building changes only now, so the city stays in use until the fade ends.
                    building = targetBuilding;
                    // A building is always entered at the ground floor's start ladder.
                    EnterFloor(0, buildings[building].Levels[0].StartPoint);
                    break;
                case FadeCodes.GoingUp:
                    // Going up arrives at the next floor's start point. Going down arrives at the
                    // lower floor's end point, where its exit ladder stands.
                    EnterFloor(floor + 1, buildings[building].Levels[floor + 1].StartPoint);
                    break;
                case FadeCodes.GoingDown:
                    EnterFloor(floor - 1, buildings[building].Levels[floor - 1].EndPoint);
                    break;
                case FadeCodes.GotoCity:
                    GotoCity();
                    break;
            }
        }

        private void EnterFloor(int newFloor, Vector3 position)
        {
            floor = newFloor;
            Level level = buildings[building].Levels[floor];
            // dungeonScene is shared by all floors, so its boxes are swapped for this floor's
            // walls.
            dungeonScene.SceneBoxes = level.BoundingBoxes;
            player.Scene = dungeonScene;
            player.setPosition(position);
            // Zombies rise only on the first visit, while TotalZombies is still 0. A floor visited
            // again keeps its dead and its living.
            if (level.TotalZombies == 0)
                RaiseZombies(level, levStats[building * floorsPerBuilding + floor], position);
            // Stops the city or previous music; Update then starts DungeonMusic.
            OurGame.sound.StopAll();
        }

        /// <summary>
        /// The first X of the floor's zombies rise at random room cells, away from the player
        /// where the rooms allow it, at the player's height so the wall boxes stop them.
        /// </summary>
        private void RaiseZombies(Level level, Vector4 stats, Vector3 playerPosition)
        {
            // The floor's X is capped by the number of zombie slots the level holds.
            int count = Math.Min((int)stats.X, level.Zombies.Length);
            for (int i = 0; i < count; i++)
            {
                Vector2 spawn = level.getRandomSpawn() * cubeSize;
                // Up to 10 redraws while the spawn lies within 6 units of the player on X/Z. After
                // the tenth, the last spawn is used even if it is close.
                for (int tries = 0; tries < 10 &&
                    Vector2.Distance(spawn, new Vector2(playerPosition.X, playerPosition.Z)) < 6; tries++)
                {
                    spawn = level.getRandomSpawn() * cubeSize;
                }

                Zombie zombie = level.Zombies[i];
                // Rises at the player's height, so the floor's wall boxes, which the player
                // collides with, also stop the zombie.
                zombie.Position = new Vector3(spawn.X, playerPosition.Y, spawn.Y);
                // The yaw is kept in Rotation.X, in whole degrees from 0 to 359.
                zombie.Rotation = new Vector3(MathHelper.ToRadians(rand.Next(360)), 0, 0);
                zombie.ID = (byte)i;
                // Types cycle 0, 1, 2, so zombies 0, 3, 6 … shamble, 1, 4, 7 … walk and 2, 5, 8 …
                // run.
                zombie.Type = (byte)(i % startClips.Length);
                zombie.Health = (int)stats.Z;
                zombie.SpeedMultiplier = stats.W;
                zombie.ChaseDistance = chaseDistance;
                zombie.IsAlive = true;
                zombie.AnimationPlayer.StartClip(zombie.SkinningData.AnimationClips[startClips[zombie.Type]]);
                // A zero-length update poses the zombie at its spawn with its start clip before it
                // is first drawn.
                zombie.AnimationPlayer.Update(TimeSpan.Zero, true, ZombieWorld(zombie));
            }
            // A non-zero TotalZombies marks the floor as raised for EnterFloor.
            level.TotalZombies = count;
            level.LiveZombies = count;
        }

        /// <summary>
        /// Back out in front of the building's door. A cleared building unlocks the next door and
        /// brings the next cut scene.
        /// </summary>
        private void GotoCity()
        {
            player.Scene = city;
            // Door box Min.X + 1 is the door's centre, 2 units out from the box's front. For
            // building 0 this gives (10, 1, -7).
            player.setPosition(new Vector3(doorBoxes[building].Min.X + 1, 1, doorBoxes[building].Max.Z + 2));
            // Cleared only after its index was used for the position above.
            building = -1;
            OurGame.sound.StopAll();

            if (buildingWasCleared)
            {
                buildingWasCleared = false;
                OurGame.buildingsCleared++;
                // DoorNumber is the index of the building just cleared, so the scene after
                // building 0 gets 0.
                OurGame.CutSceneState.DoorNumber = OurGame.buildingsCleared - 1;
                GameManager.PushState(OurGame.CutSceneState.Value, PlayerIndexInControl);
            }
        }

        /// <summary>
        /// Enough kills open the exit ladder, except on the top floor, which has none.
        /// </summary>
        private bool ExitOpen(Level level)
        {
            // With five floors, floor 4 never opens an exit, even once LevelCleared is set.
            return level.LevelCleared && floor < floorsPerBuilding - 1;
        }

        private bool Near(Vector3 point)
        {
            // Height is ignored, so the player's Y never affects ladder reach.
            return Vector2.Distance(new Vector2(player.Position.X, player.Position.Z),
                                    new Vector2(point.X, point.Z)) < ladderReach;
        }

        /// <summary>
        /// The zombie model faces -Z with its feet at 0, while a zombie walks along (sin, 0, cos)
        /// of its yaw.
        /// </summary>
        private static Matrix ZombieWorld(Zombie zombie)
        {
            // The translation drops Y, so zombies are drawn with their feet at 0 whatever height
            // they rose at.
            return Matrix.CreateRotationY(zombie.Rotation.X + MathHelper.Pi) *
                Matrix.CreateTranslation(zombie.Position.X, 0, zombie.Position.Z);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            fogType fog = building < 0 ? fogType.City : fogType.Dungeon;
            // Clearing to the fog colour makes the background match distant, fogged geometry.
            GraphicsDevice.Clear(FogColor(fog));
            // Set every frame because the HUD's SpriteBatch changes blend, depth, rasterizer and
            // sampler states.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            Matrix view = player.Camera.View;
            Matrix projection = player.Camera.Projection;
            // Used only to cull floor objects; the city draws everything.
            BoundingFrustum frustum = new BoundingFrustum(view * projection);

            if (building < 0)
                DrawCity(view, projection);
            else
                DrawLevel(buildings[building].Levels[floor], frustum, view, projection);

            // Particles are drawn after the scene so they are depth-tested against it.
            particleManager.SetWorldViewProjectionMatricesForAllParticleSystems(Matrix.Identity, view, projection);
            particleManager.SetCameraPositionForAllParticleSystems(player.Camera.Position);
            particleManager.DrawAllParticleSystems();

            // Drawn after the particles because DrawWeapon clears depth; the HUD is drawn last,
            // over all of it.
            DrawWeapon(view, projection, fog);
            DrawHud();
            base.Draw(gameTime);
        }

        private void DrawCity(Matrix view, Matrix projection)
        {
            DrawModel(groundModel, Matrix.Identity, view, projection, fogType.City, null);
            for (int i = 0; i < blockCenters.Length; i++)
            {
                // Each block is drawn from the same centre and half size as its collision box.
                DrawModel(blockModel, Matrix.CreateScale(blockHalfSize) * Matrix.CreateTranslation(blockCenters[i]),
                    view, projection, fogType.City, null);
                Vector3 door = (doorBoxes[i].Min + doorBoxes[i].Max) / 2;
                // The door is scaled to 1 × 1.25 × 0.1, centred on its box in X, and set at the
                // box's Min.Z, the block's front face.
                DrawModel(doorModel, Matrix.CreateScale(1, 1.25f, 0.1f) * Matrix.CreateTranslation(door.X, 1.25f, doorBoxes[i].Min.Z),
                    view, projection, fogType.City, null);
            }
            DrawModel(blockModel, Matrix.CreateScale(storeHalfSize) * Matrix.CreateTranslation(storeCenter),
                view, projection, fogType.City, null);
        }

        private void DrawLevel(Level level, BoundingFrustum frustum, Matrix view, Matrix projection)
        {
            foreach (SceneObject wall in level.WallGroup.InstanceObjects)
            {
                // Walls, and the floor and ceiling pieces below, are culled with a radius of 1.8.
                if (InView(frustum, wall.Position, 1.8f))
                    DrawModel(level.WallGroup.InstanceModel, wall.InstanceTransforms, view, projection, fogType.Dungeon, null);
            }
            // The floor group holds the floor pieces and, above them, the ceiling pieces.
            Texture2D floorTexture = floorTextures[level.FloorTextureIndex];
            Texture2D ceilingTexture = ceilingTextures[level.CeilingTextureIndex];
            foreach (SceneObject piece in level.FloorGroup.InstanceObjects)
            {
                if (InView(frustum, piece.Position, 1.8f))
                    DrawModel(level.FloorGroup.InstanceModel, piece.InstanceTransforms, view, projection, fogType.Dungeon,
                        piece.Model == level.FloorModel ? floorTexture : ceilingTexture);
            }
            foreach (SceneryObject decoration in level.Decorations)
            {
                if (InView(frustum, decoration.WorldPosition, 1))
                    DrawModel(decoration.ObjectModel, decoration.Transform, view, projection, fogType.Dungeon, null);
            }

            // The start ladder is always drawn; the exit ladder appears only once ExitOpen allows
            // it.
            DrawModel(ladderModel, Matrix.CreateTranslation(level.StartPoint.X, 0, level.StartPoint.Z),
                view, projection, fogType.Dungeon, null);
            if (ExitOpen(level))
                DrawModel(ladderModel, Matrix.CreateTranslation(level.EndPoint.X, 0, level.EndPoint.Z),
                    view, projection, fogType.Dungeon, null);

            foreach (Zombie zombie in level.Zombies)
            {
                // Zombies that are dead or outside the view are skipped.
                if (!zombie.IsAlive || !InView(frustum, zombie.Position, 1.5f))
                    continue;
                Matrix[] bones = zombie.AnimationPlayer.GetSkinTransforms();
                foreach (ModelMesh mesh in zombie.Model.Meshes)
                {
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        // World is never set here; placement comes from the root transform
                        // ZombieWorld gave AnimationPlayer.Update.
                        effect.SetBoneTransforms(bones);
                        effect.View = view;
                        effect.Projection = projection;
                        SetFog(effect, fogType.Dungeon);
                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// The current weapon, turned to point ahead as LoadoutState turns it and tipped up by its
        /// recoil. The scope view hides it, since the camera carries the kick then.
        /// </summary>
        private void DrawWeapon(Matrix view, Matrix projection, fogType fog)
        {
            // Nothing is drawn in scope view.
            if (player.ScopeView)
                return;

            Model model = weapons[player.CurrentWeapon].Model;
            // LoadoutState lights the same models brightly for its console; here they take the scene's light.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.EmissiveColor = Vector3.Zero;
                }
            // Over everything drawn so far, so a wall the player stands against does not cut into it.
            GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1, 0);
            // In order: shrink, turn the model to point ahead, tip it by WeaponAngle, place it low
            // and to the right in camera space, then the inverse view carries it into world space.
            Matrix world = Matrix.CreateScale(weaponScale) * Matrix.CreateRotationX(-MathHelper.PiOver2) *
                Matrix.CreateRotationY(-MathHelper.PiOver2) * Matrix.CreateRotationX(MathHelper.ToRadians(player.WeaponAngle)) *
                Matrix.CreateTranslation(weaponOffset) * Matrix.Invert(view);
            DrawModel(model, world, view, projection, fog, null);
        }

        /// <summary>
        /// The renderer may be software GL: only what the camera's frustum holds, short of where
        /// the fog hides everything, is drawn.
        /// </summary>
        private bool InView(BoundingFrustum frustum, Vector3 position, float radius)
        {
            // The cheap distance test comes first. Adding the radius keeps objects that reach back
            // inside the fog limit.
            return Vector3.Distance(player.Camera.Position, position) < dungeonFogEnd + radius &&
                frustum.Intersects(new BoundingSphere(position, radius));
        }

        private void DrawModel(Model model, Matrix world, Matrix view, Matrix projection, fogType fog, Texture2D texture)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Every effect is cast to BasicEffect, so only models with BasicEffect meshes may
                // come here. A null texture turns texturing off.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = world;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.TextureEnabled = texture != null;
                    effect.Texture = texture;
                    SetFog(effect, fog);
                }
                mesh.Draw();
            }
        }

        private static Color FogColor(fogType fog)
        {
            // The city fades into grey-blue and the dungeon into black.
            return fog == fogType.City ? new Color(90, 90, 100) : Color.Black;
        }

        private static void SetFog(IEffectFog effect, fogType fog)
        {
            effect.FogEnabled = true;
            effect.FogColor = FogColor(fog).ToVector3();
            // City fog runs from 10 to 40 units and dungeon fog from 3 to dungeonFogEnd.
            effect.FogStart = fog == fogType.City ? 10 : 3;
            effect.FogEnd = fog == fogType.City ? 40 : dungeonFogEnd;
        }

        /// <summary>
        /// Health, cash, weapon and ammo, where the player is, the kills still needed, the prompt
        /// for what A does here, and a crosshair.
        /// </summary>
        private void DrawHud()
        {
            SpriteFont font = OurGame.shlopFont;
            Weapon weapon = weapons[player.CurrentWeapon];
            string place = "City";
            string goal = "Buildings cleared: " + OurGame.buildingsCleared + " of " + buildings.Length;
            string prompt = "";

            if (building < 0)
            {
                if (player.AtDoor)
                    prompt = player.DoorNumber == OurGame.buildingsCleared ?
                        "Press A to enter building " + (player.DoorNumber + 1) : "Building " + (player.DoorNumber + 1) + " is locked";
                else if (player.AtStore)
                    prompt = "Press A to open the store";
            }
            else
            {
                Level level = buildings[building].Levels[floor];
                place = "Building " + (building + 1) + "  Floor " + (floor + 1);
                // Kills still needed on this floor, from the same slot that UpdateBuilding counts
                // into.
                int needed = level.ZombiesForNextLevel - player.ZombiesKilledPerLevel[building * floorsPerBuilding + floor];
                // An empty floor shows first, then an open exit, then the count.
                goal = level.LevelEmpty ? "Floor empty" :
                       level.LevelCleared ? "Exit ladder open" : "Kills needed: " + needed;
                // Follows the order UpdateBuilding uses for A, so the prompt names the action A
                // will take.
                if (ExitOpen(level) && Near(level.EndPoint))
                    prompt = "Press A to climb up";
                else if (Near(level.StartPoint))
                    prompt = floor > 0 ? "Press A to climb down" : "Press A to leave the building";
                else if (player.IsReloading)
                    prompt = "Reloading...";
                else if (player.DryFire)
                    prompt = "Empty clip: press X to reload";
            }

            OurGame.SpriteBatch.Begin();
            OurGame.SpriteBatch.DrawString(font, "Health: " + player.Health, new Vector2(60, 30), Color.Red);
            OurGame.SpriteBatch.DrawString(font, "Cash: $" + player.Score, new Vector2(60, 75), Color.Yellow);
            // The right column ends at x 1220 by measuring each string; the prompt is centred on x
            // 640.
            OurGame.SpriteBatch.DrawString(font, place, new Vector2(1220 - font.MeasureString(place).X, 30), Color.White);
            OurGame.SpriteBatch.DrawString(font, goal, new Vector2(1220 - font.MeasureString(goal).X, 75), Color.White);
            OurGame.SpriteBatch.DrawString(font, weapon.Name + "   " + weapon.BulletsInClip + " / " +
                player.TotalAmmo[player.CurrentWeapon], new Vector2(60, 640), Color.White);
            Vector2 promptSize = font.MeasureString(prompt);
            OurGame.SpriteBatch.DrawString(font, prompt, new Vector2(640 - promptSize.X / 2, 520), Color.Yellow);
            // Two bars cross at (640, 360): a vertical one spanning x 638..642, y 350..370, and a
            // horizontal one spanning x 630..650, y 358..362.
            OurGame.SpriteBatch.Draw(whiteTexture, new Rectangle(638, 350, 4, 20), Color.LimeGreen);
            OurGame.SpriteBatch.Draw(whiteTexture, new Rectangle(630, 358, 20, 4), Color.LimeGreen);
            OurGame.SpriteBatch.End();
        }
        #endregion

        /// <summary>
        /// Stays visible beneath the overlays pushed on top of it.
        /// </summary>
        protected override void StateChanged(object sender, EventArgs e)
        {
            base.StateChanged(sender, e);
            // Whenever another state is on top, this one is kept visible so the game shows beneath
            // it.
            if (GameManager.State != Value)
                Visible = true;
        }
    }
}
