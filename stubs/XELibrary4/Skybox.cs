// Stand-in for XELibrary4's Skybox (the XELibrary4 game-framework library cannot be had here):
// WorldScene keeps a reference to one, but nothing in the game creates or draws it, so only the
// type is needed.
namespace XELibrary4
{
    public class Skybox
    {
    }
}
