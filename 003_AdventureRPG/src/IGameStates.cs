using XELibrary4;

namespace AdventureRPG
{
    /// <summary>
    /// The states AdventureRPG keeps by interface; each registers itself as its service.
    /// </summary>
    public interface ITitleIntroState : IGameState { }
    public interface IStartMenuState : IGameState { }
    public interface IDevIntroState : IGameState { }
    public interface IPausedState : IGameState { }
    public interface IControlScreenState : IGameState { }
    public interface IBuyScreenState : IGameState { }
    public interface ILoserState : IGameState { }
    public interface IWinnerState : IGameState { }
}
