/*
 * Draws the context prompts and dialogue panels shown around the entity the local player controls.
 * After clearing the dungeon and region map targets, it works through a fixed priority chain:
 * dead-character notice, invalid-chunk notice, nearby item bag, entrance or door, NPC dialogue,
 * message-object text, rescue follow prompt and finally interactable objects. A local flag,
 * doNotRunMoreMessages, is set by whichever world-anchored prompt claims the call and gates most
 * later checks, while the two dialogue panels use a flag of their own. Besides drawing, the method
 * updates shared state: the talking-to NPC, the map targets, the mission detail window and the
 * tombstone opt-out tracker.
 */
using System;
using Zenmevel;
using Zenmevel.Universal;
using Lidgren.Network;
using System.Xml.Serialization;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// Every prompt is drawn through R in screen units, with text formatted from Language.Current
    /// keys, usually with the human-readable binding for Ingame_ConfirmOrAction2 as the first
    /// argument.
    /// </summary>
    public void RenderAnyMessagesForLocalPlayer( UnityRenderer R )
    {
        // Entities whose type is flagged as never rendered or interacted with draw nothing and
        // leave all shared state untouched.
        if ( this.TypeData.DoNotRenderOrInteractAtAll )
            return;

        // This return comes before the reset below, so while the pick-new-character menu is
        // pending the map targets keep whatever values they had.
        if ( PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame )
            return;

        // Map targets are cleared on every call that gets this far, so a target survives only if
        // the entrance logic below sets it again during this same call.
        RegionMap.Instance.TargetDungeonID = -1;
        DungeonMap.Instance.TargetDungeonNodeID = -1;

        // With no chunk there is nothing to collide with, so the method ends with both map targets
        // at -1.
        if ( CurrentChunk == null )
            return;

        bool doNotRunMoreMessages = false;

        // All prompts are for the entity the local account controls; for any other entity the call
        // ends after the map-target reset.
        if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
        {
            //first, make sure this thing is set to null
            if ( this.PlayerCharacterInstanceSubData != null )
                this.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC = null;

            // While any of these four menus is pending, the flag starts true and suppresses the
            // invalid-chunk, bag, entrance, rescue-follow and interaction prompts. The
            // dead-character notice, the NPC dialogue panel and the message-object panel are not
            // gated by it.
            doNotRunMoreMessages = CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame ||
                ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame;

            // Holds the screen position of the current prompt; each prompt converts a world
            // location to screen space through PointToCursor, with Y first increased by 20.
            ZenmevelPoint inPoint;
            // A dead player with character data always claims the call, even when a menu already
            // set the flag; the text receives the entity's effective name and then the confirm
            // binding.
            if ( this.TypeData.IsDeadPlayer && this.CharacterInstanceSubData != null )
            {
                doNotRunMoreMessages = true;
                inPoint = Game.Instance.PointToCursor( this.CurrentLocation.X, this.CurrentLocation.Y + 20 );
                
                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageDeadCharacter" ), this.GetEffectiveEntityName(), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageDeadCharacter, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
            }

            if ( !doNotRunMoreMessages )
            {
                // The invalid-chunk notice passes only the confirm binding and uses the
                // dead-character fade type.
                if ( CurrentChunk != null && CurrentChunk.CalculateChunkIsInvalid( this ) )
                {
                    doNotRunMoreMessages = true;
                    inPoint = Game.Instance.PointToCursor( this.CurrentLocation.X, this.CurrentLocation.Y + 20 );

                    R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageInvalidChunk" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageDeadCharacter, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                }
            }

            GameEntity r;
            if ( !doNotRunMoreMessages )
            {
                // Only the single colliding item bag returned counts, tested against the player's
                // regular actor collision rectangle; the prompt is anchored on the bag and names
                // the bag's type.
                r = this.CurrentChunk.GetSingleCollidingEntityOfType( this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ), CollisionType.WithActor, InventoryItemTypeData.PlayerItemBags );
                if ( r != null )
                {
                    inPoint = Game.Instance.PointToCursor( r.CurrentLocation.X, r.CurrentLocation.Y + 20 );

                    R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageFoundBag" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), r.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageFoundBag, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                    doNotRunMoreMessages = true;
                }
            }

            if ( !doNotRunMoreMessages )
            {
                int entranceDefIndex;
                // entranceDefIndex receives which entrance definition of the colliding entity was
                // touched; entrances that are not currently rendered are ignored.
                r = this.CurrentChunk.GetCollidingEntrance( this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ), out entranceDefIndex );
                if ( r != null && r.GetShouldRender() )
                {
                    EntranceDefinition def = r.TypeData.GetEntranceDefinitionByIndex( entranceDefIndex );
                    if ( def == null ) //failsafe in case it has a bad index somehow
                        def = r.TypeData.GetEntranceDefinitionByIndex( 0 );
                    // If even index 0 yields no definition, no entrance prompt is drawn and the
                    // flag stays false, so the NPC, rescue and interaction checks still run.
                    if ( def != null )
                    {
                        // Entrance prompts anchor on the spawn point of the touched definition for
                        // r, not on r's own location.
                        ZenmevelPoint spawnPoint = def.GetSpawnPoint( r );
                        inPoint = Game.Instance.PointToCursor( spawnPoint.X, spawnPoint.Y + 20 );

                        // Stays true to run the generic door prompt below; mission-area doors
                        // clear it when they show their own message, or when a non-secret door has
                        // no mission to offer.
                        bool doneWithEntrances = true;
                        // Only static objects marked as doors to a mission area consult secret or
                        // available missions before the generic prompt.
                        if ( r.TypeData.Category == GameEntityCategory.StaticObject && r.TypeData.StaticObjectSubData.IsDoorToMissionArea )
                        {
                            if ( r.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea )
                            {
                                // The message key is chosen here: no secret mission on a one-shot
                                // entrance gives null; no secret mission otherwise gives the
                                // not-available key; with a mission it is the enter-secret key,
                                // switched to the rescue key when the current dungeon node is one
                                // of four rescue-entrance types. For example, a reusable door in
                                // an UndergroundRescueMissionEntrance node with a mission
                                // available shows MessageEnterRescueMission.
                                Mission secretMissionOrNull = this.CurrentChunk.GetSecretMissionOrNull();
                                string message;
                                if ( secretMissionOrNull == null )
                                {
                                    if ( r.TypeData.StaticObjectSubData.IsOneShotSecretMissionEntrance )
                                        message = null;
                                    else
                                        message = "MessageNoSecretMissionAvailable";
                                }
                                else
                                {
                                    message = "MessageEnterSecretMission";
                                    if ( CurrentChunk != null && CurrentChunk.Metadata != null && CurrentChunk.Metadata.DungeonNode != null )
                                    {
                                        switch ( CurrentChunk.Metadata.DungeonNode.NodeType )
                                        {
                                            case DungeonNodeType.InteriorRescueMissionEntrance:
                                            case DungeonNodeType.InteriorFormerRescueMissionEntrance:
                                            case DungeonNodeType.UndergroundRescueMissionEntrance:
                                            case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
                                                message = "MessageEnterRescueMission";
                                                break;
                                        }
                                    }
                                }

                                //show this message and set a flag to skip other messages as the player is relatively still
                                if ( message != null )
                                {
                                    // A null message leaves doneWithEntrances true, so a one-shot
                                    // entrance with no secret mission falls through to the generic
                                    // door prompt rather than showing nothing.
                                    doneWithEntrances = false;
                                    doNotRunMoreMessages = true;

                                    // The mission detail window opens only for reusable entrances
                                    // that have a mission; the not-available text comes without a
                                    // window.
                                    if ( secretMissionOrNull != null && !r.TypeData.StaticObjectSubData.IsOneShotSecretMissionEntrance )
                                        MissionDetailWindow.Instance.Show( this.CurrentChunk.Region, true, secretMissionOrNull.MissionID );

                                    R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( message ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                }
                            }
                            else
                            {
                                // The region comes from the door's own chunk. With an available
                                // mission, doneWithEntrances stays true and the generic door
                                // prompt is drawn; without one nothing is drawn here and the flag
                                // stays false, so later checks may still claim the call.
                                Region region = r.CurrentChunk.Region;
                                //make sure the current mission is still available
                                Mission mission = region.GetAvailableNonSecretMission();
                                if ( mission == null )
                                {
                                    //we don't need to show this message, since show mission entry message will do that
                                    doneWithEntrances = false;
                                }
                            }
                        }

                        if ( doneWithEntrances )
                        {
                            // Looked up only after the mission-area cases are settled; a null node
                            // sends the door to the warp-gate check or the plain entrance prompt.
                            DungeonNode node = r.GetLinkedDungeonNodeBehindDoorNonSim( entranceDefIndex, false );
                            // Stays empty unless a lock check below returns a message key; the
                            // empty value selects the normal entrance prompts at the draw step.
                            string grayedOutEntranceMessage = "";
                            if ( node != null )
                            {
                                // The lock rule depends on whether the linked node was ever
                                // generated in this region: ungenerated nodes use the
                                // unexplored-doors lock, generated ones the all-doors lock.
                                if ( !node.GetHasEverBeenGenerated( this.CurrentChunk.Region ) )
                                {
                                    //2nd, ungenerated region chunks when there are no unexplored chunks are locked
                                    if ( this.CurrentChunk.CalculateAreUnexploredDoorsLocked() )
                                        grayedOutEntranceMessage = this.CurrentChunk.CalculateUnexploredDoorsLockedMessageType();
                                }
                                else
                                {
                                    //1st, we check to see if everything is locked, as all doors wouldn't be locked otherwise
                                    if ( this.CurrentChunk.CalculateAreAllDoorsLocked() )
                                        grayedOutEntranceMessage = this.CurrentChunk.CalculateAllDoorsLockedMessageType();
                                }
                            }
                            else if ( r.TypeData.StaticObjectSubData.EntranceAbilityType == AbilityType.EnterLinkedChunkViaWarpGate )
                            {
                                // Without a linked node, only warp-gate entrances are checked for
                                // blocking; other unlinked doors never get a lock message.
                                if ( this.CurrentChunk.CalculateAreWarpGatesBlocked() )
                                    grayedOutEntranceMessage = this.CurrentChunk.CalculateWarpGatesBlockedMessageType();
                            }
                            // The generic door path always claims the call, whether it ends in a
                            // lock message, a world-map exit, a node prompt or the plain entrance
                            // prompt.
                            doNotRunMoreMessages = true;
                            // Lock messages are formatted with the door's type name only; no
                            // binding is passed.
                            if ( grayedOutEntranceMessage != "" )
                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( grayedOutEntranceMessage ), r.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            else
                            {
                                // World-map exits take precedence over any linked-node prompt.
                                if ( r.TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit )
                                    R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageExitToWorldMap" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), r.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                else
                                {
                                    // A linked node in the same dungeon as the current chunk's
                                    // node becomes the dungeon map target; a node in another
                                    // dungeon makes its dungeon the region map target and shows
                                    // the plain entrance text.
                                    if ( node != null )
                                    {
                                        //make a request to show
                                        if ( node.Dungeon == this.CurrentChunk.Metadata.DungeonNode.Dungeon )
                                        {
                                            DungeonMap.Instance.TargetDungeonNodeID = node.NodeID;

                                            // A destroyed node shows the destroyed message in
                                            // either branch; otherwise the node type's
                                            // NameForDoors, looked up in
                                            // DungeonNodeTypeData.Lookup by the type's integer
                                            // value, and the node ID are passed as format
                                            // arguments.
                                            if ( node.HasBeenDestroyed )
                                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageEntranceDestroyed" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                            else
                                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageEntranceNodeType" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), DungeonNodeTypeData.Lookup[(int)node.NodeType].NameForDoors, node.NodeID ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                        }
                                        else
                                        {
                                            RegionMap.Instance.TargetDungeonID = node.Dungeon.DungeonID;
                                            if ( node.HasBeenDestroyed )
                                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageEntranceDestroyed" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                            else
                                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageEntrance" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), r.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                        }
                                        
                                    }
                                    else
                                        R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "MessageEntrance" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), r.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageEntrance, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                                }
                            }
                        }
                    }
                }
            }

            // Separate from doNotRunMoreMessages: it only keeps the NPC dialogue panel and the
            // message-object panel, which use the same screen spot, from both drawing.
            bool npcMessageRendered = false;

            //we look for NPCs that are themselves
            GameEntity npc = this.GetCollidingNPC( false, true );
            // This check ignores doNotRunMoreMessages, so NPC dialogue is drawn even alongside a
            // dead notice, bag or door prompt, or while a crafting menu is pending. It skips NPCs
            // without character data, wordless allies, NPCs already being rescued and the player
            // itself.
            if ( npc != null && npc.CharacterInstanceSubData != null && npc.TypeData.ActorSubData.NonPlayableNPCType != NonPlayableNPCType.WordlessAlly && !npc.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ) && npc != this )
            {
                npcMessageRendered = true;
                // Set again on every call where the NPC overlaps; the reset at the top clears it
                // once the NPC is out of range.
                if ( this.PlayerCharacterInstanceSubData != null )
                    this.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC = npc;

                int xValue, yValue;

                // The panel sits at x 16, 20 units below the ceiling of the minimap's last bottom
                // edge; for example, LastMinimapMaxY 143.2 gives yValue 144 + 20 = 164.
                xValue = 16;
                yValue = Mathf.CeilToInt( ChunkNonGUIHUD.LastMinimapMaxY ) + 20;

                GameImage image = npc.TypeData.ActorSubData.GetPortraitImage( npc.CharacterInstanceSubData.PortraitIndex );

                // Without a portrait no frame or image is drawn, but the dialogue text still is.
                if ( image != null )
                {
                    // The nine-part frame is sized to the portrait and drawn on the dialogue layer
                    // before the image.
                    R.Draw9PartSprite( Game.defPanelTextWhite, xValue, yValue, image.SpriteWidth, image.SpriteHeight, true, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.DialogueNPC, ColorMath.White ), DrawLayer.GUI_Dialogue );

                    R.DrawImage( image, xValue, yValue, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.DialogueNPC, ColorMath.White ),
                        ShaderType.NormalImmuneToDiffuseOffsets, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_Dialogue );
                }

                // The text width is the screen width minus 80, capped at 550: a 1920-wide screen
                // gives 1840, clamped to 550; a 600-wide screen gives 520.
                int screenWidthToWorkWith = Game.Instance.ActualWidth - 80;
                if ( screenWidthToWorkWith > 550 )
                    screenWidthToWorkWith = 550;

                // The dialogue string comes from the NPC's character data and is anchored
                // down-left at x 162, 3 units below the panel top.
                R.DrawSpriteTextAutosized( npc.CharacterInstanceSubData.GetCurrentDialogueString( npc ), 162, yValue + 3,
                    screenWidthToWorkWith, 8, 3, AnchorLocation.DownLeft, ColorMath.White, BitmapFontType.SommetBlackSmallPlain,
                    14.5f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.DialogueNPC, false, Game.defPanelTextWhiteExtendsLeft,
                    DrawLayer.GUI_Dialogue );


                // In rescue-mission nodes, talking to an NPC also claims the call with a
                // begin-rescue prompt anchored on that NPC, which suppresses the later follow and
                // interaction prompts.
                if ( this.CurrentChunk.Metadata.DungeonNode.GetIsNPCRescueMissionNode() )
                {
                    if ( !npc.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ) )
                    {
                        doNotRunMoreMessages = true;
                        inPoint = Game.Instance.PointToCursor( npc.CurrentLocation.X, npc.CurrentLocation.Y + 20 );

                        R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToBeginRescuingNPC" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), npc.GetEffectiveEntityName() ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                    }
                }
            }

            // True only while an intro-mission tombstone is showing its message; when false, the
            // opt-out tracker is reset below.
            bool displayingCurrentChunkStoryProgress = false;

            if ( !npcMessageRendered )
            {
                // Checked only when no NPC dialogue was drawn; the object needs actor instance
                // data and a non-empty MessageToShow.
                GameEntity objectWithMessage = this.GetCollidingMessageObject();
                if ( objectWithMessage != null && objectWithMessage.ActorInstanceSubData != null && objectWithMessage.ActorInstanceSubData.MessageToShow != "" )
                {
                    npcMessageRendered = true;
                    // Message objects always use portrait index 0, and their panel uses the same
                    // layout as the NPC panel above.
                    GameImage image = objectWithMessage.TypeData.ActorSubData.GetPortraitImage( 0 );
                    int xValue, yValue;

                    xValue = 16;
                    yValue = Mathf.CeilToInt( ChunkNonGUIHUD.LastMinimapMaxY ) + 20;

                    R.Draw9PartSprite( Game.defPanelTextWhite, xValue, yValue, image.SpriteWidth, image.SpriteHeight, true, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.DialogueNPC, ColorMath.White ), DrawLayer.GUI_Dialogue );

                    R.DrawImage( image, xValue, yValue, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.DialogueNPC, ColorMath.White ),
                        ShaderType.NormalImmuneToDiffuseOffsets, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_Dialogue );

                    int screenWidthToWorkWith = Game.Instance.ActualWidth - 80;
                    if ( screenWidthToWorkWith > 550 )
                        screenWidthToWorkWith = 550;

                    R.DrawSpriteTextAutosized( objectWithMessage.ActorInstanceSubData.MessageToShow, 162, yValue + 3,
                        screenWidthToWorkWith, 8, 3, AnchorLocation.DownLeft, ColorMath.White, BitmapFontType.SommetBlackSmallPlain,
                        14.5f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.DialogueNPC, false, Game.defPanelTextWhiteExtendsLeft,
                        DrawLayer.GUI_Dialogue );

                    // Tombstones in the intro mission also raise the opt-out popup for walking
                    // past a grave.
                    if ( objectWithMessage.TypeData.Type == GameEntityType.MessageTombstone && objectWithMessage.CurrentChunk != null && objectWithMessage.CurrentChunk.GetIsPartOfIntroMission() )
                    {
                        displayingCurrentChunkStoryProgress = true;
                        // The tracker fires the popup once per tombstone per visit: at a tombstone
                        // with ID 7 and tracker -1, the tracker becomes 7 and the popup shows;
                        // later calls at 7 do nothing; walking away resets it to -1, so returning
                        // shows it again, as does stepping straight onto another tombstone.
                        if ( NonSim_IDOfLastGameEntityToCauseTombstoneOptOutMessage != objectWithMessage.PrimaryKeyID )
                        {
                            NonSim_IDOfLastGameEntityToCauseTombstoneOptOutMessage = objectWithMessage.PrimaryKeyID;
                            //Show OptOut (also, for now, only when player is real individual player)
                            PopUpOptOutDoNotWorryMessageIfLocalPlayer( OptOutType.PlayerJustWalkedByAGraveInIntroMission );
                        }
                    }
                }
            }

            // Any call that shows no intro tombstone message, including one where NPC dialogue
            // took the panel, clears the tracker.
            if ( !displayingCurrentChunkStoryProgress )
                NonSim_IDOfLastGameEntityToCauseTombstoneOptOutMessage = -1;

            if ( !doNotRunMoreMessages )
            {
                // A separate NPC lookup, called with false as its second argument where the
                // dialogue lookup passed true; any NPC it returns that is not already being
                // rescued gets the follow prompt.
                if ( this.CurrentChunk.Metadata.DungeonNode.GetIsNPCRescueMissionNode() )
                {
                    npc = this.GetCollidingNPC( false, false );
                    if ( npc != null && !npc.GetHasCondition( OngoingConditionType.IsNPCBeingRescued ) )
                    {
                        doNotRunMoreMessages = true;
                        inPoint = Game.Instance.PointToCursor( npc.CurrentLocation.X, npc.CurrentLocation.Y + 20 );

                        R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToGetNPCToFollow" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), npc.GetEffectiveEntityName() ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                    }
                }
            }

            if ( !doNotRunMoreMessages )
            {
                // The last and lowest-priority check; the interaction interface type of the
                // colliding entity picks the prompt.
                GameEntity interactEntity = this.GetCollidingEntityWithInteractionPossibility();
                if ( interactEntity != null )
                {
                    // Computed before the switch, even for cases that end up drawing nothing.
                    inPoint = Game.Instance.PointToCursor( interactEntity.CurrentLocation.X, interactEntity.CurrentLocation.Y + 20 );
                    switch ( interactEntity.TypeData.PlayerInteractionInterfaceType )
                    {
                        case PlayerInteractionInterfaceType.StoryInterface:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToUse" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), interactEntity.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        case PlayerInteractionInterfaceType.CraftingInterface_Spellgem:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToUse" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), interactEntity.TypeData.Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        case PlayerInteractionInterfaceType.ChangeDifficultyInterface:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToChangeDifficulty" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        case PlayerInteractionInterfaceType.MissionExit:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToExitMission" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        // Mission details open the window for the mission the player is in and
                        // draw no text, yet still claim the call even when there is no mission.
                        case PlayerInteractionInterfaceType.ViewMissionDetails:
                            doNotRunMoreMessages = true;
                            Mission mission = this.GetActualMissionIAmIn();
                            if ( mission != null )
                                MissionDetailWindow.Instance.Show( this.CurrentChunk.Region, true, mission.MissionID );
                            break;
                        case PlayerInteractionInterfaceType.InteriorFastTravelExit:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToExitBuilding" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        case PlayerInteractionInterfaceType.AdviserGuardianStone:
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmForTipsAndAdvice" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        // The guardian power prompt needs both a settlement in the current chunk
                        // and the unlocked GuardianPowerScrolls mechanic; if either is missing,
                        // the case breaks out without setting the flag.
                        case PlayerInteractionInterfaceType.GuardianPowerInterface:
                            if ( this.CurrentChunk.GetSettlement() == null )
                                break;
                            if ( !GameMechanicTypeData.Lookup[(int)GameMechanicType.GuardianPowerScrolls].IsUnlockedCalculated )
                                break;
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToOpenGuardianPowerInterface" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        // The city structures prompt needs only a settlement in the current chunk.
                        case PlayerInteractionInterfaceType.ViewCityStructuresInterface:
                            if ( this.CurrentChunk.GetSettlement() == null )
                                break;
                            doNotRunMoreMessages = true;
                            R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToOpenViewCityStructuresInterface" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ) ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            break;
                        // With no interface type, an entity can offer both building placement and
                        // a transformation; both checks run, so both prompts can draw at the same
                        // anchor.
                        case PlayerInteractionInterfaceType.None:
                            if ( interactEntity.TypeData.CanReceivePlaceableBuilding != GameEntityType.None )
                            {
                                doNotRunMoreMessages = true;
                                // The building name comes from GameEntityTypeData.Lookup, indexed
                                // by the placeable type's integer value.
                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( "PressConfirmToPlaceBuilding" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), GameEntityTypeData.Lookup[(int)interactEntity.TypeData.CanReceivePlaceableBuilding].Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            }
                            if ( interactEntity.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None )
                            {
                                doNotRunMoreMessages = true;
                                // The message key comes from the entity's type data and is
                                // formatted with the binding and the name of the type it
                                // transforms into.
                                R.DrawSpriteTextAutosized( string.Format( Language.Current.GetValue( interactEntity.TypeData.MessageToShowAboutTransformationUponPlayerInteraction ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.Ingame_ConfirmOrAction2 ), GameEntityTypeData.Lookup[(int)interactEntity.TypeData.TransformsIntoUponPlayerInteraction].Name ), inPoint.X, inPoint.Y, Game.Instance.ActualWidth - 80, 0, 0, AnchorLocation.Down, ColorMath.White, BitmapFontType.SommetBlackSmallPlain, 15f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.MessageNPC, true, Game.defPanelTextWhite, DrawLayer.PreGUI_Popups );
                            }
                            break;
                    }
                }
            }
        }
    }
}
