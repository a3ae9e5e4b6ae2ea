using Zenmevel.Universal;

    public enum DialogueCondition
    {
        /// <summary>
        /// ForAll is 0 and applies to every speaker.
        /// </summary>
        ForAll,

        /// <summary>
        /// Covers land, sky and water skelebots.
        /// </summary>
        ForNeutralSkelebot, //land, sky, and water
        ForDraconite,

        /// <summary>
        /// Count of the conditions.
        /// </summary>
        Length
    }
