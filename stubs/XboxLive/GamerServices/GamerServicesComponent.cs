// Stands in for XNA's GamerServicesComponent, which pumped the Xbox LIVE service each frame.
// There is no service here (nobody is signed in), so the component does nothing.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
