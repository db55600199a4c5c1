#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Fire billboards on a ring around Position. This system owns an embedded smoke system: it
    /// creates it after initializing, updates and draws it after itself, and destroys it along with
    /// itself. Fire particles hand their position to new smoke particles halfway through their
    /// lives.
    /// </summary>
    class FireSpriteParticleSystem : DefaultSprite3DBillboardParticleSystem
    {
        //
        //  Properties
        //

        public Vector3 Position;
        private bool mbUseAdditiveBlending;

        private float mfAmountOfSmokeToRelease;
        public SmokeRingSpriteParticleSystem mcSmokeParticleSystem;

        public FireSpriteParticleSystem(Game cGame, Vector3 pos) : base(cGame)
        {
            // Position is copied into the emitter only when LoadFireRingEvents runs, so changing
            // it later does not move the emitter until the events are loaded again.
            Position = pos;
        }

        public Vector3 CameraPosition
        {
            get;
            set;
        }

        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }

        //
        //  Method : InitializeRenderProperties
        //
        //  Purpose : To override the default Initialize Render Properties.  We want to use additive
        //            blending and we want to not use vertex colors.  In our case we will use the custom per
        //            particle color to colorize or decolorize the sprites a given color.
        //
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            // Starting from false makes the toggle below land on additive blending for the fire.
            this.mbUseAdditiveBlending = false;
            this.ToggleAdditiveBlending();

            #region Change Sprite Properties From Base

            // Turn Vertex Colors Off Since Our Sprites Are White And We Want To Use Our Own Colors.
            if (this.Effect as AlphaTestEffect != null)
                (this.Effect as AlphaTestEffect).VertexColorEnabled = false;

            #endregion
        }


        //
        //  Method : AfterInitialize
        //
        //  Purpose : To initialize our Smoke Particle System after the main system has been initialized.
        //
        protected override void AfterInitialize()
        {
            // Create The Smoke Particle System.
            this.mcSmokeParticleSystem = new SmokeRingSpriteParticleSystem(Game);
            // The smoke system must exist before LoadFireRingEvents runs, because that method
            // calls its LoadEvents.
            this.mcSmokeParticleSystem.AutoInitialize(this.GraphicsDevice, this.ContentManager, null);
            this.mcSmokeParticleSystem.DrawOrder = 100;
        }


        //
        //  Method : AfterDestroy
        //
        //  Purpose : To destroy our smoke particle system after the main system returns.
        //
        protected override void AfterDestroy()
        {
            // Destroy And Release The Smoke Particle System.
            if (this.mcSmokeParticleSystem != null)
            {
                this.mcSmokeParticleSystem.Destroy();
                // Cleared so the null check in GenerateSmokeParticle stops spawning smoke once it
                // has been destroyed.
                this.mcSmokeParticleSystem = null;
            }
        }

        //
        //  Method : AfterUpdate
        //
        //  Purpose : To update our embedded smoke particle system after the main system returns.
        //
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            // Update The Smoke Particle System.
            if (this.mcSmokeParticleSystem.IsInitialized)
            {
                // Passed on every update so both systems use the same camera position.
                this.mcSmokeParticleSystem.CameraPosition = this.CameraPosition;
                this.mcSmokeParticleSystem.Update(fElapsedTimeInSeconds);
            }
        }

        //
        //  Method : AfterDraw
        //
        //  Purpose : To render our embedded smoke particle system after the main system returns.
        //
        protected override void AfterDraw()
        {
            // Draw The Smoke Particle System.
            this.mcSmokeParticleSystem.SetWorldViewProjectionMatrices(this.World, this.View, this.Projection);
            // The matrices are copied on every draw so the smoke renders in the same space as the
            // fire.
            if (this.mcSmokeParticleSystem.IsInitialized)
                this.mcSmokeParticleSystem.Draw();
        }


        //
        //  Method : AutoInitialize
        //
        //  Purpose : To initialize the Fire Particle System after the user calls AutoInitialize.
        //
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Must Load This First So The Amount Of Particles To Allocate Is Already Known.
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "Textures/Fire");

            // Set The Particle Systems's Name.
            this.Name = "Fire and Smoke (Sprites)";

            // Actually Load The Effect
            this.LoadFireRingEvents();

            // Set The Number Of Particles To Create Per Second.
            this.Emitter.ParticlesPerSecond = 500;

            // Adjust the amount of smoke we want.
            this.SetAmountOfSmokeToRelease(0.25f);
        }

        //
        //  Method : LoadFireRingEvents
        //
        //  Purpose : To load the events into the particle system for our Fire Ring example.
        //
        public void LoadFireRingEvents()
        {
            // Set The InitializationFunction Pointer To Our Local Function
            this.ParticleInitializationFunction = InitializeParticleFireOnVerticalRing;

            // Remove Any Old Events
            this.ParticleEvents.RemoveAllEvents();

            // Add functions that should happen every update
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
            // This shrink takes the place of a size lerp, so EndSizeMin and EndSizeMax have no
            // effect on fire particles.
            this.ParticleEvents.AddEveryTimeEvent(this.ReduceSizeBasedOnLifetime);

            // Add a local function to generate some smoke.
            this.ParticleEvents.AddNormalizedTimedEvent(0.5f, GenerateSmokeParticle);

            // Now Setup The Remainder Of The Emitter And Particle Initial Properties.
            this.Emitter.PositionData.Position = this.Position;
            // Lifetimes of 0.1 to 3 seconds at 500 particles per second keep at most about 1,500
            // fire particles alive, well under the 50,000 cap.
            this.InitialProperties.LifetimeMin = .1f;
            this.InitialProperties.LifetimeMax = 3f;
            // Zero because the ring initializer overwrites each particle's position anyway.
            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;
            this.InitialProperties.StartSizeMin = 5.0f;
            this.InitialProperties.StartSizeMax = 35.0f;
            this.InitialProperties.EndSizeMin = 20.0f;
            this.InitialProperties.EndSizeMax = 50.0f;
            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.White;
            this.InitialProperties.EndColorMax = Color.White;
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;
            this.InitialProperties.RotationMin = 0.0f;
            this.InitialProperties.RotationMax = 0.0f;
            // Particles always rise (Y 15 to 30) and spread up to 10 units sideways in each
            // direction.
            this.InitialProperties.VelocityMin = new Vector3(-10f, 15f, -10f);
            this.InitialProperties.VelocityMax = new Vector3(10f, 30f, 10f);
            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
            // Spin ranges up to one full turn per second in either direction.
            this.InitialProperties.RotationalVelocityMin = -2.0f * MathHelper.Pi;
            this.InitialProperties.RotationalVelocityMax = 2.0f * MathHelper.Pi;

            // Load the smoke particle system.
            this.mcSmokeParticleSystem.LoadEvents();
        }


        //
        //  Method : InitializeParticleFireOnVerticalRing
        //
        //  Purpose : To initialize a particle as part of our Fire Ring effect.
        //
        public void InitializeParticleFireOnVerticalRing(DefaultSprite3DBillboardParticle cParticle)
        {
            // Use Initial Properties Then Make Our Adjustments.
            Quaternion cQuaternion = this.Emitter.OrientationData.Orientation;
            // The orientation is set to identity so the initial properties are applied unrotated.
            // The saved orientation is then restored and applied below to the ring position only.
            this.Emitter.OrientationData.Orientation = Quaternion.Identity;
            this.InitializeParticleUsingInitialProperties(cParticle);
            this.Emitter.OrientationData.Orientation = cQuaternion;

            // Change Position Of Particle To A Random Point On The Sphere
            cParticle.Position = DPSFHelper.PointOnSphere(MathHelper.PiOver2, RandomNumber.Between(0, MathHelper.TwoPi), 40.0f);

            // Rotate The Particle To The New Orientation
            cParticle.Position = Vector3.Transform(cParticle.Position, this.Emitter.OrientationData.Orientation);

            // Finally Update The Particles Position By The Position Of The Emitter.
            cParticle.Position += this.Emitter.PositionData.Position;
        }

        //
        //  Method : InitializeParticleFireOnHorizontalRing
        //
        //  Purpose : To initialize a particle as part of our Fire Ring effect.
        //
        public void InitializeParticleFireOnHorizontalRing(DefaultSprite3DBillboardParticle cParticle)
        {
            // Use Initial Properties Then Make Our Adjustments.
            Quaternion cQuaternion = this.Emitter.OrientationData.Orientation;
            this.Emitter.OrientationData.Orientation = Quaternion.Identity;
            this.InitializeParticleUsingInitialProperties(cParticle);
            this.Emitter.OrientationData.Orientation = cQuaternion;

            // Change Position Of Particle To A Random Point On The Sphere
            cParticle.Position = DPSFHelper.PointOnSphere(RandomNumber.Between(0, MathHelper.TwoPi), 0.0f, 100.0f);

            // Rotate The Particle To The New Orientation
            cParticle.Position = Vector3.Transform(cParticle.Position, this.Emitter.OrientationData.Orientation);

            // Finally Update The Particles Position By The Position Of The Emitter.
            cParticle.Position += this.Emitter.PositionData.Position;
        }


        //
        //  Method : ReduceSizeBasedOnLifetime
        //
        //  Purpose : To slowly reduce a sprites size based on life.
        //
        protected void ReduceSizeBasedOnLifetime(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Linear shrink to nothing, and the division by 1 has no effect; e.g. a StartSize of
            // 30 at three quarters of its life gives 7.5.
            cParticle.Size = (1.0f - cParticle.NormalizedElapsedTime) / 1.0f * cParticle.StartSize;
        }



        //
        //  Method : GenerateSmokeParticle
        //
        //  Purpose : To generate smoke particles from the fire ring sprites.
        //
        protected void GenerateSmokeParticle(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            // This runs as a fire-particle event, so it must cope with the smoke system being gone
            // or not yet initialized.
            if (this.mcSmokeParticleSystem != null && this.mcSmokeParticleSystem.IsInitialized)
            {
                // Each fire particle gets one roll at half its life. At the default stored 0.125
                // and 500 fire particles per second, that gives about 62 smoke particles per
                // second.
                if (RandomNumber.NextFloat() < this.mfAmountOfSmokeToRelease)
                {
                    DefaultSprite3DBillboardParticle cSmokeParticle = new DefaultSprite3DBillboardParticle();
                    // InitializeParticle places the smoke at (0, 10, 0), and the next line moves
                    // it to the fire particle's current position.
                    this.mcSmokeParticleSystem.InitializeParticle(cSmokeParticle);
                    cSmokeParticle.Position = cParticle.Position;
                    this.mcSmokeParticleSystem.AddParticle(cSmokeParticle);
                }
            }
        }


        //
        //  Method : ToggleAdditiveBlending
        //
        //  Purpose : To toggle between using Additive and AlphaBlend states.
        //
        public void ToggleAdditiveBlending()
        {
            // Each call flips between additive and alpha blending, so the result depends on how
            // many times it has been called.
            this.mbUseAdditiveBlending = !this.mbUseAdditiveBlending;
            if (this.mbUseAdditiveBlending)
                this.RenderProperties.BlendState = BlendState.Additive;
            else
                this.RenderProperties.BlendState = BlendState.AlphaBlend;
        }

        //
        //  Method : SetAmountOfSmokeToRelease
        //
        //  Purpose : To allow the user to control how much smoke the fire ring gives off.
        //
        public void SetAmountOfSmokeToRelease(float fNormalizedAmount)
        {
            // The value is clamped to 0..1 and then halved, so a fire particle's chance of making
            // smoke is at most one in two; e.g. 0.25 is stored as 0.125.
            if (fNormalizedAmount < 0.0f)
                fNormalizedAmount = 0.0f;
            else if (fNormalizedAmount > 1.0f)
                fNormalizedAmount = 1.0f;
            this.mfAmountOfSmokeToRelease = fNormalizedAmount / 2.0f;
        }

        //
        //  Method : GetAmountOfSmokeBeingReleased
        //
        //  Purpose : To return to the user the amount of smoke being released.
        //
        public float GetAmountOfSmokeBeingReleased()
        {
            // Undoes the halving and so returns the clamped value; setting 3 reads back as 1.
            return (this.mfAmountOfSmokeToRelease * 2.0f);
        }


        //
        //  Embedded Class : SmokeRingSpriteParticleSystem
        //
        //  Purpose : To define our smoke particle system that will be embedded in our fire particle system.
        //
        public class SmokeRingSpriteParticleSystem : DefaultSprite3DBillboardParticleSystem
        {
            //
            //  Initialization Methods
            //

            public SmokeRingSpriteParticleSystem(Game cGame) : base(cGame)
            {
            }

            //
            //  Properties
            //

            public Vector3 CameraPosition
            {
                get;
                set;
            }

            public override void SetCameraPosition(Vector3 cameraPosition)
            {
                CameraPosition = cameraPosition;
            }

            //
            //  Method : AutoInitialize
            //
            //  Purpose : To initialize the smoke particle system from its main system.
            //
            public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
            {
                // Must Load This First So The Amount Of Particles To Allocate Is Already Known.
                base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "Textures/Smoke");

                // Actually Load The Effect
                this.LoadEvents();
            }


            //
            //  Method : InitializeRenderProperties
            //
            //  Purpose : To override the smoke rendering to use our own colors.
            //
            protected override void InitializeRenderProperties()
            {
                base.InitializeRenderProperties();

                #region Change Sprite Properties From Base

                // Turn Vertex Colors Off Since Our Sprites Are White And We Want To Use Our Own Colors.
                if (this.Effect as AlphaTestEffect != null)
                    (this.Effect as AlphaTestEffect).VertexColorEnabled = false;

                #endregion
            }

            //
            //  Method : LoadEvents
            //
            //  Purpose : To load the events into the particle system for our Smoke Ring example.
            //
            public void LoadEvents()
            {
                // Set The Initialization Pointer To Our Local Function.
                this.ParticleInitializationFunction = InitializeSmokeRingParticle;

                // Remove All Old Events From The Particle System.
                this.ParticleEvents.RemoveAllEvents();


                // Add functions that should happen every update

                // Handles Moveing The Particles Based On Velocity And Acceleration
                this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);

                // Handles setting the Particle Rotation and using the Particles Rotational Velocity
                // to control its Rotation and RotationalVelocity.
                this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);

                // Handles The Fading Between The Particles StartColor and EndColor by Its Transparency
                // and Makes The Fade of the Transparency in happen fast then fade out slower.
                this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

                // Handles setting the sprites Width and Height based on their start and end size using Lerp.
                this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            }

            //
            //  Method : InitializeSmokeRingParticle
            //
            //  Purpose : To initialize a particle as part of our Smoke Ring effect.
            //
            public void InitializeSmokeRingParticle(DefaultSprite3DBillboardParticle cParticle)
            {
                // Smoke made by this initializer lives 1 to 5 seconds. Unlike fire, it grows from
                // StartSize toward EndSize through the lerp event.
                cParticle.Lifetime = RandomNumber.Between(1.0f, 5.0f);
                cParticle.Position = new Vector3(0.0f, 10.0f, 0.0f);
                cParticle.StartSize = RandomNumber.Next(10, 40);
                cParticle.EndSize = RandomNumber.Next(20, 60);
                cParticle.Size = cParticle.StartSize;
                cParticle.Color = Color.White;
                cParticle.Rotation = RandomNumber.Between(0.0f, MathHelper.TwoPi);
                // Horizontal drift leans toward positive X and negative Z.
                cParticle.Velocity = new Vector3(RandomNumber.Next(0, 30), RandomNumber.Next(10, 30), RandomNumber.Next(-20, 10));
                cParticle.Acceleration = Vector3.Zero;
                cParticle.RotationalVelocity = RandomNumber.Between(-MathHelper.Pi, MathHelper.Pi);

            }

        }
    }


}
