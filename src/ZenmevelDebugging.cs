/*
 * Routes assertion failures and developer-facing messages. ProcessAssertionFailure and
 * TellTheDeveloper first extend the message with a dump of the ability use being processed, if
 * there is one. They then pass it to ZenmevelDebugLog and, depending on the mode or method, to the
 * on-screen local message list. ZenmevelDebugLog writes to the Unity console in the Windows editor
 * and appends a timestamped entry with a stack trace to a file in the local application data
 * folder. AssertionFailureMode is shared global state that chooses between throwing, logging with
 * or without an on-screen message, and ignoring the failure.
 */
using System;
using System.IO;
using UnityEngine;

public static class ZenmevelDebugging
{
    /// <summary>
    /// The default logs to file and shows a light red local message; ThrowException instead stops
    /// at the first failed assertion.
    /// </summary>
    public static WhatToDoWhenAssertionFailsMode AssertionFailureMode = WhatToDoWhenAssertionFailsMode.LogToDebugLogAndLocalMessages;

    public enum WhatToDoWhenAssertionFailsMode : int
    {
        ThrowException = 0,
        LogToDebugLogAndLocalMessages = 1,
        LogToDebugLog = 2,
        Nothing = 3
    }

    public static void ProcessAssertionFailure(string Message)
    {
        // Non-null only while a queued ability use is being deserialized or processed; the message
        // is then replaced by a longer report that names this method and contains the original
        // text.
        if (Game.Instance.IsInAbilityDeserializationOrProcessing != null)
            Message = AddCurrentQueuedAbilityUseInfo(Message, "ProcessAssertionFailure");

        switch (AssertionFailureMode)
        {
            case WhatToDoWhenAssertionFailsMode.Nothing:
                break;
            case WhatToDoWhenAssertionFailsMode.LogToDebugLog:
                ZenmevelDebugLog(Message);
                break;
            case WhatToDoWhenAssertionFailsMode.LogToDebugLogAndLocalMessages:
                ZenmevelDebugLog(Message);
                ZenmevelGUIManager.Instance.AddLocalMessage(Message, ColorMath.LightRed);
                break;
            case WhatToDoWhenAssertionFailsMode.ThrowException:
                // This mode throws instead of logging, so nothing reaches the debug log unless a
                // caller catches the exception and logs it.
                throw new Exception(Message);
        }
    }

    /// <summary>
    /// Builds a multi-line report. It starts with a header naming FromMethodName and the original
    /// message, then gives the ability's raw type. After that comes one line per QueuedAbilityUse
    /// field that differs from its empty value: IDs above 0, indices at or above 0, enums other
    /// than their default, and non-zero points. A typical dump therefore stays short.
    /// </summary>
    private static string AddCurrentQueuedAbilityUseInfo(string Message, string FromMethodName)
    {
        // Read once into a local; both callers check that it is non-null before calling.
        QueuedAbilityUse queuedAbilityUse = Game.Instance.IsInAbilityDeserializationOrProcessing;
        #region rather ugly string building
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        buffer.Add(FromMethodName);
        // No space is added after the colon, so the message text follows it directly.
        buffer.Add(" while IsInAbilityDeserializationOrProcessing, Message:").Add(Message);
        buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.Ability.TypeData.Type:").Add(queuedAbilityUse.Ability.TypeData.RawType.ToString());
        Ability effectiveAbility = queuedAbilityUse.Ability;
        // For the three item-based ability types, the effective ability is built from the related
        // item's CanBeUsedToPerformAbility; it is printed only when its type differs from the
        // queued one.
        switch (queuedAbilityUse.Ability.TypeData.RawType)
        {
            case AbilityType.UseSpellScroll:
            case AbilityType.UseInfiniteAbilityObject:
            case AbilityType.UseSingleUseAbilityObject:
                effectiveAbility = Ability.Create(queuedAbilityUse.Ability.RelatedItem.CanBeUsedToPerformAbility);
                break;
        }
        if (effectiveAbility.TypeData.RawType != queuedAbilityUse.Ability.TypeData.RawType)
            buffer.Add(Environment.NewLine).Add("effectiveAbility.TypeData.Type:").Add(effectiveAbility.TypeData.RawType.ToString());

        if (queuedAbilityUse.AbilityTypeToTelegraph != AbilityType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.AbilityTypeToTelegraph:").Add(queuedAbilityUse.AbilityTypeToTelegraph.ToString());

        if (queuedAbilityUse.CityManagementOrderTaskType != CityManagementTaskType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.CityManagementOrderTaskType:").Add(queuedAbilityUse.CityManagementOrderTaskType.ToString());

        if (queuedAbilityUse.CityStructureType != CityStructureType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.CityStructureType:").Add(queuedAbilityUse.CityStructureType.ToString());

        if (queuedAbilityUse.AbilityTypeToCraft != AbilityType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.AbilityTypeToCraft:").Add(queuedAbilityUse.AbilityTypeToCraft.ToString());

        // These two IDs are also needed further down to look up the using entity.
        if (queuedAbilityUse.ExecutionContextChunkID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.ExecutionContextChunkID:").Add(queuedAbilityUse.ExecutionContextChunkID);

        if (queuedAbilityUse.ExecutionContextRegionID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.ExecutionContextRegionID:").Add(queuedAbilityUse.ExecutionContextRegionID);

        if (queuedAbilityUse.GameEntityIDsToAddToTacticalUnit != null && queuedAbilityUse.GameEntityIDsToAddToTacticalUnit.Count > 0)
        {
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.GameEntityIDsToAddToTacticalUnit:");
            // Each ID is followed by a comma, so IDs 5 and 9 print as "5,9,".
            for (int i = 0; i < queuedAbilityUse.GameEntityIDsToAddToTacticalUnit.Count; i++)
                buffer.Add(queuedAbilityUse.GameEntityIDsToAddToTacticalUnit[i]).Add(',');
        }

        if (queuedAbilityUse.GemToSocketOrItemToDrop != null)
        {
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.GemToSocket.TypeData.Type:").Add(queuedAbilityUse.GemToSocketOrItemToDrop.TypeData.Type.ToString());
        }

        // Index fields are tested with >= 0 because 0 is a valid index; negative values count as
        // unset.
        if (queuedAbilityUse.InsertNewInventorySlotRowAtIndex >= 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.InsertNewInventorySlotRowAtIndex:").Add(queuedAbilityUse.InsertNewInventorySlotRowAtIndex);

        // InventoryMode and NewTacticalUnitWorldStatus are printed only when they differ from
        // Usables and Guarding, the values treated here as the default.
        if (queuedAbilityUse.InventoryMode != InventoryMode.Usables)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.InventoryMode:").Add(queuedAbilityUse.InventoryMode.ToString());
        
        if (queuedAbilityUse.Magnitude != 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.Magnitude:").Add(queuedAbilityUse.Magnitude);

        if (queuedAbilityUse.NewTacticalUnitSuperRegionID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.NewTacticalUnitSuperRegionID:").Add(queuedAbilityUse.NewTacticalUnitSuperRegionID);

        if (queuedAbilityUse.NewTacticalUnitWorldStatus != TacticalUnitWorldStatus.Guarding)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.NewTacticalUnitWorldStatus:").Add(queuedAbilityUse.NewTacticalUnitWorldStatus.ToString());

        // A point is printed as "X,Y" when either coordinate is non-zero; (0,0) counts as unset.
        if (queuedAbilityUse.OriginPoint.X != 0 || queuedAbilityUse.OriginPoint.Y != 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.OriginPoint:").Add(queuedAbilityUse.OriginPoint.X).Add(',').Add(queuedAbilityUse.OriginPoint.Y);

        if (queuedAbilityUse.RelatedStrategicResourceMaterialType != MaterialType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.RelatedStrategicResourceMaterialType:").Add(queuedAbilityUse.RelatedStrategicResourceMaterialType.ToString());

        if (queuedAbilityUse.SourceTacticalUnitID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.SourceTacticalUnitID:").Add(queuedAbilityUse.SourceTacticalUnitID);
        
        if (queuedAbilityUse.StrategyOrCityOrderPerformingNPCID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.StrategyOrCityOrderPerformingNPCID:").Add(queuedAbilityUse.StrategyOrCityOrderPerformingNPCID);

        if (queuedAbilityUse.StrategyOrCityOrderSourceSettlementRegionID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.StrategyOrCityOrderSourceSettlementRegionID:").Add(queuedAbilityUse.StrategyOrCityOrderSourceSettlementRegionID);

        if (queuedAbilityUse.StrategyOrderTaskType != StrategyMapTaskType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.StrategyOrderTaskType:").Add(queuedAbilityUse.StrategyOrderTaskType.ToString());

        if (queuedAbilityUse.StringValueToActOn != null && queuedAbilityUse.StringValueToActOn.Length > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.StringValueToActOn:").Add(queuedAbilityUse.StringValueToActOn);

        if (queuedAbilityUse.TacticalBattlefieldID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TacticalBattlefieldID:").Add(queuedAbilityUse.TacticalBattlefieldID);

        // This flag is printed only when true.
        if (queuedAbilityUse.TacticalOrderIsFromCivilizationSide)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TacticalOrderIsFromCivilizationSide:").Add(queuedAbilityUse.TacticalOrderIsFromCivilizationSide);

        if (queuedAbilityUse.TargetChunkID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetChunkID:").Add(queuedAbilityUse.TargetChunkID);

        if (queuedAbilityUse.TargetEquipmentSlot != EquipmentSlotType.None)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetEquipmentSlot:").Add(queuedAbilityUse.TargetEquipmentSlot.ToString());

        if (queuedAbilityUse.TargetGemSocketIndexOrEntranceIndex >= 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetGemSocketIndexOrEntranceIndex:").Add(queuedAbilityUse.TargetGemSocketIndexOrEntranceIndex);

        if (queuedAbilityUse.TargetPoint.X != 0 || queuedAbilityUse.TargetPoint.Y != 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetPoint:").Add(queuedAbilityUse.TargetPoint.X).Add(',').Add(queuedAbilityUse.TargetPoint.Y);

        if (queuedAbilityUse.TargetRegionID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetRegionID:").Add(queuedAbilityUse.TargetRegionID);

        if (queuedAbilityUse.TargetStoryNodeID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetStoryNodeID:").Add(queuedAbilityUse.TargetStoryNodeID);

        if (queuedAbilityUse.TargetStoryThreadID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetStoryThreadID:").Add(queuedAbilityUse.TargetStoryThreadID);

        if (queuedAbilityUse.TargetTacticalBattleMapPoint.X != 0 || queuedAbilityUse.TargetTacticalBattleMapPoint.Y != 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetTacticalBattleMapPoint:").Add(queuedAbilityUse.TargetTacticalBattleMapPoint.X).Add(',').Add(queuedAbilityUse.TargetTacticalBattleMapPoint.Y);

        if (queuedAbilityUse.TargetTacticalUnitID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TargetTacticalUnitID:").Add(queuedAbilityUse.TargetTacticalUnitID);

        if (queuedAbilityUse.TextScenarioID > 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TextScenarioID:").Add(queuedAbilityUse.TextScenarioID);

        if (queuedAbilityUse.TextScenarioOptionIndex >= 0)
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.TextScenarioOptionIndex:").Add(queuedAbilityUse.TextScenarioOptionIndex);

        // After the ID, the entity's type is looked up through the execution-context chunk. Each
        // step that can fail writes a reason instead: a non-positive chunk or region ID, a missing
        // chunk, a missing key, or a null entry. None of these cases makes the dump throw.
        if (queuedAbilityUse.UsingEntityID > 0)
        {
            buffer.Add(Environment.NewLine).Add("QueuedAbilityUse.UsingEntityID:").Add(queuedAbilityUse.UsingEntityID);
            buffer.Add(Environment.NewLine).Add("UsingEntity.TypeData.Type:");
            if (queuedAbilityUse.ExecutionContextChunkID <= 0 || queuedAbilityUse.ExecutionContextRegionID <= 0)
                buffer.Add("Unknown because execution context chunk or region ID <= 0");
            else
            {
                Chunk c = World.Instance.GetChunkByPrimaryKeyID(queuedAbilityUse.ExecutionContextChunkID, queuedAbilityUse.ExecutionContextRegionID, false);
                if (c == null)
                    buffer.Add("Unknown because execution context chunk could not be found");
                else
                {
                    if (!c.GameEntitiesByID.ContainsKey(queuedAbilityUse.UsingEntityID))
                        buffer.Add("Unknown because execution context chunk entity dictionary does not have entry for that entity ID");
                    else
                    {
                        GameEntity entity = c.GameEntitiesByID[queuedAbilityUse.UsingEntityID];

                        if (entity == null)
                            buffer.Add("Unknown because execution context chunk entity dictionary entry for that entity ID is null");
                        else
                            buffer.Add(entity.TypeData.Type.ToString());
                    }
                }
            }
        }
        #endregion

        // The original Message is replaced by the whole buffer, which already contains it.
        Message = buffer.ToString();
        return Message;
    }

    /// <summary>
    /// Stops in an attached debugger; does nothing when none is attached.
    /// </summary>
    public static void DebugBreakpointForDevOnly()
    {
        if (System.Diagnostics.Debugger.IsAttached)
            System.Diagnostics.Debugger.Break();
    }

    /// <summary>
    /// Acts like an assertion in LogToDebugLogAndLocalMessages mode, but ignores
    /// AssertionFailureMode and shows the message in light yellow instead of light red.
    /// </summary>
    public static void TellTheDeveloper(string Message)
    {
        if (Game.Instance.IsInAbilityDeserializationOrProcessing != null)
            Message = AddCurrentQueuedAbilityUseInfo(Message, "TellTheDeveloper");

        ZenmevelDebugLog(Message);
        ZenmevelGUIManager.Instance.AddLocalMessage(Message, ColorMath.LightYellow);
    }

    public static void ZenmevelDebugLog(string Message)
    {
        // Unity console output happens only in the Windows editor; the file append below runs on
        // every platform.
        if (Application.platform == RuntimePlatform.WindowsEditor)
            UnityEngine.Debug.Log(Message);
        // Any exception from the file write is swallowed, so logging never throws back to the
        // caller.
        try
        {
            // Each entry holds the current local time, the message, a blank line and the full
            // Environment.StackTrace (which includes the logging methods' own frames), then a
            // blank line; entries build up in the file across runs.
            Configuration.AppendTextToFile(Configuration.GetLocalApplicationDataFolder() + "ZenmevelDebugLog.txt",
                DateTime.Now + Environment.NewLine +
                Message + Environment.NewLine +
                Environment.NewLine + Environment.StackTrace + Environment.NewLine + Environment.NewLine);
        }
        catch
        {
        }//meh, if it fails then it fails
    }
    /// <summary>
    /// This variant will /not/ prepend the debugging info, which is important if it's called from a method that it used for serializing or deserializing
    /// </summary>
    public static void TellTheDeveloperWithoutAbilityInfo(string Message)
    {
        ZenmevelDebugLog(Message);
        ZenmevelGUIManager.Instance.AddLocalMessage(Message, ColorMath.LightYellow);
    }
}
