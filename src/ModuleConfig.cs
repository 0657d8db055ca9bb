/*
 * Reads party names and speed factors from the appSettings section of a mapped .config file, once,
 * at construction. Each party kind has a name key and a speed-modifier key, and the player has
 * only a modifier. Any missing key takes a built-in default: the party names, -0.09 for looters
 * and zero for all other kinds and the player. The results are exposed as properties with private
 * setters, so nothing outside this class can change them after loading, and a changed file takes
 * effect only when a new instance is built.
 */
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace SlowLooters;

public class ModuleConfig
{
    /// <summary>
    /// Kept after loading, though values are read from it only once, inside loadValues.
    /// </summary>
    private Configuration config;
    
    /// <summary>
    /// Opens the file as if it were an executable's configuration, and ConfigurationUserLevel.None
    /// means no per-user files are merged in. Values are then read at once, so the properties are
    /// filled before the constructor returns.
    /// </summary>
    public ModuleConfig(string fileName)
    {
        var configFile = new ExeConfigurationFileMap { ExeConfigFilename = fileName };
        config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
        loadValues();
    }

    /// <summary>
    /// Each setting follows the same pattern: use the key's value if present, otherwise a default.
    /// Name keys are taken as written with no parsing, so any text, including spaces, becomes the
    /// matched name.
    /// </summary>
    private void loadValues()
    {
        if (config.AppSettings.Settings.AllKeys.Contains("LooterName"))
        {
            LooterName = config.AppSettings.Settings["LooterName"].Value;
        }
        else
        {
            LooterName = "Looters";
        }

        // A modifier falls back to its default when the key is absent or the text does not parse
        // as a float with a dot for its decimal mark, whatever the game's locale, so a typo silently
        // means the default rather than an error.
        if (config.AppSettings.Settings.AllKeys.Contains("LooterSpeedMod") && float.TryParse(config.AppSettings.Settings["LooterSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var looterSpeedMod))
        {
            LooterSpeedMod = looterSpeedMod;
        }
        else
        {
            // This is the only nonzero default, so with no config entries only looters are slowed,
            // at a -0.09 factor.
            LooterSpeedMod = -0.09f;
        }

        // Steppe bandits default to the name "Steppe Bandits" and, below, to no speed change.
        if (config.AppSettings.Settings.AllKeys.Contains("SteppeBanditName"))
        {
            SteppeBanditName = config.AppSettings.Settings["SteppeBanditName"].Value;
        }
        else
        {
            SteppeBanditName = "Steppe Bandits";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("SteppeBanditSpeedMod") && float.TryParse(config.AppSettings.Settings["SteppeBanditSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var steppeBanditSpeedMod))
        {
            SteppeBanditSpeedMod = steppeBanditSpeedMod;
        }
        else
        {
            // -0.00f equals 0, so the speed model skips this kind unless the file sets a nonzero
            // value.
            SteppeBanditSpeedMod = -0.00f;
        }

        // Desert bandits follow the same name-then-modifier pattern, defaulting to no change.
        if (config.AppSettings.Settings.AllKeys.Contains("DesertBanditName"))
        {
            DesertBanditName = config.AppSettings.Settings["DesertBanditName"].Value;
        }
        else
        {
            DesertBanditName = "Desert Bandits";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("DesertBanditSpeedMod") && float.TryParse(config.AppSettings.Settings["DesertBanditSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var desertBanditSpeedMod))
        {
            DesertBanditSpeedMod = desertBanditSpeedMod;
        }
        else
        {
            DesertBanditSpeedMod = -0.00f;
        }

        // Mountain bandits follow the same pattern, defaulting to "Mountain Bandits" and no
        // change.
        if (config.AppSettings.Settings.AllKeys.Contains("MountainBanditName"))
        {
            MountainBanditName = config.AppSettings.Settings["MountainBanditName"].Value;
        }
        else
        {
            MountainBanditName = "Mountain Bandits";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("MountainBanditSpeedMod") && float.TryParse(config.AppSettings.Settings["MountainBanditSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var mountainBanditSpeedMod))
        {
            MountainBanditSpeedMod = mountainBanditSpeedMod;
        }
        else
        {
            MountainBanditSpeedMod = -0.00f;
        }

        // Forest bandits follow the same pattern, defaulting to "Forest Bandits" and no change.
        if (config.AppSettings.Settings.AllKeys.Contains("ForestBanditName"))
        {
            ForestBanditName = config.AppSettings.Settings["ForestBanditName"].Value;
        }
        else
        {
            ForestBanditName = "Forest Bandits";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("ForestBanditSpeedMod") && float.TryParse(config.AppSettings.Settings["ForestBanditSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var forestBanditSpeedMod))
        {
            ForestBanditSpeedMod = forestBanditSpeedMod;
        }
        else
        {
            ForestBanditSpeedMod = -0.00f;
        }

        if (config.AppSettings.Settings.AllKeys.Contains("SeaRaiderName"))
        {
            SeaRaiderName = config.AppSettings.Settings["SeaRaiderName"].Value;
        }
        else
        {
            // The default is singular; because the model matches by text contained in the party
            // name, it still matches longer names that begin with it.
            SeaRaiderName = "Sea Raider";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("SeaRaiderSpeedMod") && float.TryParse(config.AppSettings.Settings["SeaRaiderSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var seaRaiderSpeedMod))
        {
            SeaRaiderSpeedMod = seaRaiderSpeedMod;
        }
        else
        {
            SeaRaiderSpeedMod = -0.00f;
        }

        // Caravans follow the same pattern, and the singular default also matches names that
        // contain "Caravan".
        if (config.AppSettings.Settings.AllKeys.Contains("CaravanName"))
        {
            CaravanName = config.AppSettings.Settings["CaravanName"].Value;
        }
        else
        {
            CaravanName = "Caravan";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("CaravanSpeedMod") && float.TryParse(config.AppSettings.Settings["CaravanSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var caravanSpeedMod))
        {
            CaravanSpeedMod = caravanSpeedMod;
        }
        else
        {
            CaravanSpeedMod = -0.00f;
        }

        // Villagers follow the same pattern, defaulting to "Villagers" and no change.
        if (config.AppSettings.Settings.AllKeys.Contains("VillagerName"))
        {
            VillagerName = config.AppSettings.Settings["VillagerName"].Value;
        }
        else
        {
            VillagerName = "Villagers";
        }

        if (config.AppSettings.Settings.AllKeys.Contains("VillagerSpeedMod") && float.TryParse(config.AppSettings.Settings["VillagerSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var villagerSpeedMod))
        {
            VillagerSpeedMod = villagerSpeedMod;
        }
        else
        {
            VillagerSpeedMod = -0.00f;
        }

        // There is no player name key, because the model recognises the player's party by identity
        // rather than by name.
        if (config.AppSettings.Settings.AllKeys.Contains("PlayerSpeedMod") && float.TryParse(config.AppSettings.Settings["PlayerSpeedMod"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var playerSpeedMod))
        {
            PlayerSpeedMod = playerSpeedMod;
        }
        else
        {
            PlayerSpeedMod = -0.00f;
        }
    }

    /// <summary>
    /// Written only by loadValues, so every value is fixed for the life of the instance.
    /// </summary>
    public string LooterName { get; private set; }
    public float LooterSpeedMod { get; private set; }

    public string SteppeBanditName { get; private set; }
    public float SteppeBanditSpeedMod { get; private set; }

    public string DesertBanditName { get; private set; }
    public float DesertBanditSpeedMod { get; private set; }

    public string MountainBanditName { get; private set; }
    public float MountainBanditSpeedMod { get; private set; }

    public string ForestBanditName { get; private set; }
    public float ForestBanditSpeedMod { get; private set; }

    public string SeaRaiderName { get; private set; }
    public float SeaRaiderSpeedMod { get; private set; }

    public string CaravanName { get; private set; }
    public float CaravanSpeedMod { get; private set; }

    public string VillagerName { get; private set; }
    public float VillagerSpeedMod { get; private set; }

    public float PlayerSpeedMod { get; private set; }
}
