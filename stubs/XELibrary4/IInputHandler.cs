// Stand-in for XELibrary4's IInputHandler (the XELibrary4 game-framework library cannot be had
// here): the service through which game states read the keyboard and the four pads.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XELibrary4
{
    public interface IInputHandler
    {
        /// <summary>
        /// True on the update the button went down (on that player's pad, or on any pad when player
        /// is null) or the key went down. pressedBy is the pad that pressed; the keyboard counts as
        /// PlayerIndex.One; with no press it is player, or PlayerIndex.One when player is null.
        /// </summary>
        bool WasPressed(PlayerIndex? player, Buttons button, Keys key, out PlayerIndex pressedBy);

        KeyboardHandler KeyboardState { get; }

        /// <summary>
        /// The current state of the four pads, indexed by PlayerIndex.
        /// </summary>
        GamePadState[] GamePads { get; }
    }
}
