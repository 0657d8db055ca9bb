/*
 * Loads the module's config file when the submodule loads and gives that one ModuleConfig to a new
 * speed model for each started game.
 */
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace SlowLooters;

public class SlowLootersSubModule : MBSubModuleBase
{
    private ModuleConfig config;
    protected override void OnSubModuleLoad()
    {
        base.OnSubModuleLoad();
        // The path is built onto the game's base path, so the config must sit in this module's
        // ModuleData folder.
        string configFilePath = BasePath.Name + "Modules/SlowLooters/ModuleData/Custom.config.xml";
        config = new ModuleConfig(configFilePath);
    }
    protected override void OnGameStart(Game game, IGameStarter starterObject)
    {
        base.OnGameStart(game, starterObject);
        // Because OnSubModuleLoad runs before this, config is already filled in, and every game in
        // the session shares it.
        starterObject.AddModel(new CustomPartySpeedCalculatingModel(config));
    }
}
