/*
 * Holds the state of a drawable 3D object: its model and arm model, current and previous position,
 * rotation, bounding sphere and box, flags for alive, active and animating, and its animation
 * players and skinning data. Nearly every member is a plain property over a field, so callers and
 * subclasses such as Zombie drive all behaviour. Only the single-model constructor does real work:
 * it reads skinning data from the model's Tag and starts its default clip. Vector3 and
 * bounding-volume components get their own accessors because the whole-struct properties return
 * copies.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace AdventureRPG
{
    class Sprite3D
    {
        // Variables
        protected bool isAlive;

        protected Model model;
        protected Model armModel;

        private Vector3 position;
        private Vector3 prevPosition;
        private Vector3 rotation;

        protected BoundingSphere boundSphere;
        private BoundingBox boundBox;

        private AnimationPlayer animationPlayer;
        private AnimationPlayer armAnimationPlayer;
        private SkinningData skinningData;

        protected bool animate;
        protected bool isActive;
        private bool newAnimation;

        /// <summary>
        /// Leaves model null, so the AnimationPlayer stays null until something assigns it.
        /// </summary>
        public Sprite3D()
        {
            isAlive = false;
            animate = true;
            isActive = false;
        }

        /// <summary>
        /// Stores the model without reading skinning data, so no animation player is created here.
        /// </summary>
        public Sprite3D(Model newModel, bool isAnimated)
        {
            model = newModel;
            isAlive = false;
            animate = true;
            isActive = false;
        }

        /// <summary>
        /// Requires the model's Tag to hold SkinningData and throws InvalidOperationException
        /// otherwise. A null model skips this and leaves AnimationPlayer null. isActive is not set
        /// here and keeps its default of false.
        /// </summary>
        public Sprite3D(Model newModel)
        {
            model = newModel;
            isAlive = false;
            animate = true;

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
                animationPlayer = new AnimationPlayer(skinningData);

                // The model must contain a clip under this name, and that clip starts playing at
                // once.
                AnimationClip clip = skinningData.AnimationClips["Default Take"];
                // Start playing our default take
                animationPlayer.StartClip(clip);
            }
        }

        public Model Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
            }
        }

        /// <summary>
        /// Writes one component of the position field in place. Assigning Position.X through the
        /// property would not compile, because the property returns a copy of the struct.
        /// </summary>
        public void setPositionX(float x)
        {
            position.X = x;
        }

        public void setPositionZ(float z)
        {
            position.Z = z;
        }

        public Model ArmModel
        {
            get
            {
                return armModel;
            }

            set
            {
                armModel = value;
            }
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        /// <summary>
        /// X, Y and Z read and write the position field directly, so changing one component leaves
        /// the other two untouched.
        /// </summary>
        public float X
        {
            get
            {
                return position.X;
            }

            set
            {
                position.X = value;
            }
        }

        public float Y
        {
            get
            {
                return position.Y;
            }

            set
            {
                position.Y = value;
            }
        }

        public float Z
        {
            get
            {
                return position.Z;
            }

            set
            {
                position.Z = value;
            }
        }

        /// <summary>
        /// PrevPosition is only stored here; Zombie copies Position into it before each move.
        /// </summary>
        public Vector3 PrevPosition
        {
            get
            {
                return prevPosition;
            }

            set
            {
                prevPosition = value;
            }
        }

        /// <summary>
        /// These work like X, Y and Z but act on prevPosition, changing one component in place.
        /// </summary>
        public float prevX
        {
            get
            {
                return prevPosition.X;
            }

            set
            {
                prevPosition.X = value;
            }
        }

        public float prevY
        {
            get
            {
                return prevPosition.Y;
            }

            set
            {
                prevPosition.Y = value;
            }
        }

        public float prevZ
        {
            get
            {
                return prevPosition.Z;
            }

            set
            {
                prevPosition.Z = value;
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return rotation;
            }

            set
            {
                rotation = value;
            }
        }

        public bool IsAlive
        {
            get
            {
                return isAlive;
            }
            set
            {
                isAlive = value;
            }
        }

        public BoundingSphere BoundSphere
        {
            get
            {
                return boundSphere;
            }

            set
            {
                boundSphere = value;
            }
        }

        public BoundingBox BoundBox
        {
            get
            {
                return boundBox;
            }

            set
            {
                boundBox = value;
            }
        }

        /// <summary>
        /// These change the boundSphere field in place, unlike the BoundSphere setter, which
        /// replaces the whole sphere.
        /// </summary>
        public Vector3 BoundSphereCenter
        {
            get
            {
                return boundSphere.Center;
            }

            set
            {
                boundSphere.Center = value;
            }
        }

        public float BoundSphereRadius
        {
            get
            {
                return boundSphere.Radius;
            }

            set
            {
                boundSphere.Radius = value;
            }
        }

        public bool Animate
        {
            get
            {
                return animate;
            }

            set
            {
                animate = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        public bool NewAnimation
        {
            get
            {
                return newAnimation;
            }

            set
            {
                newAnimation = value;
            }
        }

        public SkinningData SkinningData
        {
            get
            {
                return skinningData;
            }

            set
            {
                skinningData = value;
            }
        }

        /// <summary>
        /// Sets the box corners as given, with no check that min is below max on each axis.
        /// </summary>
        public void setBoundBox(Vector3 min, Vector3 max)
        {
            boundBox.Min = min;
            boundBox.Max = max;
        }

        /// <summary>
        /// Zombie assigns this itself from its model's skinning data instead of relying on the base
        /// constructor.
        /// </summary>
        public AnimationPlayer AnimationPlayer
        {
            get
            {
                return animationPlayer;
            }

            set
            {
                animationPlayer = value;
            }
        }
    
        public AnimationPlayer ArmAnimationPlayer
        {
            get 
            {
                return armAnimationPlayer;
            }
            set 
            {
                armAnimationPlayer = value;
            }
        }
    }
}
