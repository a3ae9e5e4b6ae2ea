using Zenmevel.Universal;

    public enum DisplaySideType
    {
        /// <summary>
        /// None is 0; Normal is 1.
        /// </summary>
        None,
        Normal,
        N,
        S,
        E,
        W,
        NW,
        NE,
        SW,
        SE,

        /// <summary>
        /// Each of these punches a hole through a wall on the side named in its comment.
        /// </summary>
        NWE, //punches a hole through a wall on the W incoming
        SWE, //punches a hole through a wall on the S incoming
        NWS, //punches a hole through a wall on the N incoming
        NES, //punches a hole through a wall on the W incoming
        NS, //punches a hole through a wall on the N and S
        EW, //punches a hole through a wall on the W and E

        /// <summary>
        /// The angled variants follow the hole-punching group in order.
        /// </summary>
        NWAngled,
        NEAngled,
        SWAngled,
        SEAngled
    }
