/*
 * Defines one attack an environmental threat can make. It holds a delay from trigger to spawn, a
 * delay from trigger to reload, a list of entries that each name one ability, and non-sim effect
 * profiles to spawn when triggered. Entries carry only an ability type and are built through
 * Create. PreloadAllImages walks the effect profiles and preloads each one's type images.
 */
using Zenmevel.Universal;

public class EnvironmentalThreatAttackProfileEntry {
    public readonly AbilityType AbilityType;

    private EnvironmentalThreatAttackProfileEntry(AbilityType AbilityType) {
        this.AbilityType = AbilityType;
    }

    public static EnvironmentalThreatAttackProfileEntry Create(AbilityType AbilityType) {
        EnvironmentalThreatAttackProfileEntry R = new EnvironmentalThreatAttackProfileEntry(AbilityType);
        return R;
    }
}

public class EnvironmentalThreatAttackProfile {
    /// <summary>
    /// Seconds from the trigger until the attack's entries spawn.
    /// </summary>
    public readonly float NumberOfSecondsBetweenTriggerAndSpawn;
    /// <summary>
    /// Seconds from the trigger until the threat can trigger again.
    /// </summary>
    public readonly float NumberOfSecondsBetweenTriggerAndReloaded;
    /// <summary>
    /// The same entry object may be added many times, and each element counts as one use of its
    /// ability.
    /// </summary>
    public readonly System.Collections.Generic.List<EnvironmentalThreatAttackProfileEntry> Entries = new System.Collections.Generic.List<EnvironmentalThreatAttackProfileEntry>();
    public readonly System.Collections.Generic.List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectProfiles = new System.Collections.Generic.List<NonSimEffectSpawningProfile>();
    public bool SpawnsShotsNearPlayerXCoordinates = false;

    private EnvironmentalThreatAttackProfile(float NumberOfSecondsBetweenTriggerAndSpawn, float NumberOfSecondsBetweenTriggerAndReloaded) {
        this.NumberOfSecondsBetweenTriggerAndSpawn = NumberOfSecondsBetweenTriggerAndSpawn;
        this.NumberOfSecondsBetweenTriggerAndReloaded = NumberOfSecondsBetweenTriggerAndReloaded;
    }

    public static EnvironmentalThreatAttackProfile Create(float NumberOfSecondsBetweenTriggerAndSpawn, float NumberOfSecondsBetweenTriggerAndReloaded ) {
        EnvironmentalThreatAttackProfile R = new EnvironmentalThreatAttackProfile(NumberOfSecondsBetweenTriggerAndSpawn,NumberOfSecondsBetweenTriggerAndReloaded);
        return R;
    }

    /// <summary>
    /// Preloads through each profile's TypeData, so every effect profile in the list must have type
    /// data set.
    /// </summary>
    public void PreloadAllImages() {
        for ( int i = 0; i < this.OnTriggerNonSimEffectProfiles.Count; i++ )
            this.OnTriggerNonSimEffectProfiles[i].TypeData.PreloadAllImages();
    }
}
