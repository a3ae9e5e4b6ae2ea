/*
 * Holds the live state of one environmental threat within a chunk: the threat, the attack profile
 * it has triggered, and two countdowns. Create sets only the threat, so the profile starts null
 * and both timers start at zero. PreloadAllImages forwards to the threat and, once a profile is
 * set, to that profile.
 */
using Zenmevel.Universal;

public class ChunkEnvironmentalThreatData {
    public readonly MacrogameEnvironmentalThreat Threat;
    public EnvironmentalThreatAttackProfile TriggeredProfile;
    public float RemainingReloadSeconds;
    public float RemainingSecondsUntilProfileSpawns;
        
    private ChunkEnvironmentalThreatData( MacrogameEnvironmentalThreat Threat ) {
        this.Threat = Threat;
    }

    public static ChunkEnvironmentalThreatData Create( MacrogameEnvironmentalThreat Threat ) {
        ChunkEnvironmentalThreatData Data = new ChunkEnvironmentalThreatData( Threat );
        return Data;
    }

    public void PreloadAllImages() {
        if ( this.Threat != null )
            this.Threat.PreloadAllImages();
        if ( this.TriggeredProfile != null )
            this.TriggeredProfile.PreloadAllImages();
    }
}
