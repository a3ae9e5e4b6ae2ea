/*
 * Continent events grouped by value: deaths 1 to 4, mission completions 5 to 7 and tier gains 8 to
 * 11.
 */
using Zenmevel.Universal;

    public enum ContinentEventType
    {
        None = 0,
        LieutenantKilled = 1,
        OverlordKilled = 2,
        NPCKilled = 3,
        PlayerCharacterKilled = 4,

        GuardianPowerMissionComplete = 5,
        SecretMissionComplete = 6,
        WorldMapMissionComplete = 7,

        ContinentReachesTier2 = 8,
        ContinentReachesTier3 = 9,
        ContinentReachesTier4 = 10,
        ContinentReachesTier5 = 11,

        /// <summary>
        /// Length is implicit and follows 11, so it equals 12.
        /// </summary>
        Length
    }
