/*
 * Builds, for each dialogue type, a table of dialogue entries per listener condition, and picks a
 * random line from that table for an entity. Initialize builds one instance per type into the
 * static Lookup, once. The constructor registers entries through AddEntry and
 * AddEntryForAllConditions, then reports any condition slot left empty. PickRandomDialogueStrings
 * weights the entries of one condition by topic and world state in a shared draw bag. It loads the
 * chosen entry's lines on demand and stores one random line with its topic on the entity under
 * that condition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DialogueTypeData
{
    public DialogueType Type;
    /// <summary>
    /// One slot per condition value below Length, indexed by its int value. Slots start null and
    /// are created by AddEntry, so a condition that never receives an entry stays null.
    /// </summary>
    public readonly List<DialogueEntry>[] EntriesByCondition = new List<DialogueEntry>[(int)DialogueCondition.Length];

    public DialogueTypeData( DialogueType Type )
    {
        this.Type = Type;

        // The three switches run in order and each AddEntry replaces any entry with the same topic
        // for its condition, so later calls override earlier ones for the same condition and topic.
        switch ( this.Type )
        {
            // Only these human NPC types and Draconites get villain topics; every other type gets
            // none from this switch.
            case DialogueType.IceAgeNPC:
            case DialogueType.MedievalNPC:
            case DialogueType.ContemporaryNPC:
            case DialogueType.BronzeAgeNPC:
            case DialogueType.TimeOfMagicNPC:
            case DialogueType.PreIndustrialNPC:
            case DialogueType.IndustrialRevolutionNPC:
            {
                //evil overlord
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilOverlordMale, "AboutEvilOverlordMale" );
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilOverlordFemale, "AboutEvilOverlordFemale" );
                
                //lieutenant
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilLieutenantMale, "AboutEvilLieutenantMale" );
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilLieutenantFemale, "AboutEvilLieutenantFemale" );
            }
            break;
            case DialogueType.Draconites:
            {
                //These guys don't believe the bad stuff
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilOverlordMale, "DraconiteToAnyone" );
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilOverlordFemale, "DraconiteToAnyone" );

                this.AddEntryForAllConditions( DialogueTopic.AboutEvilLieutenantMale, "DraconiteToAnyone" );
                this.AddEntryForAllConditions( DialogueTopic.AboutEvilLieutenantFemale, "DraconiteToAnyone" );
            }
            break;
        }

        // This runs after the villain switch and adds its topics beside the villain topics added
        // above for every condition.
        switch ( this.Type )
        {
            // NeutralSkelebots joins this group, so it gets the glyph-bearer and prisoner topics
            // even though it has no villain topics.
            case DialogueType.NeutralSkelebots:
            case DialogueType.IceAgeNPC:
            case DialogueType.MedievalNPC:
            case DialogueType.ContemporaryNPC:
            case DialogueType.BronzeAgeNPC:
            case DialogueType.TimeOfMagicNPC:
            case DialogueType.PreIndustrialNPC:
            case DialogueType.IndustrialRevolutionNPC:
            {
                //upgrades
                this.AddEntryForAllConditions( DialogueTopic.WasOnceAGlyphBearer, "WasOnceAGlyphBearer" );

                //prison
                this.AddEntryForAllConditions( DialogueTopic.ImprisonedNPC, "ImprisonedNPC" );

                // This sets the general entry in the ForDraconite slot, so a Draconite listener
                // gets these general lines for these types.
                this.AddEntry( DialogueCondition.ForDraconite, DialogueTopic.GeneralForTimePeriod, "NonDraconiteToDraconite" );
            }
            break;
            case DialogueType.Draconites:
            {
                //upgrades
                this.AddEntryForAllConditions( DialogueTopic.WasOnceAGlyphBearer, "DraconiteToAnyone" );

                //prison
                this.AddEntryForAllConditions( DialogueTopic.ImprisonedNPC, "DraconiteToAnyone" );

                this.AddEntry( DialogueCondition.ForDraconite, DialogueTopic.GeneralForTimePeriod, "DraconiteToAnyone" );
            }
            break;
        }

        // Runs last, so for each condition it names, the general entry set here is the one left in
        // that slot.
        switch ( this.Type )
        {
            // Returning here skips the empty-slot check below, so these two types keep every slot
            // null without a report.
            case DialogueType.None:
            case DialogueType.Length:
                //nothing
            return;
            
            case DialogueType.NeutralSkelebots:
            {
                // Only ForNeutralSkelebot and ForAll are set here, so ForDraconite keeps the
                // NonDraconiteToDraconite general entry from the second switch.
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "NeutralSkelebotToNeutralSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "NeutralSkelebotToHuman" );
            }
            break;
            #region NPCS

            case DialogueType.IceAgeNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "FamilairWithTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "IceAgeHuman" );
            }
            break;

            case DialogueType.MedievalNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "PreTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "MedievalHuman" );
            }
            break;

            case DialogueType.ContemporaryNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "FamilairWithTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "ContemporaryHuman" );
            }
            break;

            case DialogueType.IndustrialRevolutionNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "FamilairWithTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "IndustrialRevolutionHuman" );
            }
            break;

            case DialogueType.BronzeAgeNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "PreTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "BronzeAgeHuman" );
            }
            break;

            case DialogueType.TimeOfMagicNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "PreTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "TimeOfMagicHuman" );
            }
            break;

            case DialogueType.PreIndustrialNPC:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "PreTechnologyHumanResponseToSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "PreIndustrialHuman" );
            }
            break;
            #endregion

            // Earlier switches add nothing for this type, so each of these three conditions holds
            // only its general entry, and any other condition slot stays null and is reported
            // below.
            case DialogueType.GuardianStone:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToNeutralSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToHuman" );
                this.AddEntry( DialogueCondition.ForDraconite, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToDraconite" );
            }
            break;

            case DialogueType.NeutralIlariStone:
            {
                // The all-conditions call fills every slot first; the next AddEntry then removes
                // the ForDraconite general entry and replaces it with GuardianStoneToDraconite.
                this.AddEntryForAllConditions( DialogueTopic.GeneralForTimePeriod, "NeutralIlariStoneToAll" );
                this.AddEntry( DialogueCondition.ForDraconite, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToDraconite" );
            }
            break;

            case DialogueType.AdviserGuardianStone:
            {
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToNeutralSkelebot" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToHuman" );
                this.AddEntry( DialogueCondition.ForDraconite, DialogueTopic.GeneralForTimePeriod, "GuardianStoneToDraconite" );
            }
            break;
            
            case DialogueType.Draconites:
            {
                // Together with the second switch, all three named conditions end with
                // DraconiteToAnyone as their general entry.
                this.AddEntry( DialogueCondition.ForNeutralSkelebot, DialogueTopic.GeneralForTimePeriod, "DraconiteToAnyone" );
                this.AddEntry( DialogueCondition.ForAll, DialogueTopic.GeneralForTimePeriod, "DraconiteToAnyone" );
            }
            break;

            // A type with no case here is reported, but it keeps whatever entries the earlier
            // switches added.
            default:
                ZenmevelDebugging.TellTheDeveloper( "DialogueTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
            break;
        }

        // PickRandomDialogueStrings reads the list for its condition without a null check, so
        // every slot needs a list.
        for ( int i = 0; i < (int)DialogueCondition.Length; i++ )
        {
            if ( this.EntriesByCondition[i] == null )
                ZenmevelDebugging.TellTheDeveloper( "DialogueTypeData.ctor: no entries defined for condition " + (DialogueCondition)i + " for enum value '" + this.Type.ToString() + "'!" );
        }
    }

    private void AddEntryForAllConditions( DialogueTopic Topic, string SubdirectoryToFindLines )
    {
        // Starts at ForAll and stops before Length, so every condition value in that range gets
        // its own entry object for the topic.
        for( DialogueCondition condition = DialogueCondition.ForAll; condition < DialogueCondition.Length; condition++ )
            this.AddEntry( condition, Topic, SubdirectoryToFindLines );
    }

    /// <summary>
    /// Removes any entry with the same topic before adding, so each condition holds at most one
    /// entry per topic and a second call for that topic replaces the first.
    /// </summary>
    private void AddEntry( DialogueCondition Condition, DialogueTopic Topic, string SubdirectoryToFindLines )
    {
        if ( this.EntriesByCondition[ (int)Condition ] == null )
            this.EntriesByCondition[ (int)Condition ] = new List<DialogueEntry>();

        List<DialogueEntry> working = this.EntriesByCondition[ (int)Condition ];
        working.RemoveAll( existing => existing.Topic == Topic );

        DialogueEntry entry = new DialogueEntry();
        entry.Topic = Topic;
        entry.SubdirectoryToFindLines = SubdirectoryToFindLines;
        working.Add( entry );
    }

    /// <summary>
    /// Shared by every instance and every call; it is cleared at the start of each pick, so it
    /// holds only the current call's candidates.
    /// </summary>
    private static ZenmevelRandomDrawBag<DialogueEntry> workingEntriesGrabBag = ZenmevelRandomDrawBag<DialogueEntry>.Create();
    public void PickRandomDialogueStrings( GameEntity ForEntity, DialogueCondition Condition )
    {
        // Each early return leaves the entity's stored dialogue unchanged.
        if ( ForEntity == null )
            return;
        
        Continent continent = ForEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return;

        if ( ForEntity.CharacterInstanceSubData == null )
            return;
        if ( ForEntity.CharacterInstanceSubData.CurrentDialogue == null )
            ForEntity.CharacterInstanceSubData.CurrentDialogue = ZenmevelSparseLookup<DialogueCondition, DialogueString>.Create();

        List<DialogueEntry> working = this.EntriesByCondition[ (int)Condition ];

        // The general entry always weighs 300, while topic entries scale with tier. At tier 2, an
        // overlord or glyph-bearer entry weighs 200 and a lieutenant entry 40; with only the
        // general and overlord entries present, the overlord is drawn 200 out of 500 times.
        int highestTier = continent.GetCurrentContinentTier();
        workingEntriesGrabBag.Clear();
        bool hasAnEvilOverlord = false;
        // The out flag chooses between each pair of topics: false admits the Male entry and true
        // the Female one, and both also need a non-empty name.
        string evilOverlordName = continent.GetNameOfEvilOverlordOrNull( out hasAnEvilOverlord );
        bool hasAnEvilLieutenant = false;
        string firstEvilLieutenantName = continent.GetNameOfFirstEvilLieutenantOrNull( out hasAnEvilLieutenant );
        bool forceSelectionToThisEntry = false;

        DialogueEntry entry;
        for ( int index = 0; index < working.Count; index++ )
        {
            entry = working[ index ];
            switch ( entry.Topic )
            {
                case DialogueTopic.GeneralForTimePeriod:
                    workingEntriesGrabBag.AddItem( entry, 300 );
                break;
                case DialogueTopic.AboutEvilOverlordMale:
                    if ( evilOverlordName != null && evilOverlordName.Length > 0 && !hasAnEvilOverlord )
                        workingEntriesGrabBag.AddItem( entry, 100 * highestTier );
                break;
                case DialogueTopic.AboutEvilOverlordFemale:
                    if ( evilOverlordName != null && evilOverlordName.Length > 0 && hasAnEvilOverlord )
                        workingEntriesGrabBag.AddItem( entry, 100 * highestTier );
                break;
                case DialogueTopic.AboutEvilLieutenantMale:
                    if ( firstEvilLieutenantName != null && firstEvilLieutenantName.Length > 0 && !hasAnEvilLieutenant )
                        workingEntriesGrabBag.AddItem( entry, 20 * highestTier );
                break;
                case DialogueTopic.AboutEvilLieutenantFemale:
                    if ( firstEvilLieutenantName != null && firstEvilLieutenantName.Length > 0 && hasAnEvilLieutenant )
                        workingEntriesGrabBag.AddItem( entry, 20 * highestTier );
                break;
                case DialogueTopic.WasOnceAGlyphBearer:
                    // Added only while the entity has fewer than 10 remaining upgrades.
                    if ( ForEntity.CharacterInstanceSubData != null && ForEntity.CharacterInstanceSubData.GetRemainingUpgrades() < 10 )
                        workingEntriesGrabBag.AddItem( entry, 100 * highestTier );
                break;
                case DialogueTopic.ImprisonedNPC:
                    // In a rescue-mission node, the bag is emptied of entries added so far and
                    // holds only this entry, and the loop stops, so the prisoner line is certain
                    // to be chosen.
                    if ( ForEntity.CurrentChunk != null && ForEntity.CurrentChunk.Metadata.DungeonNode.GetIsNPCRescueMissionNode() )
                    {
                        workingEntriesGrabBag.Clear();
                        forceSelectionToThisEntry = true;
                        workingEntriesGrabBag.AddItem( entry, 100 * highestTier );
                    }
                break;
                default:
                    ZenmevelDebugging.TellTheDeveloper( "PickRandomDialogueStrings: no switch case defined for topic " + entry.Topic.ToString() + "'!" );
                break;
            }

            if ( forceSelectionToThisEntry )
                break;
        }

        // Draws one entry by weight from the permanent random source.
        entry = workingEntriesGrabBag.PickRandomItemAndReplace( Configuration.PermanentRandom );
        // Always loads the "en" folder rather than the trans folder; after the first successful
        // load, the entry's non-empty list makes later calls return at once.
        entry.ReadDialogueFilesInSubdirectory( entry.SubdirectoryToFindLines, "en", false );

        string dialogueString;
        if ( entry.PossibleDialogueStrings.Count > 0 )
            dialogueString = entry.PossibleDialogueStrings[ Configuration.PermanentRandom.Next( 0, entry.PossibleDialogueStrings.Count ) ];
        else
            dialogueString = string.Empty;

        ForEntity.CharacterInstanceSubData.CurrentDialogue.SetItemForKey( Condition, DialogueString.Create( entry.Topic, dialogueString ) );
    }

    /// <summary>
    /// Indexed by the int value of DialogueType; Initialize fills every value from None up to but
    /// excluding Length.
    /// </summary>
    public static DialogueTypeData[] Lookup = new DialogueTypeData[ (int)DialogueType.Length ];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        // HasInitialized is set before the loop, so a repeated call returns at once, even if an
        // earlier construction threw partway.
        if ( HasInitialized )
            return;
        HasInitialized = true;
        
        for( DialogueType type = DialogueType.None; type < DialogueType.Length; type++ )
        {
            DialogueTypeData data = new DialogueTypeData( type );
            Lookup[ (int)type ] = data;
        }
    }
}
