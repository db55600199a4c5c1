using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XELibrary4;

namespace AdventureRPG
{
    /// <summary>
    /// SceneryObject class: The main class that defines the attributes and member-methods for the 
    /// objects decorating the game scene.
    /// </summary>
    class SceneryObject
    {
        //
        // Properties
        //

        /// <summary>
        /// Model: The model which represents the scenery object.
        /// </summary>
        private Model objectModel;
        /// <summary>
        /// Transform: The transformation matrix which keeps track of the position
        /// and rotation of the object.
        /// </summary>
        private Matrix transform;
        /// <summary>
        /// ObjectType: the n-th type of scenery model.
        /// </summary>
        private byte objectType;
        /// <summary>
        /// MapPosition: The 2D position of the scenery object in the Level.
        /// </summary>
        private Vector2 mapPosition;
        /// <summary>
        /// WorldPosition: The 3D position of the scenery object in the world.
        /// </summary>
        private Vector3 worldPosition;
        /// <summary>
        /// Rotation: the angle with respect of the Y-axis.
        /// </summary>
        private float rotation;
        //
        // Member methods and functions
        //

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="level">Level in which to spawn the scenery object.</param>
        /// <param name="type">Type of the scenery model to spawn.</param>
        /// <param name="rot">Rotation of the scenery object.</param>
        public SceneryObject(Level level, int type, float rot)
        {
            // Folds any non-negative type into the four model slots 0 to 3; e.g. type 6 becomes 2.
            objectType = (byte)(type % 4);

            // Spawn points are doubled into world units and stored already doubled; e.g. a spawn
            // of (3, 5) gives a map position of (6, 10).
            mapPosition = level.getObjectSpawn() * 2;
            rotation = rot;
            // Map X becomes world X and map Y becomes world Z, with the object on the ground plane
            // at height 0.
            worldPosition = new Vector3(mapPosition.X, 0, mapPosition.Y);
            // Rotation comes before translation so the object turns about its own origin; in the
            // other order it would swing around the world origin.
            transform = Matrix.CreateRotationY(rotation) * Matrix.CreateTranslation(worldPosition);
        }

        #region Properties
        // Start properties
        /// <summary>
        /// Transform: Property for the transformation matrix
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return transform;
            }
            set
            {
                transform = value;
            }
        }
        /// <summary>
        /// ObjectModel:  Property for the model of the object.
        /// </summary>
        public Model ObjectModel
        {
            get
            {
                return objectModel;
            }
            // objectModel stays null until it is set here, because the constructor never assigns
            // it.
            set
            {
                objectModel = value;
            }
        }
        /// <summary>
        /// Property for the object type.
        /// </summary>
        public byte ObjectType
        {
            get
            {
                return objectType;
            }
            // Unlike the constructor, this setter stores the value without folding it into 0 to 3.
            set
            {
                objectType = value;
            }
        }
        /// <summary>
        /// Property for the 2D position of the object.
        /// </summary>
        public Vector2 MapPosition
        {
            get
            {
                return mapPosition;
            }
            set
            {
                mapPosition = value;
            }
        }
        /// <summary>
        /// Property for the world position of the object.
        /// </summary>
        public Vector3 WorldPosition
        {
            get
            {
                return worldPosition;
            }
            // Setting the position or the rotation does not rebuild Transform, so Transform must
            // be assigned as well for the change to show in it.
            set
            {
                worldPosition = value;
            }
        }
        /// <summary>
        /// Property for the rotation of the object.
        /// </summary>
        public float Rotation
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
        #endregion

    }
}
