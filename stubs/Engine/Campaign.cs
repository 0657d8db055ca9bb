// A plain stand-in for the game engine, which cannot be had here: only what src/ calls.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public class Campaign
    {
        public static Campaign Current { get; set; }
        public bool IsNight { get; set; }
        public MapScene MapSceneWrapper { get; } = new MapScene();
    }

    public class MapScene
    {
        /// <summary>
        /// The terrain of each navigation face; a face not set up is plain.
        /// </summary>
        public Dictionary<int, TerrainType> Faces { get; } = new Dictionary<int, TerrainType>();

        public TerrainType GetFaceTerrainType(int face)
        {
            return Faces.TryGetValue(face, out var terrain) ? terrain : TerrainType.Plain;
        }
    }

    public class MobileParty
    {
        public MobileParty()
        {
            Party = new PartyBase(this);
        }

        public PartyBase Party { get; }
        public TextObject Name { get; set; }
        public Character Leader { get; set; }
        public int CurrentNavigationFace { get; set; }

        /// <summary>
        /// The pure speed that the engine would work out from troops and cargo.
        /// </summary>
        public float Speed { get; set; }
    }

    public class PartyBase
    {
        private readonly MobileParty mobileParty;

        public PartyBase(MobileParty mobileParty)
        {
            this.mobileParty = mobileParty;
        }

        public static PartyBase MainParty { get; set; }
        public Character Leader => mobileParty.Leader;
    }

    public class Character
    {
        public List<Feat> Feats { get; } = new List<Feat>();
    }

    public class Feat
    {
        public Feat(string name, float bonus)
        {
            Name = new TextObject(name);
            Bonus = bonus;
        }

        public TextObject Name { get; }
        public float Bonus { get; }
    }

    public static class DefaultFeats
    {
        public static class Cultural
        {
            public static readonly Feat BattanianForestAgility = new Feat("Forest Agility", 0.15f);
            public static readonly Feat SturgianSnowAgility = new Feat("Snow Agility", 0.05f);
        }
    }

    /// <summary>
    /// The (label, value) lines of a speed tooltip.
    /// </summary>
    public class StatExplainer
    {
        public List<(string Name, float Value)> Lines { get; } = new List<(string Name, float Value)>();
    }

    /// <summary>
    /// Factors add together and apply once to the base number; then the minimum holds.
    /// </summary>
    public struct ExplainedNumber
    {
        private readonly float baseNumber;
        private readonly StatExplainer explainer;
        private float factors;
        private float min;

        public ExplainedNumber(float baseNumber, StatExplainer explainer)
        {
            this.baseNumber = baseNumber;
            this.explainer = explainer;
            factors = 0f;
            min = float.MinValue;
        }

        public float ResultNumber => System.Math.Max(min, baseNumber * (1f + factors));

        public void AddFactor(float value, TextObject description)
        {
            factors += value;
            explainer?.Lines.Add((description.ToString(), value));
        }

        public void LimitMin(float value)
        {
            min = value;
        }
    }
}

namespace Helpers
{
    public static class PerkHelper
    {
        /// <summary>
        /// Adds the feat's bonus as a factor when the leader holds the feat.
        /// </summary>
        public static void AddFeatBonusForPerson(Feat feat, Character leader, ref ExplainedNumber number)
        {
            if (leader != null && leader.Feats.Contains(feat))
            {
                number.AddFactor(feat.Bonus, feat.Name);
            }
        }
    }
}

namespace TaleWorlds.CampaignSystem.SandBox.GameComponents.Map
{
    public class DefaultPartySpeedCalculatingModel : GameModel
    {
        public virtual float CalculatePureSpeed(MobileParty mobileParty, StatExplainer explanation, int additionalTroopOnFootCount = 0, int additionalTroopOnHorseCount = 0)
        {
            return mobileParty.Speed;
        }

        public virtual float CalculateFinalSpeed(MobileParty mobileParty, float baseSpeed, StatExplainer explanation)
        {
            return baseSpeed;
        }
    }
}
