/*
 * Seven difficulty levels numbered 1 to 7; no member has 0, which is the enum default.
 */
using Zenmevel.Universal;

    public enum CombatDifficultyLevel
    {
        d1_Featherweight = 1,
        d2_Apprentice = 2,
        d3_Adept = 3,
        d4_Skilled = 4,
        d5_Hero = 5,
        d6_MasterHero = 6,
        d7_TheChosenOne = 7
    }
