/*
 * Reads the first SubModule entry of Modules/SlowLooters/SubModule.xml under the game folder,
 * creates its class from the named DLL by reflection, runs its load and game-start hooks, and
 * takes the speed model it registers. Then, for each Terrain:Name argument, it builds a party with
 * pure speed 5 on a face of that terrain, asks the model for the final speed and prints the speed
 * with each tooltip line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Example;

/// <summary>
/// Plays the game's part: loads the module from its manifest, starts a game and asks the speed
/// model that the module added for each party given as Terrain:Name (a leading * marks the
/// player's party), after an optional first word "night".
/// </summary>
public static class Program
{
    /// <summary>
    /// Collects whatever models the module adds in OnGameStart, so Main can pick out the speed
    /// model.
    /// </summary>
    private class GameStarter : IGameStarter
    {
        public List<GameModel> Models { get; } = new List<GameModel>();
        public void AddModel(GameModel model) => Models.Add(model);
    }

    public static void Main(string[] args)
    {
        // BasePath.Name is the current directory, so the program must run from the folder that
        // holds Modules/.
        var manifest = XDocument.Load(BasePath.Name + "Modules/SlowLooters/SubModule.xml").Descendants("SubModule").First();
        string dllName = manifest.Element("DLLName").Attribute("value").Value;
        string classType = manifest.Element("SubModuleClassType").Attribute("value").Value;
        // The DLL is looked up beside this program, not in the module's folder.
        var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName));
        // With throwOnError true a wrong class name throws here rather than passing null to
        // CreateInstance.
        var module = (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(classType, true));
        var starter = new GameStarter();
        module.OnSubModuleLoad();
        module.OnGameStart(new Game(), starter);
        // Single throws if the module registered no matching model or more than one.
        var model = starter.Models.OfType<DefaultPartySpeedCalculatingModel>().Single();

        Campaign.Current = new Campaign { IsNight = args.FirstOrDefault() == "night" };
        var leader = new Character { Feats = { DefaultFeats.Cultural.BattanianForestAgility, DefaultFeats.Cultural.SturgianSnowAgility } };
        // "night" counts only as the first argument, so it is skipped before the parties are read.
        foreach (string arg in args.Skip(Campaign.Current.IsNight ? 1 : 0))
        {
            // A count of 2 keeps any later colons inside the name; an argument with no colon has
            // no parts[1] and throws.
            string[] parts = arg.TrimStart('*').Split(new[] { ':' }, 2);
            // Faces.Count is taken before this party's face is added, so parties get faces 0, 1, 2
            // and so on and never share a terrain.
            var party = new MobileParty { Name = new TextObject(parts[1]), Leader = leader, CurrentNavigationFace = Campaign.Current.MapSceneWrapper.Faces.Count, Speed = 5f };
            // Parsing ignores case, so "forest" gives Forest; an unknown terrain throws.
            Campaign.Current.MapSceneWrapper.Faces[party.CurrentNavigationFace] = (TerrainType)Enum.Parse(typeof(TerrainType), parts[0], true);
            if (arg.StartsWith("*"))
            {
                PartyBase.MainParty = party.Party;
            }
            // A fresh explainer for each party keeps one party's lines out of the next party's
            // output.
            var explainer = new StatExplainer();
            float speed = model.CalculateFinalSpeed(party, model.CalculatePureSpeed(party, explainer), explainer);
            Console.WriteLine($"{party.Name}: {speed:0.00}");
            foreach (var (name, value) in explainer.Lines)
            {
                // The format always shows a sign: 0.05 prints as +0.05, -0.3 as -0.30.
                Console.WriteLine($"  {name} {value:+0.00;-0.00}");
            }
        }
    }
}
