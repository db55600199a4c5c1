using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

using XELibrary4;

namespace AdventureRPG
{
    /// <summary>
    /// First-person player: reads pad and keyboard input, moves with collision, aims the camera,
    /// resolves hits on zombies, and keeps simulation, previous and display states for network
    /// smoothing.
    /// </summary>
    class Player : Sprite3D
    {

        #region -----Public Members------

        public int InstaKillTimer
        {
            get { return instaKillTimer; }
            set { instaKillTimer = value; }
        }

        public WorldScene Scene
        {
            get { return scene; }
            set { scene = value; }
        }

        public int[] TotalAmmo
        {
            get { return totalAmmo; }
            set { totalAmmo = value; }
        }

        public float PrevRightTrigger
        {
            get { return prevRightTrigger; }
            set { prevRightTrigger = value; }
        }

        public int Floor
        {
            get { return floor; }
            set { floor = value; }
        }

        public int ShotTimer
        {
            get { return shotTimer; }
            set { shotTimer = value; }
        }

        public int WeaponIndex
        {
            get { return currentWeapon; }
            set { currentWeapon = value; }
        }

        public bool IsReloading
        {
            get { return isReloading; }
            set { isReloading = value; }
        }

        public bool ScopeView
        {
            get { return scopeView; }
            set { scopeView = value; }
        }

        public int ReloadCounter
        {
            get { return reloadCounter; }
            set { reloadCounter = value; }
        }

        public bool DryFire
        {
            get { return dryFire; }
            set { dryFire = value; }
        }

        public string GamerTag
        {
            get { return gamerTag; }
            set { gamerTag = value; }
        }
        
        public bool AtDoor
        {
            get { return atDoor; }
            set { atDoor = value; }
        }

        public int DoorNumber
        {
            get { return doorNumber; }
            set { doorNumber = value; }
        }

        public bool IronSights
        {
            get { return ironSights; }
            set { ironSights = value; }
        }
        
        public void setPosition(Vector3 pos)
        {
            // Only the simulation state is set here, so Position, which reads the display state,
            // keeps its old value until the next update copies it across.
            simulationState.Position = pos;
        }

        /// <summary>
        /// Returns the smoothed display position, which can lag behind the simulation position on a
        /// remote machine.
        /// </summary>
        public Vector3 Position { get { return displayState.Position; } }


        public int Health
        {
            get { return health; }
            set { health = value; }
        }

        #endregion

        #region -----Private Members------

        private int instaKillTimer;
        private int floor;
        /// <summary>
        /// One 60 Hz frame, used as the step size when prediction replays missed frames.
        /// </summary>
        private TimeSpan oneFrame = TimeSpan.FromSeconds(1 / 60f);
        /// <summary>
        /// Averages the last 100 send-to-receive gaps, so a constant clock offset between machines
        /// cancels out of each packet's age.
        /// </summary>
        private RollingAverage clockDelta = new RollingAverage(100);
        private Vector2 leftStick;
        private Vector2 rightStick;
        private float rightTrigger;
        private float leftTrigger;
        private bool buttonA;
        private bool buttonB;
        private bool buttonY;
        private bool buttonX;
        private bool rsButton;
        private bool lsButton;
        private float prevRightTrigger;
        private AdventureRPG ourGame;
        /// <summary>
        /// Gravity and vertical velocity are in units per update. Nothing shown here applies them.
        /// </summary>
        private float gravity = -.0125f;
        private bool onGround = true;
        private float vertOffset = 1.1f;
        private string gamerTag;
        private bool atDoor;
        private int doorNumber;
        private int currentWeapon;
        private int[] loadOut;
        private int score;
        private int[] totalAmmo;
        private int[] zombiesKilledPerLevel;
        private float weaponAngle;
        private int recoilCounter;

        private float currentSmoothing;
        private WorldScene scene;


        private int shotTimer;
        private bool isReloading;
        private bool ironSights;
        private bool scopeView;
        private int reloadCounter;
        private bool dryFire;

        // Current player state, which might be slightly 
        // out of date if we are running on the network host.
        PlayerState simulationState;
        PlayerState previousState;
        PlayerState displayState;

        private PlayerCamera camera;

        private AvatarDescription avatarDescription;

        private AvatarRenderer avatarRenderer;
        
        private int health;
        private PlayerIndex playerIndex;
        private float velocityY;
        public bool crouch;
        /// <summary>
        /// Centre of the store trigger. A 0.75 radius sphere around it is turned into a box in
        /// UpdateLocal.
        /// </summary>
        private Vector3 storeLocation = new Vector3(0.1F, 1.15F, 44.5F);

        float vibHiCount;
        float vibHiValue;
        float vibLoCount;
        float vibLoValue;

        BoundingBox[] doorBoxes;
        bool atStore;

        int hitCounter;

        int splatterTimer;

        private int doubleMoneyTimer;
        #endregion

        #region -----Constructor------

        public Player(AdventureRPG thisGame)
        {
            health = 100;
            // currentWeapon is a slot index into loadOut, not a weapon id. Slot 0 holds weapon 0
            // and slot 1 holds weapon 1.
            currentWeapon = 0;
            loadOut = new int[2];
            loadOut[0] = 0;
            loadOut[1] = 1;
            // Holds room for 25 levels, so a level index of 25 or more would go out of range.
            zombiesKilledPerLevel = new int[25];
            ourGame = thisGame;
            simulationState.Position = new Vector3(10,1,10);

            // Start up interpolating from the default state.
            previousState = displayState = simulationState;
        }


        #endregion

        #region -----Actions------


        /// <summary>
        /// Activates the influence of a weapon.  This ranges from instantiating a projectile to collision based damage determination.
        /// </summary>
        public void FireWeapon()
        {
            // The projectile is only given a speed of 0.6 along the view ray and the current
            // display position. Nothing keeps or registers it here.
            Projectile thisProjectile = new Projectile(this);
            thisProjectile.Velocity = 0.6F * GetCameraDirection();
            thisProjectile.Position = this.Position;
        }

        public int CurrentWeapon
        {
            // Maps the selected slot to a weapon id. The id is what the scope, shotgun and damage
            // lookups use.
            get { return loadOut[currentWeapon]; }
            set { loadOut[currentWeapon] = value; }
        }

        public int[] Loadout
        {
            get { return loadOut; }
            set { loadOut = value; }
        }


        public int Score
        {
            get { return score; }
            set { score = value; }
        }


        /// <summary>
        /// Determines which ray the player is facing
        /// </summary>
        /// <returns>The unit vector of the camera as transformend by yaw and pitchbuild-matrix</returns>
        public Vector3 GetCameraDirection()
        {
            // Yaw and pitch are kept in degrees on the camera and turned into radians here. Roll
            // is always zero.
            Matrix m = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(camera.cameraYaw), MathHelper.ToRadians(camera.cameraPitch), 0);

            return Vector3.Normalize(Vector3.Transform(Vector3.Forward, m));
        }


        public int[] ZombiesKilledPerLevel
        {
            get { return zombiesKilledPerLevel; }
            set { zombiesKilledPerLevel = value; }
        }


        public bool ButtonA
        {
            get { return buttonA; }
            set { buttonA = value; }
        }


        public bool ButtonB
        {
            get { return buttonB; }
            set { buttonB = value; }
        }


        public bool ButtonY
        {
            get { return buttonY; }
            set { buttonY = value; }
        }


        public bool ButtonX
        {
            get { return buttonX; }
            set { buttonX = value; }
        }

        
        public bool RSButton
        {
            get { return rsButton; }
            set { rsButton = value; }
        }


        public bool LSButton
        {
            get { return lsButton; }
            set { lsButton = value; }
        }


        public AvatarDescription AvatarDescription
        {
            get { return avatarDescription; }
            set { avatarDescription = value; }
        }


        public AvatarRenderer AvatarRenderer
        {
            get { return avatarRenderer; }
            set { avatarRenderer = value; }
        }


        public Vector2 LeftStick
        {
            get { return leftStick; }
            set { leftStick = value; }
        }


        public Vector2 RightStick
        {
            get { return rightStick; }
            set { rightStick = value; }
        }


        public float RightTrigger
        {
            get { return rightTrigger; }
            set { rightTrigger = value; }
        }


        public float LeftTrigger
        {
            get { return leftTrigger; }
            set { leftTrigger = value; }
        }

                
        /// <summary>
        /// Returns a reference to the stored playerCamera
        /// associated with this player.  Typically
        /// just used for getting the eyepoint in 3D space
        /// when drawing from this players POV.
        /// </summary>
        public PlayerCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }


        /// <summary>
        /// A jump only starts while grounded, so pressing A again mid-air has no effect.
        /// </summary>
        public void StartJump()
        {
            if (onGround)
            {
                velocityY = .125f;
                onGround = false;
            }
        }


        /// <summary>
        /// DOES ALL MOVEMENT...  And the physics for such.
        /// </summary>
        /// <param name="state"></param>
        void UpdateState(ref PlayerState state, Zombie[] zombies, NPC[] npcs)
        {
            Vector3 direction = Vector3.Zero;
            if (buttonA)
            {
                StartJump();
            }
            if (buttonB)
            {
                // B toggles crouch on each press rather than holding it.
                crouch = !crouch;
            }
            // A fixed step of 0.1 per frame, not real elapsed time, so movement speed follows the
            // frame rate.
            float moveStep = 0.1F;
            // A 0.3 dead zone per axis. For example, a stick at (0.2, 0.9) moves only along Z, by
            // 0.09 before rotation.
            if (Math.Abs(leftStick.X) > 0.3f)
            {
                direction.X += moveStep * leftStick.X;
            }
            if (Math.Abs(leftStick.Y) > 0.3f)
            {
                // Stick Y is negated because pushing up should move forward, which is -Z in XNA.
                direction.Z += -moveStep * leftStick.Y;
            }

            Matrix yawRotation;
            Matrix.CreateRotationY(MathHelper.ToRadians(camera.cameraYaw), out yawRotation);
               
            // PrevPosition must be saved before X and Z are applied.
            PrevPosition = state.Position; // required for sphere to sphere collison checking

            Vector3.Transform(ref direction, ref yawRotation, out direction);

            Vector3 requestedPosition = new Vector3(state.Position.X + direction.X, state.Position.Y, state.Position.Z);
            // X and Z are tested and applied separately, so a blocked axis still lets the player
            // slide along a wall on the other axis.
            if (direction.X != 0 && !collisionTest(requestedPosition, scene, zombies))
            {
                state.Position.X += direction.X;
            }

            requestedPosition = new Vector3(state.Position.X, state.Position.Y, state.Position.Z + direction.Z);
            if (direction.Z != 0 && !collisionTest(requestedPosition, scene, zombies))
            {
                state.Position.Z += direction.Z;
            }

            // A tiny sphere at the new position. The door and store tests in UpdateLocal rely on
            // it.
            BoundSphere = new BoundingSphere(state.Position, 0.01f);

            this.Camera.Position = state.Position;

        }

        private bool collisionTest(Vector3 requestedPosition, WorldScene scene, Zombie[] zombies)
        {
            // The sphere is 0.3 in radius and centred 0.5 below the eye, so collision is tested
            // nearer the body than the camera.
            BoundingSphere sphere = new BoundingSphere(requestedPosition + new Vector3(0,-0.5F,0), .3F);

            foreach (BoundingBox box in scene.SceneBoxes)
            {
                if (sphere.Intersects(box))
                    return true;
            }

            if (zombies != null)
            {
                foreach (Zombie zombie in zombies)
                {
                    // Dead zombies are skipped, so corpses never block movement.
                    if (zombie.IsAlive == true)
                    {
                        if (sphere.Intersects(zombie.BoundBox))
                            return true;
                    }
                }
            }

            return false;
        }

        #endregion
        public float VibHiCount
        {
            get { return vibHiCount; }
            set { vibHiCount = value; }
        }

        public float VibHiValue
        {
            get { return vibHiValue; }
            set { vibHiValue = value; }
        }

        public float VibLoCount
        {
            get { return vibLoCount; }
            set { vibLoCount = value; }
        }

        public float VibLoValue
        {
            get { return vibLoValue; }
            set { vibLoValue = value; }
        }

        public BoundingBox[] DoorBoxes
        {
            get { return doorBoxes; }
            set { doorBoxes = value; }
        }


        public void UpdateLocal(Building[] buildings, Zombie[] zombies, NPC[] npcs)
        {
            // Each rumble motor counts down one per frame. When its count reaches zero its
            // strength is cleared, then both motors are re-sent every frame.
            if ((vibHiCount = vibHiCount - 1) <= 0)
                vibHiValue = 0.0F;
            if ((vibLoCount = vibLoCount - 1) <= 0)
                vibLoValue = 0.0F;
            GamePad.SetVibration(playerIndex, vibLoValue, vibHiValue);

            if (shotTimer > 0)
                shotTimer--;
            if (splatterTimer > 0)
                splatterTimer--;

            // Aim needs the left trigger at 0.25 or more. Weapon 1 uses the scope, weapon 3 has no
            // aim view but turns slower, and every other weapon uses iron sights.
            if (this.leftTrigger >= 0.25F)
            {
                if (this.CurrentWeapon == 1)
                {
                    scopeView = true;
                    this.ironSights = false;
                    camera.SpinRate = 0.28F;
                }
                else if (this.CurrentWeapon == 3)
                {
                    scopeView = ironSights = false;
                    camera.SpinRate = 0.6F;
                }
                else
                {
                    camera.SpinRate = 0.28F;
                    scopeView = false;
                    ironSights = true;
                }
            }
            else
            {
                ironSights = scopeView =  false;
                // Turn rate without aiming is 1.4, five times faster than the 0.28 used while
                // aiming.
                camera.SpinRate = 1.4F;
            }

            // A counter of -1 means no recoil is running. FireWeapon callers must set it to 0 or
            // more to start one.
            if (recoilCounter > -1)
                UpdateWeapon();

            // While aiming, the recoil angle is handed to the camera and cleared here, so
            // UpdateWeapon has to run before this step.
            if ((scopeView) || (ironSights))
            {
                this.camera.WeaponAngle = this.weaponAngle;
                weaponAngle = 0;
            }


            // Local players skip smoothing: the display state is copied straight from the
            // simulation after each move.
            UpdateState(ref simulationState, zombies, npcs);

            UpdateCamera();

            displayState = simulationState;

            atDoor = false;
            // If several door boxes overlap the sphere, the highest index wins.
            for (int i = 0; i < doorBoxes.Length; i++)
            {
                BoundingSphere sphere = this.BoundSphere;
                if (sphere.Intersects(doorBoxes[i]))
                {
                    atDoor = true;
                    doorNumber = i;
                }
            }
            
            atStore = this.BoundSphere.Intersects(BoundingBox.CreateFromSphere(new BoundingSphere(storeLocation, 0.75F)));            
        }

        public bool AtStore
        {
            get { return atStore; }
            set { atStore = value; }
        }

        public void UpdateCamera()
        {
            int invertYAxisMod = this.ourGame.invertYAxis;

            // While moving, the offset goes up by 8 each frame. Every 160 steps, which is 20
            // frames, a footstep sound plays, and the offset feeds a sine head bob.
            if (this.leftStick.Length() > 0.1F)
            {

                // To center the camera offsets at zero (position on ground)
                camera.CamHorzOffset += 8;

                // Plays footsteps sound
                if (camera.CamHorzOffset % 160 == 0)
                    ourGame.sound.Play("Footsteps_Concrete");
            }
            else
                camera.CamHorzOffset = 0;
            
            
            // Head bob adds up to ±0.03 degrees of pitch. For example, an offset of 90 gives
            // sin(90°) × 0.03 = 0.03.
            this.camera.cameraPitch += this.camera.SpinRate * invertYAxisMod * this.rightStick.Y + (float)Math.Sin(MathHelper.ToRadians(camera.CamHorzOffset)) * (0.03F);
            this.camera.cameraYaw  += -this.camera.SpinRate * this.rightStick.X;
            
            this.camera.Update(ironSights, scopeView, ourGame);
        }


        public void FireWeapon(Zombie[] zombies, List<BoundingBox> levBoxes, Weapon[] weapons, PacketWriter packetWriter, bool isHost, byte packetType)
        {
            // Shotgun spread is given along Z; ProcessShot turns it to the view's sideways axis.
            Vector3[] offsets = new Vector3[5];
            offsets[0] = Vector3.Zero;
            offsets[1] = new Vector3(0,0,0.01F);
            offsets[2] = new Vector3(0, 0, -0.01F);
            offsets[3] = new Vector3(0, 0, 0.015F);
            offsets[4] = new Vector3(0, 0, -0.015F);

            bool gotOne = false;
            if (CurrentWeapon == 3)
            {
                for (int i = 0; i < 5; i++)
                {
                    gotOne |= ProcessShot(offsets, i, zombies, levBoxes, weapons, packetWriter, isHost, packetType);
                }
            }
            else
            {
                gotOne = ProcessShot(offsets, 0, zombies, levBoxes, weapons, packetWriter, isHost, packetType);
            }

            if (gotOne) ourGame.sound.Play("ZombieYells");

        }

        /// <summary>
        /// Network version: the host applies damage directly, while a client writes the packet
        /// type, the zombie ID and the head-shot flag for the host to apply. Both sides add score
        /// locally.
        /// </summary>
        private bool ProcessShot(Vector3[] spread, int i, Zombie[] zombies, List<BoundingBox> levBoxes, Weapon[] weapons, PacketWriter packetWriter, bool isHost, byte packetType)
        {
            bool gotOne = false;
            // First we test the level rings and cake
            Ray ray = new Ray(camera.Position, GetCameraDirection() + Vector3.Transform(spread[i], Matrix.CreateRotationY(MathHelper.ToRadians(camera.cameraYaw + 90))));
            // Walls start at 2000 and zombies at 3000, so with no wall in the way any zombie hit
            // counts as nearer.
            Nullable<float> closestWallHit = 2000;
            foreach (BoundingBox box in levBoxes)
            {
                Nullable<float> hit = ray.Intersects(box);
                if (hit == null) continue;
                if (hit < closestWallHit)
                    closestWallHit = hit;
            }

            // Now we test the Zombies
            Nullable<float> closestZombieHit = 3000;
            Zombie closestZombie = null;
            foreach (Zombie zombie in zombies)
            {
                zombie.HeadShot = false;
                zombie.BoundSphereCenter = zombie.Position + new Vector3(0, 2, 0);
                zombie.BoundSphereRadius = 0.4F;
                Nullable<float> hitB = ray.Intersects(zombie.BoundBox);
                // Bone 13 of the zombie's world transforms gives the head centre. The head sphere
                // is 0.07 in radius, lifted 0.05 up.
                Vector3 headPos = zombie.AnimationPlayer.GetWorldTransforms()[13].Translation + new Vector3(0, 0.05F, 0);     // 13 is the bone for the head.  We're out to make a sphere arround the spine
                Nullable<float> hitH = ray.Intersects(new BoundingSphere(headPos, 0.07F));     // (Other parameter is radius)
                // A ray through the head sphere is a head shot, whether or not it also crosses the
                // body box.
                if (hitB.HasValue && hitH.HasValue)
                {
                    zombie.HeadShot = true;
                    hitB = Math.Min((float)hitB, (float)hitH);     // both scalars, pick the closest
                }
                else if (hitB.HasValue)
                    hitB = hitB; // we hit the body
                else if (hitH.HasValue)
                {
                    zombie.HeadShot = true;     // we hit the head
                    hitB = hitH;
                }

                // Dead zombies are still tested, but this check stops them from being chosen.
                if ((zombie.IsAlive == true) && (hitB != null) && (hitB < closestZombieHit))
                {
                    closestZombieHit = hitB;
                    closestZombie = zombie;
                }
            }

            if ((closestZombie != null) && (closestZombieHit < closestWallHit))
            {
                gotOne = true;
                if (isHost)
                {
                    if (closestZombie.HeadShot)
                    {
                        // Insta-kill takes off a flat 1000 health whatever the weapon.
                        if (this.instaKillTimer > 0)
                            closestZombie.Health -= 1000;
                        else
                            closestZombie.Health -= weapons[CurrentWeapon].HeadShotDamage;
                        score += 200;
                    }
                    else
                    {
                        if (this.instaKillTimer > 0)
                            closestZombie.Health -= 1000;
                        else
                            closestZombie.Health -= weapons[CurrentWeapon].Damage;
                        score += 100;
                    }
                }
                else
                {
                    packetWriter.Write(packetType);
                    packetWriter.Write(closestZombie.ID);
                    packetWriter.Write(closestZombie.HeadShot);
                    if (closestZombie.HeadShot)
                        score += 200;
                    else
                        score += 100;
                }
            }

            return gotOne;
        }

        public void FireWeapon(Zombie[] zombies, List<BoundingBox> levBoxes, Weapon[] weapons, List<BloodSplatter> splatParts, DPSF.ParticleSystemManager partManager)
        {
            Vector3[] offsets = new Vector3[5];
            offsets[0] = Vector3.Zero;
            offsets[1] = new Vector3(0, 0, 0.01F);
            offsets[2] = new Vector3(0, 0, -0.01F);
            offsets[3] = new Vector3(0, 0, 0.015F);
            offsets[4] = new Vector3(0, 0, -0.015F);

            bool gotOne = false;
            if (CurrentWeapon == 3)
            {
                for (int i = 0; i < 5; i++)
                {
                    gotOne |= ProcessShot(offsets, i, zombies, levBoxes, weapons, splatParts, partManager);
                }
            }
            else
            {
                gotOne = ProcessShot(offsets, 0, zombies, levBoxes, weapons, splatParts, partManager);
            }

            if (gotOne) ourGame.sound.Play("ZombieYells");

        }


        public void FireWeapon(Level level, Weapon[] weapons, List<BloodSplatter> splatParts, DPSF.ParticleSystemManager partManager)
        {
            Vector3[] offsets = new Vector3[5];
            offsets[0] = Vector3.Zero;
            offsets[1] = new Vector3(0, 0, 0.01F);
            offsets[2] = new Vector3(0, 0, -0.01F);
            offsets[3] = new Vector3(0, 0, 0.015F);
            offsets[4] = new Vector3(0, 0, -0.015F);

            bool gotOne = false;

            Zombie[] zombies = level.Zombies;
            List<BoundingBox> levBoxes = level.BoundingBoxes;
            if (CurrentWeapon == 3)
            {
                for (int i = 0; i < 5; i++)
                {
                    gotOne |= ProcessShot(offsets, i, zombies, levBoxes, weapons, splatParts, partManager);
                }
            }
            else
            {
                gotOne = ProcessShot(offsets, 0, zombies, levBoxes, weapons, splatParts, partManager);
            }

            if (gotOne) ourGame.sound.Play("ZombieYells");

        }


        /// <summary>
        /// Local version: it also makes any live zombie within 10 units start chasing, whether or
        /// not it was hit, and it uses doubled score and throttled blood effects.
        /// </summary>
        private bool ProcessShot(Vector3[] spread, int i, Zombie[] zombies, List<BoundingBox> levBoxes, Weapon[] weapons, List<BloodSplatter> splatParts, DPSF.ParticleSystemManager partManager)
        {
            bool gotOne = false;
            // First we test the level rings and cake
            Ray ray = new Ray(camera.Position, GetCameraDirection() + Vector3.Transform(spread[i], Matrix.CreateRotationY(MathHelper.ToRadians(camera.cameraYaw + 90))));
            Nullable<float> closestWallHit = 2000;
            foreach (BoundingBox box in levBoxes)
            {
                Nullable<float> hit = ray.Intersects(box);
                if (hit == null) continue;
                if (hit < closestWallHit)
                    closestWallHit = hit;
            }


            

            // Now we test the Zombies
            Nullable<float> closestZombieHit = 3000;
            Zombie closestZombie = null;
            foreach (Zombie zombie in zombies)
            {
                if (zombie.IsAlive == true)
                {
                    // First we make the zombie run at you if you're anywhere withing 10 meters
                    if ((Vector3.Distance(zombie.Position, this.Position) <= 10) && (zombie.IsChasing == false))
                    {
                        zombie.IsChasing = true;
                        zombie.AnimationPlayer.StartClip(zombie.SkinningData.AnimationClips["Run1"]);
                    }

                    zombie.HeadShot = false;
                    zombie.BoundSphereCenter = zombie.Position + new Vector3(0,2,0);
                    zombie.BoundSphereRadius = 0.4F;
                    Nullable<float> hitB = ray.Intersects(zombie.BoundBox);
                    Vector3 headPos = zombie.AnimationPlayer.GetWorldTransforms()[13].Translation + new Vector3(0,0.05F,0);     // 13 is the bone for the head.  We're out to make a sphere arround the spine
                    Nullable<float> hitH = ray.Intersects(new BoundingSphere(headPos, 0.07F));     // (Other parameter is radius)
                    if (hitB.HasValue && hitH.HasValue)
                    {
                        zombie.HeadShot = true;
                        hitB = Math.Min((float)hitB, (float)hitH);     // both scalars, pick the closest
                    }
                    else if (hitB.HasValue)
                        hitB = hitB; // we hit the body
                    else if (hitH.HasValue)
                    {
                        zombie.HeadShot = true;     // we hit the head
                        hitB = hitH;
                    }

                    if ((zombie.IsAlive == true) && (hitB != null) && (hitB < closestZombieHit))
                    {
                        closestZombieHit = hitB;
                        closestZombie = zombie;
                    }
                }
            }

            if ((closestZombie != null) && (closestZombieHit < closestWallHit))
            {
                // Flags the hit zombie for 15 frames.
                closestZombie.JustHitCounter = 15;
                gotOne = true;
                if (closestZombie.HeadShot)
                {
                    if (this.instaKillTimer > 0)
                        closestZombie.Health -= 1000;
                    else
                        closestZombie.Health -= weapons[CurrentWeapon].HeadShotDamage;

                    if (doubleMoneyTimer > 0)
                        score += 400;
                    else
                        score += 200;

                    // At most one blood burst every 15 frames. A head hit places it at bone 13, a
                    // body hit at bone 3.
                    if (this.splatterTimer <= 0)
                    {
                        splatterTimer = 15;     // Why this number?  No idea.  Seems to work
                        BloodSplatter splatter = new BloodSplatter(ourGame, 10, closestZombie.AnimationPlayer.GetWorldTransforms()[13].Translation);
                        splatParts.Add(splatter);
                        partManager.AddParticleSystem(splatter.MyParticleSystem);
                    }
                }
                else
                {
                    
                    if (this.instaKillTimer > 0)
                        closestZombie.Health -= 1000;
                    else
                        closestZombie.Health -= weapons[CurrentWeapon].Damage;

                    if (doubleMoneyTimer > 0)
                        score += 200;
                    else
                        score += 100;

                    if (this.splatterTimer <= 0)
                    {
                        splatterTimer = 15;     // Why this number?  No idea.  Seems to work
                        BloodSplatter splatter = new BloodSplatter(ourGame, 10, closestZombie.AnimationPlayer.GetWorldTransforms()[3].Translation);
                        splatParts.Add(splatter);
                        partManager.AddParticleSystem(splatter.MyParticleSystem);
                    }
                }
            }

            return gotOne;
        }



        public int DoubleMoneyTimer
        {
            get { return doubleMoneyTimer; }
            set { doubleMoneyTimer = value; }
        }


        public float WeaponAngle
        {
            get { return weaponAngle; }
            set { this.weaponAngle = value; }
        }

        public int RecoilCounter
        {
            get { return recoilCounter; }
            set { this.recoilCounter = value; }
        }

        /// <summary>
        /// Recoil runs over six frames. The angle rises 0, 1, 2, then falls 3, 2, 1, and the
        /// counter is set to -1 on the seventh call.
        /// </summary>
        public void UpdateWeapon()
        {
            float recoilAmount = 3;
            if (recoilCounter < recoilAmount)
            {
                weaponAngle = MathHelper.Lerp(0, recoilAmount, (recoilCounter / recoilAmount));
                recoilCounter++;
            }
            else if (recoilCounter < 2 * recoilAmount)
            {
                weaponAngle = MathHelper.Lerp(0, recoilAmount, (((2 * recoilAmount) - recoilCounter) / recoilAmount));
                recoilCounter++;
            }
            else
            {
                weaponAngle = 0;
                recoilCounter = -1;
            }
        }


        #region Initialize and Update Methods (for MP)
        /// <summary>
        /// Sends our current state to a network packet, so it can be
        /// transmitted to the host or to remote clients.
        /// </summary>
        public void WriteNetworkPacket(PacketWriter packetWriter,
                                       GameTime gameTime)
        {
            // Write the time at which the packet was sent.
            packetWriter.Write((float)gameTime.TotalGameTime.TotalSeconds);

            // Write the player position.
            packetWriter.Write(simulationState.Position);

            // Write the player orientation.
            packetWriter.Write(this.camera.cameraYaw);

            // Write the player score
            packetWriter.Write(score);

            // Write the players controller orientation
            packetWriter.Write(leftStick);
            packetWriter.Write(rightStick);
        }


        /// <summary>
        /// Reads the state of this player from a network packet.
        /// </summary>
        public void ReadNetworkPacket(PacketReader packetReader,
                                      GameTime gameTime, TimeSpan latency,
                                      WorldScene scene,
                                      Zombie[] zombies, NPC[] npcs)
        {
            // Remember the previous state before we overwrite it,
            // because we need it for smoothing in UpdateRemote.
            previousState = displayState;

            // Reset smoothing to its maximum strength.
            currentSmoothing = 1;


            // Read the packet contents.
            float sendTime = packetReader.ReadSingle();
            // Only position, yaw, score and the sticks are sent. Rotation in the state is never
            // received, so it is not smoothed from network data.
            simulationState.Position = packetReader.ReadVector3();
            this.camera.cameraYaw  = packetReader.ReadSingle();
            this.score          = packetReader.ReadInt32();
            leftStick           = packetReader.ReadVector2();
            rightStick          = packetReader.ReadVector2();

            // The received sticks drive the prediction steps, so they must be read before
            // ApplyPrediction runs.
            ApplyPrediction(gameTime, latency, sendTime, scene, zombies, npcs);
        }


        /// <summary>
        /// Steps the simulation on the network host forward to compensate for the
        /// lag in reading and writing packets. This makes sure our state is right up
        /// to date by the time other machines see it.
        /// </summary>
        private void ApplyPrediction(GameTime gameTime, TimeSpan latency,
                                     float packetSendTime, WorldScene scene, Zombie[] zombies, NPC[] npcs)
        {
            // How long has it been since the packet was sent?
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;

            float secondsSinceSend = totalSeconds - packetSendTime;

            // What is the difference between the time this machine's
            // gameTime.TotalGameTime property says, and the host's?
            clockDelta.AddValue(secondsSinceSend);

            // Packet age is taken relative to the average gap. For example, gaps averaging 0.50 s
            // with this one at 0.53 s gives 0.03 s extra age.
            float timeDelta = secondsSinceSend - clockDelta.AverageValue;


            // We now know how old the packet is, so we can compare that
            // to latency to work out how much time has passed since the
            // packet was generated on the remote host machine. Adding
            // those two together gives the total time since this state
            // value was generated. If that is greater than a single
            // frame, we run a prediction to step the simulation forward.
            latency += TimeSpan.FromSeconds(timeDelta);

            // Replays whole 1/60 s frames only. A leftover fraction of a frame is dropped.
            while (latency >= oneFrame)
            {
                UpdateState(ref simulationState, zombies, npcs);

                latency -= oneFrame;
            }
        }


        /// <summary>
        /// Used when updating the player state on a machine where this player
        /// is currently remote, meaning it's being controlled by a player input
        /// packet that was transmitted over the network. Updates the state based
        /// on information we have received about what the player did on the
        /// machine where it is really being controlled, then applies smoothing
        /// to gradually reduce the state prediction error.
        /// </summary>
        public void UpdateRemote(int framesBetweenPackets, WorldScene scene, Zombie[] zombies, NPC[] npcs)
        {
            // Although the remote state arrives as a nice smooth set of updates,
            // because we are rendering at 60 updates per second but only receiving
            // 10 packets per second we need to interpolate. The trick is to buffer
            // the packets slightly, so we can interpolate smoothly between the two
            // most recently received states. At 60 updates per second this takes
            // 100ms worth of packet buffering, which is a small enough delay that
            // we don't expect players to notice the effect.

            // The amount by which the interpolation position needs to advance
            // each frame in order to reach 1.0 exactly when the next packet
            // is ready to be displayed.
            float interpolationOffset = 1.0f / framesBetweenPackets;


            // For remote players we talk about a simulation state and a display
            // state. The simulation state is the most recent available data, and
            // may ping around a bit. The display state is what actually gets
            // drawn, and is interpolated between the previous versions of states
            // in order to smooth the jerkiness caused by different packets arriving
            // at different times. Once we have updated the simulationState from
            // the most recent packet, we need to rewind the displayState
            // interpolation to the previous position, whereafter the normal per
            // frame updates will rapidly refine the displayState.
            currentSmoothing -= interpolationOffset;

            // Smoothing drops by 1/framesBetweenPackets each frame. For example, with 6 frames it
            // goes 1, 0.83 … 0, reaching 0 as the next packet is due.
            if (currentSmoothing < 0)
                currentSmoothing = 0;


            // Update and apply the part of our state that isn't smoothed.
            // This updates only the simulationState, leaving displayState
            // temporarily out of date.
            UpdateState(ref simulationState, zombies, npcs);

            if (currentSmoothing > 0)
            {
                // We are still smoothing between networked state updates.
                // Update the previousState reference so this smoothing
                // rewinds by one frame, effectively speeding it up to
                // make sure the smooth movement is keeping up with the
                // arrival of newly received packages.
                UpdateState(ref previousState, zombies, npcs);

                // Because we just recalculated the future simulation
                // position, and the previous rewinding reference position,
                // we now need to apply smoothing to gradually adjust
                // from the previous position towards the simulation
                // state. This calculates displayState's current value.
                ApplySmoothing();
            }
            else
            {
                // If we ran out of things to smooth between, just
                // snap directly to the current simulation.
                displayState = simulationState;
            }
        }


        /// <summary>
        /// Updates the player display state by interpolating two previously
        /// received states, to smooth the apparent difference between our
        /// own reality and where we last heard this remote player to be.
        /// </summary>
        private void ApplySmoothing()
        {
            // We cannot use interpolated orientation quaternion, because the result
            // from Quaternion.Lerp isn't normalized. When Quaternion.Slerp does some
            // normalizing work, it cancels out the effects of smoothing. We cannot
            // use Vector4.Lerp to normalize the result, because the shortest path
            // might go past the identity, effectively flipping our orientation
            // 180 degrees. So we have to smooth out the player orientation as a scalar.

            displayState.Position = Vector3.Lerp(simulationState.Position,
                                                 previousState.Position, currentSmoothing);

            // Lerp goes from simulation toward previous, so a smoothing value of 1 shows the old
            // state and 0 shows the newest one.
            displayState.Rotation = MathHelper.Lerp(simulationState.Rotation,
                                                    previousState.Rotation, currentSmoothing);            
        }


        struct PlayerState
        {
            public Vector3 Position;
            public float Rotation;
        }

        #endregion


        /// <summary>
        /// Stores the pad index used for rumble in UpdateLocal. The out pIndex from WasPressed
        /// overwrites the parameter, but it is not used after the buttons are read.
        /// </summary>
        public void HandleInput(IInputHandler Input, PlayerIndex pIndex, GameTime gameTime)
        {
            playerIndex = pIndex;

            double elapsedTime = gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 leftStick = Input.GamePads[(int)playerIndex].ThumbSticks.Left;
            Vector2 rightStick = Input.GamePads[(int)playerIndex].ThumbSticks.Right;

            //Input Controls
            buttonA = (Input.WasPressed(playerIndex, Buttons.A, Keys.A, out pIndex));
            buttonB = (Input.WasPressed(playerIndex, Buttons.B, Keys.B, out pIndex));
            buttonY = (Input.WasPressed(playerIndex, Buttons.Y, Keys.Y, out pIndex));
            buttonX = (Input.WasPressed(playerIndex, Buttons.X, Keys.X, out pIndex));
            rightTrigger = Input.GamePads[(int)playerIndex].Triggers.Right;
            leftTrigger = Input.GamePads[(int)playerIndex].Triggers.Left;
            rsButton = Input.WasPressed(playerIndex, Buttons.RightStick, Keys.T, out pIndex);
            lsButton = Input.WasPressed(playerIndex, Buttons.LeftStick, Keys.R, out pIndex);


            // Locals shadow the fields, so the sticks are only committed to the fields at the end.
            this.leftStick = leftStick;
            this.rightStick = rightStick;

        }
    }
}
