/*
 * Compression modes None, ForceCompressed and OptionalCompressed, valued 0, 1 and 2.
 */
using Zenmevel.Universal;

    public enum CompressionType
    {
        None = 0,

        ForceCompressed = 1,

        OptionalCompressed = 2
    }
