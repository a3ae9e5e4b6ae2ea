/*
 * Builds the static definition of each environmental threat type once, through Initialize, into
 * Lookup indexed by the type's int value. The constructor switches on the type to set visuals,
 * world-map range, eligible super regions, spawn chance, timing, shot settings and weighted attack
 * profiles. Any type not marked nameless then loads its Name and Description from the current
 * language, using keys built from the type name. A type without a case throws, so each new enum
 * value needs its own case.
 */
using System;
using Zenmevel.Universal;
using UnityEngine;

public class MacrogameEnvironmentalThreatTypeData {
    public MacrogameEnvironmentalThreatType Type;
    public string Name;
    public string Description;

    public OtherAnimator Animator;

    public IGameImage WorldMapIcon;
    public bool ShouldBeDrawnInChunkBackdrop;
    public bool HasBobbingMotion;

    public int RangeInWorldMapDistance;
    public SuperRegionType[] AllowedSuperRegionTypes;
    public int PercentChancePerEligibleSuperRegion;

    /// <summary>
    /// Holds the attack profiles with the weight each was added with.
    /// </summary>
    public readonly ZenmevelRandomDrawBag<EnvironmentalThreatAttackProfile> AttackProfiles = ZenmevelRandomDrawBag<EnvironmentalThreatAttackProfile>.Create();

    public int InitialReloadSeconds;

    /// <summary>
    /// Stays zero unless a type sets it; the meteor storm sets 100.
    /// </summary>
    public int OnlyTriggersIfInMissionWithEnvironmentalShotsCounterBelow = 0;
    public float BaseShotMagnitude = 0f;
    public int ChanceOutOf100OfSpawningMonsterAtShotSpawnPoint = 0;    

    public MacrogameEnvironmentalThreatTypeData( MacrogameEnvironmentalThreatType Type ) {
        this.Type = Type;

        bool HasName = true;
        switch( this.Type ) {
        // These two values get no data at all; all fields keep their defaults and no name is
        // loaded.
        case MacrogameEnvironmentalThreatType.None: case MacrogameEnvironmentalThreatType.Length:
            HasName = false;
            break;
        case MacrogameEnvironmentalThreatType.IcePiratePatrolShip:
            // Both the folder and the file name come from the type's name.
            this.Animator = OtherAnimator.Create( Game.Instance.LoadImage( "Monsters/"+this.Type+"/"+this.Type, 0, CompressionType.OptionalCompressed, TextureWrapMode.Clamp ) );
            this.WorldMapIcon = Game.Instance.LoadImage( "MacrogameLocationIcons/" + this.Type, 64, CompressionType.None, TextureWrapMode.Clamp );
            this.ShouldBeDrawnInChunkBackdrop = true;
            this.HasBobbingMotion = true;

            this.RangeInWorldMapDistance = 3;
            this.AllowedSuperRegionTypes = new SuperRegionType[] { SuperRegionType.IceAgeGeneral, SuperRegionType.IceAgeThawing };
            this.PercentChancePerEligibleSuperRegion = 25;            
            this.InitialReloadSeconds = 5;
            this.BaseShotMagnitude = 2.75f;

            // Spawns 5 seconds after the trigger and can fire again 20 seconds after it.
            EnvironmentalThreatAttackProfile Profile = EnvironmentalThreatAttackProfile.Create( 5f, 20f );
            Profile.SpawnsShotsNearPlayerXCoordinates = true;
            EnvironmentalThreatAttackProfileEntry Entry = EnvironmentalThreatAttackProfileEntry.Create( AbilityType.SpawnIcePirateShot );

            NonSimEffectSpawningProfile SpawnProfile = NonSimEffectSpawningProfile.Create( NonSimEffectType.IceShardTiny, 0 );
            SpawnProfile.AllowMirrorOnXAxis = false;
            SpawnProfile.AllowMirrorOnYAxis = false;
            SpawnProfile.LoopAnimation = true;
            SpawnProfile.MinimumXOffset = 0;
            SpawnProfile.MaximumXOffset = 400;
            SpawnProfile.MinimumYOffset = 10;
            SpawnProfile.MaximumYOffset = 90;
            SpawnProfile.MinAngle = 90;
            SpawnProfile.MaxAngle = 90;
            SpawnProfile.MinimumRotation = 0f;
            SpawnProfile.MaximumRotation = 0f;
            SpawnProfile.MinimumSpeed = 0f;
            SpawnProfile.MaximumSpeed = 0f;
            SpawnProfile.GravityRate = -200f;
            SpawnProfile.NonSimEffectLevel = NonSimEffectLevel.BetweenParallax1And2;
            SpawnProfile.ShouldStayRelativeToEntity = false;
            SpawnProfile.DrawFrom = DrawFrom.UpperLeftScreen;

            // Adds the same entry and spawn profile objects 20 times, so this profile yields 20
            // uses of one ability, and a change to either shared object affects every slot.
            for( int i = 0; i < 20; i++ ) {
                Profile.Entries.Add( Entry );
                Profile.OnTriggerNonSimEffectProfiles.Add( SpawnProfile );
            }
            this.AttackProfiles.AddItem( Profile, 1 );

            Profile = EnvironmentalThreatAttackProfile.Create( 5f, 10f );
            Profile.SpawnsShotsNearPlayerXCoordinates = true;
            for( int i = 0; i < 10; i++ ) {
                Profile.Entries.Add( Entry );
                Profile.OnTriggerNonSimEffectProfiles.Add( SpawnProfile );
            }
            // Across the three profiles the weights are 1, 4 and 5 (total 10), so the largest
            // volley, 20, carries the smallest weight and the smallest volley, 6, the largest.
            this.AttackProfiles.AddItem( Profile, 4 );
            Profile = EnvironmentalThreatAttackProfile.Create( 5f, 6f );
            Profile.SpawnsShotsNearPlayerXCoordinates = true;
            for( int i = 0; i < 6; i++ ) {
                Profile.Entries.Add( Entry );
                Profile.OnTriggerNonSimEffectProfiles.Add( SpawnProfile );
            }
            this.AttackProfiles.AddItem( Profile, 5 );
            break;
        case MacrogameEnvironmentalThreatType.MeteorStorm:
            // This type is nameless and has no animator or icon, so nothing is drawn for it on the
            // map or in the backdrop.
            HasName = false;
            this.Animator = null;
            this.WorldMapIcon = null;
            this.ShouldBeDrawnInChunkBackdrop = false;
            this.HasBobbingMotion = false;

            this.RangeInWorldMapDistance = 1;
            this.InitialReloadSeconds = 5;

            this.OnlyTriggersIfInMissionWithEnvironmentalShotsCounterBelow = 100;
            this.BaseShotMagnitude = 224;
            this.ChanceOutOf100OfSpawningMonsterAtShotSpawnPoint = 20;

            EnvironmentalThreatAttackProfileEntry Entry2 = EnvironmentalThreatAttackProfileEntry.Create( AbilityType.SpawnMeteorStormShot );
            {
                // The braces scope Profile2 so each block can reuse the name. The two profiles
                // fire 2 and 4 shots with weights 3 and 1.
                EnvironmentalThreatAttackProfile Profile2 = EnvironmentalThreatAttackProfile.Create( 4f, 4f );
                for ( int i = 0; i < 2; i++ )
                    Profile2.Entries.Add( Entry2 );
                this.AttackProfiles.AddItem( Profile2, 3 );
            }
            {
                EnvironmentalThreatAttackProfile Profile2 = EnvironmentalThreatAttackProfile.Create( 8f, 8f );
                for ( int i = 0; i < 4; i++ )
                    Profile2.Entries.Add( Entry2 );
                this.AttackProfiles.AddItem( Profile2, 1 );
            }
            break;
        default:
            throw new Exception("MacrogameEnvironmentalThreatTypeData.ctor: no switch case defined for MacrogameEnvironmentalThreatType '" + this.Type + "'!");
        }
        
        if (HasName) {
            this.Name = Language.Current.GetValue("MacrogameEnvironmentalThreatType_Name_" + this.Type);
            this.Description = Language.Current.GetValue("MacrogameEnvironmentalThreatType_Description_" + this.Type);
        }
    }

    /// <summary>
    /// Sized by Length, so valid indices run from None (0) up to the last real type.
    /// </summary>
    public static MacrogameEnvironmentalThreatTypeData[] Lookup = new MacrogameEnvironmentalThreatTypeData[(int)MacrogameEnvironmentalThreatType.Length];
    private static bool HasInitialized = false;
    public static void Initialize() {
        // Guards against repeat calls, which would otherwise rebuild every entry and load its
        // images again.
        if (HasInitialized) return;
        HasInitialized = true;
        for ( MacrogameEnvironmentalThreatType Type = 0; Type < MacrogameEnvironmentalThreatType.Length; Type++ ) {
            Lookup[ (int)Type ] = new MacrogameEnvironmentalThreatTypeData( Type );
        }
    }
}
