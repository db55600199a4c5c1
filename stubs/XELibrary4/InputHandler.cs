// Stand-in for XELibrary4's InputHandler (the XELibrary4 game-framework library cannot be had
// here). The controller is a device these machines lack: while pad One is not connected, its state
// is made from the keyboard (left stick I/J/K/L, right stick the arrow keys, right trigger F, left
// trigger G; no buttons, the game names a key beside each button).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XELibrary4
{
    /// <summary>
    /// Reads the keyboard and the four pads once per update, before any game state updates.
    /// </summary>
    public class InputHandler : GameComponent, IInputHandler
    {
        private readonly KeyboardHandler keyboard = new KeyboardHandler();
        private readonly GamePadState[] gamePads = new GamePadState[4];
        private readonly GamePadState[] previousGamePads = new GamePadState[4];

        /// <summary>
        /// Registers itself as the game's IInputHandler service.
        /// </summary>
        public InputHandler(Game game)
            : base(game)
        {
            // The states keep the default UpdateOrder 0; MonoGame updates lower orders first.
            UpdateOrder = int.MinValue;
            game.Services.AddService(typeof(IInputHandler), this);
        }

        public KeyboardHandler KeyboardState
        {
            get { return keyboard; }
        }

        public GamePadState[] GamePads
        {
            get { return gamePads; }
        }

        public override void Update(GameTime gameTime)
        {
            keyboard.Update();
            for (int i = 0; i < 4; i++)
            {
                previousGamePads[i] = gamePads[i];
                gamePads[i] = GamePad.GetState((PlayerIndex)i);
            }
            if (!gamePads[0].IsConnected)
            {
                gamePads[0] = KeyboardPad(keyboard.Current);
            }
            base.Update(gameTime);
        }

        public bool WasPressed(PlayerIndex? player, Buttons button, Keys key, out PlayerIndex pressedBy)
        {
            for (int i = 0; i < 4; i++)
            {
                if ((player == null || (int)player.Value == i) &&
                    gamePads[i].IsButtonDown(button) && previousGamePads[i].IsButtonUp(button))
                {
                    pressedBy = (PlayerIndex)i;
                    return true;
                }
            }
            if (keyboard.WasKeyPressed(key))
            {
                pressedBy = PlayerIndex.One;
                return true;
            }
            pressedBy = player ?? PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// The stand-in pad: sticks and triggers from the keyboard, no buttons.
        /// </summary>
        private static GamePadState KeyboardPad(KeyboardState keys)
        {
            Vector2 left = new Vector2(Axis(keys, Keys.J, Keys.L), Axis(keys, Keys.K, Keys.I));
            Vector2 right = new Vector2(Axis(keys, Keys.Left, Keys.Right), Axis(keys, Keys.Down, Keys.Up));
            float leftTrigger = keys.IsKeyDown(Keys.G) ? 1f : 0f;
            float rightTrigger = keys.IsKeyDown(Keys.F) ? 1f : 0f;
            return new GamePadState(left, right, leftTrigger, rightTrigger, new Buttons[0]);
        }

        private static float Axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return (keys.IsKeyDown(positive) ? 1f : 0f) - (keys.IsKeyDown(negative) ? 1f : 0f);
        }
    }
}
