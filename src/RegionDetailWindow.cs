/*
 * Builds the world-map HUD panel that describes the region under the local player's character, or
 * the deep sea when no region is found there. PerformPreGUILogic decides each frame whether the
 * window shows. SubclassPreRender then rebuilds every control through the CustomPositioning
 * helpers: a row per detail entry with its reward icons, an optional mission-cooldown line, a
 * header with the region icon, name and instructions, and a button that opens the guardian powers
 * interface. GetRegionDetailWindowEntriesFor gathers the entries into a static list that is reused
 * on every call. GetMissionToShow picks the mission for that list, either by an override ID or
 * from the region itself.
 */
#region using statements

using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Singleton panel: the constructor is private and the only instance is the static Instance field
/// at the end of the class.
/// </summary>
public class RegionDetailWindow : CustomPositioningWindow
{
    /// <summary>
    /// Makes a fixed, non-draggable palette-style window with a white-text panel background, drawn
    /// in the pre-GUI popup layer.
    /// </summary>
    private RegionDetailWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = DrawLayer.PreGUI_Popups;
    }

    /// <summary>
    /// Clears the two static working lists as well as the base state. Because they are static, this
    /// also empties a list that GetRegionDetailWindowEntriesFor handed out to any other caller.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        base.SubclassReinitializeForNewGame();
        workingGameEntityTypeCounts.Clear();
        workingRegionDetailWindowEntryList.Clear();
    }

    /// <summary>
    /// The width floor is applied three times: after the initial layout in SubclassInit, before the
    /// per-frame layout, and again after the window is sized to its controls.
    /// </summary>
    private const int DESIRED_MINIMUM_WIDTH = 500;

    /// <summary>
    /// Created once in SubclassInit. Each SubclassPreRender hides and disables it, and only the
    /// region branch moves it and turns it back on.
    /// </summary>
    private ZenmevelButton openGuardianPowersInterfaceButton = null;

    /// <summary>
    /// The window is sized to its controls and widened to the floor before the button is added, so
    /// the button is not part of that first measurement.
    /// </summary>
    protected override void SubclassInit()
    {
        base.SubclassInit();
        this.SetFromControls();
        if (Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);
        
        // The click delegate calls Show(true, false, FromWindowType.Normal) on the guardian power
        // interface singleton.
        openGuardianPowersInterfaceButton = AddButton(90, 64, Language.Current.GetValue("WorldMapHUD_OpenGuardianPowers"),
                                                      delegate { GuardianPowerInterface.Instance.Show(true, false, FromWindowType.Normal); });
    }

    /// <summary>
    /// The checks are tested in order and the first match hides the window. For example, a client
    /// with the chat popup open stops at the chat check. The window shows only when none match: not
    /// a multiplayer server, not at game start, no HUD-suppressing window or username popup, a
    /// local account with a controlled entity on the world map, and the escape, chat and reference
    /// menus all closed.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.RunStatus == RunStatus.GameStart)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount == null)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (!Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ChatPopup.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = true;
        

        // Runs on every hidden frame, not just the first. The shared entry lists are therefore
        // emptied for as long as the window stays hidden.
        if (!this.ShouldBeDrawnNextGUIFrame)
            this.ReinitializeForNewGame();
    }

    /// <summary>
    /// Shared by every mouseover delegate in this window. Each delegate writes into it and then
    /// calls GetStringAndResetForNextUpdate in the same call, so one tooltip's text never leaks
    /// into another's.
    /// </summary>
    private ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Returns false before building any control when there is no local account or controlled
    /// entity. Otherwise it rebuilds the whole layout and returns true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();
        if (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
            return false;
        Region regionForShowing = null;
        GameEntity playerEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        // A null result is treated as deep sea further down: no entries are listed and a
        // coordinate header is shown instead.
        regionForShowing = World.Instance.FindRegionAtWorldMapLocation(playerEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim);

        // Widens the window before the controls are laid out for this frame, as well as after they
        // have been measured.
        if (Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);

        if (regionForShowing != null)
        {
            // With the override set to -1, GetMissionToShow returns the region's available
            // non-secret mission. Here it only decides whether the mission-cooldown text is shown.
            Mission secretMission = GetMissionToShow(-1, regionForShowing);

            // The returned list is the shared static one, so it is read completely within this
            // loop before anything else can rebuild it. The four spaces are passed through to the
            // mission's entry builder as its expiration separator.
            List<RegionDetailWindowEntry> entries = GetRegionDetailWindowEntriesFor(regionForShowing, -1, "    ");
            for (int i = 0; i < entries.Count; i++)
            {
                RegionDetailWindowEntry entry = entries[i];

                ZenmevelDoubleBufferedLabel nameLabel = CustomPositioning_GetNextTextLabel();
                nameLabel.Buffer.Add(entry.Name);
                nameLabel.SetFontType(BitmapFontType.SommetBlackOutline, 12);
                CustomPositioning_SizeTextLabel(nameLabel);

                // Records whether the icon and name were placed side by side. If the icon is null,
                // still reports needing to load, or has no texture, the name is placed alone on
                // the left instead.
                bool hadRealIcon = false;
                if (entry.Icon != null && !entry.Icon.CheckIfNeedsToLoad())
                {
                    Texture2D iconTexture = entry.Icon.GetTexture();
                    if (iconTexture != null)
                    {
                        hadRealIcon = true;
                        ZenmevelLabel iconLabel = CustomPositioning_GetNextIconLabel();
                        iconLabel.Image = entry.Icon;
                        iconLabel.CenterVertically = true;
                        // Tactical unit entries use the per-type world-map scale taken from the
                        // unit's actor data. Every other icon is sized with 40.
                        if (entry.UseSpecialRenderingForTacticalUnit)
                            this.CustomPositioning_SizeScaledIconLabel(iconLabel, entry.ScaleToApplyToIcon);
                        else
                            this.CustomPositioning_SizeIconLabel(iconLabel, 40);
                        CustomPositioning_PositionControl(iconLabel, CustomPositioning_Justification.Left);
                        // Placed after the icon, to its right and centred vertically on it, so
                        // this must follow the icon's positioning.
                        this.CustomPositioning_PositionControl(nameLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically);
                        // Mission entries that name a commodity get a tooltip built from the
                        // material's name, a blank line and its description. Every other entry
                        // uses its own Description text.
                        if (entry.Type == RegionDetailWindowEntryType.Mission)
                        {
                            if (entry.MissionCommodityType != MaterialType.None)
                            {
                                // MaterialTypeData.Lookup is indexed by the enum's integer value.
                                // The type data is fetched once here and captured by the delegate.
                                MaterialTypeData materialTypeDataForDelegate = MaterialTypeData.Lookup[(int)entry.MissionCommodityType];
                                ZenmevelControlMouseoverDelegate mouseoverDelegate = delegate
                                    {
                                        tooltipBuffer.Add(materialTypeDataForDelegate.GetMaterialName());
                                        tooltipBuffer.Add("\n\n");
                                        tooltipBuffer.Add(materialTypeDataForDelegate.GetMaterialDescription());
                                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal); };
                                iconLabel.SetMouseoverDelegate(mouseoverDelegate);
                                nameLabel.SetMouseoverDelegate(mouseoverDelegate);
                            }
                            else
                            {
                                // The text is copied into a local so the delegate keeps the string
                                // itself, not the entry object, which belongs to the shared list
                                // rebuilt on the next call.
                                string entryDescriptionForDelegate = entry.Description;
                                ZenmevelControlMouseoverDelegate mouseoverDelegate = delegate
                                {
                                    tooltipBuffer.Add(entryDescriptionForDelegate);
                                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                                };
                                iconLabel.SetMouseoverDelegate(mouseoverDelegate);
                                nameLabel.SetMouseoverDelegate(mouseoverDelegate);
                            }
                        }
                        else
                        {
                            // Non-mission entries always use their plain description. The string
                            // is copied into a local for the same reason as the mission case.
                            string entryDescriptionForDelegate = entry.Description;
                            ZenmevelControlMouseoverDelegate mouseoverDelegate = delegate
                            {
                                tooltipBuffer.Add(entryDescriptionForDelegate);
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                            };
                            iconLabel.SetMouseoverDelegate(mouseoverDelegate);
                            nameLabel.SetMouseoverDelegate(mouseoverDelegate);
                        }
                    }
                }

                // Without a usable icon, the name label starts at the left edge on its own.
                if (!hadRealIcon)
                    CustomPositioning_PositionControl(nameLabel, CustomPositioning_Justification.Left);
                // Adds 4 after every entry; reward rows add another 4 before their row begins.
                this.CustomPositioning_SkipHeight(4);

                // Reward icons share one row with the "Rewards" label. Entries with a null or
                // empty reward list add no row at all.
                if (entry.MissionRewardEntries != null && entry.MissionRewardEntries.Count > 0)
                {
                    CustomPositioning_SkipHeight(4);
                    this.CustomPositioning_BeginRow();

                    ZenmevelDoubleBufferedLabel rewardLabel = CustomPositioning_GetNextTextLabel();
                    rewardLabel.Buffer.Add(Language.Current.GetValue("Rewards"));
                    rewardLabel.SetFontType(BitmapFontType.SommetBlackOutline, 13);
                    CustomPositioning_SizeTextLabel(rewardLabel);
                    CustomPositioning_PositionControl(rewardLabel, CustomPositioning_Justification.Left);

                    for (int j = 0; j < entry.MissionRewardEntries.Count; j++)
                    {
                        MissionRewardEntry reward = entry.MissionRewardEntries[j];
                        // Rewards with no resource, no power and no placeholder have nothing to
                        // draw and are skipped.
                        if (reward.ResourceType == MaterialType.None && reward.PowerType == GuardianPowerType.None && reward.PlaceholderType == MissionRewardEntryPlaceholderType.None)
                            continue;
                        
                        // The default scale is 1; the wind shelter and guardian power icons are
                        // halved to .5.
                        float scale = 1f;
                        IGameImage icon;
                        ZenmevelControlMouseoverDelegate mouseoverDelegate;
                        // Placeholder types are checked first, then the resource type. Everything
                        // else falls through to the guardian power branch, so a reward with both a
                        // resource and a placeholder shows only the placeholder icon.
                        if (reward.PlaceholderType == MissionRewardEntryPlaceholderType.NPC)
                        {
                            icon = MacrogameLocationTypeData.imgNPCGold;
                            // Only the NPC ID is captured, and the NPC is looked up when the mouse
                            // is over the icon. If no descriptor or entity is found, the tooltip
                            // line is added with whatever the buffer holds.
                            long idForMouseover = entry.MissionRescuableNPCID;
                            mouseoverDelegate = delegate
                                                    {
                                                        NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC(idForMouseover);
                                                        if (npc != null && npc.Entity != null)
                                                            npc.Entity.WriteStatisticsToBuffer(tooltipBuffer, GameEntity.StatisticsOutputMode.ForRescuableNPCTooltip, true);
                                                        
                                                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                                                    };
                        }
                        else if (reward.PlaceholderType == MissionRewardEntryPlaceholderType.WindShelter)
                        {
                            icon = MacrogameLocationTypeData.imgWindShelter;
                            scale = .5f;
                            mouseoverDelegate = delegate
                                                    {
                                                        tooltipBuffer.Add(Language.Current.GetValue("MissionReward_WindShelter"));
                                                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                                                    };
                        }
                        else if (reward.PlaceholderType == MissionRewardEntryPlaceholderType.ExplodedIcePiratePatrolShip)
                        {
                            icon = MacrogameLocationTypeData.imgSabotageIcePiratePatrolShip;
                            scale = 1f;
                            mouseoverDelegate = delegate
                                                    {
                                                        tooltipBuffer.Add(Language.Current.GetValue("MissionReward_ExplodedIcePiratePatrolShip"));
                                                        ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                                                    };
                        }
                        else if (reward.ResourceType != MaterialType.None)
                        {
                            // Resource rewards use the material's static icon, and their tooltip
                            // uses the same name, blank line and description layout as commodity
                            // missions.
                            MaterialTypeData materialTypeDataForDelegate = MaterialTypeData.Lookup[(int)reward.ResourceType];
                            icon = materialTypeDataForDelegate.GetStaticIcon();
                            mouseoverDelegate = delegate
                            {
                                tooltipBuffer.Add(materialTypeDataForDelegate.GetMaterialName());
                                tooltipBuffer.Add("\n\n");
                                tooltipBuffer.Add(materialTypeDataForDelegate.GetMaterialDescription());
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                            };
                        }
                        else
                        {
                            // Indexed by the power enum's integer value. The power's own
                            // description writer fills the tooltip buffer.
                            GuardianPowerTypeData guardianPowerTypeDataForDelegate = GuardianPowerTypeData.Lookup[(int)reward.PowerType];
                            icon = guardianPowerTypeDataForDelegate.Icon;
                            scale = .5f;
                            mouseoverDelegate = delegate
                            {
                                guardianPowerTypeDataForDelegate.WriteDescriptionForGuardianPowerInterfaceTooltip(false, tooltipBuffer);
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
                            };
                        }

                        // While the texture is missing, this starts the load and skips the reward
                        // for this build. The icon appears on a later rebuild once its texture
                        // exists.
                        if (icon.GetTexture() == null)
                        {
                            icon.CheckIfNeedsToLoad();
                            continue;
                        }

                        // Adds one icon per unit, so a Quantity of 3 shows three identical icons
                        // side by side. A quantity of 0 or less shows none.
                        for (int k = 0; k < reward.Quantity; k++)
                        {
                            ZenmevelLabel rewardIconLabel = CustomPositioning_GetNextIconLabel();
                            rewardIconLabel.Image = icon;
                            this.CustomPositioning_SizeScaledIconLabel(rewardIconLabel, scale);
                            CustomPositioning_PositionControl(rewardIconLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically);
                            rewardIconLabel.SetMouseoverDelegate(mouseoverDelegate);
                        }
                    }
                    this.CustomPositioning_EndRow();
                }
                // Adds 8 of spacing after each entry, whether or not it had rewards.
                CustomPositioning_SkipHeight(8);
            }
            if (secretMission == null)
            {
                int overrideShowMissionWithID = -1;
                bool ignoreOrActiveMissionChecks = false;
                // The override ID is always -1 here, so the WorldMap creation type and the
                // plain text key are what actually get used. A positive result is the number of
                // hours before another mission may appear.
                int expirationHours = regionForShowing.GetMayGenerateAMissionNow(false, 
                    overrideShowMissionWithID == -1 ? 
                        MissionCreationType.WorldMap : 
                        MissionCreationType.SecretGeneral,ignoreOrActiveMissionChecks,overrideShowMissionWithID);
                // Only positive values produce the line. For example, 5 is formatted into the
                // "MayNotGenerateAnotherMissionFor" text with 5 as its argument, while 0 or less
                // shows nothing.
                if (expirationHours > 0)
                {
                    ZenmevelDoubleBufferedLabel missionLabel = CustomPositioning_GetNextTextLabel();
                    missionLabel.Buffer.Add(
                        string.Format(Language.Current.GetValue(overrideShowMissionWithID == -1 ? "MayNotGenerateAnotherMissionFor" : "MayNotGenerateAnotherMissionFor_Secret"), expirationHours));
                    missionLabel.SetFontType(BitmapFontType.SommetBlackOutline, 13);
                    CustomPositioning_SizeTextLabel(missionLabel);
                    CustomPositioning_PositionControl(missionLabel, CustomPositioning_Justification.Left);
                    CustomPositioning_SkipHeight(8);
                }
            }
        }
        // Hidden and disabled by default on each build. The deep-sea branch leaves it that way,
        // and the region branch decides again after positioning it.
        this.openGuardianPowersInterfaceButton.IsVisible = this.openGuardianPowersInterfaceButton.IsEnabled = false;
        if (regionForShowing == null)
        {
            //deep sea
            
            GameEntity playerEntity2 = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
            // The text is formatted from the character's integer world-map X and Y, since no
            // region supplies a name here.
            string coordText = string.Format(Language.Current.GetValue("DeepSeaCoordinate"), playerEntity2.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, playerEntity2.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y);

            // The 256 by 64 header icon draws the deep-sea name text centred over its image.
            ZenmevelLabel iconLabel = CustomPositioning_GetNextIconLabel();
            iconLabel.Image = RegionTypeData.imgDeepSeaMenuIcon;
            iconLabel.SetWidth(256);
            iconLabel.SetHeight(64);
            iconLabel.ShouldDrawTextEvenWhenImageNotNull = true;
            iconLabel.CenterHorizontally = true;
            iconLabel.CenterVertically = true;
            iconLabel.SetText(Language.Current.GetValue("DeepSea_Name"), BitmapFontType.SommetBlackOutline, 13);
            CustomPositioning_PositionControl(iconLabel, CustomPositioning_Justification.Left);

            string entryDescriptionForDelegate = Language.Current.GetValue("DeepSea_Description");
            ZenmevelControlMouseoverDelegate mouseoverDelegateIcon = delegate
            {
                tooltipBuffer.Add(entryDescriptionForDelegate);
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };
            iconLabel.SetMouseoverDelegate(mouseoverDelegateIcon);

            // An empty 16-wide label acts as a spacer between the header icon and the text to its
            // right.
            ZenmevelDoubleBufferedLabel spacingLabel = CustomPositioning_GetNextTextLabel();
            spacingLabel.SetWidth(16);
            this.CustomPositioning_PositionControl(spacingLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);

            ZenmevelDoubleBufferedLabel coordLabel = CustomPositioning_GetNextTextLabel();
            coordLabel.Buffer.Add(coordText);
            coordLabel.SetFontType(BitmapFontType.SommetBlackOutline, 15);
            CustomPositioning_SizeTextLabel(coordLabel);
            this.CustomPositioning_PositionControl(coordLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);

            // Placed beneath the coordinate label rather than beside it.
            ZenmevelDoubleBufferedLabel challengeTooltipLabel = CustomPositioning_GetNextTextLabel();
            challengeTooltipLabel.Buffer.Add(Language.Current.GetValue("WorldMapHUD_DeepSea_TooltipInstructions"));
            challengeTooltipLabel.SetFontType(BitmapFontType.SommetBlackOutline, 11);
            CustomPositioning_SizeTextLabel(challengeTooltipLabel);
            this.CustomPositioning_PositionControl(challengeTooltipLabel, CustomPositioning_Justification.BottomJustifiedAgainstLastControl);
        }
        else
        {
            // The region header mirrors the deep-sea one but takes its image, name and tooltip
            // text from the region's type data.
            ZenmevelLabel iconLabel = CustomPositioning_GetNextIconLabel();
            iconLabel.Image = regionForShowing.TypeData.MenuIcon;
            iconLabel.SetWidth(256);
            iconLabel.SetHeight(64);
            iconLabel.ShouldDrawTextEvenWhenImageNotNull = true;
            iconLabel.CenterHorizontally = true;
            iconLabel.CenterVertically = true;
            iconLabel.SetText(regionForShowing.TypeData.Name, BitmapFontType.SommetBlackOutline, 13);
            CustomPositioning_PositionControl(iconLabel, CustomPositioning_Justification.Left);

            string entryDescriptionForDelegate = regionForShowing.TypeData.Description;
            ZenmevelControlMouseoverDelegate mouseoverDelegateIcon = delegate
            {
                tooltipBuffer.Add(entryDescriptionForDelegate);
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal);
            };
            iconLabel.SetMouseoverDelegate(mouseoverDelegateIcon);

            ZenmevelDoubleBufferedLabel spacingLabel = CustomPositioning_GetNextTextLabel();
            spacingLabel.SetWidth(16);
            this.CustomPositioning_PositionControl(spacingLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);

            // The button's top is aligned with the spacer. Its right anchor starts at the spacer's
            // right edge and moves further right if the instruction line is wider. For example, a
            // spacer ending at 300 and instructions ending at 420 put the button at x 430.
            float openGuardianPowersInterfaceButtonTop = spacingLabel.childBounds.y;
            float openGuardianPowersInterfaceButtonRight = spacingLabel.childBounds.xMax;
            
            ZenmevelDoubleBufferedLabel nameLabel = CustomPositioning_GetNextTextLabel();
            nameLabel.Buffer.Add(regionForShowing.RegionName);
            nameLabel.SetFontType(BitmapFontType.SommetBlackOutline, 15);
            CustomPositioning_SizeTextLabel(nameLabel);
            this.CustomPositioning_PositionControl(nameLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);

            // Instructions appear only when the region belongs to a super region with a continent,
            // because they format the continent's civilization progress and tier.
            if (regionForShowing.SuperRegion != null && regionForShowing.SuperRegion.Continent != null)
            {
                ZenmevelDoubleBufferedLabel challengeTooltipLabel = CustomPositioning_GetNextTextLabel();
                // Deep-sea ports use their own text. Other region types choose the in-ship text
                // when the character is in a deep-sea ship, and the general text otherwise. Every
                // variant receives the readable binding for ConfirmOrAction2, the progress and the
                // tier.
                switch (regionForShowing.TypeData.Type)
                {
                    case RegionType.DeepSeaPort:
                        challengeTooltipLabel.Buffer.Add(String.Format(Language.Current.GetValue("WorldMapHUD_DeepSeaPort_TooltipInstructions"),
                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2),
                            regionForShowing.SuperRegion.Continent.CurrentCivilizationProgress,
                            regionForShowing.SuperRegion.Continent.GetCurrentContinentTier()));
                        break;
                    default:
                        if (playerEntity.PlayerCharacterInstanceSubData != null &&
                            playerEntity.PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.InDeepSeaShip)
                            challengeTooltipLabel.Buffer.Add(String.Format(Language.Current.GetValue("WorldMapHUD_InShip_TooltipInstructions"),
                                                         Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2),
                                                        regionForShowing.SuperRegion.Continent.CurrentCivilizationProgress,
                                                        regionForShowing.SuperRegion.Continent.GetCurrentContinentTier()));
                        else
                            challengeTooltipLabel.Buffer.Add(String.Format(Language.Current.GetValue("WorldMapHUD_TooltipInstructions"),
                                                         Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2),
                                                        regionForShowing.SuperRegion.Continent.CurrentCivilizationProgress,
                                                        regionForShowing.SuperRegion.Continent.GetCurrentContinentTier()));
                        break;
                }
                
                challengeTooltipLabel.SetFontType(BitmapFontType.SommetBlackOutline, 11);
                CustomPositioning_SizeTextLabel(challengeTooltipLabel);
                this.CustomPositioning_PositionControl(challengeTooltipLabel, CustomPositioning_Justification.BottomJustifiedAgainstLastControl);
                // Only widens the anchor. A shorter instruction line leaves the button anchored to
                // the spacer.
                if (openGuardianPowersInterfaceButtonRight < challengeTooltipLabel.childBounds.xMax)
                    openGuardianPowersInterfaceButtonRight = challengeTooltipLabel.childBounds.xMax;
            }

            openGuardianPowersInterfaceButton.childBounds.y = openGuardianPowersInterfaceButtonTop;
            openGuardianPowersInterfaceButton.childBounds.x = openGuardianPowersInterfaceButtonRight + 10;
            // The button is usable only once the guardian power scrolls mechanic is unlocked.
            openGuardianPowersInterfaceButton.IsVisible = openGuardianPowersInterfaceButton.IsEnabled = GameMechanicTypeData.Lookup[(int)GameMechanicType.GuardianPowerScrolls].IsUnlockedCalculated;
        }

        // Resizes the window to fit the controls built this frame, then applies the width floor
        // again in case the content is narrower.
        this.SetFromControls(0, 0, true);
        if (Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);
        // Anchors the window 7 in from the left and bottom edges. With ActualHeight 1080 and a
        // height of 200, the top is at 873.
        SetPosition(7, Game.Instance.ActualHeight - Bounds.height - 7);
        return true;
    }


    /// <summary>
    /// Per-type tally of living unit members, keyed by the first entity found of each type. It is
    /// cleared before and after each use.
    /// </summary>
    private static List<Pair<GameEntity, int>> workingGameEntityTypeCounts = new List<Pair<GameEntity, int>>();
    /// <summary>
    /// Backing store for the returned list. One instance is reused by every call and cleared by
    /// SubclassReinitializeForNewGame.
    /// </summary>
    private static List<RegionDetailWindowEntry> workingRegionDetailWindowEntryList = new List<RegionDetailWindowEntry>();
    /// <summary>
    /// Entries are appended in a fixed order: vortex block, macrogame locations, hostile unit,
    /// environmental threat, mission, and then other players on a multiplayer client. Most sections
    /// add an entry only when it has an icon, but the hostile unit entry is added even if its icon
    /// is null.
    /// </summary>
    public static List<RegionDetailWindowEntry> GetRegionDetailWindowEntriesFor(Region RegionToCheck, int overrideShowMissionID, string MissionExpirationSeperator)
    {
        // The static list itself is returned, so each call wipes the previous result. Callers must
        // finish reading it before calling again.
        List<RegionDetailWindowEntry> toReturn = workingRegionDetailWindowEntryList;
        toReturn.Clear();
        if (RegionToCheck.BlockedByVortex)
        {
            RegionDetailWindowEntry blockedEntry = RegionDetailWindowEntry.Create();
            // A blocked region lists no vortex entry while the overlay image is null.
            if (RegionTypeData.imgBlockedByVortexOverlaySingleFrame != null)
                blockedEntry.Icon = RegionTypeData.imgBlockedByVortexOverlaySingleFrame;
            if (blockedEntry.Icon != null)
            {
                //there's no point in entering this in if we do not have an icon to show
                blockedEntry.Name = Language.Current.GetValue("BlockedByVortex_RegionDetailEntryName");
                blockedEntry.Description = Language.Current.GetValue("BlockedByVortex_RegionDetailEntryDescription");
                toReturn.Add(blockedEntry);
            }
        }
        if (RegionToCheck.MacrogameLocations != null)
        {
            for (int j = 0; j < RegionToCheck.MacrogameLocations.Count; j++)
            {
                MacrogameLocation macrogameLocation = RegionToCheck.MacrogameLocations[j];
                RegionDetailWindowEntry entry = RegionDetailWindowEntry.Create();
                ZenmevelPoint subIconOptionalPosition;
                // An entry is created for every location, but only those that yield an icon are
                // added to the list.
                entry.Icon = macrogameLocation.GetAppropriateIcon(RegionToCheck, out subIconOptionalPosition);
                if (entry.Icon != null)
                {//there's no point in entering this in if we do not have an icon to show
                    entry.Name = macrogameLocation.GetSummaryForRegionTooltip();
                    entry.Description = macrogameLocation.GetDescriptionForRegionTooltip();
                    toReturn.Add(entry);
                }
            }
        }
        TacticalUnit unitToShow = World.Instance.GetTacticalUnitToShowForRegionOrNull(RegionToCheck.RegionPrimaryKeyID);
        // Only units that are pillaging or guarding are listed. A guarding unit belonging to an
        // evil lieutenant or overlord is excluded, while the same unit pillaging is still shown.
        if (unitToShow != null && (unitToShow.WorldStatus == TacticalUnitWorldStatus.Pillaging || unitToShow.WorldStatus == TacticalUnitWorldStatus.Guarding))
        {
            if (!(unitToShow.WorldStatus==TacticalUnitWorldStatus.Guarding && (unitToShow.IsEvilLieutenantUnit || unitToShow.IsEvilOverlordUnit)))
            {
                workingGameEntityTypeCounts.Clear();
                GameEntity biggestRep = null;
                bool found = false;
                for (int j = 0; j < unitToShow.GameEntityIDs.Count; j++)
                {
                    NPCStateDescriptor desc = World.Instance.FindDescriptorForNPC(unitToShow.GameEntityIDs[j]);
                    // Missing descriptors or entities, members with no stamina left, and members
                    // treated as absent for display are left out of both the tally and the
                    // toughest-member search.
                    if (desc == null || desc.Entity == null || desc.Entity.CurrentStamina <= 0 || desc.Entity.GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
                        continue;

                    found = false;
                    for (int k = 0; k < workingGameEntityTypeCounts.Count; k++)
                    {
                        Pair<GameEntity, int> entry = workingGameEntityTypeCounts[k];
                        if (entry.LeftItem.TypeData == desc.Entity.TypeData)
                        {
                            found = true;
                            entry.RightItem = entry.RightItem + 1;
                            break;
                        }
                    }
                    if (!found)
                        workingGameEntityTypeCounts.Add(Pair<GameEntity, int>.Create(desc.Entity, 1));

                    // Tracks the member with the highest effective max stamina. The strict
                    // comparison keeps the earlier member on ties.
                    if (biggestRep == null || biggestRep.GetEffectiveMaxStamina(HealthMaxType.Normal) < desc.Entity.GetEffectiveMaxStamina(HealthMaxType.Normal))
                        biggestRep = desc.Entity;
                }
                // The toughest member is used unless some type has more than one living member.
                // For example, with one type A member of stamina 500 and three type B members of
                // stamina 100, the count check picks B. Among equal counts, the first type in the
                // list wins because the comparison is strict.
                GameEntity repForImage = biggestRep;
                int biggestPresentCount = 1;
                for (int j = 0; j < workingGameEntityTypeCounts.Count; j++)
                {
                    Pair<GameEntity, int> entry = workingGameEntityTypeCounts[j];
                    if (repForImage == null || entry.RightItem > biggestPresentCount)
                    {
                        repForImage = entry.LeftItem;
                        biggestPresentCount = entry.RightItem;
                    }
                }

                // Cleared straight away so no entity references stay in the static list between
                // calls.
                workingGameEntityTypeCounts.Clear();

                RegionDetailWindowEntry hostileEntry = RegionDetailWindowEntry.Create();
                // With no living member to show, a generic hostile icon is used, and the name text
                // is chosen only by whether the unit is pillaging or guarding.
                if (repForImage == null)
                {
                    hostileEntry.Icon = CommonStrategyAndCityMembers.imgHostileTacticalUnit;
                    if (unitToShow.WorldStatus == TacticalUnitWorldStatus.Pillaging)
                        hostileEntry.Name = Language.Current.GetValue("PillagingUnit_Name_DoNotHaveEntityReference");
                    else
                        hostileEntry.Name = Language.Current.GetValue("DenyingUnit_Name_DoNotHaveEntityReference");
                }
                else
                {
                    // The world-map image call also writes the horizontal flip into the entry
                    // through its out parameter. The entry is then marked for scaled tactical-unit
                    // drawing with the type's world-map scale.
                    hostileEntry.Icon = repForImage.CalculateImageToUseOnWorldMap(true, out hostileEntry.FlipX);
                    hostileEntry.UseSpecialRenderingForTacticalUnit = true;
                    hostileEntry.ScaleToApplyToIcon = repForImage.TypeData.ActorSubData.ScaleToShowOnWorldMap;
                    if (unitToShow.WorldStatus == TacticalUnitWorldStatus.Pillaging)
                        hostileEntry.Name = string.Format(Language.Current.GetValue("PillagingUnit_Name_HaveEntityReference"), repForImage.GetEffectiveEntityName());
                    else
                        hostileEntry.Name = string.Format(Language.Current.GetValue("DenyingUnit_Name_HaveEntityReference"), repForImage.GetEffectiveEntityName());
                }
                if (unitToShow.WorldStatus == TacticalUnitWorldStatus.Pillaging)
                    hostileEntry.Description = Language.Current.GetValue("PillagingUnit_Description");
                else
                    hostileEntry.Description = Language.Current.GetValue("DenyingUnit_Description");
                toReturn.Add(hostileEntry);
            }
        }

        // At most one environmental threat entry is added, taken from the threat based in this
        // region.
        MacrogameEnvironmentalThreat environmentalThreat = RegionToCheck.GetMacrogameEnvironmentalThreatBasedHere();
        if (environmentalThreat != null)
        {
            RegionDetailWindowEntry entry = RegionDetailWindowEntry.Create();
            entry.Icon = environmentalThreat.TypeData.WorldMapIcon;
            if (entry.Icon != null)
            {//there's no point in entering this in if we do not have an icon to show
                entry.Name = environmentalThreat.TypeData.Name;
                entry.Description = environmentalThreat.TypeData.Description;
                toReturn.Add(entry);
            }
        }

        // The override ID and separator are passed straight through. The mission's entry is kept
        // only if it has an icon.
        Mission mission = GetMissionToShow(overrideShowMissionID, RegionToCheck);
        if (mission != null)
        {
            RegionDetailWindowEntry missionEntry = mission.GetRegionDetailWindowEntry(MissionExpirationSeperator);
            if (missionEntry.Icon != null)
                toReturn.Add(missionEntry);  
        }

        // Applies only on multiplayer clients. Other active player accounts whose character stands
        // exactly on the region's world-map coordinates are listed by their display name; the
        // local account, and accounts without a controlled entity or character data, are skipped.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
        {
            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if (!account.ServerSaysThisPlayerAccountIsActiveNonSim)
                    continue;
                
                // Assumes the local player account is set whenever this runs on a client.
                if (account.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                    continue;

                GameEntity Entity = account.CurrentlyControlledEntity;
                if (Entity == null)
                    continue;
                if (Entity.PlayerCharacterInstanceSubData == null)
                    continue;

                if (Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X != RegionToCheck.WorldMapCoordinateX)
                    continue;
                if (Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y != RegionToCheck.WorldMapCoordinateY)
                    continue;

                RegionDetailWindowEntry entry = RegionDetailWindowEntry.Create();
                entry.Icon = MacrogameLocationTypeData.imgNPC;
                if (entry.Icon != null)
                {//there's no point in entering this in if we do not have an icon to show
                    entry.Name = account.GetNameForShowingToOtherPlayers();
                    entry.Description = Language.Current.GetValue("AnotherPlayer");
                    toReturn.Add(entry);
                }
            }
        }


        return toReturn;
    }

    /// <summary>
    /// With an ID other than -1, the region argument is ignored and the local character is
    /// required. The mission is looked for first in the character's current chunk and then on its
    /// continent, and either result is discarded unless its ID matches. With -1, the region's
    /// available non-secret mission is returned. Null means nothing was found.
    /// </summary>
    public static Mission GetMissionToShow(int overrideShowMissionWithID, Region regionBeingShown)
    {
        Mission secretMission = null;
        if (overrideShowMissionWithID != -1)
        {
            // The chunk may be null, for example away from the chunk; the lookup then falls
            // through to the continent search by ID.
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
                secretMission = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetSecretMissionOrNull();
            if (secretMission != null && secretMission.MissionID != overrideShowMissionWithID)
                secretMission = null;

            if (secretMission == null)
                secretMission = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk().GetMissionByID(overrideShowMissionWithID);
            if (secretMission != null && secretMission.MissionID != overrideShowMissionWithID)
                secretMission = null;
        }
        else
            secretMission = regionBeingShown.GetAvailableNonSecretMission();
        return secretMission;
    }

    /// <summary>
    /// Returns false for every key bind and does nothing else.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        return false;
    }

    /// <summary>
    /// Created when the class is first used. It is the only way to reach the window, because the
    /// constructor is private.
    /// </summary>
    public static RegionDetailWindow Instance = new RegionDetailWindow();
}
