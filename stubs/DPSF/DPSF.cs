// Stand-in for DPSF's particle system base class (the DPSF particle framework cannot be had here):
// a pool of particles that an emitter creates, events age and move, and that are drawn either as
// sprites through a SpriteBatch or as textured quads through the system's Effect.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// What the ParticleSystemManager needs of any particle system.
    /// </summary>
    public interface IDPSFParticleSystem
    {
        void Update(float fElapsedTimeInSeconds);
        void Draw();
        void SetWorldViewProjectionMatrices(Matrix cWorld, Matrix cView, Matrix cProjection);
        void SetCameraPosition(Vector3 cameraPosition);
    }

    /// <summary>
    /// A particle system of TParticle particles. Call one of the Initialize...ParticleSystem
    /// functions (usually from AutoInitialize), then Update and Draw it (or let a
    /// ParticleSystemManager do so).
    /// </summary>
    public class DPSF<TParticle, TVertex> : DrawableGameComponent, IDPSFParticleSystem
        where TParticle : DPSFParticle, new()
        where TVertex : struct, IVertexType
    {
        private readonly List<TParticle> mcActiveParticles = new List<TParticle>();
        private readonly Stack<TParticle> mcFreeParticles = new Stack<TParticle>();
        private int miMaxParticles;
        private float mfParticlesToEmit;
        private bool mbSprites;
        private SpriteBatch mcSpriteBatch;
        private TVertex[] mcVertices = new TVertex[0];
        private int[] miIndices = new int[0];

        public DPSF(Game cGame)
            : base(cGame)
        {
            Emitter = new CEmitter();
            ParticleEvents = new CParticleEvents<TParticle>();
            ParticleSystemEvents = new CParticleSystemEvents();
            RenderProperties = new CRenderProperties();
            World = View = Projection = Matrix.Identity;
        }

        public string Name { get; set; }
        public ContentManager ContentManager { get; private set; }
        public bool IsInitialized { get; private set; }
        public Texture2D Texture { get; set; }
        public Effect Effect { get; set; }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public CEmitter Emitter { get; private set; }
        public CParticleEvents<TParticle> ParticleEvents { get; private set; }
        public CParticleSystemEvents ParticleSystemEvents { get; private set; }
        public CRenderProperties RenderProperties { get; private set; }

        /// <summary>
        /// Sets up a new particle (already Reset) when it is emitted or passed to InitializeParticle.
        /// </summary>
        public Action<TParticle> ParticleInitializationFunction { get; set; }

        /// <summary>
        /// Initializes the system; subclasses call one of the Initialize...ParticleSystem functions.
        /// </summary>
        public virtual void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
        }

        /// <summary>
        /// Sets the system up to draw each particle with DrawSprite through a SpriteBatch.
        /// </summary>
        public void InitializeSpriteParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocate, int iMaxNumberOfParticlesToAllow, string sTexture)
        {
            mcSpriteBatch = new SpriteBatch(cGraphicsDevice);
            Initialize(cContentManager, iNumberOfParticlesToAllocate, iMaxNumberOfParticlesToAllow, sTexture, true);
        }

        /// <summary>
        /// Sets the system up to draw each particle as a quad whose four vertices SetQuadVertices
        /// writes, with the Texture, through the system's Effect.
        /// </summary>
        public void InitializeTexturedQuadParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocate, int iMaxNumberOfParticlesToAllow, string sTexture)
        {
            Initialize(cContentManager, iNumberOfParticlesToAllocate, iMaxNumberOfParticlesToAllow, sTexture, false);
        }

        private void Initialize(ContentManager cContentManager, int iAllocate, int iMax, string sTexture, bool bSprites)
        {
            ContentManager = cContentManager;
            miMaxParticles = iMax;
            mbSprites = bSprites;

            // Starting again: no particles, the system's clock at zero, nothing left to emit.
            foreach (TParticle cParticle in mcActiveParticles)
                mcFreeParticles.Push(cParticle);
            mcActiveParticles.Clear();
            while (mcFreeParticles.Count < iAllocate)
                mcFreeParticles.Push(new TParticle());
            ParticleSystemEvents.ElapsedTime = 0;
            mfParticlesToEmit = 0;
            Emitter.BurstParticles = 0;

            Texture = sTexture == null ? null : cContentManager.Load<Texture2D>(sTexture);
            RenderProperties = new CRenderProperties();
            InitializeRenderProperties();

            IsInitialized = true;
            AfterInitialize();
        }

        /// <summary>
        /// Resets the particle and runs the ParticleInitializationFunction on it.
        /// </summary>
        public void InitializeParticle(TParticle cParticle)
        {
            cParticle.Reset();
            if (ParticleInitializationFunction != null)
                ParticleInitializationFunction(cParticle);
        }

        /// <summary>
        /// Adds a copy of the particle; false when the system already holds its maximum.
        /// </summary>
        public bool AddParticle(TParticle cParticle)
        {
            if (mcActiveParticles.Count >= miMaxParticles)
                return false;
            TParticle cNew = mcFreeParticles.Count > 0 ? mcFreeParticles.Pop() : new TParticle();
            cNew.CopyFrom(cParticle);
            mcActiveParticles.Add(cNew);
            return true;
        }

        private void EmitParticle()
        {
            if (mcActiveParticles.Count >= miMaxParticles)
                return;
            TParticle cNew = mcFreeParticles.Count > 0 ? mcFreeParticles.Pop() : new TParticle();
            InitializeParticle(cNew);
            mcActiveParticles.Add(cNew);
        }

        /// <summary>
        /// Runs the system's timed events, ages the particles (freeing those past their Lifetime
        /// and running the particle events on the rest), then emits new ones.
        /// </summary>
        public void Update(float fElapsedTimeInSeconds)
        {
            if (!IsInitialized)
                return;

            if (ParticleSystemEvents.Update(fElapsedTimeInSeconds))
            {
                Destroy();
                return;
            }

            for (int i = mcActiveParticles.Count - 1; i >= 0; i--)
            {
                TParticle cParticle = mcActiveParticles[i];
                float fOldNormalizedTime = cParticle.NormalizedElapsedTime;
                cParticle.ElapsedTime += fElapsedTimeInSeconds;
                if (!cParticle.IsActive)
                {
                    mcActiveParticles.RemoveAt(i);
                    mcFreeParticles.Push(cParticle);
                    continue;
                }
                ParticleEvents.Update(cParticle, fOldNormalizedTime, fElapsedTimeInSeconds);
            }

            int iToEmit = Emitter.BurstParticles;
            Emitter.BurstParticles = 0;
            if (Emitter.EmitParticlesAutomatically)
            {
                mfParticlesToEmit += Emitter.ParticlesPerSecond * fElapsedTimeInSeconds;
                iToEmit += (int)mfParticlesToEmit;
                mfParticlesToEmit -= (int)mfParticlesToEmit;
            }
            for (int i = 0; i < iToEmit; i++)
                EmitParticle();

            AfterUpdate(fElapsedTimeInSeconds);
        }

        /// <summary>
        /// Draws the particles with the RenderProperties, then AfterDraw. The device's blend, depth,
        /// rasterizer and sampler states are put back afterwards.
        /// </summary>
        public void Draw()
        {
            if (!IsInitialized)
                return;

            GraphicsDevice cDevice = GraphicsDevice;
            BlendState cBlend = cDevice.BlendState;
            DepthStencilState cDepth = cDevice.DepthStencilState;
            RasterizerState cRasterizer = cDevice.RasterizerState;
            SamplerState cSampler = cDevice.SamplerStates[0];

            if (mcActiveParticles.Count > 0 && Texture != null)
            {
                SetEffectParameters();
                if (mbSprites)
                    DrawSprites();
                else
                    DrawQuads(cDevice);
            }

            cDevice.BlendState = cBlend;
            cDevice.DepthStencilState = cDepth;
            cDevice.RasterizerState = cRasterizer;
            cDevice.SamplerStates[0] = cSampler;

            AfterDraw();
        }

        private void DrawSprites()
        {
            // Sprites sit at their view-space depth, which is negative in front of the camera, so
            // FrontToBack draws the farthest first.
            mcSpriteBatch.Begin(SpriteSortMode.FrontToBack, RenderProperties.BlendState, SamplerState.LinearClamp,
                DepthStencilState.DepthRead, RenderProperties.RasterizerState, Effect);
            foreach (TParticle cParticle in mcActiveParticles)
                DrawSprite(cParticle, mcSpriteBatch);
            mcSpriteBatch.End();
        }

        private void DrawQuads(GraphicsDevice cDevice)
        {
            int iCount = mcActiveParticles.Count;
            if (mcVertices.Length < iCount * 4)
            {
                mcVertices = new TVertex[iCount * 4];
                miIndices = new int[iCount * 6];
                for (int i = 0; i < iCount; i++)
                {
                    // Corners 0..3 go round the quad: two triangles 0-1-2 and 0-2-3.
                    miIndices[i * 6] = i * 4;
                    miIndices[i * 6 + 1] = i * 4 + 1;
                    miIndices[i * 6 + 2] = i * 4 + 2;
                    miIndices[i * 6 + 3] = i * 4;
                    miIndices[i * 6 + 4] = i * 4 + 2;
                    miIndices[i * 6 + 5] = i * 4 + 3;
                }
            }
            for (int i = 0; i < iCount; i++)
                SetQuadVertices(mcVertices, i * 4, mcActiveParticles[i]);

            cDevice.BlendState = RenderProperties.BlendState;
            cDevice.RasterizerState = RenderProperties.RasterizerState;
            cDevice.DepthStencilState = DepthStencilState.DepthRead;
            cDevice.SamplerStates[0] = SamplerState.LinearClamp;
            foreach (EffectPass cPass in Effect.CurrentTechnique.Passes)
            {
                cPass.Apply();
                cDevice.Textures[0] = Texture;
                cDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, mcVertices, 0, iCount * 4, miIndices, 0, iCount * 2);
            }
        }

        /// <summary>
        /// Frees every particle and stops the system (IsInitialized false), then AfterDestroy.
        /// </summary>
        public void Destroy()
        {
            foreach (TParticle cParticle in mcActiveParticles)
                mcFreeParticles.Push(cParticle);
            mcActiveParticles.Clear();
            IsInitialized = false;
            AfterDestroy();
        }

        public void SetWorldViewProjectionMatrices(Matrix cWorld, Matrix cView, Matrix cProjection)
        {
            World = cWorld;
            View = cView;
            Projection = cProjection;
        }

        /// <summary>
        /// Receives the camera position the ParticleSystemManager passes on; the base ignores it.
        /// </summary>
        public virtual void SetCameraPosition(Vector3 cameraPosition)
        {
        }

        /// <summary>
        /// Sets Effect and RenderProperties; runs during initialization.
        /// </summary>
        protected virtual void InitializeRenderProperties()
        {
        }

        /// <summary>
        /// Sets the Effect's parameters; runs before the particles are drawn.
        /// </summary>
        protected virtual void SetEffectParameters()
        {
        }

        /// <summary>
        /// Draws one particle of a sprite system into the begun SpriteBatch.
        /// </summary>
        protected virtual void DrawSprite(DPSFParticle Particle, SpriteBatch cSpriteBatch)
        {
        }

        /// <summary>
        /// Writes one particle of a textured-quad system as the four corners vertices[index..index+3],
        /// in order round the quad.
        /// </summary>
        protected virtual void SetQuadVertices(TVertex[] vertices, int index, DPSFParticle Particle)
        {
        }

        protected virtual void AfterInitialize()
        {
        }

        protected virtual void AfterUpdate(float fElapsedTimeInSeconds)
        {
        }

        protected virtual void AfterDraw()
        {
        }

        protected virtual void AfterDestroy()
        {
        }
    }
}
