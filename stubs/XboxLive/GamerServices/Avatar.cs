// Stands in for Xbox LIVE avatars. Nobody is signed in, so there is no avatar to describe or draw:
// the types exist only for the fields the game declares.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
    }

    public class AvatarRenderer
    {
    }
}
