/*
 * Replaces the campaign's final party-speed step so that configured parties can be slowed or sped
 * up. CalculateFinalSpeed starts from the base speed and adds the game's usual terrain, night and
 * snow factors. It then adds one factor for each configured party kind whose name appears in the
 * party's name, plus a player factor for the main party. Every factor is recorded with a label in
 * the ExplainedNumber so it shows in the speed breakdown. Its settings come from one ModuleConfig
 * passed in at construction and are only read, never changed.
 */
using System.Linq;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.SandBox.GameComponents.Map;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace SlowLooters
{

    public class CustomPartySpeedCalculatingModel : DefaultPartySpeedCalculatingModel
    {
        /// <summary>
        /// Shared with the submodule that built this model; its values are fixed once loaded, so
        /// speed rules cannot change during a game.
        /// </summary>
        private ModuleConfig config;
        public CustomPartySpeedCalculatingModel(ModuleConfig config)
        {
            this.config = config;
        }
        /// <summary>
        /// Returns the base game's value unchanged; all of this model's changes happen in
        /// CalculateFinalSpeed.
        /// </summary>
        public override float CalculatePureSpeed(MobileParty mobileParty, StatExplainer explanation, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
        {
            return base.CalculatePureSpeed(mobileParty, explanation, additionalTroopOnFootCount, additionalTroopOnHorseCount);
        }

        /// <summary>
        /// Factors stack rather than replace each other. A looter party in a forest at night with
        /// the default config gets -0.3, -0.25 and -0.09. The result is then held at 1 or more.
        /// </summary>
        public override float CalculateFinalSpeed(MobileParty mobileParty, float baseSpeed, StatExplainer explanation)
        {
            PartyBase party = mobileParty.Party;
            ExplainedNumber explainedNumber = new ExplainedNumber(baseSpeed, explanation);
            // The terrain comes from the navigation face the party stands on, so one lookup drives
            // both the switch and the snow check below.
            TerrainType faceTerrainType = Campaign.Current.MapSceneWrapper.GetFaceTerrainType(mobileParty.CurrentNavigationFace);
            // Snow is not handled in this switch because it also needs a leader check, so it has
            // its own branch further down.
            switch (faceTerrainType)
            {
                case TerrainType.Forest:
                    {
                        explainedNumber.AddFactor(-0.3f, _movingInForest);
                        PerkHelper.AddFeatBonusForPerson(DefaultFeats.Cultural.BattanianForestAgility, mobileParty.Leader, ref explainedNumber);
                        break;
                    }
                // All four water-like terrains share one fording penalty of -0.3.
                case TerrainType.Water:
                case TerrainType.Bridge:
                case TerrainType.River:
                case TerrainType.ShallowRiver:
                    {
                        explainedNumber.AddFactor(-0.3f, _fordEffect);
                        break;
                    }
            }
            // Night applies on any terrain, on top of any terrain factor already added.
            if (Campaign.Current.IsNight)
            {
                explainedNumber.AddFactor(-0.25f, _night);
            }
            if (faceTerrainType == TerrainType.Snow)
            {
                explainedNumber.AddFactor(-0.1f, _snow);
                // The snow feat bonus needs a leader, so a leaderless party still gets the snow
                // penalty but no bonus.
                if (party.Leader != null)
                {
                    PerkHelper.AddFeatBonusForPerson(DefaultFeats.Cultural.SturgianSnowAgility, party.Leader, ref explainedNumber);
                }
            }
            // A party kind is matched when its configured name appears within the party's name.
            // The default "Sea Raider" can therefore match a name such as "Sea Raiders". A name
            // holding more than one configured name gets each matching factor. A zero modifier
            // adds no factor and no line to the breakdown.
            if (mobileParty.Name.Contains(config.LooterName) && config.LooterSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.LooterSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.CaravanName) && config.CaravanSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.CaravanSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.DesertBanditName) && config.DesertBanditSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.DesertBanditSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.ForestBanditName) && config.ForestBanditSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.ForestBanditSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.MountainBanditName) && config.MountainBanditSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.MountainBanditSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.SeaRaiderName) && config.SeaRaiderSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.SeaRaiderSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.SteppeBanditName) && config.SteppeBanditSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.SteppeBanditSpeedMod, _slowLootersModBonus);
            }
            if (mobileParty.Name.Contains(config.VillagerName) && config.VillagerSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.VillagerSpeedMod, _slowLootersModBonus);
            }
            // The player is matched by party identity, not by name, so renaming the main party
            // does not affect this factor.
            if (party == PartyBase.MainParty && config.PlayerSpeedMod != 0.0f)
            {
                explainedNumber.AddFactor(config.PlayerSpeedMod, _customModBonus);
            }
            // Keeps the speed at 1 or above, however many negative factors were added.
            explainedNumber.LimitMin(1f);
            return explainedNumber.ResultNumber;
        }

        /// <summary>
        /// The braced prefix is the localization key, and the text after it is the fallback shown
        /// in the speed breakdown.
        /// </summary>
        private static readonly TextObject _movingInForest = new TextObject("{=rTFaZCdY}Forest");
        private static readonly TextObject _fordEffect = new TextObject("{=NT5fwUuJ}Fording");
        private static readonly TextObject _night = new TextObject("{=fAxjyMt5}Night");
        private static readonly TextObject _snow = new TextObject("{=vLjgcdgB}Snow");

        /// <summary>
        /// This label is used for every name-matched party kind, so the breakdown does not show
        /// which kind matched.
        /// </summary>
        private static readonly TextObject _slowLootersModBonus = new TextObject("{=1ZiDIanZ}Slow Looters Mod");
        private static readonly TextObject _customModBonus = new TextObject("{=1ZiDIanZ}Custom Mod Bonus");
    }
}
