/*
 * Tests of ModuleConfig, of CustomPartySpeedCalculatingModel and of SlowLootersSubModule.
 * ModuleConfig reads keys from an app-settings XML file and falls back to defaults for keys that
 * are missing or fail to parse. The model adds terrain, night, feat and configured factors to a
 * base speed of 5, and SlowLootersSubModule registers that model using the settings file it finds
 * under the game folder. Helpers write a fresh temporary settings file for each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SlowLooters;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using Xunit;

// Campaign.Current and PartyBase.MainParty are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SlowLooters.Tests;

public class ModuleConfigTests
{
    /// <summary>
    /// Writes an app-settings file with the given keys and values and reads it.
    /// </summary>
    internal static ModuleConfig Config(string path, params string[] keysAndValues)
    {
        var adds = "";
        // Arguments come in key, value pairs; an odd count makes keysAndValues[i + 1] throw.
        // Values go into the XML as they are, so they must not hold quotes or angle brackets.
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            adds += $"<add key=\"{keysAndValues[i]}\" value=\"{keysAndValues[i + 1]}\"/>";
        }
        // Creating the parent folder lets a test place the file at a nested module path inside a
        // new game folder.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, $"<configuration><appSettings>{adds}</appSettings></configuration>");
        return new ModuleConfig(path);
    }

    /// <summary>
    /// A GUID name keeps tests from sharing a file; the file exists only once Config writes it.
    /// </summary>
    internal static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config.xml");

    [Fact]
    public void SetKeysAreReadAndTheRestFallBack()
    {
        // "fast" is no number, so LooterSpeedMod keeps its default of -0.09; keys that are not
        // written at all keep their defaults.
        var config = Config(TempFile(), "LooterName", "Raiders", "LooterSpeedMod", "fast", "CaravanSpeedMod", "0.2", "VillagerName", "");
        Assert.Equal("Raiders", config.LooterName);
        Assert.Equal(-0.09f, config.LooterSpeedMod);
        Assert.Equal(0.2f, config.CaravanSpeedMod);
        Assert.Equal("", config.VillagerName);
        Assert.Equal("Sea Raider", config.SeaRaiderName);
        Assert.Equal(0f, config.SeaRaiderSpeedMod);
        Assert.Equal(0f, config.PlayerSpeedMod);
    }

    [Fact]
    public void ModifiersReadAlikeUnderACommaDecimalCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // de-DE uses a decimal comma, yet "-0.2" must still read as -0.2, so the parse does not
        // follow the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(-0.2f, Config(TempFile(), "LooterSpeedMod", "-0.2").LooterSpeedMod);
        }
        finally
        {
            // Restoring in finally keeps the culture change from reaching later tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MissingFileGivesDefaults()
    {
        var config = new ModuleConfig(TempFile());
        Assert.Equal("Looters", config.LooterName);
        Assert.Equal(-0.09f, config.LooterSpeedMod);
    }
}

public class SpeedModelTests
{
    /// <summary>
    /// A leader holding both agility feats, so terrain tests can show the feat lines.
    /// </summary>
    private static readonly Character Leader = new Character { Feats = { DefaultFeats.Cultural.BattanianForestAgility, DefaultFeats.Cultural.SturgianSnowAgility } };

    /// <summary>
    /// Each call makes a new Campaign, so night and face terrain never carry over between calls.
    /// The base speed of 5 goes straight to CalculateFinalSpeed, leaving out the pure-speed step.
    /// </summary>
    private static float Final(ModuleConfig config, MobileParty party, TerrainType terrain, bool night, out List<(string, float)> lines)
    {
        Campaign.Current = new Campaign { IsNight = night };
        Campaign.Current.MapSceneWrapper.Faces[party.CurrentNavigationFace] = terrain;
        var explainer = new StatExplainer();
        float speed = new CustomPartySpeedCalculatingModel(config).CalculateFinalSpeed(party, 5f, explainer);
        lines = explainer.Lines;
        return speed;
    }

    /// <summary>
    /// Every party stands on face 7, the face that Final gives its terrain.
    /// </summary>
    private static MobileParty Party(string name, Character leader = null) => new MobileParty { Name = new TextObject(name), Leader = leader, CurrentNavigationFace = 7 };

    private static ModuleConfig Defaults() => new ModuleConfig(ModuleConfigTests.TempFile());

    [Fact]
    public void FactorsAddTogetherOnTheBaseSpeed()
    {
        // Forest -0.3, Night -0.25 and the default looter -0.09 add to -0.64, so 5 × 0.36 = 1.8;
        // with no leader there is no feat line.
        Assert.Equal(1.8f, Final(Defaults(), Party("Looters"), TerrainType.Forest, true, out var lines), 3);
        Assert.Equal(new[] { ("Forest", -0.3f), ("Night", -0.25f), ("Slow Looters Mod", -0.09f) }, lines);
    }

    [Fact]
    public void TerrainFactors()
    {
        // River is labelled Fording, and the leader's feats add nothing there.
        Final(Defaults(), Party("Lords", Leader), TerrainType.River, false, out var lines);
        Assert.Equal(new[] { ("Fording", -0.3f) }, lines);
        // Snow Agility adds 0.05 only when the leader holds the feat; the leaderless party below
        // gets the Snow line alone.
        Final(Defaults(), Party("Lords", Leader), TerrainType.Snow, false, out lines);
        Assert.Equal(new[] { ("Snow", -0.1f), ("Snow Agility", 0.05f) }, lines);
        Final(Defaults(), Party("Lords"), TerrainType.Snow, false, out lines);
        Assert.Equal(new[] { ("Snow", -0.1f) }, lines);
    }

    [Fact]
    public void LabelsStackAndZeroModifiersAddNoLine()
    {
        var config = ModuleConfigTests.Config(ModuleConfigTests.TempFile(), "CaravanSpeedMod", "-0.1");
        // The name contains both the looter and the caravan names, so both modifiers stack under
        // one label: 5 × (1 - 0.09 - 0.1) = 4.05. Modifiers left at zero add no line.
        Assert.Equal(4.05f, Final(config, Party("Looters of the Caravan of Villagers"), TerrainType.Plain, false, out var lines), 3);
        Assert.Equal(new[] { ("Slow Looters Mod", -0.09f), ("Slow Looters Mod", -0.1f) }, lines);
    }

    [Fact]
    public void PlayerPartyIsMatchedByReference()
    {
        var config = ModuleConfigTests.Config(ModuleConfigTests.TempFile(), "PlayerSpeedMod", "0.5");
        var player = Party("Player Party");
        PartyBase.MainParty = player.Party;
        // 5 × (1 + 0.5) = 7.5 for the party set as the main party.
        Assert.Equal(7.5f, Final(config, player, TerrainType.Plain, false, out var lines), 3);
        Assert.Equal(new[] { ("Custom Mod Bonus", 0.5f) }, lines);
        // A different party with the same name gets no bonus, because the match is on the party
        // object, not the name.
        Assert.Equal(5f, Final(config, Party("Player Party"), TerrainType.Plain, false, out _), 3);
    }

    [Fact]
    public void SpeedNeverDropsBelowOne()
    {
        // -0.9 would give 5 × 0.1 = 0.5, but the result is held at 1.
        var config = ModuleConfigTests.Config(ModuleConfigTests.TempFile(), "LooterSpeedMod", "-0.9");
        Assert.Equal(1f, Final(config, Party("Looters"), TerrainType.Plain, false, out _));
    }

    [Fact]
    public void PureSpeedIsTheDefaultModels()
    {
        // The extra troop counts and a null explainer must not change the result from the default
        // model's.
        var party = new MobileParty { Speed = 4.2f };
        Assert.Equal(new DefaultPartySpeedCalculatingModel().CalculatePureSpeed(party, null, 3, 2), new CustomPartySpeedCalculatingModel(Defaults()).CalculatePureSpeed(party, null, 3, 2));
    }
}

public class SubModuleTests
{
    private class Starter : IGameStarter
    {
        public List<GameModel> Models { get; } = new List<GameModel>();
        public void AddModel(GameModel model) => Models.Add(model);
    }

    [Fact]
    public void LoadAndStartRegisterTheModelWithTheFilesSettings()
    {
        string gameFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The settings file goes under the module's ModuleData folder inside a new game folder.
        ModuleConfigTests.Config(Path.Combine(gameFolder, "Modules/SlowLooters/ModuleData/Custom.config.xml"), "LooterName", "Bandits", "LooterSpeedMod", "-0.5");
        string previous = Environment.CurrentDirectory;
        // BasePath.Name follows the current directory, so the module finds its files under
        // gameFolder; finally restores the directory even if a hook throws.
        Environment.CurrentDirectory = gameFolder;
        MBSubModuleBase module = new SlowLootersSubModule();
        var starter = new Starter();
        try
        {
            module.OnSubModuleLoad();
            module.OnGameStart(new Game(), starter);
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }
        var model = Assert.IsType<CustomPartySpeedCalculatingModel>(Assert.Single(starter.Models));
        // A new Campaign with no faces set, so face 0 reads as plain and it is daytime.
        Campaign.Current = new Campaign();
        // "Bandits" matches the configured LooterName, so -0.5 gives 5 × 0.5 = 2.5; a null
        // explainer is accepted.
        Assert.Equal(2.5f, model.CalculateFinalSpeed(new MobileParty { Name = new TextObject("Bandits") }, 5f, null), 3);
    }
}
