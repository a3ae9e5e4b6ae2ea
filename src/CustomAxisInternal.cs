using UnityEngine;

    public enum CustomAxisInternal
    {
        /// <summary>
        /// None is 0; each axis below is numbered by position.
        /// </summary>
        None,
        /// <summary>
        /// Each comment gives the angle range and cone width assigned to that axis.
        /// </summary>
        Horizontal, //9-22 deg - 20 deg cone
        Vertical, //70-90 deg - 20 deg cone
        a3rd, //155 - 165 deg - 10 deg cone
        a4th, //337.5 - 347.5 deg - 10 deg cone
        a5th, //260.5 - 285.5 deg - 15 deg cone
        a6th, //95.5-114.5 deg - 15 deg cone
        a7th, //24.5 - 55.5 deg - 15 deg cone
        a8th, //125.5 - 155.5 deg - 15 deg cone
        Scrollwheel,

        /// <summary>
        /// Count of the internal axes; keep it last.
        /// </summary>
        Length

    }
