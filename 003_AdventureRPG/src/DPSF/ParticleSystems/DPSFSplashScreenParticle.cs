#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// This class is used to contain the properties we need for each particle
    /// </summary>
    class DPSFSplashScreenParticle : DefaultAnimatedTexturedQuadParticle
    {
        #region Attributes

        //Used when the SplashTransitionType is one of the Free Automatic Movement types
        public Vector3 ImagePosition;
        /// <summary>
        /// Target orientation the particle turns toward during automatic movement.
        /// </summary>
        public Quaternion ImageOrientation;
        public Vector3 Rotation;
        public Boolean IsGoingToImagePosition;
        /// <summary>
        /// Progress flags. They begin false after Reset and are set as the particle reaches its
        /// image pose.
        /// </summary>
        public Boolean IsImagePositionReached;
        public Boolean IsImageOrientationReached;

        //Used when the SplashTransitionType is one of the No-Orientation Automatic Movement types
        public Quaternion OrientationBeforeAutomaticMovement;

        #endregion

        #region Constructor
        /// <summary>
        /// This method is used to create this particle thus initializing its member variables
        /// </summary>
        public DPSFSplashScreenParticle()
        {
            // The constructor calls Reset so that a new particle starts in the same state as a
            // recycled one.
            Reset();
        }
        #endregion

        #region DPSFParticle Overrides
        /// <summary>
        /// This method is used to reset the values so this particle can be reused
        /// </summary>
        public override void Reset()
        {
            // Base fields are reset first, then this type's fields. Any field added to this class
            // must also be reset here and copied in CopyFrom.
            base.Reset();

            ImagePosition = Vector3.Zero;
            ImageOrientation = Quaternion.Identity;
            Rotation = Vector3.Zero;
            IsGoingToImagePosition = false;
            IsImagePositionReached = false;
            IsImageOrientationReached = false;
            OrientationBeforeAutomaticMovement = Quaternion.Identity;
        }

        /// <summary>
        /// This method is used to copy the values from the passed in particle to this one
        /// </summary>
        /// <param name="ParticleToCopy"></param>
        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            // This cast throws InvalidCastException if the source is a different particle type.
            DPSFSplashScreenParticle CopyFromParticle = (DPSFSplashScreenParticle)ParticleToCopy;

            base.CopyFrom(CopyFromParticle);
            ImagePosition = CopyFromParticle.ImagePosition;
            ImageOrientation = CopyFromParticle.ImageOrientation;
            Rotation = CopyFromParticle.Rotation;
            IsGoingToImagePosition = CopyFromParticle.IsGoingToImagePosition;
            IsImagePositionReached = CopyFromParticle.IsImagePositionReached;
            IsImageOrientationReached = CopyFromParticle.IsImageOrientationReached;
            OrientationBeforeAutomaticMovement = CopyFromParticle.OrientationBeforeAutomaticMovement;
        }
        #endregion
    }
}
