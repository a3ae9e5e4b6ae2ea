/*
 * Holds per-instance character data for a game entity: names, stats rebuilt from a stored seed,
 * elemental modifiers, equipment slots, chosen dialogue and totals from ongoing conditions.
 * ProcedurallyApplyStatAllocations resets stamina, mana and attack, then replays the same seeded
 * rolls, so a saved RandomSeed reproduces the same stats. GetCurrentDialogueString picks a
 * dialogue type once and resolves a string for the local player's character type. It fills in the
 * names of the continent's overlord or lieutenant where needed. When TypeAsUntransformedCharacter
 * is set and differs from the current type, stats and dialogue come from that type's data instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameEntityInstanceCharacterSubData
{
    #region Fields
    public string FirstName = null;
    public string NameCharacterSeparator = null;
    public string LastName = null;
    public string Nickname = null;
    public float MaxStamina = 0;
    /// <summary>
    /// Baseline is 1; each step above 1 uses one of the ten upgrades counted by
    /// GetRemainingUpgrades.
    /// </summary>
    public int MaxHealthMultiplier = 1;
    public int MaxMana = 0;
    public float AttackPercentage = 1;
    public int UpgradedMaxManaPoints = 0;
    public int UpgradedMagicalAttackPoints = 0;
    /// <summary>
    /// Null until AddToExtraElementalModifier first writes, then one slot per MagicElement value.
    /// </summary>
    public int[] ExtraCharacterElementalModifiers = null;
    /// <summary>
    /// Negative means no seed yet; ProcedurallyApplyStatAllocations assigns one on first use and
    /// keeps it.
    /// </summary>
    public int RandomSeed = -1;
    public int PortraitIndex = 0;
    
    /// <summary>
    /// None means the entity's own type data is used.
    /// </summary>
    public GameEntityType TypeAsUntransformedCharacter = GameEntityType.None;
    
    //when initialized, this gets assigned from the inherent type data, and determines what the entity says the first time the player
    //encounters it
    public DialogueType DialogueType = global::DialogueType.None;
    
    //the key is the filter that determines which clause to use
    //the result is the actual dialogue
    public ZenmevelSparseLookup<DialogueCondition, DialogueString> CurrentDialogue = null;
    
    /// <summary>
    /// Indexed by EquipmentSlotType value; null means no slots have been created.
    /// </summary>
    public EquipmentSlot[] EquipmentSlots = null;
    
    public BossType BossType = global::BossType.None;

    public int BonusMaxHealth = 0;

    public int TotalIncomingDamageModifierPercentFromOngoingConditions = 0;
    public int CurrentExtraYVelocityFromOngoingConditions = 0;
    public float MaximumScaleSimFromOngoingConditions = 1f;
    public int TotalJumpModifierPercentFromOngoingConditions = 0;
    public int TotalOutgoingDamageModifierPercentFromOngoingConditions = 0;
    /// <summary>
    /// One percentage per MagicElement value, sized by MagicElement.Length.
    /// </summary>
    public int[] TotalOutgoingDamageModifierPercentByElementFromOngoingConditions = new int[(int)MagicElement.Length];
    public int TotalManaCostModifierPercentFromOngoingConditions = 0;
    public int TotalShotSpeedModifierPercentFromOngoingConditions = 0;
    public int TotalCooldownModifierPercentFromOngoingConditions = 0;
    public int TotalEnemyDetectionRangeModifierPercentFromOngoingConditions = 0;
    public int TotalFallingVelocityModifierPercentFromOngoingConditions = 0;
    public int TotalShotTimeToLiveModifierPercentFromOngoingConditions = 0;
    public int TotalAddedJumpsFromOngoingConditions = 0;

    public bool IsEntityImmuneToAcidWaterFromOngoingConditions = false;
    public bool IsEntityImmuneToFallingDamageFromOngoingConditions = false;
    public bool IsEntityAbleToPowerslideFromOngoingConditions = false;
    public bool IsEntityImmuneToWindstormsFromOngoingConditions = false;
    public bool IsEntityAGoodSwimerFromOngoingConditions = false;
    
    public float GameDeltaTimeSinceLastDamagePopup = 0f;
    public float GameDeltaTimeSinceLastElementalResistancePopup = 0f;

    //used to track multiple incoming shots in one pass, avoid compound min immunity nonsense
    public List<IncomingDamageResult> MonsterIncomingDamageResultQueue = null;
    #endregion

    #region Methods
    /// <summary>
    /// Starts from 10 and subtracts multiplier steps above 1 plus mana and magic attack points,
    /// with no lower bound. Example: MaxHealthMultiplier 3, UpgradedMagicalAttackPoints 2 and
    /// UpgradedMaxManaPoints 1 give 10 - 2 - 2 - 1 = 5.
    /// </summary>
    public int GetRemainingUpgrades()
    {
        int RemainingUpgrades = 10;
        if (MaxHealthMultiplier > 1)
            RemainingUpgrades -= MaxHealthMultiplier - 1;
        if (UpgradedMagicalAttackPoints > 0)
            RemainingUpgrades -= UpgradedMagicalAttackPoints;
        if (UpgradedMaxManaPoints > 0)
            RemainingUpgrades -= UpgradedMaxManaPoints;
        return RemainingUpgrades;
    }

    public int GetExtraElementalModifier(MagicElement Element)
    {
        if (ExtraCharacterElementalModifiers == null)
            return 0;
        // Indexed by element; the array is created lazily with MagicElement.Length slots by
        // AddToExtraElementalModifier.
        return ExtraCharacterElementalModifiers[(int)Element];
    }
    public void AddToExtraElementalModifier(MagicElement Element, int Value)
    {
        if (ExtraCharacterElementalModifiers == null)
            ExtraCharacterElementalModifiers = new int[(int)MagicElement.Length];
        ExtraCharacterElementalModifiers[(int)Element] += Value;
    }

    /// <summary>
    /// Shared by all instances and reseeded on every call, so results depend only on RandomSeed and
    /// type, not on earlier calls.
    /// </summary>
    static MersenneTwister workingRandom = new MersenneTwister(0);
    public void ProcedurallyApplyStatAllocations(GameEntity Entity)
    {
        GameEntityTypeData typeData = Entity.TypeData;
        // Stats come from the untransformed type when one is recorded.
        if (this.TypeAsUntransformedCharacter != GameEntityType.None && this.TypeAsUntransformedCharacter != typeData.Type)
            typeData = GameEntityTypeData.Lookup[(int)this.TypeAsUntransformedCharacter];

        // Reset before any rolls so repeated calls don't add up.
        this.MaxStamina = typeData.InherentMaxStamina;
        this.MaxMana = 0;
        this.AttackPercentage = 1;
        if (typeData.ActorSubData == null)
            return; //not much we can do, but just to make sure we never break

        // The seed is drawn once from the permanent random; later calls replay it.
        if (this.RandomSeed < 0)
            this.RandomSeed = Configuration.PermanentRandom.Next();
        workingRandom.ReinitializeWithSeed(this.RandomSeed);

        // The NPC test uses typeData, but the mana and attack bonuses added below come from
        // Entity.TypeData.
        if (typeData.ActorSubData.GetCanBeNPC(true, true))
        {
            this.MaxMana = 100;
            this.MaxMana += Entity.TypeData.ActorSubData.CharacterBonusMaxMana;
            this.AttackPercentage = 0.75f;
            this.AttackPercentage += Entity.TypeData.ActorSubData.CharacterBonusAttactPercentage;
            
            //since characters are ALWAYS ordered this way no matter what, we can use this
            //to rebuild their full set of stats from the unique seed
            int singletonNum = (int)typeData.Type % 10;
            
            //'burn-in'
            for (int i = 0; i < singletonNum; i++)
                workingRandom.Next(); //will discard a number of times based on the entity type value! :D
            
            // Seven rolls each add one boost: 16 stamina, 50 mana or 0.1 attack. A roll outside 0
            // to 2 would leave failed set and be repeated by decrementing i. Example: rolls
            // 0,1,1,2,0,0,2 give +48 stamina, +100 mana and +0.2 attack.
            for (int i = 0; i < 7; i++)
            {
                int attribute = workingRandom.Next(0, 3);
                bool failed = true;
                switch (attribute)
                {
                    case 0: //add to max stamina
                        this.MaxStamina += 16;
                        failed = false;
                        break;
                    case 1: //add to max mana
                        this.MaxMana += 50;
                        failed = false;
                        break;
                    case 2: //add to magical attack power potency
                        this.AttackPercentage += 0.1f;
                        failed = false;
                        break;
                }

                if (failed)
                    i--;
            }
            // Floors apply after the rolls. Mana starts at 100 plus the type bonus and rolls only
            // add, so its floor of 40 matters only when that bonus is below -60.
            if (this.MaxStamina < 22)
                this.MaxStamina = 22;
            if (this.MaxMana < 40)
                this.MaxMana = 40;
        }
        
        // Bosses get extra compounding rolls on top of any NPC allocation: 3 for boss types not
        // listed, 5 for minibosses, 7 for lieutenants, 10 for overlords.
        if (this.BossType != BossType.None)
        {
            int numToProcess = 3;
            switch (this.BossType)
            {
                case BossType.Miniboss: //fall through
                case BossType.MinibossThatActsLikeMicroBoss:    
                    numToProcess = 5; break;
                case BossType.Lieutenant:
                    numToProcess = 7; break;
                case BossType.Overlord:
                    numToProcess = 10; break;
            }
            
            float value;
            
            //first, set the primary element for this boss
            MagicElement element = MagicElement.None;
            // The primary element is the first index whose inherent multiplier is negative; if
            // there is none, one is rolled.
            if (Entity.TypeData.ActorSubData.InherentElementalMultipliers != null)
            {
                for (int i = 0; i < Entity.TypeData.ActorSubData.InherentElementalMultipliers.Length; i++)
                {
                    if (Entity.TypeData.ActorSubData.InherentElementalMultipliers[i] < 0)
                    {
                        element = (MagicElement)i;
                        break;
                    }
                }
            }
            if (element == MagicElement.None)
                element = (MagicElement)workingRandom.Next(1, 7); // range is on (1, 7) so the max value rolled is 6 which is the index of the Max MagicElement index value (not the actual MagicElement.Length)

            for (int i = 0; i < numToProcess; i++)
            {
                // Of 11 outcomes, 4 raise stamina by 5 percent, 6 raise attack by 5 percent and 1
                // lowers the primary element's modifier by 15. Increases compound: stamina 100
                // becomes 105, then 110.25.
                int attribute = workingRandom.Next(0, 11);
                bool failed = false;
                switch (attribute)
                {
                    case 0: //fall through
                    case 1: //fall through
                    case 2: //fall through
                    case 3: //add to max stamina
                        value = this.MaxStamina * 0.05f;
                        this.MaxStamina += value;
                        break;
                    case 4: //fall through
                    case 5: //fall through
                    case 6: //fall through
                    case 7: //fall through
                    case 8: //fall through
                    case 9: //add to attack rating
                        value = this.AttackPercentage * 0.05f;
                        this.AttackPercentage += value;
                        break;
                    case 10:   //make primary elemental attack weakness in effect worse
                        // Once the entity's effective multiplier for that element is below -60,
                        // the roll counts as failed and is repeated, so another outcome fills that
                        // slot.
                        if (Entity.GetEffectiveElementalDamageMultiplier(element, false) >= -60)
                            this.AddToExtraElementalModifier(element, -15);
                        else
                            failed = true;
                        break;
                }
                if (failed)
                    i--;
            }
        }
    }

    /// <summary>
    /// With no slot array, Legs is reported as free; None means every slot holds an item.
    /// </summary>
    public EquipmentSlotType GetFirstEmptyEquipmentSlot()
    {
        if (this.EquipmentSlots == null)
            return EquipmentSlotType.Legs;
        
        EquipmentSlot slot;
        // Scans slot indices from Legs up to the last slot type; EquipmentSlots must have an entry for each.
        for (EquipmentSlotType type = EquipmentSlotType.Legs; type < EquipmentSlotType.Length; type++)
        {
            slot = this.EquipmentSlots[(int)type];
            if (slot == null || slot.EquippedItem == null)
                return type;
        }
        return EquipmentSlotType.None;
    }

    /// <summary>
    /// Prefixes a speaker line: green with the type name for guardian stones or healers, otherwise
    /// yellow with the effective entity name, then white for the text. The header is added even
    /// when the dialogue text is empty.
    /// </summary>
    public string GetCurrentDialogueString(GameEntity Entity)
    {
        if (Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.NonPlayableNPCType == NonPlayableNPCType.WordlessAlly)
            return "";
        string result = this.GetCurrentDialogueStringInner(Entity);
        
        if (Entity.TypeData.ActorSubData == null)
            return result;
        
        if (Entity.TypeData.ActorSubData.IsGuardianStone || Entity.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers != AbilityType.None)
            result = "[#3aff26]" + Entity.TypeData.Name + "[#ffffff]\n" + result;
        else
            result = "[#fffc26]" + Entity.GetEffectiveEntityName() + "[#ffffff]\n" + result;

        return result;
    }
    private string GetCurrentDialogueStringInner(GameEntity Entity)
    {
        if (Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.NonPlayableNPCType == NonPlayableNPCType.WordlessAlly)
            return "";

        // The dialogue type is chosen once at random and kept in the field, so later calls reuse
        // it.
        if (this.DialogueType == DialogueType.None)
        {
            DialogueType[] allDialogues = Entity.TypeData.ActorSubData != null ? Entity.TypeData.ActorSubData.AvailableDialogueTypes : null;
            if (this.TypeAsUntransformedCharacter != GameEntityType.None && this.TypeAsUntransformedCharacter != Entity.TypeData.Type)
                allDialogues = GameEntityTypeData.Lookup[(int)this.TypeAsUntransformedCharacter].ActorSubData.AvailableDialogueTypes;
            
            if (allDialogues != null)
                this.DialogueType = allDialogues[Configuration.PermanentRandom.Next(0, allDialogues.Length)];
        }

        // The lookup is created only once a dialogue type is known; an entity with no available
        // types returns empty here.
        if (this.DialogueType != DialogueType.None && this.CurrentDialogue == null)
            this.CurrentDialogue = ZenmevelSparseLookup<DialogueCondition, DialogueString>.Create();

        if (this.CurrentDialogue == null)
        {
            return "";
        }

        // The clause depends on the type of entity the local player controls; any other type uses
        // ForAll.
        DialogueCondition condition = DialogueCondition.ForAll;
            
        switch (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.Type)
        {
            case GameEntityType.NeutralSkelebot:
            case GameEntityType.NeutralSkelebotMale:
                condition = DialogueCondition.ForNeutralSkelebot;
                break;
            case GameEntityType.NeutralDraconite:
                condition = DialogueCondition.ForDraconite;
                break;
        }

        DialogueString dialogue = this.CurrentDialogue.GetItemForKey(condition);
        // When nothing is stored for this condition, the dialogue type's data is asked to pick
        // strings for it, and the lookup is read again below.
        if (dialogue.String == null || dialogue.String == "")
        {
            DialogueTypeData.Lookup[(int)this.DialogueType].PickRandomDialogueStrings(Entity, condition);
            //now try to get the dialogue that fits the type we just chose by picking multiple strings
        }

        dialogue = this.CurrentDialogue.GetItemForKey(condition);
        if (dialogue.String == null || dialogue.String == "")
        {
            Debug.Log("RemoveLater:No dialogue found for key " + condition);
            return "";
        }

        Continent Continent = Entity.GetContinentIAmOnEvenIfNotInChunk();
        // Overlord and lieutenant topics insert the continent's name into the format string, and a
        // null name formats as empty text. The other listed topics return the text unchanged;
        // unlisted topics are reported to the developer and return empty.
        switch (dialogue.Topic)
        {
            case DialogueTopic.AboutEvilOverlordMale:
            case DialogueTopic.AboutEvilOverlordFemale:
                    string evilOverlordName = Continent.GetNameOfEvilOverlordOrNull();
                    return string.Format(dialogue.String, evilOverlordName);
            case DialogueTopic.AboutEvilLieutenantMale:
            case DialogueTopic.AboutEvilLieutenantFemale:
                    string evilLieutenantName = Continent.GetNameOfFirstEvilLieutenantOrNull();
                    return string.Format(dialogue.String, evilLieutenantName);
            case DialogueTopic.GeneralForTimePeriod: // fall through
            case DialogueTopic.WasOnceAGlyphBearer:
            case DialogueTopic.ImprisonedNPC:
                return dialogue.String;
            default:
                ZenmevelDebugging.TellTheDeveloper("GetCurrentDialogueStringInner: no switch case defined for topic " + dialogue.Topic + "'!");
                return "";
        }        
    }
    #endregion
}
