using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using XELibrary4;


namespace AdventureRPG
{
    /// <summary>
    /// First-person camera built from position, yaw and pitch in degrees, narrowing its field of
    /// view while aiming.
    /// </summary>
    public class PlayerCamera
    {
        private Vector3 cameraTarget = Vector3.Zero;
        private Vector3 cameraUpVector = Vector3.Up;
        private float fieldOfView = 45f;
        private float nearPoint = 0.01f;
        // Updated farPoint for perspective camera
        private float farPoint = 40.0f;
        protected Vector3 cameraReference = new Vector3(0.0f, 0.0f, -3.0f);
        private int invertYAxis;




        Matrix projection, view;
        Vector3 position;
        Vector3 rotation;
        float yaw, pitch;

        // Third Person Cam changes
        int camVertOffset, camHorzOffset;

        float spinRate, weaponAngle;

        public float fieldValue;
        // Whether the last aim was through the scope, so zooming out widens from its angle.
        bool scoped;

        public int InvertYAxis
        {
            set { invertYAxis = value; }
            get { return invertYAxis; }
        }

        public PlayerCamera(Game game)
        {

            // update for 4:3. Was 16/9
            float aspectRatio;
            aspectRatio =
                (float)game.GraphicsDevice.Viewport.Width
                / (float)game.GraphicsDevice.Viewport.Height;

            // Fixed 45 degree view until the first Update replaces it.
            Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                aspectRatio, nearPoint, farPoint, out projection);

            Matrix.CreateLookAt(ref position, ref cameraTarget,
                ref cameraUpVector, out view);
        }

        public void Update(bool ironSights, bool scopeView, Game game)
        {
            // Clamp the pitch:
            if (cameraPitch > 45)
                cameraPitch = 45;
            if (cameraPitch < -45)
               cameraPitch = -45;

            // Calculate target target rotation matrix:
            Matrix rotationMatrix;
            // Yaw is applied after pitch so looking up or down stays relative to the current
            // heading.
            Matrix.CreateRotationY(MathHelper.ToRadians(cameraYaw), out rotationMatrix);

            // Make sure pitch/yaw variables are in degrees
            rotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(cameraPitch + weaponAngle)) * rotationMatrix;

            // Make the camera look at something because if we don't it's smart and realizes that it 
            // doesn't need to draw anything!
            Vector3 transformedReference;
            Vector3.Transform(ref cameraReference, ref rotationMatrix, out transformedReference);

            // Target is one reference length ahead of the camera along the rotated -Z axis.
            Vector3.Add(ref position, ref transformedReference, out cameraTarget);

            view = Matrix.CreateLookAt(position, cameraTarget, Vector3.Up);

            // Update projection for field of view changes, such due to
			// sniper scope or iron sight updates.

			// update for 4:3. Was 16/9
            float aspectRatio;
            aspectRatio = (float)game.GraphicsDevice.Viewport.Width / (float)game.GraphicsDevice.Viewport.Height;

            if (ironSights || scopeView)
            {
                scoped = scopeView;
                // Zoom advances 0.1 per Update, so going from 1 to 0 takes about ten frames; steps
                // can overshoot the ends slightly.
                if (fieldValue > 0f)
                {
                    fieldValue -= .1f;
                }
            }
            else if (fieldValue < 1f)
            {
                fieldValue += .1f;
            }

            float tempFieldOfView = 45f;
            if (!scoped)
            {
                // Iron sights zoom down to 30 degrees (PiOver4 / 1.5); the scope goes further, to
                // 18 degrees (PiOver4 / 2.5).
                tempFieldOfView = MathHelper.Lerp(MathHelper.PiOver4 / 1.5f, MathHelper.PiOver4, fieldValue);
            }
            else
            {
                tempFieldOfView = MathHelper.Lerp(MathHelper.PiOver4 / 2.5f, MathHelper.PiOver4, fieldValue);
            }

            Matrix.CreatePerspectiveFieldOfView(tempFieldOfView,
                aspectRatio, nearPoint, farPoint, out projection);
        }

        /// <summary>
        /// Gets and sets the spin rate of the weapon as the player moves.
        /// </summary>
        public float SpinRate
        {
            set { spinRate = value; }
            get { return spinRate; }
        }

        /// <summary>
        /// Gets and sets the position of the player camera.
        /// </summary>
        public Vector3 Position
        {
            set { position = value; }
            get { return position; }
        }

        /// <summary>
        /// Gets and sets the yaw of the player camera.
        /// </summary>
        public float cameraYaw
        {
            set { yaw = value; }
            get { return yaw; }
        }

        /// <summary>
        /// Gets and sets the pitch of the player camera.
        /// </summary>
        public float cameraPitch
        {
            set { pitch = value; }
            get { return pitch; }
        }

        /// <summary>
        /// Gets and sets the player camera's projection matrix
        /// </summary>
        public Matrix Projection
        {
            set { projection = value; }
            get { return projection; }
        }

        /// <summary>
        /// Gets and sets the player camera's view Matrix
        /// </summary>
        public Matrix View
        {
            set { view = value; }
            get { return view; }
        }

        public int CamVertOffset
        {
            get { return camVertOffset; }
            set { camVertOffset = value; }
        }

        public int CamHorzOffset
        {
            get { return camHorzOffset; }
            set { camHorzOffset = value; }
        }

        /// <summary>
        /// Gets or sets the angle used to rotate the weapon up or down
        /// from the player's pitch.
        /// </summary>
        public float WeaponAngle
        {
            get { return weaponAngle; }
            set { weaponAngle = value; }
        }

    }
}
