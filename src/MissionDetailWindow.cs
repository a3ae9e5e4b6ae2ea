/*
 * Shows a palette-style dialogue listing one region's missions, with each mission's name, icon and
 * reward icons that show tooltips on hover, or, when there is no mission, how many turns remain
 * before one may be generated. Show stores the region, a mode flag and an optional mission ID
 * override. PerformPreGUILogic keeps the window drawn while a region is set, and SubclassPreRender
 * rebuilds the whole layout on each pass from RegionDetailWindow data. In mission-details mode the
 * window is transient: it closes itself unless Show keeps being called, and it shows no close
 * button.
 */
using System;
using System.Collections.Generic;

public class MissionDetailWindow : CustomPositioningWindow
{
        /// <summary>
        /// Single shared instance. The constructor is private, so callers reach the window only
        /// through Instance.
        /// </summary>
        public static MissionDetailWindow Instance = new MissionDetailWindow();

        private const int DESIRED_MINIMUM_WIDTH = 500;

        private ZenmevelButton closeButton = null;

        private Region regionBeingShown = null;

        private ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

		private bool isForViewingMissionDetails = false;
		/// <summary>
		/// Set by Show in mission-details mode. SubclassPreRender closes the window once more than
		/// 300 ms have passed since this time.
		/// </summary>
		private DateTime lastTimeRequestedForViewingMissionDetailsSinceEndOfLastPreRender = DateTime.Now;

        /// <summary>
        /// A value of -1 means no override. A value of 0 or more is passed to RegionDetailWindow
        /// and also switches the not-yet-available message to its secret variant.
        /// </summary>
        private int overrideShowMissionWithID = -1;

        private MissionDetailWindow() //constructor
        {
            this.IsPaletteStyleWindow = true;
            this.AllowsDragging = false;
            this.DrawLayer = DrawLayer.GUI_Dialogue;
        }

        protected override void SubclassReinitializeForNewGame()
        {
            base.SubclassReinitializeForNewGame();
            this.ToolbarText = "";
            this.regionBeingShown = null;
            this.isForViewingMissionDetails = false;
            this.overrideShowMissionWithID = -1;
			lastTimeRequestedForViewingMissionDetailsSinceEndOfLastPreRender = DateTime.Now;
        }

        protected override void SubclassInit()
        {
            base.SubclassInit();

            closeButton = this.AddButton( 100, 40, Language.Current.GetValue( "Close" ), delegate ()
            {
                this.Close();
            } );

            SetFromControls();
            // Enforces the 500-pixel minimum after SetFromControls has sized the window from its
            // controls.
            if ( Bounds.width < 500 )
                SetWidth( DESIRED_MINIMUM_WIDTH );
        }

        public override void PerformPreGUILogic()
        {
            ShouldBeDrawnNextGUIFrame = ( regionBeingShown != null );
        }

        protected override bool SubclassPreRender()
        {
            base.SubclassPreRender();


            // There is nothing to show, so the window closes and reports false for this pass.
            if ( regionBeingShown == null )
            {
                Close();
                return false;
            }

            Mission missionToUse = RegionDetailWindow.GetMissionToShow( overrideShowMissionWithID, regionBeingShown );
            
            if ( isForViewingMissionDetails )
            {
                // Example: after a Show at 0 ms, a pass at 250 ms keeps the window open, but if no
                // further Show arrives, the pass at 350 ms closes it.
                if ( ( DateTime.Now - lastTimeRequestedForViewingMissionDetailsSinceEndOfLastPreRender ).TotalMilliseconds > 300 )
                {
					Close();
					return false;
				}
                // In details mode a missing mission closes the window. In normal mode the window
                // instead shows the turns-until-available message further down.
                if ( missionToUse == null )
                {
					Close();
					return false;
				}
            }

            if ( Bounds.width < 500 )
                SetWidth( DESIRED_MINIMUM_WIDTH );

            //ToolbarText needs to use an overridden ID if provided, otherwise it might show the new generated mission instead of the one we have overridden
            if ( missionToUse != null )
                ToolbarText = missionToUse.GetMissionName( true, "" );
            else
                ToolbarText = "";

            this.CustomPositioning_SkipHeight(8);

            ZenmevelDoubleBufferedLabel label;

            if ( missionToUse != null )
            {
                label = this.CustomPositioning_GetNextTextLabel();
                label.Buffer.Add( missionToUse.GetMissionDescription() );
            
                label.SetFontType( BitmapFontType.SommetBlackOutline, 13f );
                this.CustomPositioning_SizeTextLabel( label );
                this.CustomPositioning_PositionControl( label, CustomPositioning_Justification.Left );
            }

            List<RegionDetailWindowEntry> entries = RegionDetailWindow.GetRegionDetailWindowEntriesFor( regionBeingShown, overrideShowMissionWithID, "\n" );
            
            for ( int i = 0; i < entries.Count; i++ )
            {
                RegionDetailWindowEntry entry = entries[i];

                // Only mission entries are listed, and other entry types returned for the region
                // are skipped.
                if ( entry.Type != RegionDetailWindowEntryType.Mission )
                    continue;

                label = this.CustomPositioning_GetNextTextLabel();
                label.Buffer.Add( entry.Name );
                
                label.SetFontType( BitmapFontType.SommetBlackOutline, 13f );
                this.CustomPositioning_SizeTextLabel( label );

                bool addLandingZoneCircles = false;
                // The icon is laid out only once it is loaded and has a texture, and then the name
                // label sits to its right, centred vertically on it. Otherwise the label is placed
                // alone at the left edge.
                if ( entry.Icon != null && !entry.Icon.CheckIfNeedsToLoad() )
                {
                    UnityEngine.Texture2D referringTexture = entry.Icon.GetTexture();
                    if ( referringTexture != null )
                    {
                        addLandingZoneCircles = true;
                        ZenmevelLabel labelMulti = this.CustomPositioning_GetNextIconLabel();
                        labelMulti.Image = entry.Icon;
                        // Tactical-unit icons use the entry's own scale instead of the default
                        // icon size.
                        if ( entry.UseSpecialRenderingForTacticalUnit )
                            this.CustomPositioning_SizeScaledIconLabel( labelMulti, entry.ScaleToApplyToIcon );
                        else
                            this.CustomPositioning_SizeIconLabel( labelMulti );
                        this.CustomPositioning_PositionControl( labelMulti, CustomPositioning_Justification.Left );
                        this.CustomPositioning_PositionControl( label, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically );
                    }
                }
                if ( !addLandingZoneCircles )
                    this.CustomPositioning_PositionControl( label, CustomPositioning_Justification.Left );

                this.CustomPositioning_SkipHeight(4);
                
                // The rewards form one row: a localized Rewards caption followed by one icon per
                // unit of each reward.
                if ( entry.MissionRewardEntries != null && entry.MissionRewardEntries.Count > 0 )
                {
                    this.CustomPositioning_SkipHeight(4);
                    this.CustomPositioning_BeginRow();
                    label = this.CustomPositioning_GetNextTextLabel();

                    label.Buffer.Add( Language.Current.GetValue( "Rewards" ) );

                    label.SetFontType( BitmapFontType.SommetBlackOutline, 13f );
                    this.CustomPositioning_SizeTextLabel( label );
                    this.CustomPositioning_PositionControl( label, CustomPositioning_Justification.Left );
                    bool hitAtLeastOneReward_SoTurnOnOverlay = false;

                    for ( int forRewards = 0; forRewards < entry.MissionRewardEntries.Count; forRewards++ )
                    {
                        MissionRewardEntry entryReward = entry.MissionRewardEntries[forRewards];

                        // A reward with no resource, power or placeholder type has nothing to draw
                        // and is skipped.
                        if ( entryReward.ResourceType == MaterialType.None && entryReward.PowerType == GuardianPowerType.None && entryReward.PlaceholderType == MissionRewardEntryPlaceholderType.None )
                            continue;

                        float iconSize = 1f;

                        IGameImage icon;
						ZenmevelControlMouseoverDelegate actionUnlessRightClickEmpty;
                        // Placeholder types are checked before resource and power, so a reward
                        // with a placeholder is drawn as that placeholder. Each branch picks an
                        // icon, a scale (0.5 for wind shelter and guardian powers, 1 otherwise)
                        // and a mouseover delegate. The delegate writes into the shared
                        // tooltipBuffer and passes the resulting string to the next tooltip.
                        if ( entryReward.PlaceholderType == MissionRewardEntryPlaceholderType.NPC )
                        {
                            icon = MacrogameLocationTypeData.imgNPCGold;
							// The NPC ID is copied into a local, so the delegate looks up the NPC
							// by that value when hovered. If the NPC has no entity, nothing is
							// written before the line is added.
							long idForMouseover = entry.MissionRescuableNPCID;
                            actionUnlessRightClickEmpty = delegate()
                            {
                                NPCStateDescriptor desc = World.Instance.FindDescriptorForNPC( idForMouseover );
                                if ( desc.Entity != null )
                                    desc.Entity.WriteStatisticsToBuffer( this.tooltipBuffer, GameEntity.StatisticsOutputMode.ForRescuableNPCTooltip, true );
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            };
                        }
                        else if ( entryReward.PlaceholderType == MissionRewardEntryPlaceholderType.WindShelter )
                        {
                            icon = MacrogameLocationTypeData.imgWindShelter;
                            iconSize = 0.5f;
                            actionUnlessRightClickEmpty = delegate ()
                            {
                                tooltipBuffer.Add( Language.Current.GetValue( "MissionReward_WindShelter" ) );
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            };

                        }
                        else if ( entryReward.PlaceholderType == MissionRewardEntryPlaceholderType.ExplodedIcePiratePatrolShip )
                        {
                            icon = MacrogameLocationTypeData.imgSabotageIcePiratePatrolShip;
                            iconSize = 1f;
                            actionUnlessRightClickEmpty = delegate ()
                            {
                                tooltipBuffer.Add( Language.Current.GetValue( "MissionReward_ExplodedIcePiratePatrolShip" ) );
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            };

                        }
                        else if ( entryReward.ResourceType != MaterialType.None )
                        {
                            MaterialTypeData pendingType = MaterialTypeData.Lookup[(int)entryReward.ResourceType];
                            icon = pendingType.GetStaticIcon();
                            actionUnlessRightClickEmpty = delegate ()
                            {
                                tooltipBuffer.Add( pendingType.GetMaterialName() );
                                tooltipBuffer.Add( "\n\n" );
                                tooltipBuffer.Add( pendingType.GetMaterialDescription() );
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            };
                        }
                        else
                        {
                            GuardianPowerTypeData pendingType = GuardianPowerTypeData.Lookup[(int)entryReward.PowerType];
                            icon = pendingType.Icon;
                            iconSize = 0.5f;
                            actionUnlessRightClickEmpty = delegate ()
                            {
                                pendingType.WriteDescriptionForGuardianPowerInterfaceTooltip( false, tooltipBuffer );
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            };
                        }

                        // An icon without a texture triggers its load, and the reward is left out
                        // of this pass. Because the layout is rebuilt on every pre-render, the
                        // reward appears once its texture is available.
                        if ( icon.GetTexture() == null )
                        {
                            icon.CheckIfNeedsToLoad();
                            continue;
                        }


                        // Draws one icon per unit, so a Quantity of 3 gives three identical icons
                        // side by side with the same tooltip, and a Quantity of 0 or less draws
                        // none.
                        for ( int forQuantity = 0; forQuantity < entryReward.Quantity; forQuantity++ )
                        {
                            CustomPositioning_Justification justification;
                            if ( hitAtLeastOneReward_SoTurnOnOverlay )
                                justification = CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically;
                            else
                                justification = CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically;

                            ZenmevelLabel rewardLabel = this.CustomPositioning_GetNextIconLabel();
                            rewardLabel.Image = icon;
                            this.CustomPositioning_SizeScaledIconLabel( rewardLabel, iconSize );
                            this.CustomPositioning_PositionControl( rewardLabel, justification );
                            rewardLabel.SetMouseoverDelegate( actionUnlessRightClickEmpty );
                            hitAtLeastOneReward_SoTurnOnOverlay = true;
                        }
                    }

                    this.CustomPositioning_EndRow();
                }

                this.CustomPositioning_SkipHeight(8);
            }

			if ( missionToUse == null )
			{
				//tell how long before mission may become available
				int gameTurnOverride = -1;
				bool isOneShotSecretMissionNode = false;
				// An override ID switches the query to secret missions tied to the controlled
				// entity's current chunk. gameTurnOverride takes that chunk's ChunkPrimaryKeyID,
				// and the chunk's dungeon node decides whether it is a one-shot secret mission
				// entrance. Without an override or a current chunk the value stays -1, which
				// selects WorldMap creation and the plain message key.
				if ( overrideShowMissionWithID >= 0 )
				{
					Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
					if ( chunk != null )
					{
						gameTurnOverride = chunk.ChunkPrimaryKeyID;
						if ( chunk.Metadata != null && chunk.Metadata.DungeonNode != null )
							isOneShotSecretMissionNode = chunk.Metadata.DungeonNode.GetIsOneShotSecretMissionEntranceNode();
					}
				}
				int turnsUntilCanBeGenerated = regionBeingShown.GetMayGenerateAMissionNow( false, gameTurnOverride == -1 ? MissionCreationType.WorldMap : MissionCreationType.SecretGeneral, isOneShotSecretMissionNode, gameTurnOverride );
				// The message is shown only when at least one turn remains, and a result of 0 or
				// less adds nothing.
				if ( turnsUntilCanBeGenerated > 0 )
				{
					label = this.CustomPositioning_GetNextTextLabel();
					label.Buffer.Add( string.Format( Language.Current.GetValue( gameTurnOverride == -1 ? "MayNotGenerateAnotherMissionFor" : "MayNotGenerateAnotherMissionFor_Secret" ), turnsUntilCanBeGenerated ) );

					label.SetFontType( BitmapFontType.SommetBlackOutline, 13f );
					this.CustomPositioning_SizeTextLabel( label );
					this.CustomPositioning_PositionControl( label, CustomPositioning_Justification.Left );
					this.CustomPositioning_SkipHeight(8);
				}
			}

            // Details mode is a transient view with no close button. In normal mode the button is
            // shown centred under the content.
            if ( this.isForViewingMissionDetails )
            {
                this.closeButton.IsVisible = this.closeButton.IsEnabled = false;
            }
            else
            {
                this.closeButton.IsVisible = this.closeButton.IsEnabled = true;
                this.CustomPositioning_PositionControl( this.closeButton, CustomPositioning_Justification.Center );
            }

            // After layout the window is resized to fit its controls. The 500-pixel minimum
            // applies only outside details mode, and the window is re-centred because its size can
            // change on every pass.
            SetFromControls( 0, 0, true );
            if ( !isForViewingMissionDetails && Bounds.width < 500 )
                SetWidth( DESIRED_MINIMUM_WIDTH );
            CenterWindow(); //Re-center

            return true;
        }

		public void Close()
		{
			// Closing goes through the new-game reset instead of a separate hide. This class's
			// part of that reset, SubclassReinitializeForNewGame, clears the region that
			// PerformPreGUILogic tests.
			ReinitializeForNewGame();
		}

        public void Show( Region RegionToShow, bool ForViewingMissionDetails, int OverrideShowMissionWithID )
        {
            // A null region is ignored, leaving the current display unchanged.
            if ( RegionToShow == null )
                return;

            this.ShouldBeDrawnNextGUIFrame = true;
            this.regionBeingShown = RegionToShow;
            this.isForViewingMissionDetails = ForViewingMissionDetails;
            this.overrideShowMissionWithID = OverrideShowMissionWithID;
			// Repeated calls in details mode refresh this timestamp, which is what keeps the
			// transient window open between passes.
			if ( isForViewingMissionDetails )
				lastTimeRequestedForViewingMissionDetailsSinceEndOfLastPreRender = DateTime.Now;
        }
    }
