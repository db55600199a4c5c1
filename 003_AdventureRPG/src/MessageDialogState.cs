/*
 * Shows a centered message over a translucent black strip that is as wide as the viewport. The
 * text is red when IsError is set and blue otherwise. Update dismisses only error messages:
 * A/Enter or B/Escape pops the state and clears the message and flag. Any other message stays up
 * until something else removes the state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace AdventureRPG
{
    public sealed class MessageDialogState : BaseGameState, IMessageDialogState
    {

        public MessageDialogState(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(MessageDialogState), this);
        }

        protected override void LoadContent()
        {
            backgroundTexture = new Texture2D(GraphicsDevice, GraphicsDevice.Viewport.Width, 150, true, SurfaceFormat.Color);
            uint[] backgroundValues = new uint[GraphicsDevice.Viewport.Width * 150];

            for (int i = 0; i < backgroundValues.Length; i++)
            {
                // Every pixel is black at 80% alpha. A 1280-wide viewport fills 192000 entries.
                backgroundValues[i] = new Color(0, 0, 0, 0.8f).PackedValue;
            }
            backgroundTexture.SetData(backgroundValues);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (isError)
            {
                PlayerIndex playerIndexPressed;
                if (Input.WasPressed(PlayerIndexInControl, Buttons.A, Keys.Enter, out playerIndexPressed) ||
                    Input.WasPressed(PlayerIndexInControl, Buttons.B, Keys.Escape, out playerIndexPressed))
                {
                    GameManager.PopState();
                    // Resetting after the pop lets the next use start out as a non-error with no
                    // text.
                    isError = false;
                    message = string.Empty;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, GraphicsDevice.Viewport.Height);

            Vector2 textSize = OurGame.shlopFont.MeasureString(Message);
            // Centering uses the unscaled measured size, but the text is drawn at 1.2 scale. For a
            // 1280x720 viewport and 400x40 text, it starts at (440, 340) and extends past the true
            // center.
            Vector2 textPosition = (viewportSize - textSize) / 2;

            OurGame.SpriteBatch.Begin();
            // The strip's top sits two line spacings above the text's top, at a fixed height of
            // 150.
            OurGame.SpriteBatch.Draw(backgroundTexture,
                new Vector2(0, textPosition.Y - (OurGame.shlopFont.LineSpacing * 2)),
                Color.White);
            OurGame.SpriteBatch.DrawString(OurGame.shlopFont, Message, textPosition, MessageColor, 0f, Vector2.Zero, 1.2f, SpriteEffects.None, 0f);
            OurGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        Texture2D backgroundTexture;
        string message;
        bool isError;

        private Color MessageColor
        {
            get
            {
                if (isError)
                    return Color.Red;

                return Color.Blue;
            }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public bool IsError
        {
            get { return isError; }
            set { isError = value; }
        }
    }
}
