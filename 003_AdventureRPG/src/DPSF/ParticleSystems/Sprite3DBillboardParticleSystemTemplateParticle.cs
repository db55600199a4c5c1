using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Pooled particle. Every field added here must also be set in Reset and CopyFrom, or reused
    /// particles keep old values.
    /// </summary>
    class Sprite3DBillboardParticleSystemTemplateParticle : DPSFParticle
    {
        /// <summary>
        /// The X, Y, Z position of this particle.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// The X, Y, Z velocity of this particle.
        /// Velocity is the number of 3D units per second that the particle moves.
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// The width of this billboard which is in unscaled pixels.
        /// Default = 64
        /// </summary>
        public float Width;
        /// <summary>
        /// The height of this billboard which is in unscaled pixels.
        /// Default = 64
        /// </summary>
        public float Height;

        /// <summary>
        /// Resets the particle to its default values
        /// </summary>
        public override void Reset()
        {
            // Set the Base particle's properties
            // This must be done to reset it's base members
            base.Reset();

            // Initialize this class's members
            Position = Vector3.Zero;
            Velocity = Vector3.Zero;

            // 64 is only the pooled default. InitializeParticleProperties replaces both values
            // with random sizes.
            Width = 64;
            Height = 64;
        }

        /// <summary>
        /// Copies the passed in particle properties into this particle
        /// </summary>
        /// <param name="ParticleToCopy">The particle to copy from</param>
        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            // Convert the passed in particle to this ParticleSystem's particle type
            Sprite3DBillboardParticleSystemTemplateParticle p = (Sprite3DBillboardParticleSystemTemplateParticle)ParticleToCopy;

            // Copy the Base particle's properties
            // This must be done to copy it's base members
            base.CopyFrom(p);

            // Copy this class's members
            Position = p.Position;
            Velocity = p.Velocity;

            // The cast at the top throws InvalidCastException for any other particle type.
            Width = p.Width;
            Height = p.Height;
        }
    }
}
