// A plain stand-in for the game engine, which cannot be had here: only what src/ calls.
using System;
using TaleWorlds.Core;

namespace TaleWorlds.Library
{
    public static class BasePath
    {
        /// <summary>
        /// The game folder, the one that holds Modules/; here the current directory.
        /// </summary>
        public static string Name => Environment.CurrentDirectory + "/";
    }
}

namespace TaleWorlds.Core
{
    public class Game
    {
    }

    public abstract class GameModel
    {
    }

    public interface IGameStarter
    {
        void AddModel(GameModel model);
    }

    public enum TerrainType
    {
        Plain,
        Forest,
        Snow,
        Water,
        Bridge,
        River,
        ShallowRiver
    }
}

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string text;

        /// <summary>
        /// A leading {=id} localization id is not part of the text.
        /// </summary>
        public TextObject(string value)
        {
            text = value.StartsWith("{=") ? value.Substring(value.IndexOf('}') + 1) : value;
        }

        public bool Contains(string value)
        {
            return text.Contains(value);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter starterObject)
        {
        }
    }
}
