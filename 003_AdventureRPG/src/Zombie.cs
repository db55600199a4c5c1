/*
 * Zombie is an enemy that, on each update, chooses between wandering, chasing and attacking the
 * player. Update first rebuilds the boxes of the other living zombies. It then uses the distance
 * to the player to switch chase and attack state and animation clip, and deals periodic damage
 * while attacking. It moves either along its facing (Wander) or toward the player (FollowPlayer),
 * and both moves check collisionTest against the level boxes and the other zombies. Last, it
 * refreshes the bounding sphere and a hit box around the animation's root bone. All counters count
 * updates, not elapsed time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace AdventureRPG
{
    class Zombie : Sprite3D
	{
		private float facingAngle;

		private int chaseDistance;
        private float speedMultiplier;

		public int ChaseDistance
		{
			get { return chaseDistance; }
			set { chaseDistance = value; }
		}

        private int health;

		private int bloodCounter;

		private bool isChasing;
		private bool isAttacking;

		private bool headShot;

		private byte id;
		private byte type;

		/// <summary>
		/// Clips by index: 0 shamble, 1–2 walk, 3–4 attack, 5–6 run, 7 die. The animation code
		/// picks one of each pair by adding rand.Next(2) to the pair's first index.
		/// </summary>
		private string[] animationTypes = 
		{
			"Shamble",
			"Walk1",
			"Walk2",
			"Attack1",
			"Attack2",
			"Run1",
			"Run2",
			"Die1",
		};

		private bool isDying;

		/// <summary>
		/// With these offsets the hit box is 0.4 wide, 0.4 deep and 0.65 tall: it reaches 0.3 below
		/// the root and 0.35 above it.
		/// </summary>
		private Vector3 minBoxValues = new Vector3(0.2f, 0.3f, 0.2f);
		private Vector3 maxBoxValues = new Vector3(0.2f, 0.35f, 0.2f);

		/// <summary>
		/// This uses the same downward offset and 0.3 radius as the boxes Update builds for other
		/// zombies, so each zombie tests against spheres of its own size.
		/// </summary>
		private Vector3 collOffset = new Vector3(0, -0.5f, 0);

		private BoundingSphere collisionSphere = new BoundingSphere();


		private Random rand;

		private int attackCounter;
		private int deathCounter;
		private int justHitCounter;

		private bool isHitting;
		private int hitCounter;

		private List<BoundingBox> otherZombieBoxes;

		/// <summary>
		/// Only the animation player is built here. Update and the clip helpers read
		/// SkinningData.AnimationClips, so a caller must assign SkinningData and a non-null model.
		/// Type, health, chaseDistance and speedMultiplier all start at 0, so the caller must set
		/// them too; with a multiplier of 0 no move changes the position.
		/// </summary>
		public Zombie(Model mod, AdventureRPG ourGame)
		{
			rand = new Random();
			model = mod;
			isAlive = true;
			animate = true;

			otherZombieBoxes = new List<BoundingBox>();

			if (model != null)
			{
				// Look up our custom skinning information.
				SkinningData skinningData = model.Tag as SkinningData;

				if (skinningData == null)
				{
					throw new InvalidOperationException
						("This model does not contain a SkinningData tag.");
				}

				// Create an animation player, and start decoding an animation clip.
				AnimationPlayer = new AnimationPlayer(skinningData);
			}
		}

		/// <summary>
		/// Returns the yaw about Y from origin to target, measured from +Z toward +X; a target 1
		/// unit along +X gives π/2.
		/// </summary>
		private double ComputeAngle(Vector3 origin, Vector3 target)
		{
			return Math.Atan2(target.X - origin.X, target.Z - origin.Z);
		}

		private Vector3 GetObjectDirection(Vector3 angle)
		{
			// Negating the matrix turns Forward (0,0,-1) into (sin a, 0, cos a), which matches
			// ComputeAngle: an angle of π/2 gives (1,0,0).
			Matrix rotationMatrix = -Matrix.CreateRotationY(angle.X);
			return Vector3.Normalize(Vector3.Transform(
				Vector3.Forward, rotationMatrix));
		}

		public List<BoundingBox> OtherZombieBoxes
		{
			get { return otherZombieBoxes; }
			set { otherZombieBoxes = value; }
		}

		public void setBoundSphere(Vector3 cen, float rad)
		{
            boundSphere.Center = cen;
            boundSphere.Radius = rad;
		}

		public void Update(Zombie[] zombies, List<BoundingBox> boxes, Player player, AdventureRPG ourGame)
		{
			// A strike sets hitCounter to 255, and it then falls by 25 per update: 255, 230, …, 5,
			// then -20, where it stops.
			if (hitCounter > 0)
			{
				hitCounter -= 25;
			}

			// The list is rebuilt on every update from living zombies other than this one. Equals
			// is not overridden, so it compares references. Each box encloses a 0.3-radius sphere
			// half a unit below the zombie, which makes a 0.6 cube.
			otherZombieBoxes.Clear();

			foreach (Zombie zomb in zombies)
			{
				bool isEqual = Equals(zomb);

				if (zomb.isAlive && !isEqual)
				{
					otherZombieBoxes.Add(BoundingBox.CreateFromSphere(new
						BoundingSphere(zomb.Position + new Vector3(0, -0.5f, 0), 0.3f)));
				}
			}

			if (!isAttacking)
			{
				// Chasing starts within chaseDistance, and a run clip starts only on that change
				// of state. This block never clears isChasing; FollowPlayer does that beyond 15
				// units.
				if (Vector3.Distance(Position, player.Position) <= chaseDistance)
				{
					// player is within chase distance, therefore chase
                    if (!isChasing)
                    {
                        setRunAnimation();
                    }
					isChasing = true;
				}
			}

			if (!isAttacking)
			{
				// An attack starts at 1.25 units and ends only beyond 2, so a player standing
				// between the two keeps the current state without flickering.
				if (Vector3.Distance(Position, player.Position) <= 1.25f)
				{
					isAttacking = true;
					isChasing = true;
					int anim = rand.Next(2);
					AnimationPlayer.StartClip(SkinningData.AnimationClips[animationTypes[3 + anim]]);
				}
			}

			if (isAttacking)
			{
				if (Vector3.Distance(Position, player.Position) > 2)
				{
					setRunAnimation();
					isAttacking = false;
				}
			}

			isHitting = false;

			if (isAttacking)
			{
				// This counts down once per update. Starting from 0, the first strike lands on the
				// first attacking update, then every 45 updates. Each strike takes 10 health and
				// sets the player's VibLo values.
				attackCounter--;

				if (attackCounter <= 0)
				{
					attackCounter = 45;

					player.Health -= 10;
					player.VibLoValue = .75f;
					player.VibLoCount = 30;
					isHitting = true;
					hitCounter = 255;
				}
			}
				
			// While justHitCounter is above 0, the zombie does not move and the counter falls by
			// one per update.
			if (justHitCounter <= 0)
			{
				// Only shamblers and walkers that are not chasing wander. Every other case,
				// including chasing shamblers and walkers, heads for the player but stops within 1
				// unit.
				if (type == (byte)ZombieType.Shambler && !isChasing)
				{
					Wander(boxes, 0.008f * speedMultiplier);
				}
				else if (type == (byte)ZombieType.Walker && !isChasing)
				{
					Wander(boxes, 0.02f * speedMultiplier);
				}
				else
				{
                    if (Vector3.Distance(Position, player.Position) > 1f)
                    {
                        FollowPlayer(boxes, player, 0.1f * speedMultiplier);
                    }
				}
			}
			else
			{
				justHitCounter--;
			}

            BoundSphere = new BoundingSphere(Position, 0.5f);
			// Index 0 of the world transforms is used as the root, so the hit box follows the
			// animated root rather than Position.
			Vector3 worldPos = AnimationPlayer.GetWorldTransforms()[0].Translation + 
                new Vector3(0, 0.2f, 0);

			setBoundBox(worldPos - minBoxValues, worldPos + maxBoxValues);
		}

        /// <summary>
        /// Types other than Shambler, Walker and Chaser leave the current clip playing.
        /// </summary>
        private void resetZombieAnimation()
        {
            switch (type)
            {
                case (byte)ZombieType.Shambler:
                    AnimationPlayer.StartClip(SkinningData.AnimationClips["Shamble"]);
                    break;
                case (byte)ZombieType.Walker:
                    setWalkAnimation();
                    break;
                case (byte)ZombieType.Chaser:
                    setRunAnimation();
                    break;
            }
        }

        private void setRunAnimation()
        {
            AnimationPlayer.StartClip(SkinningData.AnimationClips[animationTypes[rand.Next(2) + 5]]);
        }

        private void setWalkAnimation()
        {
            AnimationPlayer.StartClip(SkinningData.AnimationClips[animationTypes[rand.Next(2) + 1]]);
        }

		/// <summary>
		/// Moves speed units along the facing. If that step would collide, the zombie stays put for
		/// this update and takes a random heading in whole degrees from 0 to 359.
		/// </summary>
		private void Wander(List<BoundingBox> boxes, float speed)
		{
			Vector3 dirOfTravel = GetObjectDirection(Rotation);

            PrevPosition = Position;
			dirOfTravel = speed * dirOfTravel;

            Vector3 newPos = Position + dirOfTravel;
			if (collisionTest(newPos, otherZombieBoxes, boxes))
			{
				float angle = MathHelper.ToRadians(rand.Next(360));
				Rotation = new Vector3(angle, 0, 0);
			}
			else
			{
                Position = newPos;
			}
		}

		private void FollowPlayer(List<BoundingBox> boxes, Player player, float speed)
		{
            Rotation = new Vector3((float)ComputeAngle(Position, player.Position), 0, 0);
			Vector3 dirOfTravel = GetObjectDirection(Rotation);

            PrevPosition = Position;
			dirOfTravel = speed * dirOfTravel;

			// X and Z are tested separately, so a zombie blocked on one axis still slides along
			// the other. The Z test uses the X value already updated.
			Vector3 testPos = new Vector3(Position.X + dirOfTravel.X, Position.Y, Position.Z);
			if (dirOfTravel.X != 0)
		    {
                    if (!collisionTest(testPos, otherZombieBoxes, boxes))
                {
                    X = Position.X + dirOfTravel.X;
                }
			}

			testPos = new Vector3(Position.X, Position.Y, Position.Z + dirOfTravel.Z);
			if (dirOfTravel.Z != 0)
			{
                    if (!collisionTest(testPos, otherZombieBoxes, boxes))
                {
                    Z = Position.Z + dirOfTravel.Z;
                }
			}

			// Beyond 15 units the zombie stops chasing and restores its type's clip, so shamblers
			// and walkers go back to wandering on the next update.
			if (isChasing && Vector3.Distance(Position, player.Position) > 15)
			{
				isChasing = false;
                resetZombieAnimation();
			}
		}

		/// <summary>
		/// Returns false once health is 0 or below; 20 minus 25 leaves -5 and returns false, and
		/// health is not clamped.
		/// </summary>
		public bool decHealth(int amount)
		{
			health -= amount;

			if (health <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true on the first intersection, checking level boxes before zombie boxes. Each
		/// call overwrites the shared collisionSphere field.
		/// </summary>
		public bool collisionTest(Vector3 requestedPosition, List<BoundingBox> zomBoxes, List<BoundingBox> boxes)
		{
			collisionSphere.Center = requestedPosition + collOffset;
			collisionSphere.Radius = .3f;

			foreach (BoundingBox box in boxes)
			{
				if (collisionSphere.Intersects(box))
				{
					return true;
				}
			}

			foreach (BoundingBox zombbox in zomBoxes)
			{
				if (collisionSphere.Intersects(zombbox))
				{
					return true;
				}
			}

			return false;
		}

		public int Health
		{
			get { return health; }
			set { health = value; }
		}

		public int BloodCounter
		{
			get { return bloodCounter; }
			set { bloodCounter = value; }
		}

		public int JustHitCounter
		{
			get { return justHitCounter; }
			set { justHitCounter = value; }
		}

		public int DeathCounter
		{
			get { return deathCounter; }
			set { deathCounter = value; }
		}

		public bool HeadShot
		{
			get { return headShot; }
			set { headShot = value; }
		}

		public bool IsHitting
		{
			get { return isHitting; }
			set { isHitting = value; }
		}

		public bool IsDying
		{
			get { return isDying; }
			set { isDying = value; }
		}

		public byte Type
		{
			get { return type; }
			set { type = value; }
		}

		public int HitCounter
		{
			get { return hitCounter; }
			set { hitCounter = value; }
		}

		public byte ID
		{
			get { return id; }
			set { id = value; }
		}

		public bool IsChasing
		{
			get { return isChasing; }
			set { isChasing = value; }
		}

		public bool IsAttacking
		{
			get { return isAttacking; }
			set { isAttacking = value; }
		}

		public int AttackCounter
		{
			get { return attackCounter; }
			set { attackCounter = value; }
		}
        
        public float SpeedMultiplier
        {
            get { return speedMultiplier; }
            set { speedMultiplier = value; }
        }
    }
}
