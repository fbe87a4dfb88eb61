/*
 * Holds per-creature flight tuning values in a static table keyed by prefab name, filled by
 * RegisterAll and read through GetConfig and HasConfig. FlightConfig is a plain bag of float
 * properties. RegisterAll builds one new instance per name with an object initializer and passes
 * each to Register, which stores it in the shared dictionary. The table starts empty, so any
 * lookup made before RegisterAll has run returns null or false. Keys use the dictionary's default
 * string comparer, which is exact and case-sensitive, so "Dragon" is found but "dragon" is not.
 */
using System.Collections.Generic;

namespace MagicalMounts.Registration
{
    /// <summary>
    /// A mutable set of float tuning values for one creature. Any property that an initializer
    /// leaves out keeps the float default of 0, so readers see 0 rather than a missing value.
    /// </summary>
    public class FlightConfig
    {
        /// <summary>
        /// In every registered entry, GroundClearance is at most half of MinAltitude; for example,
        /// Dragon uses 10 and 5, and Deathsquito uses 2 and 1.
        /// </summary>
        public float MinAltitude { get; set; }
        public float GroundClearance { get; set; }
        /// <summary>
        /// AltitudeDrift is 0 and AltitudeLift is 0.05 in every registered entry, so these two
        /// values do not vary between creatures.
        /// </summary>
        public float AltitudeDrift { get; set; }
        public float AltitudeLift { get; set; }
        /// <summary>
        /// AscendSpeed equals DescendSpeed in every entry. The value is 15 for the "mm_" mounts and
        /// ranges from 8 to 12 for the other creatures.
        /// </summary>
        public float AscendSpeed { get; set; }
        public float DescendSpeed { get; set; }
        public float SprintMultiplier { get; set; }
        /// <summary>
        /// SkyPiercerMultiplier and PowerDiveMultiplier are both 0.1 in every entry.
        /// </summary>
        public float SkyPiercerMultiplier { get; set; }
        public float PowerDiveMultiplier { get; set; }
        /// <summary>
        /// The six properties from MaxSpeed through AirDrag are set only for raven and dragon
        /// mounts, to 30, 8, 3, 15, 8 and 0.6. Pegasus and vanilla entries leave all six at 0.
        /// </summary>
        public float MaxSpeed { get; set; }
        public float MinSpeed { get; set; }
        public float TurnSpeed { get; set; }
        public float Acceleration { get; set; }
        public float Deceleration { get; set; }
        public float AirDrag { get; set; }
        /// <summary>
        /// BankSpeed always equals PitchSpeed. BankAngleMax equals PitchAngleMax for the vanilla
        /// creatures, but the "mm_" mounts use 45 and 35.
        /// </summary>
        public float BankAngleMax { get; set; }
        public float BankSpeed { get; set; }
        public float PitchAngleMax { get; set; }
        public float PitchSpeed { get; set; }
        /// <summary>
        /// YawSpeed is 90 for every "mm_" mount. For vanilla creatures it ranges from 1.5 to 3.5
        /// and matches their BankSpeed and PitchSpeed, so the two groups differ in scale by more
        /// than an order of magnitude.
        /// </summary>
        public float YawSpeed { get; set; }
        /// <summary>
        /// SkyPiercerPitch is negative and PowerDivePitch positive in every entry. Vanilla
        /// creatures use equal magnitudes, such as -40 and 40 for Gjall, while the "mm_" mounts use
        /// -55 and 50.
        /// </summary>
        public float SkyPiercerPitch { get; set; }
        public float PowerDivePitch { get; set; }
        /// <summary>
        /// TiltReturnSmoothTime ranges from 0.2 for Deathsquito to 0.5 for Gjall.
        /// </summary>
        public float TiltReturnSmoothTime { get; set; }
    }

    /// <summary>
    /// A registry of FlightConfig instances shared through static state. Nothing is ever removed
    /// once stored.
    /// </summary>
    public static class Flight
    {
        /// <summary>
        /// Maps each prefab name to its config. Because Register overwrites, a name holds the last
        /// config given for it.
        /// </summary>
        private static readonly Dictionary<string, FlightConfig> s_configs = new Dictionary<string, FlightConfig>();

        /// <summary>
        /// Returns the stored instance itself rather than a copy, because FlightConfig is a class.
        /// A caller that changes its properties therefore changes what every later lookup of that
        /// name sees.
        /// </summary>
        public static FlightConfig GetConfig(string prefabName)
        {
            // For example, "mm_raven_gray_mount" yields the entry with MaxSpeed 30, while
            // "mm_horse_white_mount", which RegisterAll never stores, yields null. A null
            // prefabName makes the dictionary throw ArgumentNullException instead of returning
            // null.
            return s_configs.TryGetValue(prefabName, out FlightConfig config) ? config : null;
        }

        /// <summary>
        /// Performs the same key test as GetConfig without fetching the value. It is true exactly
        /// when GetConfig returns non-null, since RegisterAll never stores a null config.
        /// </summary>
        public static bool HasConfig(string prefabName)
        {
            return s_configs.ContainsKey(prefabName);
        }

        /// <summary>
        /// Stores 23 entries: 4 pegasus, 6 raven and 5 dragon mounts, plus 8 vanilla creature
        /// names. Each call creates fresh instances. Because Register overwrites, calling it again
        /// replaces every entry instead of throwing.
        /// </summary>
        public static void RegisterAll()
        {
            // === Pegasus ===
            Register("mm_pegasus_white_wild", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            // The wild and mount pegasus variants receive identical values, so the flight
            // behaviour cannot tell them apart.
            Register("mm_pegasus_black_wild", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_pegasus_white_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_pegasus_black_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });

            // === Raven ===
            Register("mm_raven_white_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            // All six raven colours share one set of values written out on each line, so changing
            // a raven stat means editing every raven entry.
            Register("mm_raven_black_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_raven_gray_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_raven_blackwhite_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_raven_blackyellow_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_raven_cosmic_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });

            // === Dragons ===
            Register("mm_dragon_red_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            // The dragon mount entries match the raven entries field for field. These "mm_dragon_"
            // keys are separate from the vanilla "Dragon" key below.
            Register("mm_dragon_black_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_dragon_green_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_dragon_brown_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("mm_dragon_cosmic_mount", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 15f, DescendSpeed = 15f, SprintMultiplier = 2f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, MaxSpeed = 30f, MinSpeed = 8f, TurnSpeed = 3f, Acceleration = 15f, Deceleration = 8f, AirDrag = 0.6f, BankAngleMax = 45f, BankSpeed = 3f, PitchAngleMax = 35f, PitchSpeed = 3f, YawSpeed = 90f, SkyPiercerPitch = -55f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });

            // === Vanilla Creatures ===
            Register("Dragon", new FlightConfig { MinAltitude = 10f, GroundClearance = 5f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 12f, DescendSpeed = 12f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 30f, BankSpeed = 2f, PitchAngleMax = 30f, PitchSpeed = 2f, YawSpeed = 2f, SkyPiercerPitch = -45f, PowerDivePitch = 45f, TiltReturnSmoothTime = 0.4f });
            // The vanilla keys have no "mm_" prefix and use a SprintMultiplier of 1.3 to 1.5
            // instead of the mounts' 2. Dragon has the highest MinAltitude of all entries, at 10.
            Register("Hatchling", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 10f, DescendSpeed = 10f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 35f, BankSpeed = 2.5f, PitchAngleMax = 35f, PitchSpeed = 2.5f, YawSpeed = 2.5f, SkyPiercerPitch = -50f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("Bat", new FlightConfig { MinAltitude = 3f, GroundClearance = 1.5f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 8f, DescendSpeed = 8f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 40f, BankSpeed = 3f, PitchAngleMax = 40f, PitchSpeed = 3f, YawSpeed = 3f, SkyPiercerPitch = -55f, PowerDivePitch = 55f, TiltReturnSmoothTime = 0.25f });
            // Deathsquito is the most agile entry: it has the lowest MinAltitude (2), turn rates
            // of 3.5, pitches of ±60 and the shortest smooth time (0.2).
            Register("Deathsquito", new FlightConfig { MinAltitude = 2f, GroundClearance = 1f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 12f, DescendSpeed = 12f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 45f, BankSpeed = 3.5f, PitchAngleMax = 45f, PitchSpeed = 3.5f, YawSpeed = 3.5f, SkyPiercerPitch = -60f, PowerDivePitch = 60f, TiltReturnSmoothTime = 0.2f });
            Register("Seeker", new FlightConfig { MinAltitude = 3f, GroundClearance = 1.5f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 10f, DescendSpeed = 10f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 35f, BankSpeed = 2.5f, PitchAngleMax = 35f, PitchSpeed = 2.5f, YawSpeed = 2.5f, SkyPiercerPitch = -50f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            // Gjall is the opposite extreme: it has the slowest rates (1.5), the shallowest
            // pitches (±40), the longest smooth time (0.5) and the lowest SprintMultiplier (1.3).
            Register("Gjall", new FlightConfig { MinAltitude = 8f, GroundClearance = 4f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 8f, DescendSpeed = 8f, SprintMultiplier = 1.3f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 25f, BankSpeed = 1.5f, PitchAngleMax = 25f, PitchSpeed = 1.5f, YawSpeed = 1.5f, SkyPiercerPitch = -40f, PowerDivePitch = 40f, TiltReturnSmoothTime = 0.5f });
            Register("FallenValkyrie", new FlightConfig { MinAltitude = 5f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 10f, DescendSpeed = 10f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 35f, BankSpeed = 2.5f, PitchAngleMax = 35f, PitchSpeed = 2.5f, YawSpeed = 2.5f, SkyPiercerPitch = -50f, PowerDivePitch = 50f, TiltReturnSmoothTime = 0.3f });
            Register("Volture", new FlightConfig { MinAltitude = 4f, GroundClearance = 2f, AltitudeDrift = 0f, AltitudeLift = 0.05f, AscendSpeed = 9f, DescendSpeed = 9f, SprintMultiplier = 1.5f, SkyPiercerMultiplier = 0.1f, PowerDiveMultiplier = 0.1f, BankAngleMax = 38f, BankSpeed = 2.8f, PitchAngleMax = 38f, PitchSpeed = 2.8f, YawSpeed = 2.8f, SkyPiercerPitch = -52f, PowerDivePitch = 52f, TiltReturnSmoothTime = 0.28f });
        }

        /// <summary>
        /// Private, so RegisterAll is the only place that adds entries and therefore fixes the
        /// table's contents.
        /// </summary>
        private static void Register(string prefabName, FlightConfig config)
        {
            // Uses indexer assignment rather than Add, so a duplicate name silently replaces the
            // earlier config instead of throwing ArgumentException.
            s_configs[prefabName] = config;
        }
    }
}
