/*
 * Holds one continent's saved state: its missions, environmental threats, civilization progress,
 * per-player ability tiers, ongoing conditions, secret-mission timestamps and event log.
 * SerializeTo and DeserializeFrom read and write these in a fixed field order, and the two must
 * stay matched. Regions and super-regions are not stored here; most queries scan World.Instance's
 * global lists and keep the entries whose super-region ContinentID equals this continent's key.
 * The bounding rectangle and super-region count are cached per continent, and the union over all
 * continents is cached statically. Each cache is rebuilt lazily through a dirty flag that
 * creation, loading, adding super-regions and recentering set. A new continent is built far from
 * the others, gets its first regions, and is then moved once by
 * PostRegionCreation_RecenterNearExistingContinents into free space beside them.
 */
using System;
using System.Collections.Generic;

using System.IO;
using UnityEngine;

public class Continent
{
	#region fields
	/// <summary>
	/// Unique key handed out by World.GetNextContinentPrimaryKeyID. Super-regions point back to a
	/// continent through their ContinentID, so every membership test in this class compares against
	/// this value.
	/// </summary>
	public int ContinentPrimaryKeyID;

	public string Name = "";

	/// <summary>
	/// OK in this case, they are literally permanent - just missions, but we use the dungeon layer for storing the current data, if it's in progress
	/// </summary>
	public readonly List<Mission> AvailableMissions = new List<Mission>();


	/// <summary>
	/// Maps a chunk ID to the world second at which that chunk's secret mission last concluded. It
	/// is written and read as one int/long pair per entry, in pair-index order.
	/// </summary>
	public readonly ZenmevelSparseLookup<int, long> WorldSecondOfLastSecretMissionConclusionByChunkID = ZenmevelSparseLookup<int, long>.Create();

	/// <summary>
	/// Threats placed by
	/// CheckForAddingMacrogameEnvironmentalThreatsDuringCreationOrOldWorldUpgrade, each pinned to
	/// one region's world-map coordinates. GetEnvironmentalThreatAt matches on those exact
	/// coordinates.
	/// </summary>
	public readonly List<MacrogameEnvironmentalThreat> MacrogameEnvironmentalThreats = new List<MacrogameEnvironmentalThreat>();

	/// <summary>
	/// Integer progress toward continent tiers, with a tier boundary every 200 points: 0-199 is
	/// tier 1, and 800 or more is tier 5. Saves older than format 80 stored it as a float, which
	/// loading rounds.
	/// </summary>
	public int CurrentCivilizationProgress = 0;

	/// <summary>
	/// For each player key, an array with one slot per AbilityType value that holds the unlocked
	/// tier. SetAvailableTierForAbilityType creates the arrays on first use, and saving writes only
	/// tiers of 1 or more.
	/// </summary>
	private ZenmevelSparseLookup<int, int[]> AvailableTiersByAbilityTypeByPlayerID = ZenmevelSparseLookup<int, int[]>.Create();
	/// <summary>
	/// Conditions that apply across the whole continent, each with the world second it lasts until.
	/// They are saved as type/second pairs.
	/// </summary>
	public readonly List<ContinentWideOngoingConditionEntry> CurrentContinentWidePlayerConditions = new List<ContinentWideOngoingConditionEntry>();

	/// <summary>
	/// Event log for the continent. Entries go through AddContinentEvent so that live additions
	/// also show a local message.
	/// </summary>
	public readonly List<ContinentEvent> ContinentEvents = new List<ContinentEvent>();

	/// <summary>
	/// Cached union of this continent's super-region rectangles, padded by 2 on each side. Read it
	/// through GetBoundingRectangle so the cache is rebuilt when stale.
	/// </summary>
	private ZenmevelRectangle BoundingRectangle = ZenmevelRectangle.AllZerosInstance;
	private int NumberOfSuperRegions = 0;
	/// <summary>
	/// Dirty flag for BoundingRectangle and NumberOfSuperRegions. It is set whenever super-region
	/// membership or positions change, and cleared by RecomputeSuperRegionRelatedFields.
	/// </summary>
	private bool superRegionRelatedFieldsNeedToBeRecomputed = false;

	//NOT serialized - used for setting up the initial coordinates, which are recentered later: so all continents are possible
	public ZenmevelPoint OnlySetDuringIntialGeneration_FirstRegionWorldCoordinates = ZenmevelPoint.ZeroZeroPoint;
	
	//NOT serialized - used for setting up the initial coordinates, which are recentered later: so all continents are possible
	public SuperRegionType OnlySetDuringInitialGeneration_FirstSuperRegionType = SuperRegionType.None;

	/// <summary>
	/// This is generally a test to see whether the bounding rectangle has been recentered or not yet
	/// </summary>
	private bool hasBeenRecentered = false;
	
	/// <summary>
	/// Starting coordinates for continents placed after the first, far from the rest.
	/// PostRegionCreation_ActuallyPerformRecenter asserts if any region is still above 500000 on
	/// either axis, a bound well below these coordinates.
	/// </summary>
	public static ZenmevelPoint DefaultFirstRegionWorldCoordinatesForContinentAfterTheFirstBeforeRecentering = ZenmevelPoint.Create( 1000000, 1000000 );
	#endregion
	#region constructors and finalizers
	/// <summary>
	/// Private so that instances come only from CreateBrandNew, which registers the continent with
	/// the world, or from DeserializeFrom.
	/// </summary>
	private Continent()
	{
	}

	/// <summary>
	/// Builds a new continent, registers it in World.Instance.AllContinents, flags the world for
	/// saving and marks the world-wide continent bounds stale. The starting point and first
	/// super-region type are kept only for the generation that follows; recentering settles the
	/// continent's real position later.
	/// </summary>
	public static Continent CreateBrandNew( ZenmevelPoint StartingWorldCoordinatesForGeneration, SuperRegionType FirstSuperRegionType )
	{
		Continent result = new Continent();
		result.ContinentPrimaryKeyID = World.Instance.GetNextContinentPrimaryKeyID();
		result.OnlySetDuringIntialGeneration_FirstRegionWorldCoordinates = StartingWorldCoordinatesForGeneration;
		result.OnlySetDuringInitialGeneration_FirstSuperRegionType = FirstSuperRegionType;
		// The add must come before the name is built. GetContinentNumber uses the continent's
		// index in AllContinents, and before the add IndexOf gives -1, so the number would come
		// out as 0 (or 1 for expert second-continent starts).
		World.Instance.AllContinents.Add( result );
		Game.Instance.NeedToSaveWorldToDisk = true;


		// The localized DefaultContinentName is a format string whose first placeholder receives
		// the continent number; the third continent in a normal start gets 3.
		result.Name = string.Format( Language.Current.GetValue( "DefaultContinentName" ), result.GetContinentNumber() );

		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = true;
		return result;
	}

	/// <summary>
	/// Writes the current save format. The field order is the contract with DeserializeFrom's
	/// newest branches: key, name, missions, threats, civilization progress, ability tiers per
	/// player, continent-wide conditions, secret-mission conclusion times, then events. Each list
	/// is written as its count followed by its items, so adding or reordering a field here needs a
	/// matching version-gated read.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer )
	{
		Buffer.Add( this.ContinentPrimaryKeyID );
		Buffer.AddDelimiterAnd( this.Name );
		Buffer.AddDelimiterAnd( this.AvailableMissions.Count );
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			// Nested objects write their own fields, so a delimiter goes in first to separate the
			// count or the previous item from this item's first field.
			Buffer.AddDelimiter();
			this.AvailableMissions[i].SerializeTo( Buffer );
		}
		Buffer.AddDelimiterAnd( this.MacrogameEnvironmentalThreats.Count );
		for ( int i = 0; i < this.MacrogameEnvironmentalThreats.Count; i++ )
		{
			Buffer.AddDelimiter();
			this.MacrogameEnvironmentalThreats[i].SerializeTo( Buffer );
		}
		Buffer.AddDelimiterAnd( this.CurrentCivilizationProgress );
		// Writes the tier table sparsely. For a player whose array is [0,2,0,3], it writes the
		// player key, the count 2, then the pairs (1,2) and (3,3). The index is the AbilityType
		// value, so zero slots cost nothing and load back as zeros from the freshly allocated
		// array.
		Buffer.AddDelimiterAnd( this.AvailableTiersByAbilityTypeByPlayerID.GetPairCount() );
		for ( int i = 0; i < this.AvailableTiersByAbilityTypeByPlayerID.GetPairCount(); i++ )
		{
			int key = this.AvailableTiersByAbilityTypeByPlayerID.GetPairByIndex(i).Key;
			Buffer.AddDelimiterAnd( key );
			int[] tiers = this.AvailableTiersByAbilityTypeByPlayerID.GetItemForKey(key);
			// The count pass comes first because the reader needs the pair count before the pairs.
			// Both passes must use the same < 1 test, or the count and the pairs would disagree.
			int countOfNonZeroes = 0;
			for ( int j = 0; j < tiers.Length; j++ )
			{
				if ( tiers[j] < 1 )
					continue; //don't waste memory tracking zeroes

				countOfNonZeroes++;
			}
			Buffer.AddDelimiterAnd( countOfNonZeroes );
			for ( int j = 0; j < tiers.Length; j++ )
			{
				if ( tiers[j] < 1 )
					continue; //don't waste memory tracking zeroes

				Buffer.AddDelimiterAnd( j );//we use the index here, because we know what it is in terms of ability type!
				Buffer.AddDelimiterAnd( tiers[j] );
			}
		}
		Buffer.AddDelimiterAnd( CurrentContinentWidePlayerConditions.Count );
		for ( int i = 0; i < CurrentContinentWidePlayerConditions.Count; i++ )
		{
			// The condition type is stored as its int value, so renumbering OngoingConditionType
			// would change the meaning of existing saves.
			Buffer.AddDelimiterAnd( (int)CurrentContinentWidePlayerConditions[i].ConditionType );
			Buffer.AddDelimiterAnd( CurrentContinentWidePlayerConditions[i].WillExistUntilWorldSecond );
		}
		Buffer.AddDelimiterAnd( this.WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairCount() );
		for ( int i = 0; i < this.WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairCount(); i++ )
		{
			Buffer.AddDelimiterAnd(this.WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairByIndex(i).Key);
			Buffer.AddDelimiterAnd( this.WorldSecondOfLastSecretMissionConclusionByChunkID.GetPairByIndex(i).Value );
		}
		Buffer.AddDelimiterAnd( this.ContinentEvents.Count );
		for ( int i = 0; i < this.ContinentEvents.Count; i++ )
		{
			Buffer.AddDelimiter();
			this.ContinentEvents[i].SerializeTo( Buffer );
		}
	}

	/// <summary>
	/// Reads a continent from any supported save format. WorldDeserializationVersion decides which
	/// blocks exist, and the branches run in the same order SerializeTo writes. Blocks from retired
	/// formats are read and discarded so the buffer position stays correct for the fields after
	/// them. Older per-continent ability unlocks are applied only to accounts already in
	/// World.Instance.AllPlayerAccounts at this point.
	/// </summary>
	public static Continent DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion, int DeserializingGameVersion )
	{
		Continent result = new Continent();
		result.ContinentPrimaryKeyID = InputBuffer.ReadInt32();
		result.Name = InputBuffer.ReadString();
		if ( WorldDeserializationVersion >= 58 )
		{
			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
				result.AvailableMissions.Add(Mission.DeserializeFrom( InputBuffer, WorldDeserializationVersion, DeserializingGameVersion ));
			if ( WorldDeserializationVersion < 67 )
			{
				InputBuffer.ReadInt32(); //was previously bonus powers remaining to allow
			}
		}
		// Formats 60 to 70 stored only a list of unlocked ability IDs for the continent. Each one
		// becomes tier 1 for every player account known at load time.
		if ( WorldDeserializationVersion >= 60 && WorldDeserializationVersion < 71 )
		{
			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				int langID = InputBuffer.ReadInt32();
				// Out-of-range ability IDs are skipped because they would index past the
				// per-player tier array sized to Length.
				if ( langID < 0 || langID >= (int)AbilityType.Length )
					continue;
				for ( int j = 0; j < World.Instance.AllPlayerAccounts.Count; j++ )
					result.SetAvailableTierForAbilityType( World.Instance.AllPlayerAccounts[j], (AbilityType)langID, 1 );
			}
		}
		// Formats 64 and 65 carried three ints that nothing uses anymore; they are read only to
		// advance the buffer.
		if ( WorldDeserializationVersion >= 64 && WorldDeserializationVersion < 66 )
		{
			InputBuffer.ReadInt32();
			InputBuffer.ReadInt32();
			InputBuffer.ReadInt32();
		}
		if ( WorldDeserializationVersion >= 65 )
		{
			int number = InputBuffer.ReadInt32();
			for ( int i = 0; i < number; i++ )
				result.MacrogameEnvironmentalThreats.Add(MacrogameEnvironmentalThreat.DeserializeFrom( InputBuffer, WorldDeserializationVersion ));
		}
		// From format 80 progress is an int. Before that it was a float followed by two more ints,
		// which are skipped, so a stored 149.6 loads as 150.
		if ( WorldDeserializationVersion >= 66 )
		{
			//used to be a float
			if ( WorldDeserializationVersion < 80 )
			{
				result.CurrentCivilizationProgress = Mathf.RoundToInt( InputBuffer.ReadFloat() );
				InputBuffer.ReadInt32(); //did that, but for disaster
				InputBuffer.ReadInt32(); //did that, but for invasions
			}
			else
				result.CurrentCivilizationProgress = InputBuffer.ReadInt32();
		}
		// Formats 71 to 86 stored ability/tier pairs shared by the whole continent, and those
		// tiers are copied to every player account known at load time. A pair with an out-of-range
		// ability is still read in full before being skipped, which keeps the buffer aligned.
		if ( WorldDeserializationVersion >= 71 && WorldDeserializationVersion < 87 )
		{
			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				int langID = InputBuffer.ReadInt32();
				int tier = InputBuffer.ReadInt32();
				if ( langID < 0 || langID >= (int)AbilityType.Length )
					continue;
				for ( int j = 0; j < World.Instance.AllPlayerAccounts.Count; j++ )
					result.SetAvailableTierForAbilityType( World.Instance.AllPlayerAccounts[j], (AbilityType)langID, tier );
			}
		}
		// The current per-player layout written by SerializeTo: owner count, then for each owner
		// its key, a pair count and its ability/tier pairs.
		if ( WorldDeserializationVersion >= 87 )
		{
			int ownerCount = InputBuffer.ReadInt32();
			for ( int i = 0; i < ownerCount; i++ )
			{
				int playerID = InputBuffer.ReadInt32();
				int count = InputBuffer.ReadInt32();
				for ( int j = 0; j < count; j++ )
				{
					int langID = InputBuffer.ReadInt32();
					int tier = InputBuffer.ReadInt32();
					if ( langID < 0 || langID >= (int)AbilityType.Length )
						continue;
					result.SetAvailableTierForAbilityType( World.Instance.GetPlayerAccountByPrimaryID( playerID ), (AbilityType)langID, tier );
				}
			}
		}
		if ( WorldDeserializationVersion >= 82 )
		{
			int count = InputBuffer.ReadInt32();
			// C# evaluates arguments left to right, so the condition type is read before its end
			// second, matching the write order.
			for ( int i = 0; i < count; i++ )
				result.CurrentContinentWidePlayerConditions.Add( ContinentWideOngoingConditionEntry.Create( (OngoingConditionType)InputBuffer.ReadInt32(), InputBuffer.ReadInt64() ) );
		}
		if ( WorldDeserializationVersion >= 84 )
		{
			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				result.WorldSecondOfLastSecretMissionConclusionByChunkID.SetItemForKey( InputBuffer.ReadInt32(), InputBuffer.ReadInt64() );
			}
		}
		if ( WorldDeserializationVersion >= 85 )
		{
			int count = InputBuffer.ReadInt32();
			// Passing true keeps loaded events from raising messages or pop-ups again.
			for ( int i = 0; i < count; i++ )
				result.AddContinentEvent( ContinentEvent.DeserializeFrom( InputBuffer, WorldDeserializationVersion ), true );
		}

		result.hasBeenRecentered = true; //if we are loading, that means it's already recentered
		// This new instance has never computed its caches, so both the per-continent and
		// world-wide bounds are marked stale and get rebuilt on first use.
		result.superRegionRelatedFieldsNeedToBeRecomputed = true;
		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = true;
		return result;
	}
	#endregion
	#region other core methods

	/// <summary>
	/// Counts the entries of World.Instance.RegionsWithEvilOutposts whose super-region belongs to
	/// this continent.
	/// </summary>
	public int CalculateCountOfRegionsWithEvilOutposts()
	{
		int result = 0;
		for ( int i = 0; i < World.Instance.RegionsWithEvilOutposts.Count; i++ )
		{
			if ( World.Instance.RegionsWithEvilOutposts[i].SuperRegion.ContinentID == this.ContinentPrimaryKeyID )
				result++;
		}
		return result;
	}

	/// <summary>
	/// True while the continent has fewer than 25 counted super-regions or fewer than 100 counted
	/// regions. Both counts skip super-region types that are not valid in the super-region count,
	/// so 30 super-regions with 90 regions still returns true.
	/// </summary>
	public bool CalculateDoesContinentNeedMoreLandmass()
	{
		if ( CalculateCountOfSuperRegionsForContinent() < 25 )
			return true;
		if ( CalculateCountOfRegionsForContinent() < 100 )
			return true;
		return false;
	}

	/// <summary>
	/// True only when the type is unlocked and no super-region of that type exists on this
	/// continent yet. Unlike the count methods, this check considers every super-region, whatever
	/// its IsValidInSuperRegionCount.
	/// </summary>
	public bool CalculateDoesContinentNeedSuperRegionsOfThisTypeToGenerate( SuperRegionType SuperRegionType )
	{
		SuperRegionTypeData typeData = SuperRegionTypeData.Lookup[(int)SuperRegionType];
		if ( !typeData.IsUnlockedCalculated )
			return false;
		for ( int i = 0; i < World.Instance.AllSuperRegions.Count; i++ )
		{
			SuperRegion superRegion = World.Instance.AllSuperRegions[i];
			if ( superRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			if ( superRegion.TypeData.Type == SuperRegionType )
				return false;
		}
		return true;
	}
	/// <summary>
	/// Scans every region in the world and counts those on this continent whose super-region type
	/// is valid in the super-region count.
	/// </summary>
	public int CalculateCountOfRegionsForContinent()
	{
		int result = 0;
		for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
		{
			Region region = World.Instance.AllRegions[i];
			if ( region.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( !region.SuperRegion.TypeData.IsValidInSuperRegionCount )
				continue;

			result++;
		}
		return result;
	}
	
	/// <summary>
	/// Appends the event. For live events outside a multiplayer server, it also shows the event as
	/// a white local message. If the event type has a do-not-worry message and the local player's
	/// controlled entity is on this continent, that entity also gets the pop-up.
	/// </summary>
	public void AddContinentEvent( ContinentEvent Event, bool IsForDeserialization )
	{
		this.ContinentEvents.Add( Event );
		if ( IsForDeserialization )
			return;
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return; //don't send the event to it locally
		ZenmevelGUIManager.Instance.AddLocalMessage(Event.GetDescription(), ColorMath.White );
		if ( Event.TypeData.MessageFor_PopUpDoNotWorryMessageIfLocalPlayer != null )
		{
			if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk() == this )
			{
				Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpDoNotWorryMessageIfLocalPlayer( Event.TypeData.MessageFor_PopUpDoNotWorryMessageIfLocalPlayer );
			}
		}
	}

	/// <summary>
	/// Applies the same filter as CalculateCountOfRegionsForContinent, but to super-regions.
	/// GetNumberOfSuperRegions differs: it counts every super-region on the continent and is
	/// cached.
	/// </summary>
	public int CalculateCountOfSuperRegionsForContinent()
	{
		int result = 0;
		for ( int i = 0; i < World.Instance.AllSuperRegions.Count; i++ )
		{
			SuperRegion superRegion = World.Instance.AllSuperRegions[i];
			if ( superRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( !superRegion.TypeData.IsValidInSuperRegionCount )
				continue;
			result++;
		}
		return result;
	}

	/// <summary>
	/// Membership is recorded only on the super-region, through its ContinentID. That changes both
	/// this continent's bounds and the world-wide bounds, so both caches are marked stale and the
	/// world is flagged for saving.
	/// </summary>
	public void AddSuperRegion( SuperRegion SuperRegion )
	{
		SuperRegion.ContinentID = this.ContinentPrimaryKeyID;
		this.superRegionRelatedFieldsNeedToBeRecomputed = true;
		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = true;
		Game.Instance.NeedToSaveWorldToDisk = true;
	}

	/// <summary>
	/// Rebuilds the cached bounds and super-region count from World.Instance.AllSuperRegions. Each
	/// member super-region first refreshes its own rectangle and center; the first rectangle found
	/// seeds the union and later ones extend it. With no member super-regions the bounds stay all
	/// zeros and get no padding.
	/// </summary>
	private void RecomputeSuperRegionRelatedFields()
	{
		this.BoundingRectangle = ZenmevelRectangle.AllZerosInstance;
		this.NumberOfSuperRegions = 0;
		bool foundAtLeastOneRectangle = false;
		for ( int i = 0; i < World.Instance.AllSuperRegions.Count; i++ )
		{
			SuperRegion superRegion = World.Instance.AllSuperRegions[i];
			if ( superRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			this.NumberOfSuperRegions++;
			superRegion.UpdateBoundingRectangleAndAveragedCenter();
			ZenmevelRectangle rect = superRegion.GetBoundingRectangle();
			if ( !foundAtLeastOneRectangle )
			{
				foundAtLeastOneRectangle = true;
				this.BoundingRectangle = rect;
				continue;
			}
			this.BoundingRectangle = this.BoundingRectangle.GetUnionWith(rect);
		}
		if ( foundAtLeastOneRectangle )
		{
			// Pads the union by 2 on every side: X 10, Y 20, width 5, height 6 becomes X 8, Y 18,
			// width 9, height 10.
			int dim = 2;
			this.BoundingRectangle.X -= dim; this.BoundingRectangle.Y -= dim;
			this.BoundingRectangle.Width += dim * 2; this.BoundingRectangle.Height += dim * 2;
		}
		this.superRegionRelatedFieldsNeedToBeRecomputed = false;
	}
	/// <summary>
	/// Recomputes only when the dirty flag is set, so callers should use this getter rather than
	/// the field, which may be stale.
	/// </summary>
	public ZenmevelRectangle GetBoundingRectangle()
	{
		if ( this.superRegionRelatedFieldsNeedToBeRecomputed )
			this.RecomputeSuperRegionRelatedFields();
		return this.BoundingRectangle;
	}
	public int GetNumberOfSuperRegions()
	{
		if ( this.superRegionRelatedFieldsNeedToBeRecomputed )
			this.RecomputeSuperRegionRelatedFields();
		return this.NumberOfSuperRegions;
	}

	/// <summary>
	/// Mark the pieces as needing to be recomputed
	/// </summary>
	public void PostWorldDeserialization_NotifyOfNeedToRecompute()
	{
		// Both flags are needed because the world-wide rectangle is built from each continent's
		// own rectangle.
		this.superRegionRelatedFieldsNeedToBeRecomputed = true;
		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = true;
	}

	
	/// <summary>
	/// This one handles all of the moving of regions, etc. Just check our own region, and any other continents if there are others.
	/// 
	/// This is called immediately after a region is first actually created for this continent,so we have valid map coordinates for more than just the first region
	/// </summary>
	public void PostRegionCreation_RecenterNearExistingContinents()
	{
		// Recentering moves every region by a delta, so a second run would shift the continent
		// again; a repeated call only asserts and returns.
		if ( this.hasBeenRecentered )
		{
			ZenmevelDebugging.ProcessAssertionFailure( "Continent.PostRegionCreation_RecenterNearExistingContinents called when has already been recentered!" );
			return;
		}
		// With a single continent there is nothing to keep clear of, so the generated coordinates
		// stay as they are.
		if ( World.Instance.AllContinents.Count == 1 )
		{
			this.hasBeenRecentered = true;
			//just bail, as we have nothing to do
			return;
		}
		// This continent's current bounds supply only the size; the search tries new top-left
		// corners for a rectangle of that size.
		ZenmevelRectangle thisBounding = this.GetBoundingRectangle();
		ZenmevelRectangle otherContinentsBounding = ZenmevelRectangle.AllZerosInstance;
		
		// Builds the union of every other continent's bounds; each call may trigger that
		// continent's own lazy recompute.
		for ( int i = 0; i < World.Instance.AllContinents.Count; i++ )
		{
			Continent checkContinent = World.Instance.AllContinents[i];
			if ( checkContinent.ContinentPrimaryKeyID == this.ContinentPrimaryKeyID )
				continue;//skip over ourselves
			otherContinentsBounding = otherContinentsBounding.GetUnionWith( checkContinent.GetBoundingRectangle() );
		}
		
		//split the other continents into 16 cells
		int incrementX = otherContinentsBounding.Width >> 2; //bitshift instead of division
		int incrementY = otherContinentsBounding.Height >> 2;
		//start placing ourselves at the left of one split
		ZenmevelRectangle newBounding;
		newBounding.Width = thisBounding.Width; newBounding.Height = thisBounding.Height;
		// Scans a 4 by 4 grid row by row and applies the recenter at the first corner whose
		// rectangle overlaps no other continent. Candidates are multiples of the increments
		// measured from zero, not offsets from the other continents' left or top edge.
		for ( int j = 0; j < 4; j++ )
		{
			newBounding.Y = incrementY * j;
			for ( int i = 0; i < 4; i++ )
			{
				newBounding.X = incrementX * i;
				bool foundAlreadyOccupiedSpace = false;
				for ( int k = 0; k < World.Instance.AllContinents.Count; k++ )
				{
					Continent checkContinent = World.Instance.AllContinents[k];
					if ( checkContinent.ContinentPrimaryKeyID == this.ContinentPrimaryKeyID )
						continue;//skip over ourselves
					if ( newBounding.IntersectsWith( checkContinent.GetBoundingRectangle() ) )
					{
						foundAlreadyOccupiedSpace = true;
						break;
					}
				}
				if ( !foundAlreadyOccupiedSpace )
				{
					PostRegionCreation_ActuallyPerformRecenter( newBounding );
					return;
				}
			}
		}
		//if our area is more dense than 16:16 or whatever at this point, just set our bounding to not be perfectly next to the other continents,
		//to give a buffer zone
		int chooseEdge = Configuration.PermanentRandom.Next( 0, 4 );
		// Fallback when all 16 corners overlap: the continent is placed just outside a random side
		// of the others' union, at a random position along that side. For the north side, with the
		// union's top at 0 and this continent 40 tall, Y becomes -41.
		switch ( chooseEdge )
		{
			case 0: //north
				newBounding.X = Configuration.PermanentRandom.Next( otherContinentsBounding.Left, otherContinentsBounding.Right );
				newBounding.Y = otherContinentsBounding.Top - thisBounding.Height - 1;
				break;
			case 1: //east
				newBounding.X = otherContinentsBounding.Right + 1;
				newBounding.Y = Configuration.PermanentRandom.Next( otherContinentsBounding.Top, otherContinentsBounding.Bottom );
				break;
			case 2: //south
				newBounding.X = Configuration.PermanentRandom.Next( otherContinentsBounding.Left, otherContinentsBounding.Right );
				newBounding.Y = otherContinentsBounding.Bottom + 1;
				break;
			// The default case shares the west branch, so every value of the roll lands on a side.
			default:
			case 3: //west
				newBounding.X = otherContinentsBounding.Left - thisBounding.Width - 1;
				newBounding.Y = Configuration.PermanentRandom.Next( otherContinentsBounding.Top, otherContinentsBounding.Bottom );
				break;
		}
		PostRegionCreation_ActuallyPerformRecenter( newBounding );
	}

	/// <summary>
	/// Shifts every region of this continent by the difference between the chosen corner and the
	/// current one; a current X of 1000000 and a target X of 102 give deltaX -999898. Each
	/// super-region then recomputes from its moved regions, which is why the region loop must run
	/// first.
	/// </summary>
	private void PostRegionCreation_ActuallyPerformRecenter( ZenmevelRectangle NewBoundingRectangle )
	{
		if ( this.hasBeenRecentered )
		{
			ZenmevelDebugging.ProcessAssertionFailure( "Continent.PostRegionCreation_ActuallyPerformRecenter called when has already been recentered!" );
			return;
		}
		ZenmevelRectangle thisBounding = this.GetBoundingRectangle();
		int deltaX = NewBoundingRectangle.X - thisBounding.X;
		int deltaY = NewBoundingRectangle.Y - thisBounding.Y;
		//now move us over by that amount
		for ( int k = 0; k < World.Instance.AllRegions.Count; k++ )
		{
			Region r = World.Instance.AllRegions[k];
			if ( r.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			r.ChangeWorldMapCoordinate(r.WorldMapCoordinateX + deltaX, r.WorldMapCoordinateY + deltaY);
		}
		for ( int k = 0; k < World.Instance.AllSuperRegions.Count; k++ )
		{
			SuperRegion sr = World.Instance.AllSuperRegions[k];
			if ( sr.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			sr.DoPostContinentRecenteringRecalculations();
		}
		// Checks every region in the world, not just this continent's. Any coordinate still above
		// 500000 is reported through an assertion, but the move is not undone.
		for ( int k = 0; k < World.Instance.AllRegions.Count; k++ )
		{
			Region r = World.Instance.AllRegions[k];
			if ( r.WorldMapCoordinateX > 500000 || r.WorldMapCoordinateY > 500000 )
			{
				ZenmevelDebugging.ProcessAssertionFailure( "Post-recentering region " + r.RegionPrimaryKeyID + " of continent " + this.ContinentPrimaryKeyID + " is still at " + r.WorldMapCoordinateX + "," + r.WorldMapCoordinateY );
			}
		}

		// The member coordinates changed, so both cached rectangles are stale. hasBeenRecentered
		// is set only after the move, and from then on the guards at the top of both recenter
		// methods refuse any later call.
		this.superRegionRelatedFieldsNeedToBeRecomputed = true;
		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = true;
		this.hasBeenRecentered = true;
		World.Instance.MarkAsNeedingToBeSavedToDisk();
	}

	/// <summary>
	/// Rebuilds the static union by asking each continent for its lazily cached bounds, so any
	/// stale continent is recomputed along the way.
	/// </summary>
	private static void RecomputeWorldSetOfContinentsRelatedFields()
	{
		worldSetOfContinentsBoundingRectangle = ZenmevelRectangle.AllZerosInstance;
		for ( int i = 0; i < World.Instance.AllContinents.Count; i++ )
		{
			Continent continent = World.Instance.AllContinents[i];
			worldSetOfContinentsBoundingRectangle = worldSetOfContinentsBoundingRectangle.GetUnionWith( continent.GetBoundingRectangle() );
		}
		Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = false;
	}
	/// <summary>
	/// Static getter shared by all continents; any change that sets the static flag forces a
	/// rebuild on the next call.
	/// </summary>
	public static ZenmevelRectangle GetWorldSetOfContinentsOverallBoundingRectangle()
	{
		if ( Continent.worldSetOfContinentsRelatedFieldsNeedToBeRecomputed )
			Continent.RecomputeWorldSetOfContinentsRelatedFields();
		return Continent.worldSetOfContinentsBoundingRectangle;
	}

	/// <summary>
	/// should only be called up during initial seeding
	/// </summary>
	public bool GeneratePortRegion( bool HaveAlreadySeededAtLeastOnePort, AbilityUseResult Result )
	{
		// The candidate port spot. It stays at (0,0) until a walk reaches land, and (0,0) at the
		// end is read as "no spot found".
		ZenmevelPoint lastValidPoint = ZenmevelPoint.ZeroZeroPoint;
		// foundProbablyInOceanPoint means some walk reached land and produced a candidate.
		// foundOceanPoint also requires that land to be non-hostile terrain, and it ends the
		// search.
		bool foundProbablyInOceanPoint = false;
		bool foundOceanPoint = false;
		int safetyCounter = 0;
		while ( !foundOceanPoint )
		{
			// Retry limits: once any candidate exists, more than 100 attempts settle for it even
			// if its land was hostile. Without a candidate, the search stops after 10000 attempts.
			if ( foundProbablyInOceanPoint && safetyCounter > 100 )
				break; //just pick whatever we currently have!
			if ( safetyCounter > 10000 )
				break; //just ABORT!
			safetyCounter++;
			//pick a random edge point, then head toward the core, until we hit
			//the final edge we hit, will be our point placement, but we have to know what it is before we place it!
			ZenmevelPoint startingPoint;
			ZenmevelRectangle bounding = this.GetBoundingRectangle();
			// Each attempt starts on a random side of this continent's padded bounds, at a random
			// position along it.
			switch ( Configuration.PermanentRandom.Next( 0, 4 ) )
			{
				case 0: //north
					startingPoint.X = Configuration.PermanentRandom.Next( bounding.Left, bounding.Right );
					startingPoint.Y = bounding.Top;
					break;
				case 1: //east
					startingPoint.X = bounding.Right;
					startingPoint.Y = Configuration.PermanentRandom.Next( bounding.Top, bounding.Bottom );
					break;
				case 2: //south
					startingPoint.X = Configuration.PermanentRandom.Next( bounding.Left, bounding.Right );
					startingPoint.Y = bounding.Bottom;
					break;
				default:
				case 3: //west
					startingPoint.X = bounding.Left;
					startingPoint.Y = Configuration.PermanentRandom.Next( bounding.Top, bounding.Bottom );
					break;
			}
			
			ZenmevelPoint testPoint = startingPoint;
			ZenmevelPoint lastEmptyPoint = testPoint;
			bool changedX = true;
			bool hitOceanRegion = false;
			// Walks from the edge toward the center of the bounds, alternating one step in X with
			// one step in Y. The loop ends as soon as either coordinate equals the center's, or
			// when the walk meets a region.
			while ( testPoint.X != bounding.CenterX && testPoint.Y != bounding.CenterY )
			{
				// Empty map cells are passed over; the first region met decides the outcome of
				// this walk.
				Region region = World.Instance.FindRegionAtWorldMapLocation( testPoint );
				if ( region != null )
				{
					bool handledRegionType = false;
					switch ( region.TypeData.Type )
					{
						// Ocean, shallows and existing ports end this walk with no candidate, and
						// the next attempt tries another side.
						case RegionType.Ocean:
						case RegionType.OceanShallows:
						case RegionType.DeepSeaPort:
							hitOceanRegion = true;
							break;
						// Any other region counts as land, and the last empty cell before it
						// becomes the candidate, so the port sits against the shore. If the very
						// first cell is land, the candidate is the start point itself, since
						// lastEmptyPoint begins there.
						default:
							lastValidPoint = lastEmptyPoint;
							foundProbablyInOceanPoint = true;
							foundOceanPoint = !region.TypeData.IsHostileTerrain;
							handledRegionType = true;
							break;
					}
					if ( handledRegionType )
						break;
					if ( hitOceanRegion )
						break;
				}
				//want to know about the LAST empty point, not the first empty point
				lastEmptyPoint = testPoint;
				// changedX flips every step, so X moves on one step and Y on the next. After a
				// step in X, this branch is skipped in favor of Y.
				if ( changedX && testPoint.X != bounding.CenterX )
				{
					if ( testPoint.X < bounding.CenterX )
						testPoint.X++;
					else
						testPoint.X--;
					//NOTE: it is possible that the X point does NOT change at this point due to being across from the center: in that case, we only modify Y!
				}
				else if ( testPoint.Y != bounding.CenterY )
				{
					if ( testPoint.Y < bounding.CenterY )
						testPoint.Y++;
					else
						testPoint.Y--;
				}
				changedX = !changedX;
			}
		}
		// No walk produced a candidate. The log line is written only when no port has been seeded
		// yet, so a failed extra port stays quiet.
		if ( lastValidPoint == ZenmevelPoint.ZeroZeroPoint )
		{
			if (!HaveAlreadySeededAtLeastOnePort)
				ZenmevelDebugging.ZenmevelDebugLog( "Continent.GeneratePortRegion: unable to find eligible point for port" );
			return false;
		}

		// Places a DeepSeaPort region with no super-region type at the candidate cell, attached to
		// this continent.
		MapGenerator.Instance.GenerateRegion( RegionType.DeepSeaPort, SuperRegionType.None, lastValidPoint.X, lastValidPoint.Y, this, Result );
		return true;
	}
	
	/// <summary>
	/// Returns the first living unit of the first evil-lieutenant tactical unit stationed in the
	/// given region, or null for a null region. Units whose entity is missing or flagged for
	/// removal are skipped. The match is by region key, so the region's continent is not checked.
	/// </summary>
	public NPCStateDescriptor GetLieutenantNPCOrNull( Region ForRegion )
	{
		if ( ForRegion == null )
			return null;
		for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
		{
			TacticalUnit tacticalUnit = World.Instance.TacticalUnits[i];
			if ( !tacticalUnit.IsEvilLieutenantUnit )
				continue;

			if ( ForRegion.RegionPrimaryKeyID != tacticalUnit.RegionID )
				continue;

			NPCStateDescriptor npc = tacticalUnit.GetFirstLivingUnit();
			if ( npc == null || npc.Entity == null )
				continue;
			if ( npc.Entity.DoNotSetDirectly_ToBeRemovedNow )
				continue;

			return npc;
		}
		return null;
	}

	/// <summary>
	/// Returns the first living overlord unit whose region belongs to this continent. Units without
	/// an entity, units whose region cannot be found, and entities flagged for removal are skipped.
	/// </summary>
	public NPCStateDescriptor GetOverlordNPCOrNull()
	{
		for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
		{
			TacticalUnit tacticalUnit = World.Instance.TacticalUnits[i];
			if ( !tacticalUnit.IsEvilOverlordUnit )
				continue;
			NPCStateDescriptor npc = tacticalUnit.GetFirstLivingUnit();
			if ( npc == null || npc.Entity == null )
				continue;
			Region region = World.Instance.GetRegionByPrimaryKeyID( tacticalUnit.RegionID );
			if ( region == null || region.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( npc.Entity.DoNotSetDirectly_ToBeRemovedNow )
				continue;
			return npc;
		}
		return null;
	}
	
	/// <summary>
	/// Overload that discards the gender.
	/// </summary>
	public string GetNameOfEvilOverlordOrNull()
	{
		return this.GetNameOfEvilOverlordOrNull( out _ );
	}
	/// <summary>
	/// Finds the first living overlord on this continent and returns its effective name, with
	/// IsFemale taken from its actor data. Entities without actor data are skipped, and IsFemale is
	/// false whenever null is returned.
	/// </summary>
	public string GetNameOfEvilOverlordOrNull( out bool IsFemale )
	{
		IsFemale = false;
		if ( World.Instance.TacticalUnits == null )
			return null;
		for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
		{
			TacticalUnit tacticalUnit = World.Instance.TacticalUnits[i];
			if ( tacticalUnit == null )
				continue;
			if ( !tacticalUnit.IsEvilOverlordUnit )
				continue;
			NPCStateDescriptor npc = tacticalUnit.GetFirstLivingUnit();
			if ( npc == null || npc.Entity == null )
				continue;
			Region region = World.Instance.GetRegionByPrimaryKeyID( tacticalUnit.RegionID );
			if ( region == null || region.SuperRegion == null || region.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( npc.Entity == null || npc.Entity.TypeData.ActorSubData == null )
				continue;
			IsFemale = npc.Entity.TypeData.ActorSubData.IsFemale;
			return npc.Entity.GetEffectiveEntityName();
		}
		return null;
	}
	
	/// <summary>
	/// Overload that discards the gender.
	/// </summary>
	public string GetNameOfFirstEvilLieutenantOrNull()
	{
		return this.GetNameOfFirstEvilLieutenantOrNull( out _ );
	}
	/// <summary>
	/// Same search as GetNameOfEvilOverlordOrNull, but for lieutenant units on this continent;
	/// "first" follows the order of World.Instance.TacticalUnits.
	/// </summary>
	public string GetNameOfFirstEvilLieutenantOrNull( out bool IsFemale )
	{
		IsFemale = false;
		if ( World.Instance.TacticalUnits == null )
			return null;
		for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
		{
			TacticalUnit tacticalUnit = World.Instance.TacticalUnits[i];
			if ( tacticalUnit == null )
				continue;
			if ( !tacticalUnit.IsEvilLieutenantUnit )
				continue;
			NPCStateDescriptor npc = tacticalUnit.GetFirstLivingUnit();
			if ( npc == null || npc.Entity == null )
				continue;
			Region region = World.Instance.GetRegionByPrimaryKeyID( tacticalUnit.RegionID );
			if ( region == null || region.SuperRegion == null || region.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( npc.Entity == null || npc.Entity.TypeData.ActorSubData == null )
				continue;
			IsFemale = npc.Entity.TypeData.ActorSubData.IsFemale;
			return npc.Entity.GetEffectiveEntityName();
		}
		return null;
	}

	/// <summary>
	/// Tops up world-map missions to the count set by the highest unlocked missions-per-continent
	/// mechanic. When this process generates, missions are created locally until that count is
	/// reached; otherwise missions decided elsewhere are read back out of the result.
	/// </summary>
	public void GenerateNewMissionsIfNeeded( AbilityUseResult Result )
	{
		// The default is 2 when none of levels 3 to 20 is unlocked. The chain checks from 20
		// downward and the first unlocked level wins, so with levels 3 to 7 unlocked the target is
		// 7.
		int wantedCount = 2;
		if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_20].IsUnlockedCalculated )
			wantedCount = 20;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_19].IsUnlockedCalculated )
			wantedCount = 19;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_18].IsUnlockedCalculated )
			wantedCount = 18;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_17].IsUnlockedCalculated )
			wantedCount = 17;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_16].IsUnlockedCalculated )
			wantedCount = 16;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_15].IsUnlockedCalculated )
			wantedCount = 15;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_14].IsUnlockedCalculated )
			wantedCount = 14;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_13].IsUnlockedCalculated )
			wantedCount = 13;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_12].IsUnlockedCalculated )
			wantedCount = 12;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_11].IsUnlockedCalculated )
			wantedCount = 11;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_10].IsUnlockedCalculated )
			wantedCount = 10;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_9].IsUnlockedCalculated )
			wantedCount = 9;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_8].IsUnlockedCalculated )
			wantedCount = 8;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_7].IsUnlockedCalculated )
			wantedCount = 7;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_6].IsUnlockedCalculated )
			wantedCount = 6;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_5].IsUnlockedCalculated )
			wantedCount = 5;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_4].IsUnlockedCalculated )
			wantedCount = 4;
		else if ( GameMechanicTypeData.Lookup[(int)GameMechanicType.MissionsPerContinent_3].IsUnlockedCalculated )
			wantedCount = 3;
		// Missions are generated locally during initial world generation or upgrade, or when the
		// result says this process generates it.
		if ( Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade || Result.IsBeingGeneratedByThisProcess )
		{
			//we don't send it down the pipe, no need at this point! so just generate as many as we want
			World.Instance.CalculateDistancesFromWindShelterNetwork();
			// Only WorldMap missions count toward the target, so secret missions take up no slots.
			// The loop stops on the first failed attempt, so it cannot spin when no region or type
			// fits.
			while ( this.GetNumberOfAvailableWorldMapMissions() < wantedCount )
				if ( !this.GenerateNewMission( MissionCreationType.WorldMap, 0, MissionLocationType.Unspecified, -1, null, false, Result ) )
					break;
		}
		else
		{
			//we're on the client, and they received a deserialized result
			Mission m;
			// Drains the new-mission entries the result carries, in order. Missions already known
			// by ID are not added twice. For each mission added, the next newly created NPC entry
			// is taken from the result and placed in the world.
			while ( ( m = Result.GetNextNewMissionResult() ) != null )
			{
				if ( this.GetMissionByID( m.MissionID ) == null )
				{
					this.AvailableMissions.Add( m );
					Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull( null );
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search by MissionID; returns null when none matches.
	/// </summary>
	public Mission GetMissionByID( int ID )
	{
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission mission = this.AvailableMissions[i];
			if ( mission.MissionID != ID )
				continue;
			return mission;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first mission whose IsSecretMissionForChunkID equals the given chunk. World-map
	/// missions generated by GenerateNewMissionsIfNeeded carry -1 there.
	/// </summary>
	public Mission GetSecretMissionForChunkID( int ChunkID )
	{
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission mission = this.AvailableMissions[i];
			if ( mission.IsSecretMissionForChunkID != ChunkID )
				continue;
			return mission;
		}
		return null;
	}
	
	/// <summary>
	/// Counts only WorldMap-created missions, which is the quantity GenerateNewMissionsIfNeeded
	/// tops up.
	/// </summary>
	private int GetNumberOfAvailableWorldMapMissions()
	{
		int result = 0;
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission mission = this.AvailableMissions[i];
			if ( mission.CreationType != MissionCreationType.WorldMap )
				continue;
			result++;
		}
		return result;
	}
	
	/// <summary>
	/// Counts WorldMap missions that have at least one extra material reward.
	/// </summary>
	public int GetNumberOfAvailableWorldMapMissionsWithMaterialsRewards()
	{
		int result = 0;
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission mission = this.AvailableMissions[i];
			if ( mission.CreationType != MissionCreationType.WorldMap )
				continue;
			if ( mission.AdditionalRewardMaterials.Count <= 0 )
				continue;
			result++;
		}
		return result;
	}

	/// <summary>
	/// Counts WorldMap missions that have at least one extra power reward.
	/// </summary>
	public int GetNumberOfAvailableWorldMapMissionsWithPowersRewards()
	{
		int result = 0;
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission mission = this.AvailableMissions[i];
			if ( mission.CreationType != MissionCreationType.WorldMap )
				continue;
			if ( mission.AdditionalRewardPowers.Count <= 0 )
				continue;
			result++;
		}
		return result;
	}

	/// <summary>
	/// Creates one mission on a random eligible region of this continent, and returns false if none
	/// can be placed. The first pass gathers the mission types allowed for the location and
	/// creation type, and keeps every region that at least one of them accepts. It then picks a
	/// region at random, re-filters the types against that region alone, and picks one of those at
	/// random. A type accepts a region when GetIsRegionEligibleForThisMissionType returns Unknown.
	/// </summary>
	public bool GenerateNewMission( MissionCreationType CreationType, int MinimumTier,
		MissionLocationType LocationType, int IsSecretMissionForChunkID,
		Region IsSpecificallyForThisRegion, bool ForceCannotAwardPowers, AbilityUseResult Result )
	{
		if ( CreationType == MissionCreationType.Invalid )
			return false;

		bool isWorldMapWithLandAnchorPreference;
		// For world-map missions, a coin flip decides whether land is preferred; land is always
		// preferred while the ocean-shallows mechanic is locked. When land is preferred, regions
		// with a wind event are skipped.
		if ( CreationType != MissionCreationType.WorldMap )
			isWorldMapWithLandAnchorPreference = false;
		else
			isWorldMapWithLandAnchorPreference = Configuration.PermanentRandom.Next( 0, 100 ) < 50 ||
				!GameMechanicTypeData.Lookup[(int)GameMechanicType.WorldMapMissionsInOceanShallows].IsUnlockedCalculated;

		List<MissionTypeData> potentialMissionTypes = new List<MissionTypeData>();
		MissionTypeData missionType = null;
		//add in eligible mission types
		for ( MissionType missionTypeType = MissionType.Deprecated_DoNotSeed_RareCommodity_BossTower; missionTypeType < MissionType.Length; missionTypeType++ )
		{
			missionType = MissionTypeData.Lookup[(int)missionTypeType];
			// Unspecified, and any other location type without a case, adds no location filter.
			switch ( LocationType )
			{
				case MissionLocationType.Interior:
					if ( !missionType.CanSeedAtInterior )
						continue;
					break;
				case MissionLocationType.Underground:
					if ( !missionType.CanSeedAtUnderground )
						continue;
					break;
				case MissionLocationType.Surface:
					if ( !missionType.CanSeedAtSurface )
						continue;
					break;
			}
			// SecretRescue and SecretGeneral use their own seeding flags. Every other creation
			// type, including WorldMap, uses CanSeedRandomlyOnWorldMap.
			switch ( CreationType )
			{
				case MissionCreationType.SecretRescue:
					if ( !missionType.CanSeedAsRescueMission )
						continue;
					break;
				case MissionCreationType.SecretGeneral:
					if ( !missionType.CanSeedRandomlyAsSecretMission )
						continue;
					break;
				default:
					if ( !missionType.CanSeedRandomlyOnWorldMap )
						continue;
					break;
			}
			potentialMissionTypes.Add( missionType );
		}

		int currentContinentTier = this.GetCurrentContinentTier();

		Region regionToPut = null;
		List<Region> potentialRegions = new List<Region>();
		//find an eligible spot to put it
		for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
		{
			Region region = World.Instance.AllRegions[i];
			// When a specific region is requested, every other region is skipped, so the candidate
			// list holds at most that one region.
			if ( IsSpecificallyForThisRegion != null && IsSpecificallyForThisRegion.RegionPrimaryKeyID != region.RegionPrimaryKeyID )
				continue;
			if ( region.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue; //not on our continent at all
			if ( region.TypeData.TakesAlternateActionWhenPlayerTriesToEnter )
				continue; //nope, special logic in this one
			if ( isWorldMapWithLandAnchorPreference && region.GetIsHavingWindEvent() )
				continue; //no spawning here

			// A positive value from GetMayGenerateAMissionNow blocks the region.
			if ( region.GetMayGenerateAMissionNow( false, CreationType, false, IsSecretMissionForChunkID ) > 0 )
				continue; //nope, we need to keep it clear

			bool wasValid = false;
			for ( int j = 0; j < potentialMissionTypes.Count; j++ )
			{
				MissionTypeData missionTypeToTest = potentialMissionTypes[j];
				if ( AbilityUseResultType.Unknown != missionTypeToTest.GetIsRegionEligibleForThisMissionType( region, currentContinentTier, CreationType, Result ) )
					continue;
				//else it was successful!
				wasValid = true;
				break;
			}
			if ( !wasValid )
				continue;

			potentialRegions.Add( region );
		}
		if ( potentialRegions.Count > 0 )
			regionToPut = potentialRegions[ Configuration.PermanentRandom.Next( 0, potentialRegions.Count ) ];

		if ( regionToPut == null )
			return false;

		MissionTypeData finalMissionType = null;
		// The second pass reuses the list. It applies the same filters as the first pass, plus the
		// eligibility test against the chosen region only.
		potentialMissionTypes.Clear();
		missionType = null;
		//add in eligible mission types
		for ( MissionType missionTypeType = MissionType.Deprecated_DoNotSeed_RareCommodity_BossTower; missionTypeType < MissionType.Length; missionTypeType++ )
		{
			missionType = MissionTypeData.Lookup[(int)missionTypeType];
			switch ( LocationType )
			{
				case MissionLocationType.Interior:
					if ( !missionType.CanSeedAtInterior )
						continue;
					break;
				case MissionLocationType.Underground:
					if ( !missionType.CanSeedAtUnderground )
						continue;
					break;
				case MissionLocationType.Surface:
					if ( !missionType.CanSeedAtSurface )
						continue;
					break;
			}
			switch ( CreationType )
			{
				case MissionCreationType.SecretRescue:
					if ( !missionType.CanSeedAsRescueMission )
						continue;
					break;
				case MissionCreationType.SecretGeneral:
					if ( !missionType.CanSeedRandomlyAsSecretMission )
						continue;
					break;
				default:
					if ( !missionType.CanSeedRandomlyOnWorldMap )
						continue;
					break;
			}
			if ( AbilityUseResultType.Unknown != missionType.GetIsRegionEligibleForThisMissionType( regionToPut, currentContinentTier, CreationType, Result ) )
				continue;
			potentialMissionTypes.Add( missionType );
		}
		if ( potentialMissionTypes.Count > 0 )
			finalMissionType = potentialMissionTypes[ Configuration.PermanentRandom.Next( 0, potentialMissionTypes.Count ) ];

		if ( finalMissionType == null )
			return false;

		this.AddMissionToRegion( regionToPut, finalMissionType, CreationType, MinimumTier, IsSecretMissionForChunkID, ForceCannotAwardPowers, Result );
		return true;
	}
	
	/// <summary>
	/// Builds the mission, adds it to AvailableMissions before initialization, and binds it to the
	/// region and the creation details. Before the mission's instance data is initialized, the
	/// region's weather is swapped for its opposite-direction equivalent when it is not blowing to
	/// the left and has such an equivalent.
	/// </summary>
	public void AddMissionToRegion( Region Region, MissionTypeData MissionTypeData, MissionCreationType CreationType, int MinimumTier, int IsSecretMissionForChunkID, bool ForceCannotAwardPowers, AbilityUseResult Result )
	{
		Mission mission = Mission.CreateBrandNew( MissionTypeData.Type );
		this.AvailableMissions.Add( mission );
		mission.RegionID = Region.RegionPrimaryKeyID;
		mission.CreationType = CreationType;
		mission.MinimumTier = MinimumTier;
		mission.IsSecretMissionForChunkID = IsSecretMissionForChunkID;
		if ( Region.WeatherTypeData != null && !Region.WeatherTypeData.IsBlowingToLeft && Region.WeatherTypeData.OppositeDirectionEquivalent != WeatherType.None )
			Region.WeatherTypeData = WeatherTypeData.Lookup[(int)Region.WeatherTypeData.OppositeDirectionEquivalent];
		mission.InitilizeOrReinitializeInstanceDataForRegion( ForceCannotAwardPowers, Result );

		//during initial generation the mission is only tracked here for the continent's accounting, so no result is needed
		if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade )
			Result.AddNewMissionResult( mission );
	}

	/// <summary>
	/// Returns the first region from World.Instance.RegionsWithSettlements that is on this
	/// continent, or null.
	/// </summary>
	public Region GetSettlementRegion()
	{
		for ( int i = 0; i < World.Instance.RegionsWithSettlements.Count; i++ )
		{
			Region r = World.Instance.RegionsWithSettlements[i];
			if ( r.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			return r;
		}
		return null;
	}

	/// <summary>
	/// Returns the first human-usable site of settlement kind in the continent's settlement region.
	/// It returns null if there is no such region, no location list or no such site.
	/// </summary>
	public MacrogameLocation GetSettlement()
	{
		Region r = this.GetSettlementRegion();
		if ( r == null )
			return null;
		if ( r.MacrogameLocations == null )
			return null;
		for ( int j = 0; j < r.MacrogameLocations.Count; j++ )
		{
			MacrogameLocation mgl = r.MacrogameLocations[j];
			if ( mgl.TypeData.Type != MacrogameLocationType.HumanUsableSite )
				continue;
			if ( mgl.HumanSiteType != HumanSiteType.Settlement )
				continue;
			return mgl;
		}
		return null;
	}

	/// <summary>
	/// Returns the first DeepSeaPort region on this continent in world region order, as placed by
	/// GeneratePortRegion.
	/// </summary>
	public Region GetPortRegion()
	{
		for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
		{
			Region r = World.Instance.AllRegions[i];
			if ( r.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			if ( r.TypeData.Type != RegionType.DeepSeaPort )
				continue;

			return r;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first region in world order that belongs to this continent.
	/// </summary>
	private Region GetFirstRegion()
	{
		for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
		{
			Region r = World.Instance.AllRegions[i];
			if ( r.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			return r;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first overlord location on this continent that has not been destroyed. A null
	/// result means the continent is free, which WriteStatisticsToBuffer and
	/// ProcessIncreaseInCivilizationProgress rely on.
	/// </summary>
	public MacrogameLocation GetOverlordLairOrNullIfDestroyedOrMissing()
	{
		for ( int i = 0; i < World.Instance.RegionsWithEvilOverlords.Count; i++ )
		{
			Region r = World.Instance.RegionsWithEvilOverlords[i];
			if ( r.SuperRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;

			if ( r.MacrogameLocations == null )
				continue;
			for ( int j = 0; j < r.MacrogameLocations.Count; j++ )
			{
				MacrogameLocation mgl = r.MacrogameLocations[j];
				if ( mgl.TypeData.Type != MacrogameLocationType.EvilOverlord )
					continue;
				if ( mgl.HasBeenDestroyed )
					continue;
				return mgl;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the next progress value at which the tier rises; 350 gives 400. At 800 or more, tier
	/// 5 is final and -1 is returned, which the stats display treats as "no next tier".
	/// </summary>
	public int GetNextContinentTierThreshhold()
	{
		if ( this.CurrentCivilizationProgress < 200 )
			return 200;
		if ( this.CurrentCivilizationProgress < 400 )
			return 400;
		if ( this.CurrentCivilizationProgress < 600 )
			return 600;
		if ( this.CurrentCivilizationProgress < 800 )
			return 800;
		return -1;
	}
	/// <summary>
	/// Maps progress to a tier in bands of 200: 0-199 is 1, 350 is 2, and 800 and up is 5. Negative
	/// progress also maps to tier 1.
	/// </summary>
	public int GetCurrentContinentTier()
	{
		if ( this.CurrentCivilizationProgress < 200 )
			return 1;
		if ( this.CurrentCivilizationProgress < 400 )
			return 2;
		if ( this.CurrentCivilizationProgress < 600 )
			return 3;
		if ( this.CurrentCivilizationProgress < 800 )
			return 4;
		return 5;
	}

	/// <summary>
	/// Adds progress and logs a continent event when the tier rises. Positive amounts are expected
	/// only while an ability that can raise civilization progress is being processed or
	/// deserialized; otherwise assertions fire. Nothing changes on a continent whose overlord lair
	/// is destroyed or missing.
	/// </summary>
	public bool ProcessIncreaseInCivilizationProgress( int AmountToAdd, AbilityUseResult Result )
	{
		if ( AmountToAdd > 0 )
		{
			if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
				ZenmevelDebugging.ProcessAssertionFailure( "Continent.ProcessIncreaseInCivilizationProgress: called when Game.Instance.IsInAbilityDeserializationOrProcessing == null!" );
			if ( !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanIncreaseCivilizationProgress )
				ZenmevelDebugging.ProcessAssertionFailure( "Continent.ProcessIncreaseInCivilizationProgress: called when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanIncreaseCivilizationProgress, which is not mp-safe." );
		}

		if ( this.GetOverlordLairOrNullIfDestroyedOrMissing( ) == null )
			return false; //no overlord lair on this continent, so no progress
		
		int previousTier = this.GetCurrentContinentTier();
		this.CurrentCivilizationProgress += AmountToAdd;
		int newTier = this.GetCurrentContinentTier();

		ContinentEventType continentEventType = ContinentEventType.None;
		// Only the tier reached gets an event, so a jump from 1 straight to 3 logs
		// ContinentReachesTier3 alone. Tier 1 has no event, so a drop in progress never logs one.
		switch ( newTier )
		{
			case 2: continentEventType = ContinentEventType.ContinentReachesTier2; break;
			case 3: continentEventType = ContinentEventType.ContinentReachesTier3; break;
			case 4: continentEventType = ContinentEventType.ContinentReachesTier4; break;
			case 5: continentEventType = ContinentEventType.ContinentReachesTier5; break;
		}

		if ( previousTier < newTier && continentEventType != ContinentEventType.None )
		{
			// Every mission is flagged as having changed rewards, because the tier feeds mission
			// rewards.
			for ( int i = 0; i < this.AvailableMissions.Count; i++ )
				this.AvailableMissions[i].MarkAsHavingHadRewardsChange( );
			// The primary simulator creates the event and records it in the result. Other
			// processes take the next event entry from the result, so the entries must arrive in
			// the same order.
			if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
			{
				ContinentEvent continentEvent =
					ContinentEvent.CreateGeneralNotice( this.ContinentPrimaryKeyID, continentEventType, World.Instance.WorldSecondForDateTimePurposes );
			

				Result.AddNewEventLogEntryResult( continentEvent );
			
				this.AddContinentEvent( continentEvent, false );
			}
			else
			{
				//get from server!
				this.AddContinentEvent( Result.GetNextNewEventLogEntryResult(), false );
			}
		}
		return false;
	}
	public void DoPostRegionCreationAndRecenteringLogic( AbilityUseResult Result )
	{
		// Its only step is threat seeding.
		CheckForAddingMacrogameEnvironmentalThreatsDuringCreationOrOldWorldUpgrade();
	}
	/// <summary>
	/// Seeds environmental threats when the mechanic is unlocked, for each non-port super-region of
	/// this continent that has region mappings. Each threat type allowed in the super-region gets
	/// one roll from 0 to 99, which passes when it is at most the percent chance; a chance of 30
	/// passes on 31 of the 100 values. A passing type places at most one threat in that
	/// super-region.
	/// </summary>
	public void CheckForAddingMacrogameEnvironmentalThreatsDuringCreationOrOldWorldUpgrade()
	{
		if ( World.Instance.AllSuperRegions == null )
			return;
		if ( !GameMechanicTypeData.Lookup[(int)GameMechanicType.EnvironmentalThreats].IsUnlockedCalculated )
			return;

		for ( int i = 0; i < World.Instance.AllSuperRegions.Count; i++ )
		{
			SuperRegion superRegion = World.Instance.AllSuperRegions[i];
			if ( superRegion.ContinentID != this.ContinentPrimaryKeyID )
				continue;
			if ( superRegion.RegionMappings == null )
				continue;
			if ( superRegion.TypeData.Type == SuperRegionType.DeepSeaPort )
				continue;
			for ( MacrogameEnvironmentalThreatType mgetType = MacrogameEnvironmentalThreatType.IcePiratePatrolShip; mgetType < MacrogameEnvironmentalThreatType.Length; mgetType++ )
			{
				MacrogameEnvironmentalThreatTypeData typeData = MacrogameEnvironmentalThreatTypeData.Lookup[(int)mgetType];
				if ( typeData.AllowedSuperRegionTypes == null )
					continue;
				if ( !ZenmevelArrayMethods.Contains( typeData.AllowedSuperRegionTypes, superRegion.TypeData.Type ) )
					continue;
				if ( Configuration.PermanentRandom.Next( 0, 100 ) > typeData.PercentChancePerEligibleSuperRegion )
					continue;
				Region regionFound = null;
				for ( int j = 100; j > 0; j-- )
				{
					// Picks with replacement, so the same region may be tried more than once. The
					// first region that can host macrogame locations, has no threat based there
					// and holds no location forbidding non-secret missions is used. If all 100
					// picks fail, this type is skipped for this super-region.
					Region r = World.Instance.GetRegionByPrimaryKeyID( superRegion.RegionMappings[ Configuration.PermanentRandom.Next( 0, superRegion.RegionMappings.Count ) ].RegionPrimaryKeyID );
					if ( r == null )
						continue;
					if ( !r.TypeData.CanIncludeMacrogameLocations )
						continue;
					if ( r.GetMacrogameEnvironmentalThreatBasedHere() != null )
						continue;
					bool excludeRegionFromPlacement = false;
					if ( r.MacrogameLocations != null )
					{
						for ( int k = 0; k < r.MacrogameLocations.Count; k++ )
						{
							MacrogameLocation mgl = r.MacrogameLocations[k];
							if ( !mgl.TypeData.DoesNotAllowNonSecretMissionsToBeSeededInSameRegion )
								continue;
							excludeRegionFromPlacement = true;
							break;
						}
					}
					if ( excludeRegionFromPlacement )
						continue;
					regionFound = r;
					break;
				}
				if ( regionFound != null )
				{
					MacrogameEnvironmentalThreat newThreat = MacrogameEnvironmentalThreat.CreateBrandNew( typeData.Type );
					// The threat keeps only the region's coordinates, which
					// GetEnvironmentalThreatAt later matches exactly.
					newThreat.WorldMapCoordinates.X = regionFound.WorldMapCoordinateX;
					newThreat.WorldMapCoordinates.Y = regionFound.WorldMapCoordinateY;
					this.MacrogameEnvironmentalThreats.Add( newThreat );
				}
			}
		}
	}
	/// <summary>
	/// Matches this continent's threats by exact coordinates; returns null if none matches.
	/// </summary>
	public MacrogameEnvironmentalThreat GetEnvironmentalThreatAt( int WorldMapX, int WorldMapY )
	{
		for ( int i = 0; i < this.MacrogameEnvironmentalThreats.Count; i++ )
		{
			MacrogameEnvironmentalThreat threat = this.MacrogameEnvironmentalThreats[i];
			if ( threat.WorldMapCoordinates.X != WorldMapX )
				continue;
			if ( threat.WorldMapCoordinates.Y != WorldMapY )
				continue;
			return threat;
		}
		return null;
	}
	/// <summary>
	/// Ignores threats that are not on this continent. Otherwise it removes the threat from the
	/// list and, matching by threat ID, from every loaded chunk's threat list, then flags the world
	/// for saving.
	/// </summary>
	public void RemoveEnvironmentalThreat( MacrogameEnvironmentalThreat Threat )
	{
		if ( !this.MacrogameEnvironmentalThreats.Contains( Threat ) )
			return;
		this.MacrogameEnvironmentalThreats.Remove( Threat );
		for ( int i = 0; i < World.Instance.ChunksInMemory.Count; i++ )
		{
			Chunk c = World.Instance.ChunksInMemory[i];
			for ( int j = 0; j < c.MacrogameEnvironmentalThreats.Count; j++ )
			{
				ChunkEnvironmentalThreatData ceth = c.MacrogameEnvironmentalThreats[j];
				if ( ceth.Threat.MacrogameEnvironmentalThreatID != Threat.MacrogameEnvironmentalThreatID )
					continue;
				c.MacrogameEnvironmentalThreats.RemoveAt( j );
				// Steps back after RemoveAt so the entry that shifted into slot j is checked too.
				j--;
			}
		}
		World.Instance.MarkAsNeedingToBeSavedToDisk();
	}

	/// <summary>
	/// Reads the stored tier for the player, or 0 when the player has no array. A 0 becomes 1 when
	/// tier 1 is free or the world is a test world. In trial mode anything above 2 is capped at 2,
	/// so a stored 4 returns 2.
	/// </summary>
	public int GetHighestTierUnlockedForAbilityType( PlayerAccount ForPlayerAccount, AbilityType AbilityType, bool GetsTier1ForFree )
	{
		int result;
		if ( this.AvailableTiersByAbilityTypeByPlayerID.GetHasKey( ForPlayerAccount.PlayerPrimaryKeyID ) )
			result = this.AvailableTiersByAbilityTypeByPlayerID.GetItemForKey( ForPlayerAccount.PlayerPrimaryKeyID )[ (int)AbilityType ];
		else
			result = 0;
		if ( ( GetsTier1ForFree || World.Instance.IsTestWorld ) && result < 1 )
			result = 1; //give tier 1 for free!
		if ( Game.Instance.IsTrialModeEffective && result > 2 )
			result = 2; //don't allow higher than 2nd in trial mode
		return result;
	}
	/// <summary>
	/// Creates the player's zero-filled array on first use, sized to AbilityType.Length, then
	/// overwrites one slot. A tier of 0 clears the slot, and such slots are left out when saving.
	/// </summary>
	public void SetAvailableTierForAbilityType( PlayerAccount ForPlayerAccount, AbilityType AbilityType, int NewTier )
	{
		if ( !this.AvailableTiersByAbilityTypeByPlayerID.GetHasKey( ForPlayerAccount.PlayerPrimaryKeyID ) )
			this.AvailableTiersByAbilityTypeByPlayerID.SetItemForKey( ForPlayerAccount.PlayerPrimaryKeyID,
				new int[ (int)AbilityType.Length ] );
		this.AvailableTiersByAbilityTypeByPlayerID.GetItemForKey( ForPlayerAccount.PlayerPrimaryKeyID )[ (int)AbilityType ] = NewTier;
	}

	/// <summary>
	/// Appends the stats panel text with inline colour tags. It writes the chunk node, time, date
	/// and difficulty; region details when a chunk with a region is given; the overlord or free
	/// status; and tier progress. The chunk tier appears only when it exceeds the continent tier,
	/// and progress lines only while a next threshold exists.
	/// </summary>
	public void WriteStatisticsToBuffer( Chunk ForChunk, ZenmevelCharacterDoubleBuffer Buffer )
	{
		if ( ForChunk != null )
		{
			DungeonNodeTypeData nodeTypeData = DungeonNodeTypeData.Lookup[ (int)ForChunk.Metadata.DungeonNode.NodeType ];
			Buffer.Add( "[#fffc26]" ).Add( nodeTypeData.NameForMap ).Add( " #" ).Add( ForChunk.Metadata.DungeonNode.NodeID );
			Buffer.Add( "\n" );
		}
		Buffer.Add("[#999999]").Add(Language.Current.GetValue("ContinentStats_Time")).Add(": [#ffffff]")
			.Add(Configuration.HourOfTheDayToFormattedString(World.Instance.CurrentTimeOfDay));
		Buffer.Add("\n[#999999]").Add(Language.Current.GetValue("ContinentStats_Date")).Add(": [#ffffff]")
			.Add(World.Instance.GetCurrentNodeDate().GetFormattedAsString());

		Buffer.Add("\n").Add(Language.Current.GetValue("CombatDifficulty"))
			.Add(Language.Current.GetValue("CombatDifficulty_JustTheName_" + World.Instance.CombatDifficulty));
		Buffer.Add("\n").Add(Language.Current.GetValue("PlatformingDifficulty"))
			.Add(Language.Current.GetValue("PlatformingDifficulty_JustTheName_" + World.Instance.PlatformingDifficulty));

		if ( ForChunk != null && ForChunk.Region != null )
		{
			Buffer.Add( '\n' );
			Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_Region" ) ).Add( ": [#fffc26]" ).Add( ForChunk.Region.RegionName );
			Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_RegionType" ) ).Add( ": [#ffffff]" ).Add( ForChunk.Region.TypeData.Name );
			Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_TimePeriod" ) ).Add( ": [#ffffff]" )
				.Add( TimePeriodData.Lookup[ (int)ForChunk.Region.TypeData.FromTimePeriod ].Name );
			if ( ForChunk.Metadata.DungeonNode.Dungeon.DungeonDepth != 0 )
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_CurrentDepth" ) ).Add( ": [#ff2626]" ).Add( ForChunk.Metadata.DungeonNode.Dungeon.DungeonDepth );
			if ( ForChunk.GetEffectiveChunkTier() > this.GetCurrentContinentTier() )
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_ChunkTier" ) ).Add( ": [#ff2626]" ).Add( ForChunk.GetEffectiveChunkTier() );
			MissionTypeData mission = ForChunk.Metadata.DungeonNode.Dungeon.GetRelatedMissionTypeData( ForChunk.Region );
			if ( mission != null )
			{
				Buffer.Add( '\n' );
				Mission mission2 = ForChunk.Metadata.DungeonNode.Dungeon.GetRelatedMission( ForChunk.Region );
				// A live mission shows its full name and the in-progress status. When only the
				// mission type is known, the base name is shown with the ended status.
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_CurrentMission" ) ).Add( ": [#fffc26]" ).Add( mission2!=null ? mission2.GetMissionName(false, "\n") : mission.BaseName );
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_MissionStatus" ) ).Add( ": [#ffffff]" )
					.Add( Language.Current.GetValue( mission2 == null ? "ContinentStats_MissionEnded" : "ContinentStats_MissionInProgress" ) );
			}
		}
		Buffer.Add( '\n' );
		if ( this.GetOverlordLairOrNullIfDestroyedOrMissing() == null )
			Buffer.Add( "\n[#fffc26]" ).Add( Language.Current.GetValue( "ContinentStats_ContinentFree" ) );
		else
		{
			string overlordName = GetNameOfEvilOverlordOrNull();
			if ( overlordName != null )
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_Overlord" ) ).Add( ": [#fffc26]" ).Add( overlordName );
		}
		if ( this.CurrentCivilizationProgress >= 0 )
		{
			Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "ContinentStats_ContinentTier" ) ).Add( ": [#ffffff]" ).Add( this.GetCurrentContinentTier() );
			if ( this.GetNextContinentTierThreshhold() > 0 )
			{
				Buffer.Add( "\n[#999999]" ).Add( string.Format( Language.Current.GetValue( "ContinentStats_CivilizationProgress" ),
					this.CurrentCivilizationProgress.ToString( "#,##0.##" ) ) );
				Buffer.Add( "\n[#999999]" ).Add( string.Format( Language.Current.GetValue( "ContinentStats_NextContinentTierIncreases" ),
					this.GetNextContinentTierThreshhold().ToString( "#,##0.##" ) ) );
			}
		}
	}

	/// <summary>
	/// Strips reward powers that would build a structure the settlement already has, or holds a
	/// scroll for, when that power forbids duplicates, then refills each changed mission's rewards.
	/// Outside load or initial generation, each changed mission also queues an
	/// UpdateMissionRewardPowersList ability so other processes get the new list. It is meant for
	/// the primary simulating process; any other caller triggers an assertion.
	/// </summary>
	public void RecheckAllAvailableMissionsForUnnecessaryStructureProducingGuardianPowerRewards( bool IsDuringWorldLoadOrInitialWorldGen )
	{
		if ( !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
			ZenmevelDebugging.ProcessAssertionFailure( "MultiplayerClient called Continent.RecheckAllAvailableMissionsForUnnecessaryStructureProducingGuardianPowerRewards!" );
		MacrogameLocation mgl = this.GetSettlement();
		if ( mgl == null )
			return;
		for ( int i = 0; i < this.AvailableMissions.Count; i++ )
		{
			Mission m = this.AvailableMissions[i];
			bool foundAtLeastOneToRemove = false;
			for ( int j = 0; j < m.AdditionalRewardPowers.Count; j++ )
			{
				GuardianPowerType gpt = m.AdditionalRewardPowers[j];
				GuardianPowerTypeData gptd = GuardianPowerTypeData.Lookup[(int)gpt];
				if ( gptd.ProducesStructure == CityStructureType.None )
					continue;
				// Keeps the power unless it forbids duplicates and the settlement already has that
				// structure or a scroll of that power.
				if ( !gptd.CannotBeUsedToProduceDuplicateStructure
					|| !(
						mgl.CitySubData.GetHasStructureOfOneOfTheseTypes( gptd.ProducesStructure )
						|| mgl.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType( gpt )
						)
					)
					continue;
				m.AdditionalRewardPowers.RemoveAt( j );
				// Steps back after RemoveAt so the next power, now at j, is not skipped.
				j--;
				foundAtLeastOneToRemove = true;
			}
			if ( !foundAtLeastOneToRemove )
				continue;
			m.FillAdditionalRewardPowersUpToTarget();
			if ( !IsDuringWorldLoadOrInitialWorldGen )
			{
				//mark that the PC needs to know...
				QueuedAbilityUse qau = QueuedAbilityUse.Create( -1L, Ability.Create( AbilityType.UpdateMissionRewardPowersList ) );
				qau.TargetMissionID = m.MissionID;
				Game.Instance.QueueAbilityUse( qau );
			}
		}
	}

	/// <summary>
	/// Returns the continent's 1-based position in World.Instance.AllContinents, so the number
	/// depends on list order.
	/// </summary>
	public int GetContinentNumber()
	{
		int value = World.Instance.AllContinents.IndexOf( this );
		int continentNumber = value + 1;
		// Game start types from Expert_SecondContinent upward number continents one higher, so the first
		// continent shows as 2.
		if ( World.Instance.GameStartType >= GameStartType.Expert_SecondContinent )
			continentNumber += 1;
		return continentNumber;
	}
	#endregion
	#region static utility methods
	/// <summary>
	/// Static cache flag and rectangle for the union of all continent bounds, shared by every
	/// continent.
	/// </summary>
	private static bool worldSetOfContinentsRelatedFieldsNeedToBeRecomputed = false;
	private static ZenmevelRectangle worldSetOfContinentsBoundingRectangle = ZenmevelRectangle.AllZerosInstance;
	#endregion
}
