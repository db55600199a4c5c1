// Stand-in for DPSF's emitter and render properties (the DPSF particle framework cannot be had
// here): where and how fast a particle system emits, and how it blends and culls when drawn.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public class CEmitter
    {
        public class CPositionData
        {
            public Vector3 Position = Vector3.Zero;
        }

        public class COrientationData
        {
            public Quaternion Orientation = Quaternion.Identity;
        }

        public CPositionData PositionData = new CPositionData();
        public COrientationData OrientationData = new COrientationData();

        /// <summary>
        /// Rate of emission while EmitParticlesAutomatically.
        /// </summary>
        public float ParticlesPerSecond = 100;

        public bool EmitParticlesAutomatically = true;

        /// <summary>
        /// Particles to emit all at once at the next update (then back to 0).
        /// </summary>
        public int BurstParticles;
    }

    public class CRenderProperties
    {
        public BlendState BlendState = BlendState.AlphaBlend;
        public RasterizerState RasterizerState = RasterizerState.CullCounterClockwise;
    }
}
