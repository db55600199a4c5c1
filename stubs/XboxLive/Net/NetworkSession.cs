// Stands in for an Xbox LIVE / System Link network session. There is no network here and the game
// never creates a session; nobody is signed in to join one.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer in a network session.
    /// </summary>
    public class NetworkGamer : Gamer
    {
    }

    /// <summary>
    /// The gamers of a session, by index.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        public GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public class NetworkSession
    {
        /// <summary>
        /// Every gamer in the session, local and remote.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers { get; } = new GamerCollection<NetworkGamer>(new List<NetworkGamer>());
    }
}
