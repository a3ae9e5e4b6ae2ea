using Zenmevel.Universal;

    public enum DialogueTopic
    {
        /// <summary>
        /// The 0 default, used when none of the other topics apply.
        /// </summary>
        GeneralForTimePeriod, //not one of the below, but just a general time period one (the default for all of them)
        AboutEvilOverlordMale,
        AboutEvilOverlordFemale,
        AboutEvilLieutenantMale,
        AboutEvilLieutenantFemale,
        AboutThreateningTacticalUnit,
        WasOnceAGlyphBearer,
        ImprisonedNPC
    }
