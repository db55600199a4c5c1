/*
 * Declares a dialog state whose message text and error flag can be read and set.
 */
using XELibrary4;
namespace AdventureRPG
{
    public interface IMessageDialogState : IGameState
    {
        string Message
        {
            get;
            set;
        }

        bool IsError
        {
            get;
            set;
        }

    }
}
