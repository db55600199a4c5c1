// Stand-in for DPSF's particle and vertex classes (the DPSF particle framework cannot be had here):
// the base particle with its age, and the default particles and sprite vertex the game's particle
// systems derive from or name.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// A pooled particle: subclasses reset and copy their own fields in Reset and CopyFrom.
    /// </summary>
    public class DPSFParticle
    {
        /// <summary>
        /// Seconds the particle lives.
        /// </summary>
        public float Lifetime;

        /// <summary>
        /// Seconds the particle has lived.
        /// </summary>
        public float ElapsedTime;

        /// <summary>
        /// ElapsedTime as a fraction of Lifetime, 0 to 1.
        /// </summary>
        public float NormalizedElapsedTime
        {
            get { return Lifetime > 0 ? MathHelper.Clamp(ElapsedTime / Lifetime, 0, 1) : 1; }
        }

        /// <summary>
        /// True until the particle has lived its Lifetime.
        /// </summary>
        public bool IsActive
        {
            get { return ElapsedTime < Lifetime; }
        }

        public virtual void Reset()
        {
            Lifetime = 1;
            ElapsedTime = 0;
        }

        public virtual void CopyFrom(DPSFParticle ParticleToCopy)
        {
            Lifetime = ParticleToCopy.Lifetime;
            ElapsedTime = ParticleToCopy.ElapsedTime;
        }
    }

    /// <summary>
    /// A camera-facing sprite particle; Size sets Width and Height together.
    /// </summary>
    public class DefaultSprite3DBillboardParticle : DPSFParticle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public float Width;
        public float Height;
        public float StartSize;
        public float EndSize;
        public Color Color;
        public float Rotation;
        public float RotationalVelocity;

        public float Size
        {
            get { return Width; }
            set { Width = Height = value; }
        }

        public override void Reset()
        {
            base.Reset();
            Position = Velocity = Acceleration = Vector3.Zero;
            Width = Height = StartSize = EndSize = 10;
            Color = Color.White;
            Rotation = RotationalVelocity = 0;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            DefaultSprite3DBillboardParticle p = (DefaultSprite3DBillboardParticle)ParticleToCopy;
            base.CopyFrom(p);
            Position = p.Position;
            Velocity = p.Velocity;
            Acceleration = p.Acceleration;
            Width = p.Width;
            Height = p.Height;
            StartSize = p.StartSize;
            EndSize = p.EndSize;
            Color = p.Color;
            Rotation = p.Rotation;
            RotationalVelocity = p.RotationalVelocity;
        }
    }

    /// <summary>
    /// A textured-quad particle (no texture animation here: nothing calls for it).
    /// </summary>
    public class DefaultAnimatedTexturedQuadParticle : DPSFParticle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public float Width;
        public float Height;
        public Color Color;

        public override void Reset()
        {
            base.Reset();
            Position = Velocity = Acceleration = Vector3.Zero;
            Width = Height = 1;
            Color = Color.White;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            DefaultAnimatedTexturedQuadParticle p = (DefaultAnimatedTexturedQuadParticle)ParticleToCopy;
            base.CopyFrom(p);
            Position = p.Position;
            Velocity = p.Velocity;
            Acceleration = p.Acceleration;
            Width = p.Width;
            Height = p.Height;
            Color = p.Color;
        }
    }

    /// <summary>
    /// The vertex of sprite particle systems (a SpriteBatch builds the sprites' own vertices; the
    /// layout is VertexPositionColorTexture's).
    /// </summary>
    public struct DefaultSpriteParticleVertex : IVertexType
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexPositionColorTexture.VertexDeclaration; }
        }
    }
}
