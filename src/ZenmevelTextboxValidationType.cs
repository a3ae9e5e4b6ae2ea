/*
 * Textbox validation modes; NONE, at 0, is the default.
 */
using Zenmevel.Universal;

    public enum ZenmevelTextboxValidationType
    {
        NONE = 0,

        INTEGER = 1,
        SERIALIZATION_SAFE_TEXT = 2
    }
