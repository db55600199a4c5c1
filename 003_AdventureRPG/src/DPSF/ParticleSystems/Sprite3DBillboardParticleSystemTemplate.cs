using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Repeating burst. In each 1-second cycle it emits for the first half second at 50 per second,
    /// about 25 particles, and each particle lives 2 seconds.
    /// </summary>
    class Sprite3DBillboardParticleSystemTemplate : DPSF<Sprite3DBillboardParticleSystemTemplateParticle, DefaultSpriteParticleVertex>
    {
        #region "Particle, Emitter, Color and Movement Options"

        /// <summary>
        /// The camera's position.
        /// </summary>
        public Vector3 CameraPosition { get; set; }


        /// <summary>
        /// Particle size range, truncated to int before the random pick.
        /// </summary>
        float mfSizeMin = 20, mfSizeMax = 40;

        #endregion

        #region "Constructor, Draw, Initialize, and Reset Functions"

        /// <summary>
        /// Constructor of the particle system.
        /// </summary>
        /// <param name="cGame">The Game that the particle system will be a part of</param>
        public Sprite3DBillboardParticleSystemTemplate(Game cGame)
            : base(cGame)
        {

        } // End of Constructor()

        /// <summary>
        /// Draws the particle system.
        /// </summary>
        /// <param name="Particle">The particle to draw.</param>
        /// <param name="cSpriteBatch">The sprite batch that was started and will end outside this function.</param>
        protected override void DrawSprite(DPSFParticle Particle, SpriteBatch cSpriteBatch)
        {
            // Get the current particle
            Sprite3DBillboardParticleSystemTemplateParticle cParticle = (Sprite3DBillboardParticleSystemTemplateParticle)Particle;

            // The position of the particle
			Vector3 viewPosition = Vector3.Transform(cParticle.Position, this.View);
			
			// View-space X and Y are used directly as the sprite position. That is why
			// SetEffectParameters uses an identity View.
			Vector2 position = new Vector2(viewPosition.X, viewPosition.Y);

			Rectangle sourceRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);

			// Width over texture width, e.g. 30 on a 64-pixel texture gives about 0.47. The
			// negative Y flips the image, because view-space Y points up.
			Vector2 scale = new Vector2(cParticle.Width / sourceRectangle.Width, -cParticle.Height / sourceRectangle.Height);

			// Centre of the texture, so the sprite sits centred on the particle. Integer division
			// drops the half pixel for odd sizes, e.g. 65 gives 32.
			Vector2 origin = new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2);

			cSpriteBatch.Draw(Texture, position, sourceRectangle,
                    Color.White, 0.0f, origin, scale, SpriteEffects.None, viewPosition.Z);

        } // End of DrawSprite()

        /// <summary>
        /// Sets the effect's parameters, if any.
        /// </summary>
        protected override void SetEffectParameters()
        {
			AlphaTestEffect alphaTestEffect = Effect as AlphaTestEffect;
			if (alphaTestEffect != null)
			{
				alphaTestEffect.World = this.World;
				// Positions are already in view space from DrawSprite. Applying the view matrix
				// again would transform them twice.
				alphaTestEffect.View = Matrix.Identity;
				alphaTestEffect.Projection = this.Projection;
				alphaTestEffect.VertexColorEnabled = true;
			}
        } // End of SetEffectParameters()

        /// <summary>
        /// Initializes the rendering properties of the particle system.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
			this.Effect = new AlphaTestEffect(GraphicsDevice);

			 // The negative Y scale reverses triangle winding, so back-face culling would drop the
			 // flipped sprites.
			 this.RenderProperties.RasterizerState = DPSFHelper.CloneRasterizerState(RasterizerState.CullNone);
        }

        /// <summary>
        /// Allows setting the camera position that was passed into the DrawParticleSystems() function.
        /// </summary>
        /// <param name="cameraPosition">The position of the camera.</param>
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        } // End of SetCameraPosition()

        /// <summary>
        /// Automatically does the most common steps to Initialize a Sprite3D Particle System.
        /// </summary>
        /// <param name="cGraphicsDevice">The GraphicsDevice used for this Particle System.</param>
        /// <param name="cContentManager">The ContentManager used for loading any content (models/textures/effects).</param>
        /// <param name="cSpriteBatch">The SpriteBatch used for SpriteBatch particles (if the particle system is a Sprite3D particle system type).</param>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Do the initial Initialize of the Particle System.
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, @"Textures/Bubble");

            // Runs after initialization so the emitter and event settings apply to the freshly
            // set-up system.
            LoadParticleSystem();

        } // End of AutoInitialize()

        /// <summary>
        /// Loads a premade particle effect test (on load or reset).
        /// </summary>
        public void LoadParticleSystem()
        {
            // Set the particle initialization function
            this.ParticleInitializationFunction = InitializeParticleProperties;

            // Remove any events if there are any
            ParticleEvents.RemoveAllEvents();
            // Clearing both lists first keeps a second call, for a reset, from stacking duplicate
            // events.
            ParticleSystemEvents.RemoveAllEvents();

            // The following are events that will be automatically done each cycle by the particle system
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);

            // The following are events that will be automatically done at a specific time by the particle system
            // Initial time the event takes place, function for the event, Optional Custom Parameters for that function
            ParticleSystemEvents.LifetimeData.EndOfLifeOption = CParticleSystemEvents.EParticleSystemEndOfLifeOptions.Repeat;
            // With Repeat, the on event at 0 and the off event at 0.5 fire again every second.
            ParticleSystemEvents.LifetimeData.Lifetime = 1;
            ParticleSystemEvents.AddTimedEvent(0, UpdateParticleSystemEmitParticlesAutomaticallyOn);
            ParticleSystemEvents.AddTimedEvent(0.5f, UpdateParticleSystemEmitParticlesAutomaticallyOff);

            Emitter.ParticlesPerSecond = 50;
            // Emits from the origin until a caller moves the emitter.
            Emitter.PositionData.Position = new Vector3(0, 0, 0);
        } // End of LoadParticleSystem()

        #endregion

        #region "Initialize Particle Function"

        /// <summary>
        /// Initializes the particle's properties.
        /// </summary>
        /// <param name="cParticle">The particle to initialize.</param>
        public void InitializeParticleProperties(Sprite3DBillboardParticleSystemTemplateParticle cParticle)
        {
            // Particles live 2 seconds, longer than the 1-second cycle, so two bursts can overlap.
            cParticle.Lifetime = 2f;

			cParticle.Position = Emitter.PositionData.Position;

            // Set the velocity            
			Vector3 minVelocity = new Vector3(-50f, 50, -50);
			// Units per second, with no gravity. A particle with Y speed 75 rises 150 units over
			// its 2-second life.
			Vector3 maxVelocity = new Vector3(50, 100, 50);
			cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(minVelocity, maxVelocity);
			// Tilting the emitter tilts the whole spray.
			cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);

			// Width and height are drawn separately, so particles are usually not square.
			cParticle.Width = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);
			cParticle.Height = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);


        } // End of InitializeParticleProperties()

		/// <summary>
        /// The following update the attributes/properties of the particles (and only particles) on every update.
        /// </summary>
        protected void UpdateParticlePositionUsingVelocity(Sprite3DBillboardParticleSystemTemplateParticle cParticle, float fElapsedTimeInSeconds)
        {
			// Straight Euler step. Speed never changes after the particle is spawned.
			cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
        } // End of UpdateParticlePositionUsingVelocity()

        /// <summary>
        /// Sets the emitter to automatically emit so that it constantly emits.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">The time elapsed since the last update, in seconds.</param>
        protected void UpdateParticleSystemEmitParticlesAutomaticallyOn(float fElapsedTimeInSeconds)
        {
            Emitter.EmitParticlesAutomatically = true;
        } // End of UpdateParticleSystemEmitParticlesAutomaticallyOn()

        /// <summary>
        /// Turns off the emitter to automatically emit.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">The time elapsed since the last update, in seconds.</param>
        protected void UpdateParticleSystemEmitParticlesAutomaticallyOff(float fElapsedTimeInSeconds)
        {
            Emitter.EmitParticlesAutomatically = false;
        } // End of UpdateParticleSystemEmitParticlesAutomaticallyOff()

        #endregion
    } // End of Class
} // End of Namespace
