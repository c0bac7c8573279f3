using System.Xml.Serialization;

namespace GameEngine
{
    /// <summary>
    /// Field to handle game objects that will need to persist between save games
    /// </summary>
    public class GameData
    {
        // Defeated enemies
        public bool KilledMadDonna;
        /// <summary>
        /// Persisted state stays in public fields because XmlSerializer, which the using directive
        /// brings in, writes only public members; a private field would drop out of a save.
        /// </summary>
        public bool KilledT72;
        public bool KilledBerlinWall;
        public bool KilledPunkRawk;
        public bool KilledMedved;

        // Purchased mods
        public bool DoubleJumpEnabled;
        public bool DashSlideEnabled;
        public bool DashBackEnabled;
        public bool DashAirEnabled;
        public bool JetPackEnabled;
        public bool ArcShotEnabled;
        public bool ArcAimEnabled;

        // Health management
        public int MaxHitPoints;
        public int EnergyCellCount;

        // Armor upgrade
        public bool ArmorUpgradeEnabled;

        public int DamagePoints;
    }
}
