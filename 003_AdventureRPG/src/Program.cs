/*
 * Entry point: builds the game, runs its loop, and disposes it once Run returns.
 */
#region Using Statements
#endregion

namespace AdventureRPG {
    static class Program {
    
        static void Main( string[] args ) {
            using(AdventureRPG game = new AdventureRPG()) { game.Run(); }
        }
        
    }
    
}
