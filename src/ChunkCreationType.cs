/*
 * Normal, at 0, is the default; the other creation mode is MainMenuBackground.
 */
using Zenmevel.Universal;

    public enum ChunkCreationType
    {
        Normal,
        MainMenuBackground
    }
