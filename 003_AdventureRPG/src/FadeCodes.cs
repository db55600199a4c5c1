using Microsoft.Xna.Framework;

using XELibrary4;

namespace AdventureRPG
{
    /// <summary>
    /// FadeCode is an int, so reordering these members changes what stored codes mean.
    /// </summary>
    public enum FadeCodes
    {
        NextLevel,
        GotoCity,
        GoingUp,
        GoingDown,
    };


    /// <summary>
    /// Members shared by the states that fade between screens
    /// </summary>
    public interface IFadingState : IGameState
    {
        bool NewLevel
        {
            get;
            set;
        }

        int FadeCode
        {
            get;
            set;
        }

        Color Color
        {
            get;
            set;
        }
    }
}
