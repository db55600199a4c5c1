// Stand-in for XELibrary4's FPS component (the XELibrary4 game-framework library cannot be had
// here): applies the game's timing settings and counts the frames drawn each second.
using System;
using Microsoft.Xna.Framework;

namespace XELibrary4
{
    public class FPS : DrawableGameComponent
    {
        private int frames;
        private TimeSpan elapsed = TimeSpan.Zero;

        /// <summary>
        /// Needs the game's GraphicsDeviceManager to exist already.
        /// </summary>
        public FPS(Game game, bool syncWithVerticalRetrace, bool isFixedTimeStep, TimeSpan targetElapsedTime)
            : base(game)
        {
            GraphicsDeviceManager graphics =
                (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
            graphics.SynchronizeWithVerticalRetrace = syncWithVerticalRetrace;
            game.IsFixedTimeStep = isFixedTimeStep;
            game.TargetElapsedTime = targetElapsedTime;
        }

        /// <summary>
        /// Frames drawn during the last whole second.
        /// </summary>
        public float FrameRate { get; private set; }

        public override void Update(GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime;
            if (elapsed >= TimeSpan.FromSeconds(1))
            {
                elapsed -= TimeSpan.FromSeconds(1);
                FrameRate = frames;
                frames = 0;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            frames++;
            base.Draw(gameTime);
        }
    }
}
