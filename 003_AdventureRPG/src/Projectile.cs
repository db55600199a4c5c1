using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace AdventureRPG
{
    /// <summary>
    /// Thrown object that falls under gravity, loses speed on X and Z, and bounces off boxes
    /// keeping 80% of its speed per bounce.
    /// </summary>
    class Projectile : Sprite3D
    {
        private Player owner;
        private Vector3 velocity;

        /// <summary>
        /// Added to velocity once per update, not scaled by elapsed time, so falling speed depends
        /// on how often Update runs.
        /// </summary>
        Vector3 gravity = new Vector3(0, -0.005f, 0);

        BoundingBox boundBox;
        bool collided = false;
        /// <summary>
        /// Counts down by one on each collision test and stops at zero.
        /// </summary>
        int stillTimer = 0;
        Ray ballRay;

        public int StillTimer
        {
            get { return stillTimer; }
            set { stillTimer = value; }
        }

        public bool Collided
        {
            get { return collided; }
            set { collided = value; }
        }
        /// <summary>
        /// Creates a projectile for a given owner with a given velocity
        /// </summary>
        /// <param name="player">Owner player of projectile</param>
        /// <param name="v">Velocity of projectile</param>
        public Projectile(Player player, Vector3 v)
        {
            owner = player;
            Position = player.Position;
            velocity = v;
        }

        /// <summary>
        /// Creates projectile attached to player's position
        /// </summary>
        /// <param name="player">Player that owns projectile</param>
        public Projectile(Player player)
        {
            owner = player;
            // Vector3 is a struct, so the position is copied once and does not follow the player
            // later; velocity stays zero.
            Position = player.Position;
        }

        /// <summary>
        /// Creates projectile with a position and velocity
        /// </summary>
        /// <param name="position">Starting position</param>
        /// <param name="v">Velocity of projectile</param>
        public Projectile(Vector3 position, Vector3 v)
        {
            // No owner.
            owner = null;
            Position = position;
            velocity = v;
        }

        /// <summary>
        /// Creates projectile for a player at a given position with a given velocity
        /// </summary>
        /// <param name="p">Owner player of projectile</param>
        /// <param name="position">Starting position</param>
        /// <param name="v">Velocity of the projectile</param>
        public Projectile(Player p, Vector3 position, Vector3 v)
        {
            owner = p;
            Position = position;
            velocity = v;
        }

        public BoundingBox BoundBox
        {
            get { return boundBox; }
            set { boundBox = value; }
        }

        /// <summary>
        /// Moves the projectile without any collision test
        /// </summary>
        /// <param name="boxes">List of bounding boxes (not used)</param>
        public void Update(List<BoundingBox> boxes)
        {
            // Increment velocity with gravity vector
            Velocity += Gravity;

            // Decrease velocity on x / z direction for friction
            Velocity *= new Vector3(0.98f, 1.0f, 0.98f);

            // Increment position with new velocity for current position
            Position += Velocity;
        }

        /// <summary>
        /// Checks collision between projectile and any of a list of given bounding boxes
        /// </summary>
        /// <param name="boxes">List of bounding boxes</param>
        public void CollisionTest(List<BoundingBox> boxes)
        {
            float? intersects;
            Vector3 normal;

            // Each box uses the current velocity, so a bounce off one box changes the ray tested
            // against the next box.
            foreach (BoundingBox boxBound in boxes)
            {
                // Update ray for collision test
                ballRay = new Ray(Position, Velocity);

                intersects = ballRay.Intersects(boxBound);

                // Example: with velocity length 0.5 and a box 0.3 away, the distance is 0.6, which
                // counts as a hit.
                if (intersects != null && intersects < 1 && intersects.HasValue)
                {
                    normal = DetermineSide(boxBound, ballRay);
                    // Speed falls to 0.8 after one bounce and to 0.64 after two.
                    Velocity = 0.8f * Vector3.Reflect(Velocity, normal);
                    collided = true;
                }
            }
            if (stillTimer > 0)
                stillTimer--;
        }

        /// <summary>
        /// Checks collision between projectile and a given bounding box
        /// </summary>
        /// <param name="box">The bounding box</param>
        /// <returns>True on the first collision only</returns>
        public bool CollisionTest(BoundingBox box)
        {
            bool hit = false;
            // Update ray for collision test
            ballRay = new Ray(Position, Velocity);
            float? intersects = ballRay.Intersects(box);

            if (intersects != null && intersects < 1 && intersects.HasValue)
            {
                Vector3 normal = DetermineSide(box, ballRay);
                Velocity = 0.8f * Vector3.Reflect(Velocity, normal);
                // Returns true only on the first hit; it returns true again only after Collided is
                // set back to false.
                if (!collided)
                    hit = true;
                collided = true;
            }
            if (stillTimer > 0)
                stillTimer--;
            return hit;
        }

        /// <summary>
        /// Moves the projectile and bounces it off a given box
        /// </summary>
        public void Update(BoundingBox box)
        {
            // Increment velocity with gravity vector
            Velocity += Gravity;

            // Decrease velocity on x / z direction for friction
            Velocity *= new Vector3(0.98f, 1.0f, 0.98f);

            // Increment position with new velocity for current position
            Position += Velocity;

            // The collision test runs after the move, from the new position.
            Vector3 normal;
            // Update ray for collision test
            ballRay = new Ray(Position, Velocity);
            float? intersects = ballRay.Intersects(box);

            if (intersects != null && intersects < 1 && intersects.HasValue)
            {
                normal = DetermineSide(box, ballRay);
                System.Console.WriteLine(normal);
                Velocity = 0.8f * Vector3.Reflect(Velocity, normal);
            }
            if (stillTimer > 0)
                stillTimer--;
        }

        /// <summary>
        /// Determines which face of a box the ray intersects, returns the normal of it
        /// </summary>
        /// <param name="box">The box that is being hit</param>
        /// <param name="ray">The ray hitting the box</param>
        /// <returns>The face normal</returns>
        public Vector3 DetermineSide(BoundingBox box, Ray ray)
        {
            int nearestFace = 0;
            float min = float.MaxValue;

            float? intersects;
            // Six flat boxes, one for each face, in the same order as the normals in getNorm.
            BoundingBox[] faces = new BoundingBox[6];

            faces[0] = new BoundingBox(new Vector3(box.Min.X, box.Min.Y, box.Min.Z),    // Min point
            new Vector3(box.Min.X, box.Max.Y, box.Max.Z));   // Max point

            faces[1] = new BoundingBox(new Vector3(box.Max.X, box.Min.Y, box.Min.Z),    // Min point
            new Vector3(box.Max.X, box.Max.Y, box.Max.Z));   // Max point

            faces[2] = new BoundingBox(new Vector3(box.Min.X, box.Min.Y, box.Min.Z),    // Min point
            new Vector3(box.Max.X, box.Min.Y, box.Max.Z));   // Max point

            faces[3] = new BoundingBox(new Vector3(box.Min.X, box.Max.Y, box.Min.Z),    // Min point
            new Vector3(box.Max.X, box.Max.Y, box.Max.Z));   // Max point

            faces[4] = new BoundingBox(new Vector3(box.Min.X, box.Min.Y, box.Min.Z),
                new Vector3(box.Max.X, box.Max.Y, box.Min.Z));

            faces[5] = new BoundingBox(new Vector3(box.Min.X, box.Min.Y, box.Max.Z),
                new Vector3(box.Max.X, box.Max.Y, box.Max.Z));

            // The nearest face wins; on equal distances, such as an edge hit, the lower index is
            // kept.
            for (int i = 0; i < 6; i++)
            {
                intersects = ray.Intersects(faces[i]);
                if (intersects != null && intersects.Value < min)
                {
                    min = intersects.Value;
                    nearestFace = i;
                }
            }
            // If no face is hit, nearestFace stays 0 and the X-axis normal is returned.
            return getNorm(nearestFace);
        }

        public Vector3 getNorm(int face)
        {
            // Vector3.Reflect gives the same result for n and -n, so only the axis of each entry
            // matters for bouncing.
            Vector3[] n =
                {
                    Vector3.Left,
                    Vector3.Right,
                    Vector3.Up,
                    Vector3.Down,
                    Vector3.Forward,
                    Vector3.Backward
                };
            // face must be between 0 and 5.
            return n[face];
        }
        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public Vector3 Gravity
        {
            get { return gravity; }
            set { gravity = value; }
        }
    }
}
