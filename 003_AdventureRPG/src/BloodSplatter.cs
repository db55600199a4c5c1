/*
 * Holds one blood-effect particle system with its emitter position, a timer and a head-shot flag.
 * The three-argument constructor builds and initializes the system, and setParticleEmmiter later
 * re-initializes that same system at a new position and timer.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework;

using DPSF;
using DPSF.ParticleSystems;

using XELibrary4;

namespace AdventureRPG
{
    class BloodSplatter
    {
        TexturedQuadParticleSystemTemplate myParticleSystem;
        int particleTimer;
        bool isHeadShot;

        /// <summary>
        /// Leaves the particle system null, so setParticleEmmiter and users of MyParticleSystem
        /// need an instance made by the other constructor.
        /// </summary>
        public BloodSplatter()
        {

        }

        public BloodSplatter(AdventureRPG thisGame, int timer, Vector3 position)
        {

            myParticleSystem = new TexturedQuadParticleSystemTemplate(thisGame);
            myParticleSystem.AutoInitialize(thisGame.GraphicsDevice, thisGame.Content, null);

            myParticleSystem.Emitter.PositionData.Position = position;
            particleTimer = timer;
        }

        public void setParticleEmmiter(Vector3 pos, int timer, AdventureRPG thisGame)
        {
            particleTimer = timer;
            myParticleSystem.AutoInitialize(thisGame.GraphicsDevice, thisGame.Content, null);
            myParticleSystem.Emitter.PositionData.Position = pos;

        }

        public TexturedQuadParticleSystemTemplate MyParticleSystem
        {
            get { return myParticleSystem; }
        }

        /// <summary>
        /// Only stored here and never changed by this class, so callers decide how the timer
        /// counts.
        /// </summary>
        public int ParticleTimer
        {
            set { particleTimer = value; }
            get { return particleTimer; }
        }
        public bool IsHeadShot
        {
            set { isHeadShot = value; }
            get { return isHeadShot; }
        }

    }
}
