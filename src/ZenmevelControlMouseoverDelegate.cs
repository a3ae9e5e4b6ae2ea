/*
 * Parameterless callback type with no result, for a control mouseover.
 */
using Zenmevel.Universal;

    public delegate void ZenmevelControlMouseoverDelegate();
