// Stand-in for DPSF's DefaultSprite3DBillboardParticleSystem (the DPSF particle framework cannot be
// had here): camera-facing sprite particles drawn through an AlphaTestEffect, with initial
// properties to pick new particles from and the usual update events.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// Ranges InitializeParticleUsingInitialProperties picks each new particle's values from.
    /// </summary>
    public class CSprite3DInitialProperties
    {
        public float LifetimeMin = 1, LifetimeMax = 1;
        public Vector3 PositionMin, PositionMax;
        public float StartSizeMin = 10, StartSizeMax = 10;
        /// <summary>
        /// Size UpdateParticleWidthAndHeightUsingLerp grows or shrinks toward.
        /// </summary>
        public float EndSizeMin = 10, EndSizeMax = 10;
        public Color StartColorMin = Color.White, StartColorMax = Color.White;
        /// <summary>
        /// Kept for the callers that set them; no event here blends toward an end colour.
        /// </summary>
        public Color EndColorMin = Color.White, EndColorMax = Color.White;
        /// <summary>
        /// True: a colour anywhere between the min and max colours; false: one of the two.
        /// </summary>
        public bool InterpolateBetweenMinAndMaxColors = true;
        public float RotationMin, RotationMax;
        public Vector3 VelocityMin, VelocityMax;
        public Vector3 AccelerationMin, AccelerationMax;
        public float RotationalVelocityMin, RotationalVelocityMax;
    }

    public class DefaultSprite3DBillboardParticleSystem : DPSF<DefaultSprite3DBillboardParticle, DefaultSpriteParticleVertex>
    {
        public DefaultSprite3DBillboardParticleSystem(Game cGame)
            : base(cGame)
        {
            InitialProperties = new CSprite3DInitialProperties();
        }

        public CSprite3DInitialProperties InitialProperties { get; private set; }

        /// <summary>
        /// An AlphaTestEffect with vertex colours, alpha blending, no culling (the sprites are
        /// flipped, see DrawSprite).
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            Effect = new AlphaTestEffect(GraphicsDevice) { VertexColorEnabled = true };
            RenderProperties.BlendState = BlendState.AlphaBlend;
            RenderProperties.RasterizerState = DPSFHelper.CloneRasterizerState(RasterizerState.CullNone);
        }

        /// <summary>
        /// DrawSprite puts the sprites in view space, so the effect's View is identity.
        /// </summary>
        protected override void SetEffectParameters()
        {
            AlphaTestEffect cEffect = Effect as AlphaTestEffect;
            if (cEffect != null)
            {
                cEffect.World = World;
                cEffect.View = Matrix.Identity;
                cEffect.Projection = Projection;
            }
        }

        /// <summary>
        /// Draws the particle at its view-space position, Width by Height world units, turned by
        /// Rotation. The negative Y scale undoes the SpriteBatch's downward Y.
        /// </summary>
        protected override void DrawSprite(DPSFParticle Particle, SpriteBatch cSpriteBatch)
        {
            DefaultSprite3DBillboardParticle p = (DefaultSprite3DBillboardParticle)Particle;
            Vector3 v = Vector3.Transform(p.Position, View);
            Vector2 scale = new Vector2(p.Width / Texture.Width, -p.Height / Texture.Height);
            Vector2 origin = new Vector2(Texture.Width / 2f, Texture.Height / 2f);
            Color cColor = Color.FromNonPremultiplied(p.Color.R, p.Color.G, p.Color.B, p.Color.A);
            cSpriteBatch.Draw(Texture, new Vector2(v.X, v.Y), null, cColor, p.Rotation, origin, scale, SpriteEffects.None, v.Z);
        }

        /// <summary>
        /// Picks the particle's values from InitialProperties; position, velocity and acceleration
        /// are turned by the emitter's orientation, and the position is moved to the emitter's.
        /// </summary>
        protected void InitializeParticleUsingInitialProperties(DefaultSprite3DBillboardParticle cParticle)
        {
            CSprite3DInitialProperties c = InitialProperties;
            Quaternion cOrientation = Emitter.OrientationData.Orientation;

            cParticle.Lifetime = RandomNumber.Between(c.LifetimeMin, c.LifetimeMax);
            cParticle.Position = Emitter.PositionData.Position +
                Vector3.Transform(DPSFHelper.RandomVectorBetweenTwoVectors(c.PositionMin, c.PositionMax), cOrientation);
            cParticle.Velocity = Vector3.Transform(DPSFHelper.RandomVectorBetweenTwoVectors(c.VelocityMin, c.VelocityMax), cOrientation);
            cParticle.Acceleration = Vector3.Transform(DPSFHelper.RandomVectorBetweenTwoVectors(c.AccelerationMin, c.AccelerationMax), cOrientation);
            cParticle.StartSize = RandomNumber.Between(c.StartSizeMin, c.StartSizeMax);
            cParticle.EndSize = RandomNumber.Between(c.EndSizeMin, c.EndSizeMax);
            cParticle.Size = cParticle.StartSize;
            if (c.InterpolateBetweenMinAndMaxColors)
                cParticle.Color = Color.Lerp(c.StartColorMin, c.StartColorMax, RandomNumber.NextFloat());
            else
                cParticle.Color = RandomNumber.NextFloat() < 0.5f ? c.StartColorMin : c.StartColorMax;
            cParticle.Rotation = RandomNumber.Between(c.RotationMin, c.RotationMax);
            cParticle.RotationalVelocity = RandomNumber.Between(c.RotationalVelocityMin, c.RotationalVelocityMax);
        }

        protected void UpdateParticlePositionAndVelocityUsingAcceleration(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Velocity += cParticle.Acceleration * fElapsedTimeInSeconds;
            cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        }

        protected void UpdateParticleRotationUsingRotationalVelocity(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Rotation += cParticle.RotationalVelocity * fElapsedTimeInSeconds;
        }

        /// <summary>
        /// Opacity rises over the first tenth of the particle's life and falls over the rest.
        /// </summary>
        protected void UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            float t = cParticle.NormalizedElapsedTime;
            float fAlpha = t < 0.1f ? t / 0.1f : (1 - t) / 0.9f;
            cParticle.Color.A = (byte)(255 * MathHelper.Clamp(fAlpha, 0, 1));
        }

        /// <summary>
        /// Size goes from StartSize to EndSize over the particle's life.
        /// </summary>
        protected void UpdateParticleWidthAndHeightUsingLerp(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Size = MathHelper.Lerp(cParticle.StartSize, cParticle.EndSize, cParticle.NormalizedElapsedTime);
        }
    }
}
