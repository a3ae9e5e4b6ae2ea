using Zenmevel.Universal;

    public enum ZenmevelCharacterBufferIntSpecialFormat
    {
        None = 0,
        /// <summary>
        /// Hours are not capped at 24 and no day field is shown, so 90000 seconds reads 25:00:00.
        /// </summary>
        Timespan_HH_MM_SS = 1, //HHHH:MM:SS - using hours + minutes and removing DD as there is no need to have it due to how this is used
        /// <summary>
        /// Thousands commas, so 1234567 reads 1,234,567.
        /// </summary>
        ThousandsCommas = 2
    }
