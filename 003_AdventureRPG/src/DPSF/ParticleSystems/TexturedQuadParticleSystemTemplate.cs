using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Blood splatter. One burst of 30 small dark red quads from the emitter's position when the
    /// system next updates; they spray outward, fall and fade out within a sixth of a second.
    /// Initializing again (AutoInitialize) gives another burst.
    /// </summary>
    class TexturedQuadParticleSystemTemplate : DPSF<DefaultAnimatedTexturedQuadParticle, VertexPositionColorTexture>
    {
        #region "Particle, Emitter, Color and Movement Options"

        /// <summary>
        /// Drop size range in world units. The player's eye is at 1.15, so these are 5 to 12 cm.
        /// </summary>
        float mfSizeMin = 0.05f, mfSizeMax = 0.12f;

        /// <summary>
        /// Number of drops in one splatter.
        /// </summary>
        int miBurstSize = 30;

        /// <summary>
        /// Colour of a fresh drop; it multiplies the texture's colour, so white shows the blood
        /// texture as it is.
        /// </summary>
        Color mcBloodColor = Color.White;

        #endregion

        #region "Constructor, Draw, Initialize, and Reset Functions"

        /// <summary>
        /// Constructor of the particle system.
        /// </summary>
        /// <param name="cGame">The Game that the particle system will be a part of</param>
        public TexturedQuadParticleSystemTemplate(Game cGame)
            : base(cGame)
        {

        } // End of Constructor()

        /// <summary>
        /// Writes the four corners of a particle's quad.
        /// </summary>
        /// <param name="vertices">The vertices of all the quads being drawn.</param>
        /// <param name="index">Where this particle's four corners go.</param>
        /// <param name="Particle">The particle to draw.</param>
        protected override void SetQuadVertices(VertexPositionColorTexture[] vertices, int index, DPSFParticle Particle)
        {
            // Get the current particle
            DefaultAnimatedTexturedQuadParticle cParticle = (DefaultAnimatedTexturedQuadParticle)Particle;

            // The camera's right and up directions in world space are the view matrix's first two
            // columns, so quads built along them always face the camera.
            Vector3 right = new Vector3(View.M11, View.M21, View.M31) * (cParticle.Width / 2);
            Vector3 up = new Vector3(View.M12, View.M22, View.M32) * (cParticle.Height / 2);

            // Round the quad from the top left, as the base's indices expect.
            vertices[index] = new VertexPositionColorTexture(cParticle.Position - right + up, cParticle.Color, new Vector2(0, 0));
            vertices[index + 1] = new VertexPositionColorTexture(cParticle.Position + right + up, cParticle.Color, new Vector2(1, 0));
            vertices[index + 2] = new VertexPositionColorTexture(cParticle.Position + right - up, cParticle.Color, new Vector2(1, 1));
            vertices[index + 3] = new VertexPositionColorTexture(cParticle.Position - right - up, cParticle.Color, new Vector2(0, 1));

        } // End of SetQuadVertices()

        /// <summary>
        /// Sets the effect's parameters, if any.
        /// </summary>
        protected override void SetEffectParameters()
        {
            BasicEffect basicEffect = Effect as BasicEffect;
            if (basicEffect != null)
            {
                // Unlike the sprite template, the quads are built in world space, so the real
                // view matrix applies.
                basicEffect.World = this.World;
                basicEffect.View = this.View;
                basicEffect.Projection = this.Projection;
                basicEffect.Texture = this.Texture;
            }
        } // End of SetEffectParameters()

        /// <summary>
        /// Initializes the rendering properties of the particle system.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            // The vertex colour tints the texture and carries the fade.
            this.Effect = new BasicEffect(GraphicsDevice) { TextureEnabled = true, VertexColorEnabled = true };

            this.RenderProperties.BlendState = BlendState.AlphaBlend;
            // The quads are seen from one side only, but CullNone spares caring about the winding.
            this.RenderProperties.RasterizerState = DPSFHelper.CloneRasterizerState(RasterizerState.CullNone);
        }

        /// <summary>
        /// Automatically does the most common steps to Initialize a Textured Quad Particle System.
        /// </summary>
        /// <param name="cGraphicsDevice">The GraphicsDevice used for this Particle System.</param>
        /// <param name="cContentManager">The ContentManager used for loading any content (models/textures/effects).</param>
        /// <param name="cSpriteBatch">Not used by textured quad particle systems.</param>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Do the initial Initialize of the Particle System.
            base.InitializeTexturedQuadParticleSystem(cGraphicsDevice, cContentManager, 50, 100, @"Textures/Blood");

            // Runs after initialization so the emitter and event settings apply to the freshly
            // set-up system.
            LoadParticleSystem();

        } // End of AutoInitialize()

        /// <summary>
        /// Loads the blood burst (on load or reset).
        /// </summary>
        public void LoadParticleSystem()
        {
            // Set the particle initialization function
            this.ParticleInitializationFunction = InitializeParticleProperties;

            // Remove any events if there are any, so a reset does not stack duplicate events.
            ParticleEvents.RemoveAllEvents();
            ParticleSystemEvents.RemoveAllEvents();

            // The following are events that will be automatically done each cycle by the particle system
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorToFadeOut);

            // A single burst rather than a steady stream. It is emitted on the next update, so a
            // caller can still move the emitter after AutoInitialize.
            Emitter.EmitParticlesAutomatically = false;
            Emitter.BurstParticles = miBurstSize;
            Emitter.PositionData.Position = new Vector3(0, 0, 0);
        } // End of LoadParticleSystem()

        #endregion

        #region "Initialize Particle Function"

        /// <summary>
        /// Initializes the particle's properties.
        /// </summary>
        /// <param name="cParticle">The particle to initialize.</param>
        public void InitializeParticleProperties(DefaultAnimatedTexturedQuadParticle cParticle)
        {
            // The splatter's owner removes the system after 10 updates, a sixth of a second at 60
            // updates per second, so no drop lives longer than that.
            cParticle.Lifetime = RandomNumber.Between(0.1f, 0.17f);

            cParticle.Position = Emitter.PositionData.Position;

            // Units per second, mostly sideways and a little upward, fast enough to leave the body
            // the burst starts in within a few updates. Tilting the emitter tilts the whole spray.
            Vector3 minVelocity = new Vector3(-4f, -1f, -4f);
            Vector3 maxVelocity = new Vector3(4f, 3f, 4f);
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(minVelocity, maxVelocity);
            cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);

            // Gravity. Over a life this short a drop falls at most about 14 cm from its path.
            cParticle.Acceleration = new Vector3(0, -9.8f, 0);

            // Drops are square.
            cParticle.Width = cParticle.Height = RandomNumber.Between(mfSizeMin, mfSizeMax);

            cParticle.Color = mcBloodColor;

        } // End of InitializeParticleProperties()

        /// <summary>
        /// The following update the attributes/properties of the particles (and only particles) on every update.
        /// </summary>
        protected void UpdateParticlePositionAndVelocityUsingAcceleration(DefaultAnimatedTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            cParticle.Velocity += cParticle.Acceleration * fElapsedTimeInSeconds;
            cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        } // End of UpdateParticlePositionAndVelocityUsingAcceleration()

        /// <summary>
        /// Fades the particle out evenly over its life.
        /// </summary>
        protected void UpdateParticleColorToFadeOut(DefaultAnimatedTexturedQuadParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Scaling all four channels keeps the colour premultiplied, as AlphaBlend expects.
            cParticle.Color = mcBloodColor * (1f - cParticle.NormalizedElapsedTime);
        } // End of UpdateParticleColorToFadeOut()

        #endregion
    } // End of Class
} // End of Namespace
