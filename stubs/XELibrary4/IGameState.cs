// Stand-in for XELibrary4's IGameState (the XELibrary4 game-framework library cannot be had here):
// the game's state interfaces extend it, and callers reach the state object through Value.
namespace XELibrary4
{
    /// <summary>
    /// A game state seen through one of the game's state interfaces.
    /// </summary>
    public interface IGameState
    {
        /// <summary>
        /// The state itself, as handed to the GameStateManager.
        /// </summary>
        GameState Value { get; }
    }
}
