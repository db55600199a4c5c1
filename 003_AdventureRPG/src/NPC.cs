using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;

namespace AdventureRPG{
    class NPC : Sprite3D{
        //Points at which the zombie faces for the animation as well as for the movement. 
        private float facingAngle;

        /// <summary>
        /// Number of hit points the zombie has left.
        /// </summary>
        private int health; //the zombie's health.

        private int bloodCounter;

        //Our animation type array for each animation
        private String[] animationTypes = { "Shamble", "Walk1", "Walk2", "Attack1", "Attack2", "Run1", "Die1", "Spawn" };

        //remember that bool to see if the zombie is chasing after the player.
        private bool isChasing;

        //remember that bool to see if the zombie needs to attack.        
        private bool isAttacking;

        //remember that bool to see if the zombie has headshot.        
        private bool headShot;

        //Min and Max values for our zombie's box            
        private Vector3 minBoxValues = new Vector3(0.2f, 0.3f, 0.2f);
        private Vector3 maxBoxValues = new Vector3(0.2f, 0.35f, 0.2f);

        //our zombie's ID
        private byte id;

        //our zombie's type. Defaults to 0 (chases the player); 1 makes it wander
        private byte type;

        private bool isDying;
        private int deathCounter;

        //different variables for the hitting animation
        private int justHitCounter;
        private bool isHitting;
        private int hitCounter;

        //Chooses a random direction to walk
        private Random rand;

        private List<BoundingBox> otherZombieBoxes;

        public NPC(Model mod)
        {
            rand = new Random();
            model = mod;
            isAlive = true;
            animate = true;

            otherZombieBoxes = new List<BoundingBox>();

            if (model != null)
            {
                SkinningData skinningData = model.Tag as SkinningData;
                if (skinningData == null)

                    throw new InvalidOperationException
                        ("This model does not contain a SkinningData tag.");
                AnimationPlayer = new AnimationPlayer(skinningData);
                
            }
        }

        /// <summary>
        /// Computes the angle from one vector to another. 
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        double ComputeAngle(Vector3 origin, Vector3 target)
        {
            // The angle is measured in the XZ plane from +Z toward +X. A target straight along +Z
            // gives 0, and one straight along +X gives π/2.
            return Math.Atan2(target.X - origin.X, target.Z - origin.Z);
        }


        /// <summary>
        /// Cool little function that allows us to rotate a vector about the Y axis.
        /// </summary>
        /// <param name="angle">The angle to rotate the vector by</param>
        /// <returns>The vector that has been rotated by the angle 
        /// given in the function.</returns>
        Vector3 GetObjectDirection(Vector3 angle)
        {
            // Negating the matrix flips the result, so angle 0 maps to +Z and π/2 to +X. This
            // matches ComputeAngle, so a yaw from ComputeAngle points toward its target. Only
            // angle.X is used as the yaw.
            Matrix rotatedMatrix = -Matrix.CreateRotationY(angle.X);
            Vector3 v = Vector3.Transform(Vector3.Forward, rotatedMatrix);
            v = Vector3.Normalize(v);
            return v;
        }

        /// <value>
        /// The collision boxes of the other living enemies 
        /// </value>
        public List<BoundingBox> OtherZombieBoxes
        {
            get { return otherZombieBoxes; }
            set { otherZombieBoxes = value; }
        }

        /// <summary>
        /// Our zombie update function.
        /// Adds a collision box for every other living zombie, then either
        /// wanders or chases the player depending on the zombie's type, and
        /// finally updates the bounding sphere and the head box.
        /// </summary>
        /// <param name="zombies">
        /// The zombie array
        ///</param>
        /// <param name="boxes">
        /// The Boxes for walls, cars, and the platform the player is on.
        /// </param>
        public void Update(NPC[] zombies, List<BoundingBox> boxes, Player player, AdventureRPG ourGame)
        {            
            foreach (NPC z in zombies)
            {
                // This skips the zombie itself, so its own box never blocks its own move.
                bool equal = this.Equals(z);
                if (z.isAlive == true && !equal)
                {
                    // This box is built from the same sphere that collisionTest places around a
                    // requested position: 0.5 below, radius 0.3. That keeps two zombies about 0.6
                    // apart.
                    otherZombieBoxes.Add(BoundingBox.CreateFromSphere(new BoundingSphere (z.Position + new Vector3(0, -0.5f, 0), 0.3f)));
                    
                }
            }
            // Type 1 wanders and every other value chases.
            if (type == 1)
            {
                Wander(boxes, 0.01f, player);
            }
            else
            {                
                FindPlayer(boxes, player, 0.05f);
            }
            
            BoundSphere = new BoundingSphere(Position, 0.5f);
            // The head is taken from bone 0 and raised by 0.2. A head at (0, 1.7, 0) gives a box
            // from (-0.2, 1.4, -0.2) to (0.2, 2.05, 0.2).
            Vector3 head = this.AnimationPlayer.GetWorldTransforms()[0].Translation + new Vector3(0,0.2f,0);

            //Box setup for the zombie
            BoundBox = new BoundingBox(head - minBoxValues, head + maxBoxValues);            
        }

        /// <summary>
        /// Creates a wandering about zombie. This zombie wanders about
        /// and looks for the player, if he finds a wall or a car he choses
        /// a random direction to wander in and continues to wander on.
        /// </summary>
        /// <param name="boxes">
        /// The Boxes for walls, cars, and the platform the player is on.
        /// </param>
        /// <param name="speed">
        /// Speed in which the zombie wanders
        /// </param>
        private void Wander(List<BoundingBox> boxes, float speed, Player player)
        {
            Vector3 objectDirection = GetObjectDirection(this.Rotation); //Gets the angle                

            // This records the position from before this frame's move.
            this.PrevPosition = this.Position;
            objectDirection = speed * objectDirection;

            Vector3 newPosition = this.Position + objectDirection;

            //If we find a wall, pick a new direction.
            if (collisionTest(newPosition, otherZombieBoxes, boxes))
            {                 
                // The new heading is a whole number of degrees from 0 to 359. A blocked wanderer
                // turns in place instead of sliding.
                this.Rotation = new Vector3((MathHelper.ToRadians(rand.Next(360))),0,0);
            }
            else if (collisionTest(newPosition, player))
            {

                // Walls and zombies are tested first, so they take priority over turning toward
                // the player. The zombie only faces the player here and does not step this frame.
                this.Rotation = new Vector3((float)ComputeAngle(this.Position, player.Position), 0, 0);
            }
            else
            {
                this.Position = newPosition;
            }
        }

        /// <summary>
        /// Sees the player then chases after him.
        /// </summary>
        /// <param name="boxes">
        /// The Boxes for walls, cars, and the platform the player is on.
        /// </param>
        /// <param name="speed">
        /// His running speed
        /// </param>
        private void FindPlayer(List<BoundingBox> boxes, Player player, float speed)
        {
            this.Rotation = new Vector3((float)ComputeAngle(this.Position, player.Position), 0, 0);
            Vector3 objectDirection = GetObjectDirection(this.Rotation); //Gets the angle                

            this.PrevPosition = this.Position;
            objectDirection = speed * objectDirection;

            // X and Z are moved separately, so a zombie blocked on one axis still slides along the
            // wall on the other. The Y value is kept unchanged.
            Vector3 moveX = new Vector3(this.Position.X + objectDirection.X, this.Position.Y, this.Position.Z);

            // An axis with no movement is skipped without a collision test.
            if (objectDirection.X != 0 && !this.collisionTest(moveX,otherZombieBoxes, boxes))
            {
                this.X = this.Position.X + objectDirection.X;
            }

            // This uses the already updated X, so the Z step is tested from the new position.
            Vector3 moveZ = new Vector3(this.Position.X, this.Position.Y, this.Position.Z + objectDirection.Z);

            if (objectDirection.Z != 0 && !this.collisionTest(moveZ, otherZombieBoxes, boxes))
            {
                this.Z = this.Position.Z + objectDirection.Z;
            }            
        }

        /// <summary>
        /// This function creates an invisible and small enough sphere around the 
        /// zombie incase he gets too close for it to move on top of each other.
        /// It also checks collision with the walls.
        /// </summary>
        /// <param name="requestedPosition"></param>
        /// <param name="zomBoxes"></param>
        /// <param name="boxes"></param>
        /// <returns></returns>
        public bool collisionTest(Vector3 requestedPosition, List <BoundingBox> zomBoxes, List<BoundingBox> boxes)
        {
            //Create a sphere around the zombie so they respect collision amongst
            //others
            BoundingSphere bs = new BoundingSphere(requestedPosition + new Vector3(0, -0.5f, 0), 0.3f);
            // Static boxes are checked before zombie boxes, and the method returns at the first
            // hit.
            foreach (BoundingBox bb in boxes)
            {
                if (bs.Intersects(bb))
                {
                    return true;
                }
            }
            foreach (BoundingBox bb in zomBoxes)
            {
                if (bs.Intersects(bb))
                {
                    return true;
                }
            }            
            return false;
        }

        /// <summary>
        /// This function creates an invisible and small enough sphere around the 
        /// zombie and checks whether it comes close to the player.
        /// </summary>
        /// <param name="requestedPosition"></param>
        /// <param name="player"></param>
        /// <returns></returns>
        public bool collisionTest(Vector3 requestedPosition, Player player)
        {
            BoundingSphere bs = new BoundingSphere(requestedPosition + new Vector3(0, -0.5f, 0), 0.3f);
            // The test fires when the sphere centres are within 2.3 of each other (radius 2 plus
            // radius 0.3).
            if (bs.Intersects(new BoundingSphere( player.Position, 2)))
            {
                return true;
                
            }            
            return false;
        }

        /// <value>
        /// Tell us when our zombie is actively chasing after us
        /// </value>
        public bool Chasing
        {
            get { return isChasing; }
            set { isChasing = value; }
        }
        
        public byte Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// This reads and writes the same field as Chasing.
        /// </summary>
        public bool IsChasing
        {
            get { return isChasing; }
            set { isChasing = value; }
        }
    }
}
