// Stand-in for XELibrary4's keyboard handler (the XELibrary4 game-framework library cannot be had
// here): what IInputHandler.KeyboardState returns.
using Microsoft.Xna.Framework.Input;

namespace XELibrary4
{
    /// <summary>
    /// The keyboard as of the last two InputHandler updates.
    /// </summary>
    public class KeyboardHandler
    {
        internal KeyboardState Previous;
        internal KeyboardState Current;

        internal void Update()
        {
            Previous = Current;
            Current = Keyboard.GetState();
        }

        /// <summary>
        /// True on the update the key went down.
        /// </summary>
        public bool WasKeyPressed(Keys key)
        {
            return Current.IsKeyDown(key) && Previous.IsKeyUp(key);
        }
    }
}
