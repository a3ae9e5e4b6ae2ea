using System;
using Zenmevel.Universal;

    /// <summary>
    /// Bit flags, so values combine with bitwise OR; None must stay 0.
    /// </summary>
    [Flags]
    public enum BlendFlags
    {
        None = 0,
        /// <summary>
        /// When set, the sprite adds to brightness instead of alpha blending.
        /// </summary>
        BlendAdditively = 1 //changes it from default alpha blending to adding onto the brightness if set
    }
