/*
 * Draws a corner map of one dungeon, either the one around the local player's relevant chunk or an
 * overridden one, as a vector line batch plus one clickable screen zone per scouted node. On top
 * of that it draws player, target and warp markers, a title showing discovered and visited
 * percentages, and a help button. Each frame, UpdateNonSim syncs visibility with the warp-room
 * rule and the saved setting, flags a refresh when the resolution changes, and pans the map from
 * key binds. Render then tears the map down or calls RenderForDungeon, which rebuilds zones and
 * vectors only when the dungeon or chunk ID changes and redraws the overlays every frame. Keyboard
 * pans build up in total offsets that are reapplied after each rebuild. Clicking a node shows its
 * description and can ask to confirm a warp to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonMap
{
	/// <summary>
	/// Single shared instance; the constructor is private, so every caller works on this one object
	/// and its cached render state.
	/// </summary>
	public static DungeonMap Instance = new DungeonMap();

	private DungeonMap()
	{ }

	//this may change next frame
	public static bool CalculateIsLocalPlayerInWarpRoomNonSim()
	{
		// The server process and the game-start state return false before the local account's
		// entity chain is read.
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart )
			return false;

		// Each link of the chain is null-checked in order, so a player with no chunk, no metadata
		// or no dungeon node counts as not being in a warp room.
		if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null ||
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata == null ||
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode == null )
			return false;

		// Only the InteriorWarpGate node type counts as a warp room.
		return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorWarpGate;
	}

	/// <summary>
	/// Returns -1 for the server or game start, -2 when there is no controlled entity or chunk, and
	/// otherwise the chunk's primary key. Render compares successive results, so a move between the
	/// two sentinels also counts as a change.
	/// </summary>
	public static int CalculateLocalPlayerInChunkIDNonSim()
	{
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart )
			return -1;

		if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null )
			return -2;

		return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;
	}

	#region Parts of the map

	/// <summary>
	/// Holds one zone per scouted node, rebuilt in RenderForDungeon. RelatedEntityID carries the
	/// node ID and RelatedBool the warp-gate flag, and the marker loops find nodes by matching
	/// RelatedEntityID.
	/// </summary>
	public readonly List<ZenmevelRawGUIActiveScreenZone> NodeActiveScreenZones = new List<ZenmevelRawGUIActiveScreenZone>();
	/// <summary>
	/// Created lazily the first time the help button is drawn; clears only disable it, so the same
	/// zone and handler are reused.
	/// </summary>
	public ZenmevelRawGUIActiveScreenZone MapHelpActiveScreenZone = null;

	/// <summary>
	/// The map is drawn only while this is true. ToggleVisible turns it on, and any full
	/// ReinitializeForNewGame forces it off.
	/// </summary>
	public bool IsVisible = false;

	/// <summary>
	/// Y of the title text from the last render, or -1 when nothing was drawn.
	/// </summary>
	public int LastRenderedTopY = -1;
	/// <summary>
	/// Last result of CalculateLocalPlayerInChunkIDNonSim seen by Render; a different value
	/// triggers a full reinitialization.
	/// </summary>
	int LastLocalPlayerInChunkID = -1;
	/// <summary>
	/// Dungeon ID behind the current zones and vectors; -1 forces RenderForDungeon to rebuild.
	/// </summary>
	int LastRenderedDungeonID = -1;
	/// <summary>
	/// Player chunk ID at the last rebuild; a mismatch with the current chunk also forces a
	/// rebuild.
	/// </summary>
	int ChunkIDAtLastRender = -1;

	/// <summary>
	/// Stores the node bars; it is cleared and refilled on every rebuild and moved in place when
	/// panning.
	/// </summary>
	ZenmevelVectorLineBatch vectorLineBatch = ZenmevelVectorLineBatch.Create( DrawLayer.GUI_RegionAndDungeonMaps );

	/// <summary>
	/// When 0 or more, the dungeon with this ID in the relevant chunk's region is shown instead of
	/// the current one. GetRelevantDungeon drops it when it equals the current dungeon or cannot be
	/// found, and Render drops it on a chunk change.
	/// </summary>
	public int OverridingDungeonIDToRender = -1;

	/// <summary>
	/// Read and cleared by UpdateNonSim, which sets it itself whenever the resolution changes.
	/// </summary>
	public bool MapShouldRefreshOnNextDisplay = false;


	#endregion

	#region event processing
	/// <summary>
	/// Inside a warp room, the call is forced to turn the map on only and to leave the saved
	/// setting alone, so the map cannot be closed there and the preference is kept. Turning the map
	/// off goes through a full ReinitializeForNewGame, which hides the map and tears down zones and
	/// vectors.
	/// </summary>
	public void ToggleVisible( bool ShouldPlaySounds, bool OnlyTurnOnInsteadOfToggle, bool ShouldChangePermanentSetting )
	{
		bool localPlayerIsInWarpRoom = DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim();

		if ( localPlayerIsInWarpRoom )
		{
			OnlyTurnOnInsteadOfToggle = true;
			ShouldChangePermanentSetting = false;
		}

		// A visible map with only-turn-on set is left unchanged, apart from the saved setting and
		// the region-map refresh below.
		if ( IsVisible )
		{
			if ( !OnlyTurnOnInsteadOfToggle )
			{
				// The full reinit is what sets IsVisible to false here.
				ReinitializeForNewGame( true );

				if ( ShouldPlaySounds )
					Game.Instance.PlaySound( "Constrain", SoundType.Interface );
			}
		}
		else
		{
			// Only the flag is set; while the map was hidden, Render kept LastRenderedDungeonID at
			// -1, so the next render rebuilds the map.
			IsVisible = true;
			if ( ShouldPlaySounds )
				Game.Instance.PlaySound( "Extend", SoundType.Interface );
		}

		// Saves the resulting IsVisible. UpdateNonSim compares the map against this value every
		// frame.
		if ( ShouldChangePermanentSetting )
			Game.Instance.GameSettings.LastShowDungeonMap = IsVisible;

		// The region map is always asked to refresh, whatever branch ran above.
		RegionMap.Instance.MapShouldRefreshOnNextDisplay = true;
	}

	/// <summary>
	/// Resolution seen at the last update. A full reinit zeroes it so that the next UpdateNonSim
	/// sees a change and sets the refresh flag.
	/// </summary>
	private int resolutionActualWidthBeforeLastUpdateNonSim = 0;
	private int resolutionActualHeightBeforeLastUpdateNonSim = 0;

	/// <summary>
	/// Clearing the cached IDs makes the next RenderForDungeon rebuild. A partial reset (false)
	/// keeps visibility, zones and vectors, which the rebuild replaces anyway. A full reset also
	/// hides the map, disables every zone, forgets the resolution and empties the line batch.
	/// </summary>
	public void ReinitializeForNewGame( bool IsFullRefresh )
	{
		LastRenderedDungeonID = -1;
		LastRenderedTopY = -1;
		LastRenderedDungeonID = -1;
		ChunkIDAtLastRender = -1;

		// Any reinitialization uses up a pending refresh request.
		MapShouldRefreshOnNextDisplay = false;

		if ( IsFullRefresh )
		{
			IsVisible = false;

			ClearAllRawGUIZones();

			resolutionActualWidthBeforeLastUpdateNonSim = 0;
			resolutionActualHeightBeforeLastUpdateNonSim = 0;

			//if we have a new game, they may be of different sizes, so lets recreate our line pool
			vectorLineBatch.Clear();
		}
	}

	/// <summary>
	/// Only the dungeon ID is reset, so RenderForDungeon's mismatch check rebuilds the map on its
	/// next call with no change to visibility or pan offsets.
	/// </summary>
	public void ResetDungeonRenderDueToNewChunkMetadata()
	{
		LastRenderedDungeonID = -1;
	}

	#endregion


	#region true map moving
	/// <summary>
	/// Dungeon the pan offsets belong to. The offsets survive rebuilds for the same dungeon, such
	/// as chunk changes, and are zeroed when a different dungeon is rebuilt.
	/// </summary>
	int lastRenderedDungeonIDForTotalOffset = -1;
	/// <summary>
	/// Running sum of keyboard pans in screen pixels. A rebuild places zones and vectors at
	/// unpanned base positions, so this sum is reapplied afterwards.
	/// </summary>
	int totalDungeonScreenOffsetX = 0;
	int totalDungeonScreenOffsetY = 0;

	//called when we reposiion screen zones
	public void UpdateToTotalDungeonScreenOffsets()
	{
		// The same shift goes to both vectors and zones so that hit areas stay on top of the drawn
		// bars.
		vectorLineBatch.MoveAllPointsBy( totalDungeonScreenOffsetX, totalDungeonScreenOffsetY );

		ShiftAllScreenZones( totalDungeonScreenOffsetX, totalDungeonScreenOffsetY );
	}


	/// <summary>
	/// Node that gets the target marker, and only when the player's own dungeon is shown outside a
	/// warp room.
	/// </summary>
	public int TargetDungeonNodeID = 0;

	/// <summary>
	/// Updated on every mouse-down on a node zone, including clicks that do not lead to a warp.
	/// </summary>
	public DateTime LastMapClickedTime = DateTime.Now;
	/// <summary>
	/// Warp clicks within 1000 ms of this time are ignored.
	/// </summary>
	private DateTime LastWarpAttemptTime = DateTime.Now;


	/// <summary>
	/// Steps run in this order: visibility sync, resolution check, pending refresh, then panning.
	/// Panning only runs while node zones exist.
	/// </summary>
	public void UpdateNonSim()
	{
		bool localPlayerIsInWarpRoom = DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim();

		// In a warp room, the map is forced on silently and the setting is not saved.
		if ( localPlayerIsInWarpRoom && !IsVisible )
		{
			ToggleVisible( false, true, false );
		}
		// Outside a warp room, visibility follows the saved setting. A plain toggle flips the map,
		// and the setting is left alone. This also closes a map that a warp room forced open when
		// the setting is off.
		if ( !localPlayerIsInWarpRoom && IsVisible != Game.Instance.GameSettings.LastShowDungeonMap )
		{
			ToggleVisible( false, false, false );
		}

		// Also true on the first update after a full reinit, which zeroes the stored size.
		if ( resolutionActualWidthBeforeLastUpdateNonSim != Game.Instance.ActualWidth || resolutionActualHeightBeforeLastUpdateNonSim != Game.Instance.ActualHeight )
		{
			MapShouldRefreshOnNextDisplay = true;
			resolutionActualWidthBeforeLastUpdateNonSim = Game.Instance.ActualWidth;
			resolutionActualHeightBeforeLastUpdateNonSim = Game.Instance.ActualHeight;
		}

		// A hidden map just drops the request, because showing it later rebuilds anyway. A visible
		// map gets a partial reset, so the next render rebuilds at the new size.
		if ( MapShouldRefreshOnNextDisplay )
		{
			if ( !IsVisible )
				MapShouldRefreshOnNextDisplay = false;
			else
			{
				//this will re-set it
				ReinitializeForNewGame( false );
				// A partial reset does not touch IsVisible; the map stays on.
				IsVisible = true;
				MapShouldRefreshOnNextDisplay = false;
			}
		}




		//add camera moving
		if ( NodeActiveScreenZones.Count <= 0 )
			return;

		// 200 pixels per second scaled by the frame delta and truncated. For example, a delta of
		// 0.016 gives 3.2, which becomes 3 px. A delta below 0.005 gives 0, so nothing moves that
		// frame.
		int moveAmount = (int)( 200 * Game.Instance.GameDeltaTime );

		// Each direction is tested on its own, so opposite keys cancel out. Every move shifts
		// vectors, zones and the running total together, which keeps a later rebuild's reapplied
		// offset right.
		if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftWest_UKB1] != InputSource.None )
		{
			vectorLineBatch.MoveAllPointsBy( -moveAmount, 0 );
			ShiftAllScreenZones( -moveAmount, 0 );
			totalDungeonScreenOffsetX -= moveAmount;
		}
		if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftEast_UKB1] != InputSource.None )
		{
			vectorLineBatch.MoveAllPointsBy( moveAmount, 0 );
			ShiftAllScreenZones( moveAmount, 0 );
			totalDungeonScreenOffsetX += moveAmount;
		}
		if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftDown_UKB1] != InputSource.None )
		{
			vectorLineBatch.MoveAllPointsBy( 0, moveAmount );
			ShiftAllScreenZones( 0, moveAmount );
			totalDungeonScreenOffsetY += moveAmount;
		}
		if ( Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftUp_UKB1] != InputSource.None )
		{
			vectorLineBatch.MoveAllPointsBy( 0, -moveAmount );
			ShiftAllScreenZones( 0, -moveAmount );
			totalDungeonScreenOffsetY -= moveAmount;
		}
	}
	#endregion

	/// <summary>
	/// Runs a chunk-change check first, then hides or tears down the map, or else draws the
	/// relevant dungeon.
	/// </summary>
	public void Render( UnityRenderer R )
	{
		// The sentinels -1 and -2 take part in the comparison just like real chunk IDs.
		int newPlayerInChunkID = CalculateLocalPlayerInChunkIDNonSim();
		if ( this.LastLocalPlayerInChunkID != newPlayerInChunkID )
		{
			this.LastLocalPlayerInChunkID = newPlayerInChunkID;

			//disable this
			this.OverridingDungeonIDToRender = -1;

			//refresh from scratch
			this.ReinitializeForNewGame( true );
		}

		// The map is not drawn on the server, at game start, without a controlled entity, or while
		// the entity is on the world map.
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
			Game.Instance.RunStatus == RunStatus.GameStart ||
			Game.Instance.LocalPlayerAccount == null ||
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly )
		{
			// Visibility is kept across this teardown because the full reinit would clear it. The
			// teardown only runs while zones exist.
			bool oldIsVisible = this.IsVisible;
			if ( this.NodeActiveScreenZones.Count > 0 )
				this.ReinitializeForNewGame( true );
			this.IsVisible = oldIsVisible;
			// Resetting these makes drawing resume with a full rebuild.
			this.LastRenderedTopY = -1;
			this.LastRenderedDungeonID = -1;
		}
		else
		{
			// A hidden map has its zones torn down so that they stop taking mouse input.
			if ( !this.IsVisible )
			{
				if ( this.NodeActiveScreenZones.Count > 0 )
					this.ReinitializeForNewGame( true );
				this.LastRenderedTopY = -1;
				this.LastRenderedDungeonID = -1;
			}
			else
			{
				// Hostiles count only when the player is not invincible this frame. With no
				// current chunk the value stays false. It only decides whether the help button is
				// drawn.
				bool monstersAreNearby = false;

				if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
					monstersAreNearby = !Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.IsInvincibleThisFrame &&
					                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetHasAnyHostiles();

				// May pass null; RenderForDungeon handles that by clearing everything.
				RenderForDungeon( this.GetRelevantDungeon(), monstersAreNearby, R );
			}
		}
	}

	/// <summary>
	/// Region of the chunk the game treats as relevant for audio and visuals, or null when there is
	/// none.
	/// </summary>
	Region GetRelevantRegion()
	{
		Chunk activeChunk = Game.Instance.GetChunkOfAudioVisualRelevance(
			false );

		if ( activeChunk == null )
			return null;

		return activeChunk.Region;
	}

	/// <summary>
	/// Works from the audio-visual chunk, not the controlled entity's own chunk, and falls back to
	/// that chunk's dungeon when there is no valid override.
	/// </summary>
	DungeonMetadata GetRelevantDungeon()
	{
		Chunk activeChunk = Game.Instance.GetChunkOfAudioVisualRelevance(
			false );

		if ( activeChunk == null ||
			 activeChunk.Region == null ||
			 activeChunk.Metadata == null )
			return null;

		// An override naming the dungeon already shown adds nothing and is dropped.
		if ( OverridingDungeonIDToRender == activeChunk.Metadata.DungeonNode.Dungeon.DungeonID )
			OverridingDungeonIDToRender = -1;

		if ( OverridingDungeonIDToRender >= 0 )
		{
			// The lookup only searches the chunk's region. An ID that is not found clears the
			// override and falls through to the current dungeon.
			DungeonMetadata dun = activeChunk.Region.FindDungeonByID( OverridingDungeonIDToRender );

			if ( dun == null )
				OverridingDungeonIDToRender = -1;
			else
				return dun;
		}

		return activeChunk.Metadata.DungeonNode.Dungeon;
	}

	/// <summary>
	/// Has two phases. The costly rebuild of zones and vectors runs only when the dungeon or the
	/// player's chunk changed. The overlays (other players, player and target markers, warp icons,
	/// title, help button) are drawn every frame.
	/// </summary>
	private void RenderForDungeon( DungeonMetadata Dungeon, bool ChunkHasMonsters, UnityRenderer R )
	{
		// When there is nothing drawable, everything is cleared and the IDs are reset, so a later
		// drawable dungeon rebuilds.
		if ( Dungeon == null ||
			!Dungeon.ShouldBeDrawn )
		{
			this.LastRenderedTopY = -1;
			this.LastRenderedDungeonID = -1;

			this.ClearAllRawGUIZones();

			this.vectorLineBatch.Clear();

			return;
		}

		// Stays -1 when the player has no current chunk.
		int chunkID = -1;
		if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
			chunkID = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;

		//spot the differences - render if the dungeon or the chunk has changed
		if ( this.LastRenderedDungeonID != Dungeon.DungeonID || this.ChunkIDAtLastRender != chunkID )
		{
			// Pan offsets carry over across chunk changes within one dungeon and are zeroed only
			// when the dungeon differs.
			if ( lastRenderedDungeonIDForTotalOffset != Dungeon.DungeonID )
			{
				//reset on a hard dungeon change
				totalDungeonScreenOffsetX = 0;
				totalDungeonScreenOffsetY = 0;
			}


			this.ClearAllRawGUIZones();

			// A width under 1024 gives level 1. Otherwise level 2 applies when the node count
			// passes the threshold for the width band, and level 3 otherwise. For example, 25
			// nodes at width 1300 fail the first band but match the 20/1400 band, giving 2. At
			// width 1500 no band matches, giving 3.
			int detailLevel = 3;
			if ( Game.Instance.ActualWidth < 1024 )
				detailLevel = 1;
			else if ( Dungeon.DungeonNodeList.Count > 14 && Game.Instance.ActualWidth < 1200 )
				detailLevel = 2;
			else if ( Dungeon.DungeonNodeList.Count > 20 && Game.Instance.ActualWidth < 1400 )
				detailLevel = 2;
			else if ( Dungeon.DungeonNodeList.Count > 26 && Game.Instance.ActualWidth < 1600 )
				detailLevel = 2;
			else if ( Dungeon.DungeonNodeList.Count > 32 && Game.Instance.ActualWidth < 1800 )
				detailLevel = 2;

			// The Min/Max bounds and each node's Draw fields read below are used after this call
			// at the chosen detail level.
			Dungeon.CalculateDrawData( true, detailLevel );

			this.lastRenderedDungeonIDForTotalOffset = Dungeon.DungeonID;
			this.LastRenderedDungeonID = Dungeon.DungeonID;
			this.ChunkIDAtLastRender = chunkID;

			// Anchors the map to the bottom-right with a 10 px margin. For example, width 1920,
			// MinX -40 and MaxX 260 give baseX 1610, which becomes 1650 after the MinX shift. The
			// leftmost node lands at 1610 and the right edge at 1910.
			int baseX = Game.Instance.ActualWidth - ( Dungeon.MaxX - Dungeon.MinX ) - 10;
			int baseY = Game.Instance.ActualHeight - ( Dungeon.MaxY - Dungeon.MinY ) - 10;


			if ( baseX < 0 )
				baseX = 0;
			if ( Dungeon.MinX < 0 )
				baseX -= Dungeon.MinX;

			// If the map is taller or wider than the screen, the base is clamped to 0, and the
			// negative-minimum shift still keeps the top or left node on screen.
			if ( baseY < 0 )
				baseY = 0;
			if ( Dungeon.MinY < 0 )
				baseY -= Dungeon.MinY;



			// Vectors are counted in a first pass because StartDefiningVectors needs the total up
			// front.
			int numberOfVectors = 0;
			DungeonNode node;
			for ( int i = 0 ; i < Dungeon.DungeonNodeList.Count ; i++ )
			{
				node = Dungeon.DungeonNodeList[i];
				// Unscouted nodes get neither a zone nor bars.
				if ( !node.HasBeenScouted )
					continue;

				numberOfVectors += this.GetNumberOfVectorsNeededForDrawing( node );

				// The zone name includes the loop index i.
				ZenmevelRawGUIActiveScreenZone screenZone = ZenmevelRawGUIActiveScreenZone.Create( "DungeonMap\nDungeonNodeList\n" + i, true );
				screenZone.RelatedEntityID = node.NodeID;
				screenZone.RelatedBool = node.HasWarpGate;

				// The node ID is copied to a local so that each delegate captures its own value.
				int nodeIDForDelegate = node.NodeID;
				screenZone.HandleMouseEventDelegate = delegate ( ZenmevelMouseInput MouseInput )
				{ return this.HandleMouseEvent_Node( MouseInput, nodeIDForDelegate ); };
				NodeActiveScreenZones.Add( screenZone );

				// Zones start at unpanned base positions; UpdateToTotalDungeonScreenOffsets
				// applies the pan at the end.
				screenZone.ScreenRectangle.X = baseX + node.DrawX;
				screenZone.ScreenRectangle.Y = baseY + node.DrawY;
				screenZone.ScreenRectangle.Width = node.DrawWidth;
				screenZone.ScreenRectangle.Height = node.DrawHeight;

				screenZone.Enable();
			}

			this.vectorLineBatch.Clear();

			// Each scouted node needs at least 3 vectors, so a total under 2 means none were
			// scouted. The return also skips the pan step, but no zones exist in that case.
			if ( numberOfVectors < 2 )
				return; //then there are no nodes to draw

			// This pass goes over the same scouted nodes and must add exactly the counted number
			// of vectors, so AddVectorsForDrawingAtScreenCoordinates and
			// GetNumberOfVectorsNeededForDrawing have to stay in step.
			this.vectorLineBatch.StartDefiningVectors( numberOfVectors );
			for ( int i = 0 ; i < Dungeon.DungeonNodeList.Count ; i++ )
			{
				node = Dungeon.DungeonNodeList[i];
				if ( !node.HasBeenScouted )
					continue;
				this.AddVectorsForDrawingAtScreenCoordinates( node, baseX + node.DrawX, baseY + node.DrawY, vectorLineBatch );
			}
			this.vectorLineBatch.EndAddingVectors();

			this.UpdateToTotalDungeonScreenOffsets();
		}


		// Other players are shown only when they have an entity, valid saved region and chunk IDs,
		// the local player's region, and an active flag from the server.
		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
		{
			int localPlayerDungeonNodeID = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.NodeID;
			ChunkMetadata otherPlayerChunkMetadata = null;

			for ( int i = 0 ; i < World.Instance.AllPlayerAccounts.Count ; i++ )
			{
				PlayerAccount otherPlayerAccount = World.Instance.AllPlayerAccounts[i];
				if ( otherPlayerAccount == Game.Instance.LocalPlayerAccount ||
					 otherPlayerAccount.CurrentlyControlledEntity == null ||
					 otherPlayerAccount.SavedRegionID < 0 ||
					 otherPlayerAccount.SavedChunkID < 0 ||
					 otherPlayerAccount.SavedRegionID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region.RegionPrimaryKeyID ||
					 otherPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim == false )
					continue;

				//note that this could be null, and should be for a client not currently in the same chunk
				otherPlayerChunkMetadata = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region.FindMetadataForChunkID( otherPlayerAccount.SavedChunkID );
				if ( otherPlayerChunkMetadata == null )
					continue;

				// Players in some other dungeon of the region are skipped.
				if ( otherPlayerChunkMetadata.DungeonNode.Dungeon != Dungeon )
					continue;

				// Only the first zone for the node gets the marker.
				for ( int j = 0 ; j < this.NodeActiveScreenZones.Count ; j++ )
				{
					ZenmevelRawGUIActiveScreenZone screenZone = this.NodeActiveScreenZones[j];
					if ( screenZone.RelatedEntityID != otherPlayerChunkMetadata.DungeonNode.NodeID )
						continue;

					// The marker is drawn 6 px lower when it shares the local player's node, so
					// both markers stay visible. Its scale pulses between 0.6 and 1.0 with the
					// sine of time times 4.
					Game.Instance.renderer.DrawImageScaled( Game.imgMapLocationIndicatorOtherPlayer, screenZone.ScreenRectangle.CenterX,
						screenZone.ScreenRectangle.CenterY + ( otherPlayerChunkMetadata.DungeonNode.NodeID == localPlayerDungeonNodeID ? 6 : 0 )
						, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, 0.8f + Mathf.Sin( Game.Instance.NonSimTime * 4 ) * .2f,
						DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps );

					break;
				}
			}
		}

		#region determine the dungeon node we should flag as character
		// The player marker is drawn only when no override is active, or in a warp room, where the
		// override is checked against the node behind the door.
		bool localPlayerIsInWarpRoom = DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim();
		//this is how it handles "we're looking at another dungeon", and we can largely just not consider it here
		if ( this.OverridingDungeonIDToRender < 0 || localPlayerIsInWarpRoom )
		{
			// These stay at -10 when no marker applies; the zone loop below compares each zone's
			// ID against them.
			int dungeonNodeID = -10;
			int targetDungeonNodeID = -10;

			if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
				 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
			{
				if ( localPlayerIsInWarpRoom )
				{
					// In a warp room, the marker goes on the node behind the first rendered,
					// present static object with entrance definitions that links to a node, not on
					// the warp room itself. No target marker is set here.
					Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
					DungeonNode nodeBehindDoor = null;
					for ( int i = 0 ; i < chunk.GameEntities.Count ; i++ )
					{
						GameEntity gameEntity = chunk.GameEntities[i];
						if ( gameEntity.TypeData.Category != GameEntityCategory.StaticObject )
							continue;
						if ( gameEntity.TypeData.StaticObjectSubData.EntranceDefinitions == null )
							continue;
						if ( gameEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
							continue;
						if ( gameEntity.GetShouldRender() == false )
							continue;

						nodeBehindDoor = gameEntity.GetLinkedDungeonNodeBehindDoorNonSim( 0, false );
						if ( nodeBehindDoor != null )
						{
							break;
						}
					}
					if ( nodeBehindDoor != null &&
						 nodeBehindDoor.Dungeon != null &&
						 ( OverridingDungeonIDToRender < 0 || OverridingDungeonIDToRender == nodeBehindDoor.Dungeon.DungeonID ) )
						dungeonNodeID = nodeBehindDoor.NodeID;
				}
				else
				{
					//regular case -- we're showing the current dungeon
					dungeonNodeID = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.NodeID;

					// The target marker is used only in this regular case.
					targetDungeonNodeID = this.TargetDungeonNodeID;
				}
			}

			for ( int i = 0 ; i < this.NodeActiveScreenZones.Count ; i++ )
			{
				ZenmevelRawGUIActiveScreenZone screenZone = this.NodeActiveScreenZones[i];

				// Because of the else-if, the player marker wins over the target marker on the
				// same node.
				if ( screenZone.RelatedEntityID == dungeonNodeID )
					Game.Instance.renderer.DrawImageScaled( Game.imgMapLocationIndicator, screenZone.ScreenRectangle.CenterX,
						screenZone.ScreenRectangle.CenterY,
						ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, 0.8f + Mathf.Sin( Game.Instance.NonSimTime * 4 ) * .2f,
						DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps );
				else if ( screenZone.RelatedEntityID == targetDungeonNodeID )
					Game.Instance.renderer.DrawImageScaled( Game.imgMapLocationIndicatorTarget, screenZone.ScreenRectangle.CenterX,
						screenZone.ScreenRectangle.CenterY,
						ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, 0.8f + Mathf.Sin( Game.Instance.NonSimTime * 4 ) * .2f,
						DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps );
			}
		}
		#endregion

		// Every zone whose node has a warp gate gets an icon at its bottom-left. The image
		// switches on ChunkNonGUIHUD.IsShiftingUp, and the scale pulses between 0.8 and 1.2.
		for ( int i = 0 ; i < NodeActiveScreenZones.Count ; i++ )
		{
			ZenmevelRawGUIActiveScreenZone screenZone = NodeActiveScreenZones[i];
			if ( screenZone.RelatedBool )
			{
				Game.Instance.renderer.DrawImageScaled( ChunkNonGUIHUD.IsShiftingUp ? Game.imgMapLocationIndicatorWarpOn : Game.imgMapLocationIndicatorWarpOff, screenZone.ScreenRectangle.Left,
					screenZone.ScreenRectangle.Bottom - 2,
					ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, 1f + Mathf.Sin( Game.Instance.NonSimTime * 4 ) * .2f,
					DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps );
			}
		}


		// Region used for the generation checks below; null when the player has no chunk.
		Region localPlayerRegion = null;
		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
		{
			localPlayerRegion = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region;
		}
		// The title position comes from the line batch's bounds, which include any pan applied to
		// the vectors.
		int mapTitleX = this.vectorLineBatch.MinX;
		int mapTitleY = Game.Instance.ActualHeight - this.vectorLineBatch.MaxY;
		//track this so we don't say that they've explored 68% of the dungeon when there's only one room left :)
		int totalNodesExploreableButNotBlownUp = 0;
		// Despite the names, totalNodesDiscoveredIncludingFullVisitations counts scouted nodes and
		// totalNodesDiscovered counts generated nodes. Each denominator leaves out destroyed nodes
		// unless they were scouted (first) or generated (second).
		int totalNodesDiscovered = 0;
		int totalNodesExploreableButNotBlownUpIncludingFullVisitations = 0;
		int totalNodesDiscoveredIncludingFullVisitations = 0;
		bool nodeIsDiscovered = false;
		bool nodeIsVisited = false;
		for ( int i = 0 ; i < Dungeon.DungeonNodeList.Count ; i++ )
		{
			DungeonNode node = Dungeon.DungeonNodeList[i];
			nodeIsDiscovered = false;
			nodeIsVisited = false;
			if ( node.HasBeenScouted )
			{
				nodeIsDiscovered = true;
				totalNodesDiscoveredIncludingFullVisitations++;
			}
			if ( node.GetHasEverBeenGenerated( localPlayerRegion ) )
			{
				nodeIsVisited = true;
				totalNodesDiscovered++;
			}

			if ( !node.HasBeenDestroyed || nodeIsDiscovered )
				totalNodesExploreableButNotBlownUp++;

			if ( !node.HasBeenDestroyed || nodeIsVisited )
				totalNodesExploreableButNotBlownUpIncludingFullVisitations++;
		}
		// Clamping to 1 keeps an empty node list from dividing by zero and yields 0%.
		if ( totalNodesExploreableButNotBlownUp < 1 )
			totalNodesExploreableButNotBlownUp = 1; //safety
		if ( totalNodesExploreableButNotBlownUpIncludingFullVisitations < 1 )
			totalNodesExploreableButNotBlownUpIncludingFullVisitations = 1; //safety
		// For example, with 10 nodes, 2 of them destroyed and never scouted, and 6 scouted: 6/8
		// gives 75%. With 4 generated nodes and the same 8 counted, the visited figure is 50%.
		// Both values are capped at 100.
		int discoveredPercent = Mathf.RoundToInt( ( (float)totalNodesDiscoveredIncludingFullVisitations / (float)totalNodesExploreableButNotBlownUp ) * 100 );
		if ( discoveredPercent > 100 )
			discoveredPercent = 100;
		int visitedPercent = Mathf.RoundToInt( ( (float)totalNodesDiscovered / (float)totalNodesExploreableButNotBlownUpIncludingFullVisitations ) * 100 );
		if ( visitedPercent > 100 )
			visitedPercent = 100;

		// The format receives the discovered percentage first and the visited percentage second.
		string mapTitle = string.Format( Language.DungeonMapTitle, discoveredPercent, visitedPercent );
		int mapTitleWidth = R.MeasureSpriteText( mapTitle, BitmapFontType.SommetBlackOutline, 12 ).Width;
		// Keeps the title 10 px inside the right edge, then at least 10 px from the left. The left
		// clamp wins when the title is wider than the screen.
		if ( mapTitleX + mapTitleWidth > ( Game.Instance.ActualWidth - 10 ) )
			mapTitleX = Game.Instance.ActualWidth - mapTitleWidth - 10;
		if ( mapTitleX < 10 )
			mapTitleX = 10;

		// The title sits 40 px above mapTitleY, and that position is stored in LastRenderedTopY.
		this.LastRenderedTopY = mapTitleY - 40;
		R.DrawSpriteText( mapTitle,
			mapTitleX, this.LastRenderedTopY, 12, ColorMath.White,
			BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_RegionAndDungeonMaps );

		// The help icon goes 22 px left of the title, at the title's height.
		DrawMapHelpIconButton( mapTitleX - 22, mapTitleY, mapTitleWidth, ChunkHasMonsters );
	}

	/// <summary>
	/// Skipped while monsters are nearby. The zone and its handler are created once; the zone is
	/// then placed at 16x16, two pixels above the title line, and re-enabled every frame because
	/// rebuilds disable it.
	/// </summary>
	private void DrawMapHelpIconButton( int BaseX, int BaseY, int MapTitleWidth, bool ChunkHasMonsters )
	{
		if ( ChunkHasMonsters )
			return;

		if ( this.MapHelpActiveScreenZone == null )
		{
			this.MapHelpActiveScreenZone = ZenmevelRawGUIActiveScreenZone.Create( "DungeonMap\nMapHelpActiveScreenZone", true );
			this.MapHelpActiveScreenZone.HandleMouseEventDelegate = delegate ( ZenmevelMouseInput MouseInput )
			{
				// Clicks over a shown GUI window are ignored. The handler always returns false.
				if ( ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow( MouseInput.ScreenPoint ) )
					return false;

				// The outer switch admits four event types, but only MouseDown acts: it plays a
				// click, opens the help popup and consumes the event.
				switch ( MouseInput.OriginalEventType )
				{
					case UnityEngine.EventType.MouseDown:
					case UnityEngine.EventType.MouseMove:
					case UnityEngine.EventType.Repaint:
					case UnityEngine.EventType.Layout:
						switch ( MouseInput.OriginalEventType )
						{
							case UnityEngine.EventType.MouseDown:
							{
								Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
								MapHelpPopup.Instance.Show( false );

								MouseInput.ConsumeMouseDownEvent();
							}
								break;
						}
						break;
				}

				return false;
			};
		}

		this.MapHelpActiveScreenZone.ScreenRectangle.X = BaseX;
		this.MapHelpActiveScreenZone.ScreenRectangle.Y = BaseY - 42;
		this.MapHelpActiveScreenZone.ScreenRectangle.Width = 16;
		this.MapHelpActiveScreenZone.ScreenRectangle.Height = 16;
		this.MapHelpActiveScreenZone.Enable();

		Game.Instance.renderer.DrawImage( Game.imgMapHelp, this.MapHelpActiveScreenZone.ScreenRectangle.X, this.MapHelpActiveScreenZone.ScreenRectangle.Y,
			ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f,
			DrawFrom.UpperLeftScreen, DrawLayer.GUI_RegionAndDungeonMaps );
	}

	/// <summary>
	/// Picks colors in this order: dungeon kind, then node type, then destroyed, then stash (so
	/// stash wins), then brightness by generation state. It adds 3 to 5 vectors: outer bar, inner
	/// bar, an optional black stripe for never-generated nodes, an optional white stripe for side
	/// links, and a tick toward the parent. The count must equal
	/// GetNumberOfVectorsNeededForDrawing.
	/// </summary>
	public void AddVectorsForDrawingAtScreenCoordinates(
		DungeonNode Node, int X, int Y, ZenmevelVectorLineBatch VectorLineBatch )
	{
		//set color for region (right now it's more about representing theme than about having a unique color for each dungeon)
		Color outerColor = ColorMath.Black;
		Color innerColor = ColorMath.AlmostWhite;

		//region colors
		if ( Node.Dungeon.IsGroundLevel )
		{
			outerColor = ColorMath.MapDarkGreenOuter;
			innerColor = ColorMath.MapDarkGreenInner;
		}
		else if ( Node.Dungeon.IsInterior )
		{
			outerColor = ColorMath.MapLightBlueOuter;
			innerColor = ColorMath.MapLightBlueInner;
		}
		else if ( Node.Dungeon.IsUnderground )
		{
			outerColor = ColorMath.MapBrownOuter;
			innerColor = ColorMath.MapBrownInner;
		}


		// Node-type colors override the dungeon colors; types not listed keep the dungeon's
		// colors.
		switch ( Node.NodeType )
		{
			case DungeonNodeType.GroundLevelEvilOutpost:
			case DungeonNodeType.GroundLevelOverlordKeep:
			case DungeonNodeType.InteriorLieutenantBoss:
			case DungeonNodeType.InteriorOverlordBoss:
				outerColor = ColorMath.MapPurpleOuter;
				innerColor = ColorMath.MapPurpleInner;
				break;
			case DungeonNodeType.GroundLevelOutdoorBoss:
			case DungeonNodeType.UndergroundBoss:
			case DungeonNodeType.InteriorGeneralBoss:
			case DungeonNodeType.GroundLevelTutorial7:
			case DungeonNodeType.UndergroundTutorial5:
				outerColor = ColorMath.MapRedOuter;
				innerColor = ColorMath.MapRedInner;
				break;
			case DungeonNodeType.GroundLevelLinkToSubDungeon:
			case DungeonNodeType.UndergroundLinkToSubDungeon:
			case DungeonNodeType.GroundLevelTutorial6:
				outerColor = ColorMath.MapLightGreenOuter;
				innerColor = ColorMath.MapLightGreenInner;
				break;
			case DungeonNodeType.InteriorSwitchRoom1:
			case DungeonNodeType.InteriorSwitchRoom2:
			case DungeonNodeType.InteriorSwitchRoom3:
			case DungeonNodeType.InteriorSwitchRoom4:
			case DungeonNodeType.InteriorSwitchRoom5:
			case DungeonNodeType.InteriorSwitchRoom6:
			case DungeonNodeType.InteriorLavaEscapeRoom:
			case DungeonNodeType.UndergroundLavaEscapeChamber:
			case DungeonNodeType.GroundLevelJourneyToPerfection:
			case DungeonNodeType.InteriorJourneyToPerfection:
			case DungeonNodeType.UndergroundJourneyToPerfection:
			case DungeonNodeType.GroundLevelScoutEscape:
			case DungeonNodeType.InteriorScoutEscape:
			case DungeonNodeType.UndergroundScoutEscape:
				outerColor = ColorMath.MapGreenOuter;
				innerColor = ColorMath.MapGreenInner;
				break;
			case DungeonNodeType.GroundLevelSettlement:
			case DungeonNodeType.GroundLevelPotentialWindshelter:
			case DungeonNodeType.UndergroundNeutralIlariStone:
			case DungeonNodeType.InteriorStairwellUp:
			case DungeonNodeType.InteriorStairwellDown:
			case DungeonNodeType.GroundLevelActualWindshelter:
			case DungeonNodeType.InteriorMissionFinale:
			case DungeonNodeType.InteriorFormerSwitchRoom:
			case DungeonNodeType.InteriorFormerLockedRoom:
			case DungeonNodeType.GroundLevelMissionStagingArea:
			case DungeonNodeType.InteriorMissionStagingArea:
			case DungeonNodeType.UndergroundMissionStagingArea:
			case DungeonNodeType.UndergroundFormerSwitchRoom:
			case DungeonNodeType.GroundLevelFormerSwitchArea:
				outerColor = ColorMath.MapBlueOuter;
				innerColor = ColorMath.MapBlueInner;
				break;
			case DungeonNodeType.UndergroundGemVein:
			case DungeonNodeType.UndergroundTutorial6:
			case DungeonNodeType.UndergroundTutorial7:
				outerColor = ColorMath.MapYellowOuter;
				innerColor = ColorMath.MapYellowInner;
				break;
			case DungeonNodeType.GroundLevelSecretMissionEntrance:
			case DungeonNodeType.InteriorSecretMissionEntrance:
			case DungeonNodeType.UndergroundSecretMissionEntrance:
			case DungeonNodeType.InteriorRescueMissionEntrance:
			case DungeonNodeType.UndergroundRescueMissionEntrance:
			case DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete:
				outerColor = ColorMath.MapOrangeOuter;
				innerColor = ColorMath.MapOrangeInner;
				break;
			case DungeonNodeType.UndergroundBossBuff:
			case DungeonNodeType.InteriorLockedDoorRoom1:
			case DungeonNodeType.InteriorLockedDoorRoom2:
			case DungeonNodeType.InteriorLockedDoorRoom3:
			case DungeonNodeType.InteriorLockedDoorRoom4:
			case DungeonNodeType.InteriorLockedDoorRoom5:
			case DungeonNodeType.InteriorLockedDoorRoom6:
			case DungeonNodeType.InteriorLockedStairwellUp1:
			case DungeonNodeType.InteriorLockedStairwellUp2:
			case DungeonNodeType.InteriorLockedStairwellUp3:
			case DungeonNodeType.InteriorLockedStairwellUp4:
			case DungeonNodeType.InteriorLockedStairwellUp5:
			case DungeonNodeType.InteriorLockedStairwellUp6:
				outerColor = ColorMath.MapPinkOuter;
				innerColor = ColorMath.MapPinkInner;
				break;
		}


		// Destroyed replaces the type color; the stash check runs after it, so a destroyed stash
		// node still shows yellow.
		if ( Node.HasBeenDestroyed )
		{
			outerColor = ColorMath.HealthBlackOuter;
			innerColor = ColorMath.HealthBlackInner;
		}

		if ( Node.HasStash )
		{
			outerColor = ColorMath.MapYellowOuter;
			innerColor = ColorMath.MapYellowInner;
		}
		Region localPlayerRegion = null;
		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
		{
			localPlayerRegion = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region;
		}
		// Generated nodes are brightened by 0.1 and reachable ungenerated nodes dimmed by 0.1.
		// Destroyed, never-generated nodes keep their colors.
		if ( Node.GetHasEverBeenGenerated( localPlayerRegion ) )
		{
			outerColor = ColorMath.AdjustBrightness( outerColor, 0.1f );
			innerColor = ColorMath.AdjustBrightness( outerColor, 0.1f );
		}
		else if ( !Node.HasBeenDestroyed )
		{
			//if we at least can go there in theory, then make the squares less bright
			outerColor = ColorMath.AdjustBrightness( outerColor, -0.1f );
			innerColor = ColorMath.AdjustBrightness( outerColor, -0.1f );
		}


		// Bars are horizontal lines through the node's vertical center. The outer bar reaches 1 px
		// past each side with thickness halfHeight+1, and the inner bar has thickness halfHeight.
		// For example, DrawHeight 12 puts the line at Y+6 with thicknesses 7 and 6.
		int halfHeight = Node.DrawHeight >> 1;

		VectorLineBatch.AddVector( X - 1, Y + halfHeight, X + Node.DrawWidth + 1, Y + halfHeight,
								   halfHeight + 1, outerColor, DrawIn.ScreenUnits );

		VectorLineBatch.AddVector( X, Y + halfHeight, X + Node.DrawWidth, Y + halfHeight,
								   halfHeight, innerColor, DrawIn.ScreenUnits );

		if ( !Node.GetHasEverBeenGenerated( localPlayerRegion ) )
		{
			// The inset is a quarter of halfHeight. With halfHeight 6, inset is 1 and the black
			// stripe sits at Y+9 with thickness 1.
			int inset = ( halfHeight >> 2 );

			VectorLineBatch.AddVector( X, Y + halfHeight + inset + inset + inset, X + Node.DrawWidth, Y + halfHeight + inset + inset + inset,
									   inset, ColorMath.Black, DrawIn.ScreenUnits );

		}

		if ( Node.SideLinksTo.Count + Node.SideLinksFrom.Count > 0 )
		{
			//white connection between rooms
			int inset = ( halfHeight >> 2 );

			// The side-link stripe sits at Y plus two insets, in white.
			VectorLineBatch.AddVector( X, Y + inset + inset, X + Node.DrawWidth, Y + inset + inset,
									   inset, ColorMath.White, DrawIn.ScreenUnits );
		}

		// The tick starts at X+1,Y and moves to the side facing Dungeon.ParentDirection: 2 px
		// above the top center for north, below the bottom for south, 2 px left for west, and at
		// the right edge for east. Any other value leaves it at the top-left. It is a 2 px
		// vertical line in the inner color.
		int targetLineX = X + 1;
		int targetLineY = Y;

		switch ( Node.Dungeon.ParentDirection )
		{
			case FourDirection.North:
				targetLineX += ( Node.DrawWidth >> 1 ) - 1;
				targetLineY += -2;
				break;
			case FourDirection.South:
				targetLineX += ( Node.DrawWidth >> 1 ) - 1;
				targetLineY += Node.DrawHeight;
				break;
			case FourDirection.West:
				targetLineX += -2;
				targetLineY += ( Node.DrawHeight >> 1 ) - 1;
				break;
			case FourDirection.East:
				targetLineX += Node.DrawWidth;
				targetLineY += ( Node.DrawHeight >> 1 ) - 1;
				break;
		}

		VectorLineBatch.AddVector( targetLineX, targetLineY, targetLineX, targetLineY + 2,
								   1, innerColor, DrawIn.ScreenUnits );
	}

	/// <summary>
	/// Must match AddVectorsForDrawingAtScreenCoordinates: 3 base vectors (outer, inner, tick),
	/// plus 1 when the node was never generated, plus 1 when it has side links. It uses the same
	/// region lookup so both agree within a frame.
	/// </summary>
	public int GetNumberOfVectorsNeededForDrawing( DungeonNode Node )
	{
		Region localPlayerRegion = null;
		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
			 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
		{
			localPlayerRegion = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region;
		}

		int numberOfVectors = 3;
		if ( !Node.GetHasEverBeenGenerated( localPlayerRegion ) )
			numberOfVectors += 1;
		if ( Node.SideLinksTo.Count + Node.SideLinksFrom.Count > 0 )
			numberOfVectors += 1;
		return numberOfVectors;
	}

	/// <summary>
	/// Builds a node's description text: name and ID, then a destroyed note or the type
	/// description, stash and warp-gate notes, visited state, side links and other players in the
	/// node's chunk. Each line starts with a color string and ends with a newline.
	/// </summary>
	public void WriteStatisticsToBuffer( DungeonNode Node, ZenmevelCharacterBuffer Buffer )
	{
		DungeonNodeTypeData td = DungeonNodeTypeData.Lookup[(int)Node.NodeType];
		Buffer.Add( ColorMath.LightYellowString );
		Buffer.Add( td.NameForMap );
		Buffer.Add( " #" ).Add( Node.NodeID );
		Buffer.Add( '\n' );

		if ( Node.HasBeenDestroyed )
		{
			Buffer.Add( ColorMath.LightRedString );
			Buffer.Add( Language.Current.GetValue( "DestroyedNode_Description" ) );
			Buffer.Add( '\n' );
		}
		else
		{
			Buffer.Add( ColorMath.WhiteString );
			Buffer.Add( td.Description );
			Buffer.Add( '\n' );
		}

		if ( Node.HasStash )
		{
			Buffer.Add( ColorMath.LightYellowString );
			Buffer.Add( Language.Current.GetValue( "StashNode_Description" ) );
			Buffer.Add( '\n' );
		}
		if ( Node.HasWarpGate )
		{
			Buffer.Add( ColorMath.LightYellowString );
			Buffer.Add( Language.Current.GetValue( "WarpGateNode_Description" ) );
			Buffer.Add( '\n' );
		}

		// Visited is reported only outside game start and with a local chunk; otherwise the
		// never-visited text is used.
		if ( Game.Instance.RunStatus != RunStatus.GameStart &&
			Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
			 Node.GetHasEverBeenGenerated( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region ) )
		{
			Buffer.Add( ColorMath.WhiteString );
			Buffer.Add( Language.Current.GetValue( "VisitedNode_Description" ) );
			Buffer.Add( '\n' );
		}
		else
		{
			Buffer.Add( ColorMath.WhiteString );
			Buffer.Add( Language.Current.GetValue( "NeverVisitedNode_Description" ) );
			Buffer.Add( '\n' );
		}

		// A blank line sets the side links apart from the lines above.
		if ( Node.SideLinksTo.Count + Node.SideLinksFrom.Count > 0 )
		{
			Buffer.Add( '\n' );
		}

		DungeonNode otherNode;
		for ( int i = 0 ; i < Node.SideLinksTo.Count ; i++ )
		{
			otherNode = Node.SideLinksTo[i];
			// The linked node's name is shown when either node has a chunk ID of 0 or more;
			// otherwise a generic unknown line is written.
			if ( otherNode.ChunkID >= 0 || Node.ChunkID >= 0 )
			{
				td = DungeonNodeTypeData.Lookup[(int)otherNode.NodeType];
				Buffer.Add( ColorMath.WhiteString );
				Buffer.Add( Language.Current.GetValue( "DungeonNodeSideLink" ) );
				Buffer.Add( td.NameForMap ).Add( " #" ).Add( otherNode.NodeID );
				Buffer.Add( '\n' );
			}
			else
			{
				Buffer.Add( ColorMath.WhiteString );
				Buffer.Add( Language.Current.GetValue( "DungeonNodeSideLinkUnknown" ) );
				Buffer.Add( '\n' );
			}
		}
		for ( int i = 0 ; i < Node.SideLinksFrom.Count ; i++ )
		{
			otherNode = Node.SideLinksFrom[i];
			if ( otherNode.ChunkID >= 0 || Node.ChunkID >= 0 )
			{
				td = DungeonNodeTypeData.Lookup[(int)otherNode.NodeType];
				Buffer.Add( ColorMath.WhiteString );
				Buffer.Add( Language.Current.GetValue( "DungeonNodeSideLink" ) );
				Buffer.Add( td.NameForMap ).Add( " #" ).Add( otherNode.NodeID );
				Buffer.Add( '\n' );
			}
			else
			{
				Buffer.Add( ColorMath.WhiteString );
				Buffer.Add( Language.Current.GetValue( "DungeonNodeSideLinkUnknown" ) );
				Buffer.Add( '\n' );
			}
		}


		// The header is written once, before the first player found. The filters match the map
		// overlay, but players are matched by SavedChunkID against the node's ChunkID.
		bool didPlayerNameHeader = false;
		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region != null )
		{
			for ( int i = 0 ; i < World.Instance.AllPlayerAccounts.Count ; i++ )
			{
				PlayerAccount otherPlayerAccount = World.Instance.AllPlayerAccounts[i];
				if ( otherPlayerAccount == Game.Instance.LocalPlayerAccount ||
					 otherPlayerAccount.CurrentlyControlledEntity == null ||
					 otherPlayerAccount.SavedRegionID < 0 ||
					 otherPlayerAccount.SavedChunkID < 0 ||
					 otherPlayerAccount.SavedRegionID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region.RegionPrimaryKeyID ||
					 otherPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim == false )
					continue;

				if ( otherPlayerAccount.SavedChunkID == Node.ChunkID )
				{
					if ( !didPlayerNameHeader )
					{
						didPlayerNameHeader = true;
						Buffer.Add( ColorMath.WhiteString );
						Buffer.Add( Language.Current.GetValue( "OtherPlayersCurrentlyHere" ) );
						Buffer.Add( '\n' );
					}
					Buffer.Add( ColorMath.WhiteString );
					Buffer.Add( otherPlayerAccount.GetNameForShowingToOtherPlayers() );
					Buffer.Add( '\n' );
				}
			}
		}



	}

	#region raw GUI
	/// <summary>
	/// Disables and then drops every node zone. The help zone is only disabled, so it can be
	/// reused.
	/// </summary>
	private void ClearAllRawGUIZones()
	{
		for ( int i = 0 ; i < this.NodeActiveScreenZones.Count ; i++ )
			this.NodeActiveScreenZones[i].Disable();
		this.NodeActiveScreenZones.Clear();

		if ( this.MapHelpActiveScreenZone != null )
			this.MapHelpActiveScreenZone.Disable();
	}

	/// <summary>
	/// Moves only the zone rectangles; callers move the vectors themselves.
	/// </summary>
	private void ShiftAllScreenZones( int X, int Y )
	{
		ZenmevelRawGUIActiveScreenZone screenZone;
		int count = NodeActiveScreenZones.Count;
		for ( int i = 0 ; i < count ; i++ )
		{
			screenZone = NodeActiveScreenZones[i];

			screenZone.ScreenRectangle.X += X;
			screenZone.ScreenRectangle.Y += Y;
		}

		if ( this.MapHelpActiveScreenZone != null )
		{
			this.MapHelpActiveScreenZone.ScreenRectangle.X += X;
			this.MapHelpActiveScreenZone.ScreenRectangle.Y += Y;
		}
	}
	#endregion

	/// <summary>
	/// Always returns false. The dungeon and node are looked up by ID on every event, so a zone
	/// whose node is not in the current relevant dungeon does nothing. For the four handled event
	/// types, hover included, the node is shown in the description window.
	/// </summary>
	private bool HandleMouseEvent_Node( ZenmevelMouseInput MouseInput, int NodeID )
	{
		if ( ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow( MouseInput.ScreenPoint ) )
			return false;

		switch ( MouseInput.OriginalEventType )
		{
			case UnityEngine.EventType.MouseDown:
			case UnityEngine.EventType.MouseMove:
			case UnityEngine.EventType.Repaint:
			case UnityEngine.EventType.Layout:
				DungeonMetadata dungeon = this.GetRelevantDungeon();
				if ( dungeon == null )
					return false; //something has gone wrong
				DungeonNode node = dungeon.FindNodeByID( NodeID );
				if ( node == null )
					return false; //weird!

				switch ( MouseInput.OriginalEventType )
				{
					case UnityEngine.EventType.MouseDown:
					{
						// Recorded even when the warp attempt below is throttled.
						LastMapClickedTime = DateTime.Now;


						// Warp attempts are limited to one per second. The timestamp is updated
						// before the checks, so a failed attempt also starts the wait.
						if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
							 ( DateTime.Now - this.LastWarpAttemptTime ).TotalMilliseconds > 1000 )
						{
							LastWarpAttemptTime = DateTime.Now;
							GameEntity entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
							Region localRegion = null;
							if ( entity != null && entity.CurrentChunk != null )
							{
								localRegion = entity.CurrentChunk.Region;
							}
							bool nodeHasBeenVisited = node.GetHasEverBeenGenerated( localRegion );
							// The bypass applies only in single player, with developer mode or a
							// test world.
							bool isDeveloperMode = ( Game.Instance.IsDeveloperMode || World.Instance.IsTestWorld ) && Game.Instance.ProcessMode == ProcessMode.SinglePlayer;

							// The first failing check ends the attempt: not allowed to warp (no
							// message), already on this node, no warp gate, or never visited. The
							// bypass skips every check except already-here.
							if ( !entity.CalculateIsCurrentlyAllowedToWarp() && !( isDeveloperMode ) )
							{
								//no message
							}
							else if ( entity.CurrentChunk != null && entity.CurrentChunk.Metadata.DungeonNode == node )
								ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WarpFail_AlreadyHere" ), ColorMath.LightRed );
							else if ( !node.HasWarpGate && !isDeveloperMode )
								ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WarpFail_NoWarpGateThere" ), ColorMath.LightRed );
							else if ( !nodeHasBeenVisited && !isDeveloperMode )
								ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "WarpFail_NeverBeenThere" ), ColorMath.LightRed );
							else
							{
								// A developer warp to an unvisited node creates its chunk metadata
								// and marks the interior for saving before the node's ChunkID is
								// read below.
								if ( !nodeHasBeenVisited && ( World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode ) && Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
								{
									ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, entity.CurrentChunk.Region );
									entity.CurrentChunk.Region.MarkInteriorAsNeedingToBeSavedToDisk();
								}

								// The chunk ID is copied so that the confirm lambda uses the value
								// from click time.
								int chunkIDForDelegate = node.ChunkID;

								// The warp only runs when the player confirms; cancelling does
								// nothing. Confirming closes any open popup and requests a map
								// warp to the chunk.
								ConfirmPopup.Instance.Show( "", string.Format( Language.Current.GetValue( "WarpConfirm" ), DungeonNodeTypeData.Lookup[(int)node.NodeType].NameForMap ),
								() =>
								{
									if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
										Popup.Instance.Close();
									Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility( AbilityType.WarpFromMap, null, -1, chunkIDForDelegate, true, false );
								}, () => { } );
							}
						}
					}
					break;
				}
				// Runs for all four handled event types, so hovering over a node shows its
				// description.
				DungeonNodeDescriptionWindow.Instance.ItemBeingShown = node;
				break;
		}

		return false;
	}
}
