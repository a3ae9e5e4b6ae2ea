using Zenmevel.Universal;

    public enum ContinentEventClass
    {
        /// <summary>
        /// GeneralNotice is 0, the default class.
        /// </summary>
        GeneralNotice, //happens when a continent gains a level
        KilledEntity, //killed a lieutenant/overlord/character
        MissionCompletion //a region was completed
    }
