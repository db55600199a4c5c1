/*
 * Plays the game by keyboard through its main flow: starting, walking the city, the store,
 * entering buildings, fighting zombies, reloading, climbing floors, clearing buildings, winning,
 * losing and pausing. PlayingState's private player, buildings, weapons, building and floor fields
 * are read by reflection through the properties at the top. A building index of -1 means the
 * player is in the city. Helpers reach, in a few frames, positions that play would take much
 * longer to reach: NewGame skips the opening cut scene, IntoFirstBuilding goes through the first
 * door, and FaceOneZombie leaves one frozen zombie in front of the player. Tests then change game
 * objects directly, such as positions, health and counters, and step frames to see how the game
 * responds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AdventureRPG;
using XELibrary4;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The gameplay, through PlayingState as the game joins it to Player, Building, Level, Zombie
    /// and the overlay states.
    /// </summary>
    public class PlayingTests : GameTest
    {
        public PlayingTests(GameFixture fixture) : base(fixture) { }

        GameState Playing { get { return Game.PlayingState.Value; } }
        Player Player { get { return Get<Player>(Playing, "player"); } }
        Building[] Buildings { get { return Get<Building[]>(Playing, "buildings"); } }
        Weapon[] Weapons { get { return Get<Weapon[]>(Playing, "weapons"); } }
        int BuildingIndex { get { return Get<int>(Playing, "building"); } }
        int Floor { get { return Get<int>(Playing, "floor"); } }
        /// <summary>
        /// Re-read on each use, so it follows the player to whatever building and floor the game
        /// moves them to. It is only valid inside a building: with BuildingIndex at -1 the array
        /// index throws.
        /// </summary>
        Level Level { get { return Buildings[BuildingIndex].Levels[Floor]; } }

        /// <summary>A new game as the menu starts it, past the opening cut scene.</summary>
        void NewGame()
        {
            // StartGame is called directly instead of choosing Play from the menu. The frame after
            // it brings up the opening cut scene, which B closes.
            Manager.ChangeState(Playing, PlayerIndex.One);
            Game.PlayingState.StartGame();
            Fixture.Frames(1);
            Fixture.Press(Keys.B);
            Assert.Same(Playing, State);
        }

        void StandAt(Vector3 position)
        {
            // The frame afterwards lets the game work out flags such as AtDoor and AtStore for the
            // new spot before the test reads them.
            Player.setPosition(position);
            Fixture.Frames(1);
        }

        /// <summary>Presses A where the player stands and waits out the fade it starts.</summary>
        void UseAndFade(int fadeCode)
        {
            // A at a door or ladder is expected to push the fading state with the given code.
            // Until then allows up to 400 frames for play to be current again, and one more frame
            // lets play update after the fade.
            Fixture.Press(Keys.A);
            Assert.Same(Game.FadingState.Value, State);
            Assert.Equal(fadeCode, Game.FadingState.FadeCode);
            Assert.True(Fixture.Until(() => State == Playing, 400));
            Fixture.Frames(1);
            // The move was carried out once and the hand-over cleared.
            Assert.False(Game.FadingState.NewLevel);
        }

        void IntoFirstBuilding()
        {
            NewGame();
            // Doors stand 20 units apart along x just in front of the block face at z -10. Across
            // these tests, x 10 leads to building 0, x 30 to building 1 and x 90 to building 4.
            StandAt(new Vector3(10, 1, -9.5f));
            UseAndFade((int)FadeCodes.NextLevel);
            Assert.Equal(0, BuildingIndex);
        }

        /// <summary>
        /// Puts the player on a floor cell with three more floor cells and no box ahead along +X
        /// (or -Z), looking that way, with every zombie but one laid to rest and that one frozen two
        /// units ahead.
        /// </summary>
        Zombie FaceOneZombie(bool alongZ = false)
        {
            Level level = Level;
            // The map is indexed [row, column], and tile (r, c) lies in world space at (2r, y,
            // 2c), so each tile is two units wide.
            int[,] map = level.Dungeon.GetTileMap();
            // ahead is +X, or -Z when alongZ. Its components are 0 or ±1, so r + k*ahead.X and c +
            // k*ahead.Z step one tile at a time along it: for -Z the column falls by one per step.
            Vector3 eye = Vector3.Zero, ahead = alongZ ? -Vector3.UnitZ : Vector3.UnitX;
            // The scan keeps four tiles in from every edge, so the four tiles k = 0..3 along ahead
            // stay inside the map. It stops at the first cell that fits. If none fits, eye stays
            // Vector3.Zero and the player is put at the origin.
            for (int r = 4; r < map.GetLength(0) - 4 && eye == Vector3.Zero; r++)
                for (int c = 4; c < map.GetLength(1) - 4 && eye == Vector3.Zero; c++)
                {
                    Vector3 at = new Vector3(r * 2, 1.15f, c * 2);
                    Ray ray = new Ray(at, ahead);
                    // A cell fits when four floor tiles run ahead from it, no level box is hit by
                    // the ray closer than 6 units, and it is more than 2.5 units (radii 1 + 1.5)
                    // from the start point. A miss gives null, and null < 6 is false, so a box hit
                    // at 4.5 rules the cell out, while a hit at 7 or none does not.
                    if (Enumerable.Range(0, 4).All(k => map[r + k * (int)ahead.X, c + k * (int)ahead.Z] == DunGen.DunGen.FLOOR) &&
                        level.BoundingBoxes.All(box => !(ray.Intersects(box) < 6)) &&
                        !new BoundingSphere(at, 1).Intersects(new BoundingSphere(level.StartPoint, 1.5f)))
                        eye = at;
                }
            Zombie target = level.Zombies[0];
            foreach (Zombie zombie in level.Zombies)
                zombie.IsAlive = zombie == target;
            // Two units ahead lies inside the checked stretch of eight units of floor and inside
            // the 6 units the ray found clear.
            target.Position = eye + 2 * ahead;
            // A large JustHitCounter is what keeps the target still. Tests that want it to move
            // set the counter back to 0.
            target.JustHitCounter = 100000;
            StandAt(eye);
            // Yaw -90 faces +X and yaw 0 faces -Z, matching LookAt's yaw = atan2(-x, -z): for +X
            // that is atan2(-1, 0) = -90 degrees.
            Player.Camera.cameraYaw = alongZ ? 0 : -90;
            Player.Camera.cameraPitch = 0;
            // One frame so the camera and the shot ray use the new yaw and pitch before any shot.
            Fixture.Frames(1);
            return target;
        }

        /// <summary>The centre of the head sphere that Player's shots test (bone 13, lifted 0.05).</summary>
        static Vector3 Head(Zombie zombie)
        {
            // World transforms come from the zombie's current pose, so the point moves with its
            // animation.
            return zombie.AnimationPlayer.GetWorldTransforms()[13].Translation + new Vector3(0, 0.05f, 0);
        }

        /// <summary>Turns the camera to look at the target; returns that direction.</summary>
        Vector3 LookAt(Vector3 target)
        {
            // Aims from the camera, not the player's feet. Pitch is asin of the aim's Y: a point 1
            // up and 1 ahead gives asin(0.707) = 45 degrees. The new angles take effect on the
            // next frame.
            Vector3 aim = Vector3.Normalize(target - Player.Camera.Position);
            Player.Camera.cameraPitch = MathHelper.ToDegrees((float)Math.Asin(aim.Y));
            // With -X and -Z, yaw 0 looks down -Z and a positive yaw turns toward -X: aim (-1, 0,
            // 0) gives atan2(1, 0) = 90 degrees.
            Player.Camera.cameraYaw = MathHelper.ToDegrees((float)Math.Atan2(-aim.X, -aim.Z));
            return aim;
        }

        [Fact]
        public void PlayStartsANewGameInTheCityWithTheOpeningCutScene()
        {
            Run(() =>
            {
                // Set to 7 so the test can see a new game reset it to 0.
                Game.totalZombiesKilled = 7;
                // Space on the first entry, Play, starts a game. Up to 200 frames are allowed for
                // the cut scene to become current.
                Fixture.Press(Keys.Space);
                Assert.True(Fixture.Until(() => State == Game.CutSceneState.Value, 200));
                Assert.True(Manager.ContainsState(Playing));
                Assert.True(Playing.Visible);
                Assert.Equal(0, Game.totalZombiesKilled);
                // doorNumber -1 marks the opening scene. After a building is cleared it holds that
                // building's number, as the emptied-building test checks.
                Assert.Equal(-1, Get<int>(Game.CutSceneState, "doorNumber"));
                Assert.True(Game.sound.IsPlaying("CityMusic"));

                // A is expected to move the text far ahead (stringIndex past 100) without closing
                // the scene. B then closes it.
                Fixture.Press(Keys.A);
                Assert.True(Get<int>(Game.CutSceneState, "stringIndex") > 100);
                Fixture.Press(Keys.B);
                Assert.Same(Playing, State);
                // The player starts in the city (building -1) among five buildings, with weapon 0
                // in the primary slot and weapon 1 in the secondary.
                Assert.Equal(-1, BuildingIndex);
                Assert.Equal(5, Buildings.Length);
                Assert.Equal(new[] { 0, 1 }, Player.Loadout);
            });
        }

        [Fact]
        public void WalkingStopsAtTheCityBlocksAndTheArrowsLookAround()
        {
            Run(() =>
            {
                NewGame();
                Fixture.Hold(Keys.I, 400);
                // Blocked by the first block's front face at z = -10, inside its door box.
                Assert.InRange(Player.Position.Z, -9.8f, -9.6f);
                Assert.True(Player.AtDoor);
                Assert.Equal(0, Player.DoorNumber);

                // The arrow keys are the right stick. Right gives a negative yaw, turning from -Z
                // toward +X, and Up gives a positive pitch while invertYAxis is 1.
                Fixture.Hold(Keys.Right, 10);
                Assert.True(Player.Camera.cameraYaw < 0);
                Fixture.Hold(Keys.Up, 10);
                Assert.True(Player.Camera.cameraPitch > 0);
            });
        }

        [Fact]
        public void TheStoreOpensTheLoadoutAndItsAmmoStoreThatSellsClipsForCash()
        {
            Run(() =>
            {
                NewGame();
                // (0.1, 1, 44.5) lies inside the store's area, as AtStore confirms after the frame
                // StandAt runs.
                StandAt(new Vector3(0.1f, 1, 44.5f));
                Assert.True(Player.AtStore);
                Fixture.Press(Keys.A);
                GameState loadout = Game.LoadoutState.Value;
                Assert.Same(loadout, State);

                // The first locked weapon is shown; in trial mode it can be neither slotted nor bought.
                Game.PlayingState.Score = 5000;
                // The score is set to 5000 first, so money cannot be what stops the slotting or
                // the purchase.
                Fixture.Press(Keys.A);
                Fixture.Press(Keys.X);
                Assert.True(Game.sound.IsPlaying("ErrorSound"));
                Assert.Equal(new[] { 0, 1 }, Player.Loadout);
                Assert.Equal(5000, Game.PlayingState.Score);

                // Paid for, it unlocks in order and goes into the primary slot.
                Guide.IsTrialMode = false;
                // With trial mode off, X buys weapon 2 for its WeaponCost and starts
                // unlockedTimer. A then slots it as primary, giving loadout {2, 1}.
                Fixture.Press(Keys.X);
                Assert.Equal(5000 - Weapons[2].WeaponCost, Game.PlayingState.Score);
                Assert.True(Get<int>(loadout, "unlockedTimer") > 0);
                Fixture.Press(Keys.A);
                Assert.Equal(new[] { 2, 1 }, Player.Loadout);
                Guide.IsTrialMode = true;

                // Y goes from the loadout screen to the ammo store for the weapons.
                Fixture.Press(Keys.Y);
                Assert.Same(Game.StoreState.Value, State);
                // Enough for one clip of weapon 0 with 10 to spare. The first A adds 50 rounds and
                // leaves 10, and the second, with only 10 left, is expected to buy nothing.
                Game.PlayingState.Score = Weapons[0].ClipCost + 10;
                int ammo = Game.PlayingState.Ammo[0];
                Fixture.Press(Keys.A);
                Assert.Equal(ammo + 50, Game.PlayingState.Ammo[0]);
                Assert.Equal(10, Game.PlayingState.Score);
                Fixture.Press(Keys.A);
                Assert.Equal(ammo + 50, Game.PlayingState.Ammo[0]);

                // Escape leaves the ammo store for the loadout screen, and Enter leaves that
                // screen for play.
                Fixture.Press(Keys.Escape);
                Assert.Same(loadout, State);
                Fixture.Press(Keys.Enter);
                Assert.Same(Playing, State);
            });
        }

        [Fact]
        public void ALockedDoorSaysSoAndTheFirstDoorLeadsIntoARisenFloor()
        {
            Run(() =>
            {
                NewGame();
                // The door at x 30 stays locked until one building is cleared, so A brings up an
                // error message instead of a fade. Enter dismisses it.
                StandAt(new Vector3(30, 1, -9.5f));
                Fixture.Press(Keys.A);
                Assert.Same(Game.MessageDialogState.Value, State);
                Assert.True(Game.MessageDialogState.IsError);
                Fixture.Press(Keys.Enter);
                Assert.Same(Playing, State);

                StandAt(new Vector3(10, 1, -9.5f));
                UseAndFade((int)FadeCodes.NextLevel);
                Assert.Equal(0, BuildingIndex);
                Assert.Equal(0, Floor);
                Level level = Level;
                // Going in puts the player on the floor's start point, compared to one decimal
                // place.
                Assert.Equal(level.StartPoint.X, Player.Position.X, 1);
                Assert.Equal(level.StartPoint.Z, Player.Position.Z, 1);
                // The first floor rises with six zombies, each at 50 health, between them covering
                // the three types 0, 1 and 2.
                Assert.Equal(6, level.LiveZombies);
                Assert.Equal(6, level.Zombies.Count(z => z.IsAlive && z.Health == 50));
                Assert.Equal(new byte[] { 0, 1, 2 }, level.Zombies.Where(z => z.IsAlive).Select(z => z.Type).Distinct().OrderBy(t => t));
                // Walls and floor are built as instance groups, and both must have been filled.
                Assert.True(level.WallGroup.InstanceObjects.Count > 0 && level.FloorGroup.InstanceObjects.Count > 0);
                Assert.True(Game.sound.IsPlaying("DungeonMusic"));
            });
        }

        [Fact]
        public void ZombiesWanderUntilThePlayerIsNearThenChaseAndBite()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                Zombie zombie = FaceOneZombie();
                // The zombie is unfrozen, made type 0 and five times as fast, and put 40 units
                // away along Z. At that range five frames are expected not to start a chase.
                zombie.JustHitCounter = 0;
                zombie.Type = 0;
                zombie.SpeedMultiplier = 5;
                zombie.Position = Player.Position + new Vector3(0, 0, 40);
                Fixture.Frames(5);
                Assert.False(zombie.IsChasing);

                // A chaser comes on from afar with its clip running.
                zombie.Type = 2;
                // While it is type 2, the animation clock must move between two frames even at
                // that range. Type 0 is restored afterwards.
                Fixture.Frames(1);
                TimeSpan clipTime = zombie.AnimationPlayer.CurrentTime;
                Fixture.Frames(1);
                Assert.NotEqual(clipTime, zombie.AnimationPlayer.CurrentTime);
                zombie.Type = 0;

                // Four units away along X is near enough: within two frames it chases and closes
                // the distance.
                zombie.Position = Player.Position + new Vector3(4, 0, 0);
                float distance = Vector3.Distance(zombie.Position, Player.Position);
                Fixture.Frames(2);
                Assert.True(zombie.IsChasing);
                Assert.True(Vector3.Distance(zombie.Position, Player.Position) < distance);

                // Up to 200 frames for the first bite, which takes 10 from the player's 100
                // health.
                Assert.True(Fixture.Until(() => Player.Health < 100, 200));
                Assert.True(zombie.IsAttacking);
                Assert.Equal(90, Player.Health);
            });
        }

        [Fact]
        public void ShotsDamageBodyAndHeadThenTheZombieDiesAndCounts()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                Zombie zombie = FaceOneZombie();
                Weapon revolver = Weapons[0];

                // One shot per pull: held on, the semi-automatic revolver does not fire again.
                Fixture.KeyDown(Keys.F);
                // F holds the keyboard pad's right trigger for ShotDelay + 5 frames, longer than
                // the revolver needs between shots, yet only one splatter, one hit and one bullet
                // are expected.
                Fixture.Frames(1);
                Assert.Single(Get<List<BloodSplatter>>(Playing, "splatters"));
                Assert.True(Game.sound.IsPlaying("gun_mono"));
                Fixture.Frames(revolver.ShotDelay + 5);
                Fixture.KeyUp(Keys.F);
                // From 50 health one body hit leaves 50 - Damage, and the score goes from 0 to
                // 100. The clip drops from 6 to 5.
                Assert.Equal(50 - revolver.Damage, zombie.Health);
                Assert.Equal(100, Game.PlayingState.Score);
                Assert.Equal(5, revolver.BulletsInClip);

                // Aimed over the body box at the head.
                Fixture.Frames(1);
                LookAt(Head(zombie));
                Fixture.Press(Keys.F);
                // The head shot adds 200 (100 to 300) and takes HeadShotDamage on top of the first
                // shot's Damage.
                Assert.Equal(300, Game.PlayingState.Score);
                Assert.Equal(50 - revolver.Damage - revolver.HeadShotDamage, zombie.Health);

                // After the two hits the zombie is expected to be dying within two frames and gone
                // within 100 more. Its kill then counts in the totals and for floor 0, and the
                // splatter list is emptied.
                Fixture.Frames(2);
                Assert.True(zombie.IsDying);
                Assert.True(Fixture.Until(() => !zombie.IsAlive, 100));
                Assert.Equal(1, Game.totalZombiesKilled);
                Assert.Equal(1, Player.ZombiesKilledPerLevel[0]);
                // Five of the floor's six zombies remain.
                Assert.Equal(5, Level.LiveZombies);
                Assert.Empty(Get<List<BloodSplatter>>(Playing, "splatters"));
            });
        }

        [Fact]
        public void AHeadHitThroughTheBodyBoxIsAHeadShotAndShotgunPelletsSpreadAcrossTheView()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                Zombie zombie = FaceOneZombie(true);
                // 1000 health keeps the zombie alive through every shot in this test.
                zombie.Health = 1000;

                // Looking down on the head from beyond it, the ray goes on into the body box.
                Vector3 eye = Player.Position;
                Vector3 head = Head(zombie);
                Vector3 beyond = head - (zombie.BoundBox.Min + zombie.BoundBox.Max) / 2;
                // Zeroing Y keeps the two-unit step level, pointing from the body box's centre
                // past the head. The two units up are added separately.
                beyond.Y = 0;
                StandAt(head + 2 * Vector3.Normalize(beyond) + new Vector3(0, 2, 0));
                Assert.True(new Ray(Player.Camera.Position, LookAt(head)).Intersects(zombie.BoundBox).HasValue);
                Fixture.Press(Keys.F);
                // A head shot alone gives 200 points and HeadShotDamage only, though the ray also
                // meets the body box.
                Assert.Equal(200, Game.PlayingState.Score);
                Assert.Equal(1000 - Weapons[0].HeadShotDamage, zombie.Health);

                // Facing along -Z, the shotgun's pellets to one side hit a zombie that the middle
                // pellet passes by.
                Fixture.Frames(Weapons[0].ShotDelay);
                StandAt(eye);
                Player.Camera.cameraYaw = 0;
                Player.Camera.cameraPitch = 0;
                // Slot 0 becomes weapon 3, the shotgun. The zombie is frozen again and put 4 units
                // ahead and 0.22 to the side.
                Player.Loadout[0] = 3;
                zombie.JustHitCounter = 100000;
                zombie.Position = Player.Position + new Vector3(0.22f, 0, -4);
                Fixture.Frames(2);
                // Shows that the centre ray misses, so all damage must come from side pellets.
                // Exactly two are expected to hit, each for Weapons[3].Damage.
                Assert.False(new Ray(Player.Camera.Position, Player.GetCameraDirection()).Intersects(zombie.BoundBox).HasValue);
                Fixture.Press(Keys.F);
                Assert.Equal(1000 - Weapons[0].HeadShotDamage - 2 * Weapons[3].Damage, zombie.Health);
            });
        }

        [Fact]
        public void ClipsEmptyDryFireReloadAndSwap()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                // The only live zombie is killed at once, so nothing attacks during the reload
                // checks.
                FaceOneZombie().IsAlive = false;
                Weapon revolver = Weapons[0];
                int[] ammo = Game.PlayingState.Ammo;

                // With Auto Reload on, an empty clip refills from the ammo by itself.
                revolver.BulletsInClip = 0;
                Fixture.Frames(2);
                Assert.True(Player.IsReloading);
                Assert.True(Fixture.Until(() => !Player.IsReloading, 100));
                // The revolver's clip holds 6, and 6 rounds leaving 54 means the ammo started at
                // 60.
                Assert.Equal(6, revolver.BulletsInClip);
                Assert.Equal(54, ammo[0]);

                // With it off, an empty clip dry-fires until X reloads what is left.
                Game.autoReload = false;
                revolver.BulletsInClip = 0;
                // With 4 rounds left, fewer than a clip, X loads all 4 and leaves 0.
                ammo[0] = 4;
                // Two frames of F on an empty clip set DryFire without starting a reload.
                Fixture.Hold(Keys.F, 2);
                Assert.True(Player.DryFire);
                Assert.False(Player.IsReloading);
                Fixture.Press(Keys.X);
                Assert.True(Fixture.Until(() => !Player.IsReloading, 100));
                Assert.Equal(4, revolver.BulletsInClip);
                Assert.Equal(0, ammo[0]);
                // Set back because later tests share the game object.
                Game.autoReload = true;

                // Y swaps to the secondary, the scoped rifle, whose scope narrows the view more.
                Fixture.KeyDown(Keys.G);
                // G holds the keyboard pad's left trigger. M11 of the projection grows as the
                // field of view narrows, so it measures how far the view has zoomed.
                Fixture.Frames(15);
                float ironSights = Player.Camera.Projection.M11;
                Assert.True(Player.IronSights);
                // Y swaps to slot 1 while G stays held, so the rifle comes up aiming and goes to
                // scope view.
                Fixture.Press(Keys.Y);
                Assert.Equal(1, Player.CurrentWeapon);
                Fixture.Frames(15);
                Assert.True(Player.ScopeView);
                Assert.True(Player.Camera.Projection.M11 > ironSights);
                Fixture.KeyUp(Keys.G);
            });
        }

        static BasicEffect HeldEffect(Weapon weapon)
        {
            // The world matrix the last draw set on the model's first mesh effect.
            return (BasicEffect)weapon.Model.Meshes[0].Effects[0];
        }

        /// <summary>Where the last draw put the weapon, in the camera's space.</summary>
        Matrix Held(Weapon weapon)
        {
            // World times View gives the weapon's transform in camera space, where -Z is ahead, +X
            // right and +Y up.
            return HeldEffect(weapon).World * Player.Camera.View;
        }

        [Fact]
        public void TheWeaponInHandShowsLowRightKicksUpWhenFiredChangesWithYAndHidesInTheScope()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                FaceOneZombie().IsAlive = false;

                // The revolver: low, right, ahead, pointing ahead.
                Matrix held = Held(Weapons[0]);
                // Positive X, negative Y and negative Z in camera space mean right, low and in
                // front.
                Assert.True(held.Translation.X > 0 && held.Translation.Y < 0 && held.Translation.Z < 0);
                // The test reads the model's -X axis as its pointing direction: a Y of 0 is level
                // and a positive Y is tilted up.
                Assert.Equal(0, Vector3.TransformNormal(-Vector3.UnitX, held).Y, 4);

                Fixture.KeyDown(Keys.F);
                // Within five frames of the trigger the weapon angle rises and the model tilts up.
                // Ten frames after release it is level again.
                Assert.True(Fixture.Until(() => Player.WeaponAngle > 0, 5));
                Assert.True(Vector3.TransformNormal(-Vector3.UnitX, Held(Weapons[0])).Y > 0);
                Fixture.KeyUp(Keys.F);
                Fixture.Frames(10);
                Assert.Equal(0, Vector3.TransformNormal(-Vector3.UnitX, Held(Weapons[0])).Y, 4);

                // The rifle's matrix is reset to identity, so a new value shows it was drawn.
                // After Y its X offset matches the revolver's to three places.
                HeldEffect(Weapons[1]).World = Matrix.Identity;
                Fixture.Press(Keys.Y);
                Assert.Equal(held.Translation.X, Held(Weapons[1]).Translation.X, 3);

                // Reset again: in scope view the rifle is not drawn, so the matrix stays identity.
                HeldEffect(Weapons[1]).World = Matrix.Identity;
                Fixture.KeyDown(Keys.G);
                Fixture.Frames(2);
                Assert.True(Player.ScopeView);
                Assert.Equal(Matrix.Identity, HeldEffect(Weapons[1]).World);
                Fixture.KeyUp(Keys.G);
            });
        }

        [Fact]
        public void EnoughKillsOpenTheExitLadderUpAndTheStartLadderLeadsDownAndOut()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                Building building = Buildings[0];
                // At the end ladder with too few kills, A leaves play current and starts no fade.
                StandAt(building.Levels[0].EndPoint);
                Fixture.Press(Keys.A);
                Assert.Same(Playing, State);

                // The kill count for floor 0 is set straight to ZombiesForNextLevel, and one frame
                // marks the floor cleared.
                Player.ZombiesKilledPerLevel[0] = Level.ZombiesForNextLevel;
                Fixture.Frames(1);
                Assert.True(Level.LevelCleared);
                // The next floor rises with seven zombies, one more than the first.
                UseAndFade((int)FadeCodes.GoingUp);
                Assert.Equal(1, Floor);
                Assert.Equal(building.Levels[1].StartPoint.X, Player.Position.X, 1);
                Assert.Equal(7, building.Levels[1].LiveZombies);

                // Going down puts the player on the lower floor's end point, where they climbed
                // up.
                UseAndFade((int)FadeCodes.GoingDown);
                Assert.Equal(0, Floor);
                Assert.Equal(building.Levels[0].EndPoint.Z, Player.Position.Z, 1);
                // The floor's zombies rise once, on its first visit.
                Assert.Equal(6, building.Levels[0].TotalZombies);

                // The start ladder of floor 0 leads out to the city without clearing the building.
                // The player comes out between z -9 and -7, in front of the block.
                StandAt(building.Levels[0].StartPoint);
                UseAndFade((int)FadeCodes.GotoCity);
                Assert.Equal(-1, BuildingIndex);
                Assert.Equal(0, Game.buildingsCleared);
                Assert.InRange(Player.Position.Z, -9, -7);
            });
        }

        [Fact]
        public void ALevelFromItsOwnTileMapKeepsObjectsOffTheLaddersAndTheIntroLevelKeepsItsWalls()
        {
            Run(() =>
            {
                // One level in about thirty put an object beside a ladder picked after it.
                for (int n = 0; n < 300; n++)
                {
                    // Each of 300 random levels halves its ladder positions to tile units. Every
                    // other object must then be at least 2 tiles from both ladders.
                    Level level = new Level(4, 20, 3, Game.GraphicsDevice);
                    Vector2[] ladders = { new Vector2(level.StartPoint.X, level.StartPoint.Z) / 2, new Vector2(level.EndPoint.X, level.EndPoint.Z) / 2 };
                    // Except drops the two ladder spots themselves, and it also yields each
                    // remaining position only once.
                    foreach (Vector2 spot in level.ObjectPositions.Except(ladders))
                        Assert.True(ladders.All(ladder => Vector2.Distance(spot, ladder) >= 2), spot + " beside a ladder");
                }

                // The intro level gets its wall, floor and door models. CreateIntro3DLevel must
                // then make one wall instance per WALL tile and one floor instance per FLOOR tile
                // of the map it is given.
                Level intro = new Level(4, 20, 3, Game.Content.Load<Model>(@"Models\BrickCube1"), Game.Content.Load<Model>(@"Models\FloorFlat"),
                    Game.Content.Load<Model>(@"Models\BlockDoor"), Game.GraphicsDevice);
                intro.Dungeon = new DunGen.DunGen(17, 6, 7, 2, 7, 2, 1);
                intro.Dungeon.GenerateDungeon();
                int[,] map = intro.Dungeon.GetTileMap();
                intro.CreateIntro3DLevel(map);
                Assert.Equal(map.Cast<int>().Count(t => t == DunGen.DunGen.WALL), intro.WallGroup.InstanceObjects.Count);
                Assert.Equal(map.Cast<int>().Count(t => t == DunGen.DunGen.FLOOR), intro.FloorGroup.InstanceObjects.Count);
            });
        }

        [Fact]
        public void AnEmptiedBuildingSendsThePlayerBackWithTheNextKey()
        {
            Run(() =>
            {
                IntoFirstBuilding();
                Building building = Buildings[0];
                // Floors 1 to 4 are marked empty and floor 0's live zombies set to 0 health, so
                // the building counts as cleared without visiting the upper floors.
                for (int f = 1; f < 5; f++)
                    building.Levels[f].LevelEmpty = true;
                foreach (Zombie zombie in Level.Zombies.Where(z => z.IsAlive))
                    zombie.Health = 0;

                // The game is expected to fade to the city by itself and count the six kills. It
                // then shows door 0's cut scene and adds one to buildingsCleared.
                Assert.True(Fixture.Until(() => State == Game.FadingState.Value, 100));
                Assert.Equal((int)FadeCodes.GotoCity, Game.FadingState.FadeCode);
                Assert.True(building.BuildingClear);
                Assert.Equal(6, Game.totalZombiesKilled);
                Assert.True(Fixture.Until(() => State == Game.CutSceneState.Value, 400));
                Assert.Equal(1, Game.buildingsCleared);
                Assert.Equal(0, Get<int>(Game.CutSceneState, "doorNumber"));

                Fixture.Press(Keys.B);
                Assert.Equal(-1, BuildingIndex);
                // With one building cleared, the door at x 30 now starts a fade instead of the
                // locked message.
                StandAt(new Vector3(30, 1, -9.5f));
                Fixture.Press(Keys.A);
                Assert.Same(Game.FadingState.Value, State);
            });
        }

        [Fact]
        public void TheFifthBuildingClearedBringsBothClosingMessagesThenWinsThenTheMenuAndBuyScreen()
        {
            Run(() =>
            {
                NewGame();
                // With four already cleared, the door at x 90, building 4, opens.
                Game.buildingsCleared = 4;
                StandAt(new Vector3(90, 1, -9.5f));
                UseAndFade((int)FadeCodes.NextLevel);
                for (int f = 1; f < 5; f++)
                    Buildings[4].Levels[f].LevelEmpty = true;
                foreach (Zombie zombie in Level.Zombies.Where(z => z.IsAlive))
                    zombie.Health = 0;

                // 600 frames allow for the dying and the fade. Door 4's scene is followed by a
                // second scene numbered 5, then by fade code -2 toward the winner screen.
                Assert.True(Fixture.Until(() => State == Game.CutSceneState.Value, 600));
                Assert.Equal(5, Game.buildingsCleared);
                Assert.Equal(4, Get<int>(Game.CutSceneState, "doorNumber"));
                Fixture.Press(Keys.B);
                Assert.True(Fixture.Until(() => State == Game.CutSceneState.Value, 5));
                Assert.Equal(5, Get<int>(Game.CutSceneState, "doorNumber"));
                Fixture.Press(Keys.B);
                Assert.True(Fixture.Until(() => State == Game.FadingState.Value, 5));
                Assert.Equal(-2, Game.FadingState.FadeCode);
                Assert.True(Fixture.Until(() => State == Game.WinnerState.Value, 400));
                // Play is off the stack once the winner screen shows. A then opens the buy screen
                // over the menu.
                Assert.False(Manager.ContainsState(Playing));

                Fixture.Press(Keys.A);
                Assert.Same(Game.BuyScreenState.Value, State);
                Assert.True(Manager.ContainsState(Game.StartMenuState.Value));
            });
        }

        [Fact]
        public void NoHealthLeftIsGameOverThenTheCreditsAndTheMenu()
        {
            Run(() =>
            {
                NewGame();
                Game.buildingsCleared = 2;
                // Health 0 starts fade code -1 on the next frame, then the loser screen. Entry 7
                // of its credits shows buildingsCleared, here 2.
                Player.Health = 0;
                Fixture.Frames(1);
                Assert.Equal(-1, Game.FadingState.FadeCode);
                Assert.True(Fixture.Until(() => State == Game.LoserState.Value, 400));
                Fixture.Frames(1);
                Assert.Equal("2", Get<string[]>(Game.LoserState, "credits")[7]);

                Fixture.Press(Keys.A);
                Assert.Same(Game.BuyScreenState.Value, State);
                Assert.True(Manager.ContainsState(Game.StartMenuState.Value));
            });
        }

        [Fact]
        public void PauseMenuSetsTheOptionsResumesAndExitsToTheMenu()
        {
            Run(() =>
            {
                NewGame();
                // Known starting options give each Enter below a fixed result: auto reload off,
                // the Y axis flipped to -1, music 9 to 10 and effects 7 to 8.
                Game.autoReload = true;
                Game.invertYAxis = 1;
                Game.musicVolume = 9;
                Game.sfxVolume = 7;
                Fixture.Press(Keys.Escape);
                // Reset by reflection so the Downs below count from the first entry, Resume.
                Set(Game.PausedState, "selected", 0);
                GameState paused = Game.PausedState.Value;
                Assert.Same(paused, State);
                Assert.True(Playing.Visible);

                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Enter);
                Assert.False(Game.autoReload);
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Enter);
                Assert.Equal(-1, Game.invertYAxis);
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Enter);
                Assert.Equal(10, Game.musicVolume);
                Fixture.Press(Keys.Down);
                Fixture.Press(Keys.Enter);
                Assert.Equal(8, Game.sfxVolume);

                // Resume, and looking up now turns the view down.
                Fixture.Press(Keys.B);
                Assert.Same(Playing, State);
                // Up on the right stick now lowers the pitch, the reverse of the walking test.
                Fixture.Hold(Keys.Up, 10);
                Assert.True(Player.Camera.cameraPitch < 0);
                // Set back for the tests that run after this one.
                Game.invertYAxis = 1;
                Game.autoReload = true;

                // Up from Resume wraps to Exit, which the Guide's box confirms.
                Fixture.Press(Keys.Escape);
                Set(Game.PausedState, "selected", 0);
                Fixture.Press(Keys.Up);
                // The Guide answers the exit box at once, so the game returns to the menu and play
                // leaves the stack.
                Fixture.Press(Keys.Enter);
                Assert.Same(Game.StartMenuState.Value, State);
                Assert.False(Manager.ContainsState(Playing));
            });
        }
    }
}
