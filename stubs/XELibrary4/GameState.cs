// Stand-in for XELibrary4's GameState (the XELibrary4 game-framework library cannot be had here):
// the base of every screen of the game, a drawable component that the GameStateManager adds to and
// removes from Game.Components.
using System;
using Microsoft.Xna.Framework;

namespace XELibrary4
{
    /// <summary>
    /// One screen of the game. It finds the input handler and the state manager among the game's
    /// services, so both must exist before any state is built.
    /// </summary>
    public abstract class GameState : DrawableGameComponent, IGameState
    {
        protected IInputHandler Input;
        protected GameStateManager GameManager;

        protected GameState(Game game)
            : base(game)
        {
            Input = (IInputHandler)game.Services.GetService(typeof(IInputHandler));
            GameManager = (GameStateManager)game.Services.GetService(typeof(GameStateManager));
            GameManager.OnStateChange += StateChanged;
        }

        public GameState Value
        {
            get { return this; }
        }

        /// <summary>
        /// The player this state listens to; null means any player.
        /// </summary>
        public PlayerIndex? PlayerIndexInControl { get; set; }

        /// <summary>
        /// Runs after every change of the state stack: only the current state is shown and updated.
        /// </summary>
        protected virtual void StateChanged(object sender, EventArgs e)
        {
            bool current = GameManager.State == this;
            Visible = current;
            Enabled = current;
        }
    }
}
