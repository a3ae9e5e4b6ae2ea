/*
 * Holds the tunable settings for generating a dungeon interior: count ranges for side links,
 * floors, halls, rooms and home spaces, a destruction-factor range, and per-room presence flags.
 * Numeric fields start at -1 and the style at None until a caller assigns them, either directly or
 * through the grouped setters, each of which copies its arguments into one related set of fields.
 * At generation time the Calc methods read the room flags and, only when needed, draw a boolean
 * from the supplied MersenneTwister to decide whether a room is present.
 */
using System.Collections.Generic;

public class DungeonGenerationData {
	public DungeonGenerationStyle GenerationStyle = DungeonGenerationStyle.None;

	//interior
	public int MinNumberOfSideLinks = -1;
	public int MaxNumberOfSideLinks = -1;
	public int InteriorFloors = -1;
	public int MinInteriorHallsPerFloor = -1;
	public int MaxInteriorHallsPerFloor = -1;
	public int MinInteriorRoomsPerHall = -1;
	public int MaxInteriorRoomsPerHall = -1;
	//interior home values
	public int MinInteriorHomeBedroomsPerFloor = -1;
	public int MaxInteriorHomeBedroomsPerFloor = -1;
	public int MinInteriorHomeBathroomsPerFloor = -1;
	public int MaxInteriorHomeBathroomsPerFloor = -1;
	public int MinInteriorAtticSections = -1;
	public int MaxInteriorAtticSections = -1;
	public int MinInteriorBasementSections = -1;
	public int MaxInteriorBasementSections = -1;
	public int MinInteriorPrivateOfficesPerPublicRoom = -1;
	public int MaxInteriorPrivateOfficesPerPublicRoom = -1;
	public double MinDestructionFactor = -1.0;
	public double MaxDestructionFactor = -1.0;
	
	//interior home related room chances
	public bool ChanceInteriorHasHomeStudy = true;
	public bool DefiniteInteriorHasHomeStudy = false;
	public bool ChanceInteriorHasHomeLibrary = true;
	public bool DefiniteInteriorHasHomeLibrary = false;
	public bool ChanceInteriorHasDen = true;
	public bool DefiniteInteriorHasDen = false;
	public bool ChanceInteriorHasAtrium = true;
	public bool DefiniteInteriorHasAtrium = false;
	public bool ChanceInteriorHasSingleHomeChildPlayRelatedRoom = true;
	public bool DefiniteInteriorHasSingleHomeChildPlayRelatedRoom = false;
	/// <summary>
	/// Unlike the other rooms, the master bedroom defaults to definite rather than chance, so with
	/// default flags CalcInteriorHasMasterBedroom returns true and the other Calc methods return a
	/// coin flip.
	/// </summary>
	public bool ChanceInteriorHasMasterBedroom = false;
	public bool DefiniteInteriorHasMasterBedroom = true;

	/// <summary>
	/// No setter in this class covers this value, so it stays 0 unless assigned directly.
	/// </summary>
	public int ChanceOfMysteryPuzzleRoom = 0;

	/// <summary>
	/// Starts as an empty list rather than null, so it can be iterated or added to without a null
	/// check.
	/// </summary>
	public List<ZenmevelPoint> ExtraExitsByFloor = new List<ZenmevelPoint>();
	
	/// <summary>
	/// Parameters share the field names, so each assignment needs this. to reach the field; without
	/// it the argument would only be assigned to itself and the field would keep its default.
	/// Values are copied as passed, with no range or min-versus-max check.
	/// </summary>
	public void SetInteriorGenerationHallsAndFloors( 
		int MinNumberOfSideLinks, 
		int MaxNumberOfSideLinks, 
		int InteriorFloors, 
		int MinInteriorHallsPerFloor,
		int MaxInteriorHallsPerFloor,
		int MinInteriorRoomsPerHall,
		int MaxInteriorRoomsPerHall
	) {
		this.MinNumberOfSideLinks = MinNumberOfSideLinks;
		this.MaxNumberOfSideLinks = MaxNumberOfSideLinks;
		this.InteriorFloors = InteriorFloors;
		this.MinInteriorHallsPerFloor = MinInteriorHallsPerFloor;
		this.MaxInteriorHallsPerFloor = MaxInteriorHallsPerFloor;
		this.MinInteriorRoomsPerHall = MinInteriorRoomsPerHall;
		this.MaxInteriorRoomsPerHall = MaxInteriorRoomsPerHall;
	}

	public void SetInteriorGenerationExtraSpaceValues(
		int MinInteriorAtticSections,
		int MaxInteriorAtticSections,
		int MinInteriorBasementSections,
		int MaxInteriorBasementSections
	) {
		this.MinInteriorAtticSections = MinInteriorAtticSections;
		this.MaxInteriorAtticSections = MaxInteriorAtticSections;
		this.MinInteriorBasementSections = MinInteriorBasementSections;
		this.MaxInteriorBasementSections = MaxInteriorBasementSections;
	}
	
	public void SetInteriorGenerationOfficeValues(
		int MinInteriorPrivateOfficesPerPublicRoom,
		int MaxInteriorPrivateOfficesPerPublicRoom
	) {
		this.MinInteriorPrivateOfficesPerPublicRoom = MinInteriorPrivateOfficesPerPublicRoom;
		this.MaxInteriorPrivateOfficesPerPublicRoom = MaxInteriorPrivateOfficesPerPublicRoom;
	}
	
	/// <summary>
	/// These two bounds are doubles, unlike the other ranges, and are copied as passed like the
	/// rest.
	/// </summary>
	public void SetInteriorGenerationDestructionFactor(
		double MinDestructionFactor,
		double MaxDestructionFactor
	) {
		this.MinDestructionFactor = MinDestructionFactor;
		this.MaxDestructionFactor = MaxDestructionFactor;
	}
	
	/// <summary>
	/// Sets only the chance flags; the definite flags come from SetInteriorGenerationHomeDefinites,
	/// and a true definite flag makes the matching chance flag irrelevant in the Calc methods.
	/// </summary>
	public void SetInteriorGenerationHomeChances(
		bool ChanceInteriorHasHomeStudy, 
		bool ChanceInteriorHasHomeLibrary,
		bool ChanceInteriorHasDen,
		bool ChanceInteriorHasAtrium,
		bool ChanceInteriorHasSingleHomeChildPlayRelatedRoom,
		bool ChanceInteriorHasMasterBedroom
	) {
		this.ChanceInteriorHasHomeStudy = ChanceInteriorHasHomeStudy;
		this.ChanceInteriorHasHomeLibrary = ChanceInteriorHasHomeLibrary;
		this.ChanceInteriorHasDen = ChanceInteriorHasDen;
		this.ChanceInteriorHasAtrium = ChanceInteriorHasAtrium;
		this.ChanceInteriorHasSingleHomeChildPlayRelatedRoom = ChanceInteriorHasSingleHomeChildPlayRelatedRoom;
		this.ChanceInteriorHasMasterBedroom = ChanceInteriorHasMasterBedroom;
	}
	
	/// <summary>
	/// Sets the definite flags for the same six rooms, in the same order as
	/// SetInteriorGenerationHomeChances.
	/// </summary>
	public void SetInteriorGenerationHomeDefinites(
		bool DefiniteInteriorHasHomeStudy, 
		bool DefiniteInteriorHasHomeLibrary,
		bool DefiniteInteriorHasDen,
		bool DefiniteInteriorHasAtrium,
		bool DefiniteInteriorHasSingleHomeChildPlayRelatedRoom,
		bool DefiniteInteriorHasMasterBedroom
	) {
		this.DefiniteInteriorHasHomeStudy = DefiniteInteriorHasHomeStudy;
		this.DefiniteInteriorHasHomeLibrary = DefiniteInteriorHasHomeLibrary;
		this.DefiniteInteriorHasDen = DefiniteInteriorHasDen;
		this.DefiniteInteriorHasAtrium = DefiniteInteriorHasAtrium;
		this.DefiniteInteriorHasSingleHomeChildPlayRelatedRoom = DefiniteInteriorHasSingleHomeChildPlayRelatedRoom;
		this.DefiniteInteriorHasMasterBedroom = DefiniteInteriorHasMasterBedroom;
	}

	public void SetInteriorGenerationHomeValues(
		int MinInteriorHomeBedroomsPerFloor,
		int MaxInteriorHomeBedroomsPerFloor,
		int MinInteriorHomeBathroomsPerFloor,
		int MaxInteriorHomeBathroomsPerFloor
	) {
		this.MinInteriorHomeBedroomsPerFloor = MinInteriorHomeBedroomsPerFloor;
		this.MaxInteriorHomeBedroomsPerFloor = MaxInteriorHomeBedroomsPerFloor;
		this.MinInteriorHomeBathroomsPerFloor = MinInteriorHomeBathroomsPerFloor;
		this.MaxInteriorHomeBathroomsPerFloor = MaxInteriorHomeBathroomsPerFloor;
	}
	
	/// <summary>
	/// Short-circuit evaluation decides whether the generator is used at all: definite true returns
	/// true with no draw, chance false returns false with no draw, and only definite false with
	/// chance true returns the result of one NextBool call. So changing a flag changes how many
	/// draws are made, which shifts every later value taken from the same generator.
	/// </summary>
	public bool CalcInteriorHasHomeStudy( MersenneTwister MapRandom ) {
		return this.DefiniteInteriorHasHomeStudy || (this.ChanceInteriorHasHomeStudy && MapRandom.NextBool() == true);
	}
	
	public bool CalcInteriorHasHomeLibrary( MersenneTwister MapRandom ) {
		return this.DefiniteInteriorHasHomeLibrary || (this.ChanceInteriorHasHomeLibrary && MapRandom.NextBool() == true);
	}
	
	public bool CalcInteriorHasDen( MersenneTwister MapRandom ) {
		return this.DefiniteInteriorHasDen || (this.ChanceInteriorHasDen && MapRandom.NextBool() == true);
	}
	
	public bool CalcInteriorHasAtrium( MersenneTwister MapRandom ) {
		return this.DefiniteInteriorHasAtrium || (this.ChanceInteriorHasAtrium && MapRandom.NextBool() == true);
	}
	
	public bool CalcInteriorHasSingleHomeChildPlayRelatedRoom( MersenneTwister MapRandom ) {
		// Same rule as the other Calc methods: definite wins outright, otherwise one draw happens
		// only when the chance flag is set.
		return this.DefiniteInteriorHasSingleHomeChildPlayRelatedRoom || (this.ChanceInteriorHasSingleHomeChildPlayRelatedRoom && MapRandom.NextBool() == true);
	}
	
	public bool CalcInteriorHasMasterBedroom( MersenneTwister MapRandom ) {
		// With default flags (definite true, chance false) this returns true and consumes no
		// random value.
		return this.DefiniteInteriorHasMasterBedroom || (this.ChanceInteriorHasMasterBedroom && MapRandom.NextBool() == true);
	}
}
