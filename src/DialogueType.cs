/*
 * Dialogue speaker kinds by group or era. None is 0, and the implicit Length equals 13, one past
 * Draconites.
 */
using Zenmevel.Universal;

    public enum DialogueType
    {
        None,

        NeutralSkelebots,
        IceAgeNPC,
        MedievalNPC,
        ContemporaryNPC,
        BronzeAgeNPC,
        GuardianStone,
        TimeOfMagicNPC,
        PreIndustrialNPC,
        IndustrialRevolutionNPC,
        NeutralIlariStone,
        AdviserGuardianStone,
        Draconites,

        Length
    }
