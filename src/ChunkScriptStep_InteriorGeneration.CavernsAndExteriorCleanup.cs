/*
 * Carves and reshapes a chunk's tile grid: random-walk diggers open caverns, a wandering brush
 * cuts worm tunnels, side strips are flattened, small obstacles are grown, and ExteriorCleanup
 * runs a long ordered cleanup and seeding pass before cropping the map to its content. All methods
 * work in place on the cells of MapGrid by changing each cell's Variable. They share the diggers,
 * workingCells and workingCells2 lists and the numberOfTilesDug counter, so a caller must not
 * expect those to keep their contents across calls. Several query helpers only fill workingCells
 * for a later step to consume.
 */
#region Includes
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#endregion

#region ChunkScriptStep_InteriorGeneration
public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	#region Queries
	/// <summary>
	/// Grows a cavern from one Ground cell by random walkers: each pass steps every digger into an
	/// adjacent Ground cell, turning it into GroundBackground, and may branch off a new digger. It
	/// stops once numberOfTilesDug reaches the requested count or every digger is stuck.
	/// </summary>
	void SeedCavernsInGroundInnerNarrow( int DesiredNumberOfTilesToDigOut, int PercentChanceOfSpawningDiggers, int StartingX, int StartingY, MersenneTwister Random )
	{
		ChunkScriptStampCell tile = GetTileByIndex( StartingX, StartingY );
		
		if( tile == null || tile.Variable != Ground )
		{
			// A replacement column is drawn from the middle three quarters of the width; with
			// CurrentWidth 80 this is Random.Next(10, 70).
			StartingX = CurrentWidth / 8;
			StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
			
			if( IsExterior )
			{
				// Exterior maps start at the top surface, so columns are scanned rightwards from
				// the drawn one, wrapping to 0, until a column's topmost defined cell is Ground;
				// the method returns if the scan comes back to its first column.
				tile = GetTopmostTileNotOfTypesInColumn( StartingX, NotYetDefined );
				int initialX = StartingX;
				
				while( tile == null || tile.Variable != Ground )
				{
					StartingX++;
					if( StartingX == initialX )
						return;
					if( StartingX >= CurrentWidth )
						StartingX = 0;
					tile = GetTopmostTileNotOfTypesInColumn( StartingX, NotYetDefined );
				}
				
				StartingY = tile.Y;
			}
			else
			{
				StartingY = CurrentHeight / 8;
				StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
				
				tile = GetTileByIndex( StartingX, StartingY );
				
				// Interior maps redraw both coordinates at random; after more than 100 misses the
				// loop gives up and the last drawn position is used whatever it holds.
				int tries = 0;
				
				while( tile == null || tile.Variable != Ground )
				{
					StartingX = CurrentWidth / 8;
					StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
					
					StartingY = CurrentHeight / 8;
					StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
					
					tile = GetTileByIndex( StartingX, StartingY );
					
					tries++;
					if( tries > 100 )
					{
						break;
					}
				}
			}
		}
		
		// The start cell is dug first and becomes the only digger, so the walk always begins from
		// a single point.
		ChunkScriptStampCell diggingTile = GetTileByIndex( StartingX, StartingY );
		SetTile( diggingTile, GroundBackground, true );
		diggers.Clear();
		diggers.Add( diggingTile );
		
		// numberOfTilesDug is a field this method never resets, so the budget is compared against
		// whatever count it already holds when the method is entered.
		while( numberOfTilesDug < DesiredNumberOfTilesToDigOut && diggers.Count > 0 )
		{
			// diggers.Count is re-read every iteration, so a digger appended by a branch in this
			// pass is also moved in this same pass.
			for( int i = 0; i < diggers.Count; i++ )
			{
				
				diggingTile = diggers[i];
				FourDirection dir = (FourDirection)Random.Next(0, 4);
				
				// firstDir is captured after the downward override, so the scan below tries every
				// direction before giving up.
				if( ExtraChanceOfDiggingDownward > 0 && Random.Next(0, 100) < ExtraChanceOfDiggingDownward )
					dir = FourDirection.South;
				
				FourDirection firstDir = dir;
				
				ChunkScriptStampCell next = null;
				
				// Tries at most four directions, starting from the chosen one; a neighbour that
				// exists but is not Ground is rejected, so walkers only ever eat into Ground.
				do
				{
					switch( dir )
					{
					case FourDirection.North:
						next = diggingTile.CellAbove;
						break;
					case FourDirection.South:
						next = diggingTile.CellBelow;
						break;
					case FourDirection.East:
						next = diggingTile.CellToRight;
						break;
					case FourDirection.West:
						next = diggingTile.CellToLeft;
						break;
					}
					
					if( next != null && next.Variable != Ground )
					{
						next = null;
					}
					
					// The direction cycles North..West and wraps at Length. This relies on the
					// enum order North, then South, East and West below Length.
					dir = dir + 1;
					if( dir >= FourDirection.Length )
						dir = FourDirection.North;
					
				}
				while( next == null && dir != firstDir );
				
				// A digger with no Ground neighbour is dropped, and i is stepped back so the
				// element that shifted into slot i is not skipped.
				if( next == null )
				{
					diggers.RemoveAt(i);
					i--;
				}
				else
				{
					diggingTile = next;
					SetTile( diggingTile, GroundBackground, true );
					diggers[i] = diggingTile;
					numberOfTilesDug++;
					
					// Branching draws a fresh direction and, if any neighbour of the newly dug
					// cell is Ground, digs it at once and adds it as an extra digger, counting it
					// toward the budget.
					if( Random.Next(0, 100) < PercentChanceOfSpawningDiggers )
					{
						dir = (FourDirection)Random.Next(0, 4);
						
						firstDir = dir;
						next = null;
						
						do
						{
							switch( dir )
							{
							case FourDirection.North:
								next = diggingTile.CellAbove;
								break;
							case FourDirection.South:
								next = diggingTile.CellBelow;
								break;
							case FourDirection.East:
								next = diggingTile.CellToRight;
								break;
							case FourDirection.West:
								next = diggingTile.CellToLeft;
								break;
							}
							
							if( next != null && next.Variable != Ground )
							{
								next = null;
							}
							
							dir = dir + 1;
							if( dir >= FourDirection.Length )
								dir = FourDirection.North;
							
						}
						while( next == null && dir != firstDir );
						
						if( next != null )
						{
							diggingTile = next;
							SetTile( diggingTile, GroundBackground, true );
							diggers.Add( diggingTile );
							numberOfTilesDug++;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same walker scheme as the narrow variant, but the walkers keep clear of the side and bottom
	/// edges, which favours wider, rounder caverns away from the border.
	/// </summary>
	void SeedCavernsInGroundInnerFat( int DesiredNumberOfTilesToDigOut, int PercentChanceOfSpawningDiggers, int StartingX, int StartingY, MersenneTwister Random )
	{
		ChunkScriptStampCell tile = GetTileByIndex( StartingX, StartingY );
		
		if( tile == null || tile.Variable != Ground )
		{
			StartingX = CurrentWidth / 8;
			StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
			
			if( IsExterior )
			{
				tile = GetTopmostTileNotOfTypesInColumn( StartingX, NotYetDefined );
				int initialX = StartingX;
				
				while( tile == null || tile.Variable != Ground )
				{
					StartingX++;
					if( StartingX == initialX )
						return;
					if( StartingX >= CurrentWidth )
						StartingX = 0;
					tile = GetTopmostTileNotOfTypesInColumn( StartingX, NotYetDefined );
				}
				
				StartingY = tile.Y;
			}
			else
			{
				StartingY = CurrentHeight / 8;
				StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
				
				tile = GetTileByIndex( StartingX, StartingY );
				
				int tries = 0;
				
				while( tile == null || tile.Variable != Ground )
				{
					StartingX = CurrentWidth / 8;
					StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
					
					StartingY = CurrentHeight / 8;
					StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
					
					tile = GetTileByIndex( StartingX, StartingY );
					
					tries++;
					if( tries > 100 )
					{
						break;
					}
				}
			}
		}
		
		ChunkScriptStampCell diggingTile = GetTileByIndex( StartingX, StartingY );
		SetTile( diggingTile, GroundBackground, true );
		diggers.Clear();
		diggers.Add( diggingTile );
		
		while( numberOfTilesDug < DesiredNumberOfTilesToDigOut && diggers.Count > 0 )
		{
			for( int i = 0; i < diggers.Count; i++ )
			{
				
				diggingTile = diggers[i];
				FourDirection dir = (FourDirection)Random.Next(0, 4);
				
				if( ExtraChanceOfDiggingDownward > 0 && Random.Next(0, 100) < ExtraChanceOfDiggingDownward )
					dir = FourDirection.South;
				
				// A first choice pointing toward an edge within 10 cells is turned around, e.g.
				// East at X 75 of width 80 becomes West; North is never redirected. Only this
				// first choice is adjusted, the scan that follows walks the other directions as
				// they come.
				switch( dir )
				{
				case FourDirection.East:
					if( diggingTile.X >= CurrentWidth - 10 )
						dir = FourDirection.West;
					break;
				case FourDirection.West:
					if( diggingTile.X <= 10 )
						dir = FourDirection.East;
					break;
				case FourDirection.South:
					if( diggingTile.Y >= CurrentHeight - 10 )
						dir = FourDirection.North;
					break;
				}
				
				FourDirection firstDir = dir;
				
				ChunkScriptStampCell next = null;
				
				do
				{
					switch( dir )
					{
					case FourDirection.North:
						next = diggingTile.CellAbove;
						break;
					case FourDirection.South:
						next = diggingTile.CellBelow;
						break;
					case FourDirection.East:
						next = diggingTile.CellToRight;
						break;
					case FourDirection.West:
						next = diggingTile.CellToLeft;
						break;
					}
					
					if( next != null && next.Variable != Ground )
					{
						next = null;
					}
					
					dir = dir + 1;
					if( dir >= FourDirection.Length )
						dir = FourDirection.North;
					
				}
				while( next == null && dir != firstDir );
				
				if( next == null )
				{
					diggers.RemoveAt(i);
					i--;
				}
				else
				{
					diggingTile = next;
					SetTile( diggingTile, GroundBackground, true );
					diggers[i] = diggingTile;
					numberOfTilesDug++;
					
					if( Random.Next(0, 100) < PercentChanceOfSpawningDiggers )
					{
						dir = (FourDirection)Random.Next(0, 4);
						
						firstDir = dir;
						next = null;
						
						do
						{
							// next is cleared every iteration because the South, East and West
							// cases may leave it unassigned at the margin, and a cell from an
							// earlier direction would otherwise carry over.
							next = null;
							
							switch( dir )
							{
							case FourDirection.North:
								next = diggingTile.CellAbove;
								break;
							case FourDirection.South:
								if( diggingTile.Y < CurrentHeight - 10 )
									next = diggingTile.CellBelow;
								break;
							case FourDirection.East:
								if( diggingTile.X < CurrentWidth - 10 )
									next = diggingTile.CellToRight;
								break;
							case FourDirection.West:
								if( diggingTile.X > 10 )
									next = diggingTile.CellToLeft;
								break;
							}
							
							if( next != null && next.Variable != Ground )
							{
								next = null;
							}
							
							dir = dir + 1;
							if( dir >= FourDirection.Length )
								dir = FourDirection.North;
							
						}
						while( next == null && dir != firstDir );
						
						if( next != null )
						{
							diggingTile = next;
							SetTile( diggingTile, GroundBackground, true );
							diggers.Add( diggingTile );
							numberOfTilesDug++;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Cuts one winding tunnel: a point starts on a random Ground cell and takes random one-cell
	/// steps in X and Y, stamping a brush of GroundBackground at each accepted position until
	/// enough cells are dug or the step budget runs out.
	/// </summary>
	void DigWormTunnelsInGround( int DesiredNumberOfTilesToDigOutMin, int DesiredNumberOfTilesToDigOutMax, int MaximumNumberOfAttempts, int ChanceOfMovingX, int ChanceOfMovingY, int MinHeightToDig, int MaxHeightToDig, int WidthOfBrush, MersenneTwister Random )
	{
		// SeedCavernNotToDigEdges runs first with the height limits; any cell that ends up
		// GroundNotToDig later stops the walk from entering it.
		SeedCavernNotToDigEdges(MinHeightToDig, MaxHeightToDig, Random);
		
		workingCells.Clear();
		ChunkScriptStampCell tile;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( tile.Variable == Ground )
				workingCells.Add(tile);
		}
		
		// With no Ground cell left there is nowhere to start a tunnel.
		if( workingCells.Count <= 0 )
			return;
		
		// The tunnel length is drawn once per call; numberDug counts only cells the brush actually
		// changed, so re-stamping already dug cells does not advance it.
		int desiredNumberOfTilesToDigOut = Random.Next(DesiredNumberOfTilesToDigOutMin, DesiredNumberOfTilesToDigOutMax);
		int numberDug = 0;
		
		int index = Random.Next(0, workingCells.Count);
		tile = workingCells[index];
		numberDug += DigWormTunnelAtLocation(tile.X, tile.Y, WidthOfBrush);
		
		int currentX = tile.X;
		int currentY = tile.Y;
		int lastX = tile.X;
		int lastY = tile.Y;
		
		int attempts = 0;
		
		bool movedSomewhere = false;
		// attempts grows only on iterations where a move happened, so the budget counts moves
		// rather than loop turns.
		while( numberDug < desiredNumberOfTilesToDigOut && attempts < MaximumNumberOfAttempts )
		{
			movedSomewhere = false;
			if( Random.Next(0, 100) < ChanceOfMovingX )
			{
				// At a border the position is pushed one cell back inside; at the left or top
				// border this push does not set movedSomewhere.
				if( currentX <= 0 )
					currentX = 1;
				else if( currentX >= CurrentWidth - 1 )
				{
					currentX = CurrentWidth - 2;
					movedSomewhere = true;
				}
				else
				{
					currentX += ( Random.NextBool() ) ? 1 : -1;
					movedSomewhere = true;
				}
			}
			
			if( Random.Next(0, 100) < ChanceOfMovingY )
			{
				if( currentY <= 0 )
					currentY = 1;
				else if( currentY >= CurrentHeight - 1 )
				{
					currentY = CurrentHeight - 2;
					movedSomewhere = true;
				}
				else
				{
					currentY += ( Random.NextBool() ) ? 1 : -1;
					movedSomewhere = true;
				}
			}
			
			if( movedSomewhere )
			{
				tile = GetTileByIndex( currentX, currentY );
				
				// A step onto a missing cell or a GroundNotToDig cell is undone by returning to
				// the last accepted position, which still uses up an attempt.
				if( tile == null || tile.Variable == GroundNotToDig )
				{
					currentX = lastX;
					currentY = lastY;
				}
				else
					numberDug += DigWormTunnelAtLocation(currentX, currentY, WidthOfBrush);
				
				lastX = currentX;
				lastY = currentY;
				attempts++;
			}
		}
	}
	
	/// <summary>
	/// Stamps a brush centred on the position and returns how many Ground cells it converted. Width
	/// 3 is a diamond of 13 cells (centre, two cells along each axis and the four diagonals), width
	/// 2 a plus of 5 cells; other widths throw.
	/// </summary>
	int DigWormTunnelAtLocation( int Col, int Row, int WidthOfBrush )
	{
		int result = 0;
		
		switch( WidthOfBrush )
		{
		case 3:
			result += DigWormTunnelAtLocationInner( Col, Row );
			
			result += DigWormTunnelAtLocationInner( Col - 1, Row );
			result += DigWormTunnelAtLocationInner( Col + 1, Row );
			result += DigWormTunnelAtLocationInner( Col - 2, Row );
			result += DigWormTunnelAtLocationInner( Col + 2, Row );
			
			result += DigWormTunnelAtLocationInner( Col, Row - 1 );
			result += DigWormTunnelAtLocationInner( Col, Row + 1 );
			result += DigWormTunnelAtLocationInner( Col, Row - 2 );
			result += DigWormTunnelAtLocationInner( Col, Row + 2 );
			
			result += DigWormTunnelAtLocationInner( Col - 1, Row - 1 );
			result += DigWormTunnelAtLocationInner( Col - 1, Row + 1 );
			result += DigWormTunnelAtLocationInner( Col + 1, Row - 1 );
			result += DigWormTunnelAtLocationInner( Col + 1, Row + 1 );
			
			break;
			
		case 2:
			result += DigWormTunnelAtLocationInner( Col, Row );
			
			result += DigWormTunnelAtLocationInner( Col - 1, Row );
			result += DigWormTunnelAtLocationInner( Col + 1, Row );
			
			result += DigWormTunnelAtLocationInner( Col, Row - 1 );
			result += DigWormTunnelAtLocationInner( Col, Row + 1 );
			
			break;
		default:
			throw new Exception("Not implementation for width " + WidthOfBrush + " in DigWormTunnelAtLocation!");
		}
		
		return result;
	}
	
	/// <summary>
	/// Converts one cell from Ground to GroundBackground by writing Variable directly; out-of-grid
	/// or non-Ground cells are left alone and count 0.
	/// </summary>
	int DigWormTunnelAtLocationInner( int Col, int Row )
	{
		ChunkScriptStampCell tile = GetTileByIndex( Col, Row );
			
		if( tile == null || tile.Variable != Ground )
			return 0;
		
		tile.Variable = GroundBackground;
		return 1;
	}
	
	/// <summary>
	/// Fills a strip of DistanceInFromSideToFlatten columns on each side with Ground from a level
	/// six rows above the row FindLowestMatchingTileYInColumns reports for that strip, then
	/// optionally slopes the filled block inward one column per row.
	/// </summary>
	void FlattenBothSidesOfMap( int DistanceInFromSideToFlatten, bool SmoothFlattenedArea )
	{
		int numberDug = 0;
		int x = 0;
		int y = 0;
		int distanceInFromSideToFlatten = DistanceInFromSideToFlatten;
		
		int lowestY;
		int tempX = 0;
		int tempY = 0;
		
		lowestY = FindLowestMatchingTileYInColumns( y, distanceInFromSideToFlatten, Ground, GroundNotToDig );
		// Y grows downward (South digging is bounded by CurrentHeight), so subtracting 6 starts
		// the fill six rows higher; with a result of 40 and a strip of 10, rows 34 to the bottom
		// of columns 0..9 become Ground.
		lowestY = lowestY - 6;
		
		// The pass repeats until it changes nothing, so any cell that still fails the Ground or
		// GroundNotToDig test after SetTileByIndex triggers another pass.
		do
		{
			numberDug = 0;
			
			for( tempY = lowestY; tempY < CurrentHeight; tempY++ )
			{
				for( tempX = 0; tempX < DistanceInFromSideToFlatten; tempX++ )
				{
					if( !TileMatchesByIndex( tempX, tempY, Ground, GroundNotToDig ) )
					{
						SetTileByIndex( tempX, tempY, Ground, true );
						numberDug++;
					}
				}
			}
		}
		while( numberDug > 0 );
		
		if( SmoothFlattenedArea )
		{
			// Each smoothing step moves one column inward and one row down and fills that column
			// to the bottom: with strip 10 and start row 34, column 10 is filled from row 35,
			// column 11 from row 36, giving a 45 degree slope.
			tempX = DistanceInFromSideToFlatten - 1;
			
			while( lowestY < CurrentHeight )
			{
				lowestY++;
				tempX += 1;
				
				do
				{
					numberDug = 0;
					
					for( tempY = lowestY; tempY < CurrentHeight; tempY++ )
					{
						if( !TileMatchesByIndex( tempX, tempY, Ground, GroundNotToDig ) )
						{
							SetTileByIndex( tempX, tempY, Ground, true );
							numberDug++;
						}
					}
				}
				while( numberDug > 0 );
			}
		}
		
		// The right strip covers columns CurrentWidth - distance up to the last column; it is
		// filled from one row below its own computed level.
		x = CurrentWidth - distanceInFromSideToFlatten;
		y = CurrentWidth - 1;
		
		int lowestY2 = FindLowestMatchingTileYInColumns( x, y, Ground, GroundNotToDig );
		lowestY2 = lowestY2 - 6;
		
		do
		{
			numberDug = 0;
			
			for( tempY = lowestY2 + 1; tempY < CurrentHeight; tempY++ )
			{
				for( tempX = CurrentWidth - distanceInFromSideToFlatten; tempX < CurrentWidth; tempX++ )
				{
					if( !TileMatchesByIndex( tempX, tempY, Ground, GroundNotToDig ) )
					{
						SetTileByIndex( tempX, tempY, Ground, true );
						numberDug++;
					}
				}
			}
		}
		while( numberDug > 0 );
		
		if( SmoothFlattenedArea )
		{
			// The right slope starts at the strip's first column and steps left one column per
			// row.
			tempX = CurrentWidth - distanceInFromSideToFlatten;
			
			while( lowestY2 < CurrentHeight )
			{
				lowestY2++;
				tempX -= 1;
				
				do
				{
					numberDug = 0;
					
					for( tempY = lowestY2 + 1; tempY < CurrentHeight; tempY++ )
					{
						if( !TileMatchesByIndex( tempX, tempY, Ground, GroundNotToDig ) )
						{
							SetTileByIndex( tempX, tempY, Ground, true );
							numberDug++;
						}
					}
				}
				while( numberDug > 0 );
			}
		}
	}
	
	/// <summary>
	/// Grows a random number of obstacles between the two counts inclusive of the upper bound here
	/// (Max + 1 is passed), and returns the total Ground cells added.
	/// </summary>
	int BuildUpMultipleRandomObstacle( int MinNumberOfObstacles, int MaxNumberOfObstacles, int MinSizeOfObstacle, int MaxSizeOfObstacle, int MinDistanceFromLeft, int MinDistanceFromRight, int MinY, MersenneTwister Random )
	{
		int numToGenerate = Random.Next(MinNumberOfObstacles, MaxNumberOfObstacles + 1);
		int numGenerated = 0;
		
		for( int i = 0; i < numToGenerate; i++ )
			numGenerated += BuildUpRandomObstacle( MinSizeOfObstacle, MaxSizeOfObstacle, MinDistanceFromLeft, MinDistanceFromRight, MinY, Random );
		
		// Both flags are set even when no cell was added, so the later connectivity and fill steps
		// run after any call to this method.
		ShouldInsureAllCavernsConnectedToSky = true;
		ShouldAlwaysFillInAnyUnconnectedUndergrounds = true;
		
		return numGenerated;
	}
	
	/// <summary>
	/// Grows one lump of Ground upward from the floor of a random column by repeatedly picking a
	/// frontier cell and converting one NotYetDefined neighbour of it, returning how many cells
	/// were converted.
	/// </summary>
	int BuildUpRandomObstacle( int MinSizeOfObstacle, int MaxSizeOfObstacle, int MinDistanceFromLeft, int MinDistanceFromRight, int MinY, MersenneTwister Random )
	{
		int maxX = CurrentWidth - MinDistanceFromRight;
		
		// The column keeps clear of both sides; with width 100 and both distances 10, maxX is 90
		// and the draw is Random.Next(11, 89).
		int randX = Random.Next(MinDistanceFromLeft + 1, maxX - 1);
		
		int x1 = randX;
		int x2 = randX;
		
		int targetY = FindLowestMatchingTileYInColumns( x1, x2, Ground, GroundNotToDig );
		
		workingCells.Clear();
		
		ChunkScriptStampCell tile = GetTileByIndex( randX, targetY );
		
		if( tile == null )
			return 0;
		
		// Unlike the obstacle count, the size bound is passed unchanged, with no + 1.
		int numToGenerate = Random.Next(MinSizeOfObstacle, MaxSizeOfObstacle);
		
		workingCells.Add(tile);
		
		int numGenerated = 0;
		
		int attempts = 0;
		// workingCells is the growth frontier; the loop ends when it empties, the size is reached
		// or after 1000 picks, so a hemmed-in lump cannot spin forever.
		while( workingCells.Count > 0 && numGenerated < numToGenerate && attempts < 1000 )
		{
			tile = workingCells[Random.Next(0, workingCells.Count)];
			
			// The helper receives the bounds MinDistanceFromLeft, maxX and MinY and the type
			// NotYetDefined, and its candidates are read from workingCells2; a frontier cell with
			// none is retired, otherwise one candidate becomes Ground and joins the frontier.
			FillMatchingTilesAdjacentToInWorkingCells2( tile, MinDistanceFromLeft, maxX, MinY, NotYetDefined );
			
			if( workingCells2.Count == 0 )
				workingCells.Remove(tile);
			else
			{
				tile = workingCells2[Random.Next(0, workingCells2.Count)];
				tile.Variable = Ground;
				workingCells.Add(tile);
				numGenerated++;
			}
			
			attempts++;
		}
		
		return numGenerated;
	}
	
	/// <summary>
	/// Snapshots every cell's Variable into WorkingVariable so a later call to
	/// ClearAllMarkedTileTypesAndSetAnyChangedToVariable can find what changed in between.
	/// </summary>
	void MarkAllTileTypes()
	{
		ChunkScriptStampCell tile;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			tile.WorkingVariable = tile.Variable;
		}
	}
	
	/// <summary>
	/// Any cell whose Variable differs from its snapshot is overwritten with the given type, and
	/// the snapshot is cleared to null. Without a prior MarkAllTileTypes, a cell with a non-null
	/// Variable and a null WorkingVariable counts as changed.
	/// </summary>
	void ClearAllMarkedTileTypesAndSetAnyChangedToVariable( ChunkScriptVariable VariableToSetOnChanged )
	{
		ChunkScriptStampCell tile;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( tile.WorkingVariable != tile.Variable )
				tile.Variable = VariableToSetOnChanged;
			
			tile.WorkingVariable = null;
		}
	}
	
	/// <summary>
	/// Collects into workingCells every Ground cell with at least one orthogonal GroundBackground
	/// neighbour; a missing neighbour at the map edge counts as not GroundBackground, and
	/// non-Ground cells are never collected.
	/// </summary>
	void FindAllGroundTilesAdjacentToGroundBackground()
	{
		workingCells.Clear();
		
		ChunkScriptStampCell tile;
		bool okay;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( tile.Variable == Ground )
			{
				okay = tile.CellAbove == null || tile.CellAbove.Variable != GroundBackground;
				okay = okay && ( tile.CellBelow == null || tile.CellBelow.Variable != GroundBackground );
				okay = okay && ( tile.CellToLeft == null || tile.CellToLeft.Variable != GroundBackground );
				okay = okay && ( tile.CellToRight == null || tile.CellToRight.Variable != GroundBackground );
			}
			else
				okay = true;
			
			
			if( !okay )
				workingCells.Add(tile);
		}
	}
	
	void FindLowestGroundTilesNotAdjacentToGroundBackground()
	{
		workingCells.Clear();
		
		int lowestY = 0;
		
		ChunkScriptStampCell tile;
		bool okay;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			// A cell is kept when it is Ground and TileAdjacentTo reports both a GroundBackground
			// and a Ground neighbour.
			okay = !TileMatches( tile, Ground ) || !TileAdjacentTo( tile, GroundBackground ) || !TileAdjacentTo( tile, Ground );

			if( !okay )
			{
				workingCells.Add(tile);
				if( tile.Y > lowestY )
					lowestY = tile.Y;
			}
		}
		
		// Only cells within three rows of the deepest kept one survive; if the deepest Y is 50,
		// cells with Y 47 to 50 remain. The backward loop keeps RemoveAt from shifting unvisited
		// entries.
		for( int i = workingCells.Count - 1; i >= 0; i-- )
		{
			if( workingCells[i].Y < lowestY - 3 )
				workingCells.RemoveAt(i);
		}
	}
	
	/// <summary>
	/// Turns Ground cells with no Ground directly to the left or right back into NotYetDefined.
	/// Cells are changed in place during the scan, so a cell checked later sees neighbours already
	/// cleared earlier in the same pass.
	/// </summary>
	void RemoveGroundsNextToNothing()
	{
		ChunkScriptStampCell tile;
		
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( tile.Variable == Ground && !( TileMatches( tile, -1, 0, Ground ) || TileMatches( tile, 1, 0, Ground ) ) )
				tile.Variable = NotYetDefined;
		}
	}
	
	/// <summary>
	/// Final pipeline for a chunk. Tutorial and file-loaded maps get only entrance seeding and
	/// optional passage clearing, generated maps get the full shaping sequence; then water,
	/// passages and exterior connectivity are handled, the at-very-end seeding steps run for every
	/// map, style-specific content is placed, and generated maps are cropped last.
	/// </summary>
	void ExteriorCleanup( MersenneTwister Random, InteriorGenerationStyle InteriorStyle )
	{
		if( IsTutorial || IsLoadedFromExternalFile )
		{
			if( IsExterior )
				SeedEntranceAtTopEdgeOfGroundIfMissing();
			
			if( DoBasicClearingOfPassagesDespiteLoadingFromExternalFile )
			{
				// Short and narrow holes are cleared both before and after widening, so holes
				// changed by WidenTooSmallHolesInGround pass through the same checks again.
				ClearTooShortHolesInGround();
				
				ClearTooNarrowSideHolesInGround();
				
				WidenTooSmallHolesInGround(Random);
				
				ClearTooShortHolesInGround();
				
				ClearTooNarrowSideHolesInGround();
				
				if( LowOverheadDistanceToClear > 0 )
					ClearLowOverheads();
			}
		}
		else
		{
			ClearTooShortHolesInGround();
			
			ClearTooNarrowSideHolesInGround();
			
			WidenTooSmallHolesInGround(Random);
			
			ClearTooShortHolesInGround();
			
			ClearTooNarrowSideHolesInGround();
			
			if( LowOverheadDistanceToClear > 0 )
				ClearLowOverheads();
			
			// Pole, spike and edge-strip clearing run twice with the upward spike pass between
			// them, so cells exposed by one step are rechecked by the next.
			ClearDownwardGroundPoles();
			
			if( StripGroundsNextToNothing )
				ClearGroundsNextToNothing();
			
			ClearUpwardGroundSpikes();
			
			ClearDownwardGroundPoles();
			
			if( StripGroundsNextToNothing )
				ClearGroundsNextToNothing();
			
			if( ShouldConvertAllGroundBackgroundsToSky )
				ConvertAllGroundBackgroundsToSky();
		}
		
		// Tutorial maps skip this whole block of surface shaping, water and passage steps.
		if( !IsTutorial )
		{
			if( IsExterior )
			{
				if( ShouldSmoothOutAllUndergroundSectionsToSurface )
					SmoothOutAllUndergroundSectionsToSurface();
				
				if( ShouldRebuildGroundUnderEntranceAndExit )
					RebuildGroundUnderEntranceAndExit();
			}
			
            
			// File-loaded maps keep their small bits of ground; only generated maps have them
			// cleared here.
			if( !IsLoadedFromExternalFile )
				ClearTooSmallBitsOfGround();
			
			if( ShouldClearAnyOubliettes )
				ClearAnyOubliettes();
			
			if( LowOverheadDistanceToClear > 0 )
				ClearLowOverheads();
			
			// SetUndergroundPassages is always called with true, false when passage seeding is not
			// skipped; the other calls depend on the underground, exit and sub-dungeon flags.
			if( !ShouldSkipSeedingAllUndergroundPassages )
			{
				if( IsUnderground )
				{
					if( ExitsToWorldMapOrParentDungeon )
						SetUndergroundPassages( Random, false, true );
					else
					{
						if( SeedUndergroundPassageUp )
							SetUndergroundPassages( Random, true, true );
					}
				}
				
				if( !SkipSeedingAnyWaterInUnderground )
					SeedWaterIntoInescapableHoles();
				
				FixWaterThatMightLeakOutThroughCracks();
				
				if( HasLinkToUndergroundSubDungeon )
					SetUndergroundPassages( Random, false, false );
				SetUndergroundPassages( Random, true, false );
			}
			
			if( TurnEveryGroundBackgroundTileIntoWater )
				ConvertAllGroundBackgroundIntoWaterOrLava();
			
			// Water next to air is cleared before and after the useless GroundBackground sections
			// are handled, with true only on the later call; when water cleanup is skipped, only
			// the never-under-air variant runs after.
			if( !SkipAllWaterCleanupSteps )
				ClearWaterTilesNextToAir( false );
			
			if( !SkipClearUselessGroundBackgroundSections )
				ClearUselessGroundBackgroundSections();
			else if( FloodWaterOrLava )
				FloodUselessGroundBackgroundSections();
			
			if( SkipAllWaterCleanupSteps )
				ClearWaterTilesNextToButNeverUnderAir();
			else
				ClearWaterTilesNextToAir( true );
		}
		
		if( !IsTutorial )
		{
			ClearTinyDipsInGroundUnlessUnderDoor();
			
			ClearTinyHumpsInGroundUnlessUnderDoor();
			
			// A 30 percent draw decides whether spikes are cleared again and, on exteriors,
			// underground tiles next to air.
			if( Random.Next(0, 100 ) < 30 )
			{
				ClearUpwardGroundSpikes();
				
				if( IsExterior )
					ClearUndergroundTilesNextToAir();
			}
			
			if( SkipAllWaterCleanupSteps )
				ClearWaterTilesNextToButNeverUnderAir();
			else
				ClearWaterTilesNextToAir( true );
			
			
			// Exterior maps have caverns joined to the sky and any still unconnected filled before
			// GroundBackground is optionally stripped, reseeded under overhangs and cleaned.
			if( IsExterior )
			{
				InsureAllCavernsConnectedToSky( Random );
				
				FillInAnyRemainingUnconnectedCavernsToSky();
				
				if( ShouldStripOutAllGroundBackgroundsBeforeReSeedingUnderOverhangs )
					ReplaceAllCellsOfXWithY( GroundBackground, NotYetDefined );
				
				if( ShouldSeedGroundBackgroundUnderGroundsAndGroundBackgrounds )
					SeedGroundBackgroundUnderGroundsAndGroundBackgrounds(Random);
				
				CleanUpGroundBackgroundsBorderedOnThreeSidesBySky();
				
				if( LowOverheadDistanceToClear > 0 )
					ClearLowOverheads();
				
				ClearTooSmallBitsOfGroundBackground(Random);
				
				if( ShouldConvertAllGroundBackgroundsToGround )
					ConvertAllGroundBackgroundsToGround();
			}
		}
		
		// These at-very-end steps run for tutorial and loaded maps as well, because they sit
		// outside the IsTutorial checks.
		if( !SkipPlantCoverOnGrounds )
			SeedPlantsAlongTopsOfGroundAtVeryEnd();
        
		SeedCavernEdgesAlongAllRemainingGroundsAtVeryEnd();
		
		if( IsExterior && ShouldSeedWaterWithCavernEdgesAtTopOfWater )
		{
			SeedWaterWithCavernEdgesAtTopOfWaterAtVeryEnd();
		}
		
		SeedAngledTopGroundsAtVeryEnd();
		SeedAngledBottomGroundsAtVeryEnd();
		
		SeedEntityPlacementLocationsAtVeryEnd();
		
		CleanUpEntityPlacementLocationsAndDoorsAtVeryEnd();
		
		if( !IsTutorial
			&& !SkipAddingUndergroundTopSolidPlatforms )
		{
			AddTopSolidPlatformsAtVeryEnd( Random );
			AddUnderwaterTopSolidPlatformsAtVeryEnd( Random );
			AddSkyTopSolidPlatformsAtVeryEnd( Random );
		}
		
		if( ShouldClearLaddersNextToNonWalls )
			ClearLaddersNextToNonWalls();
		
		ClearExcessLadders();
		
		ConvertInvalidUndergroundTopSolidIntoLaddersWithNoBackground();
		ConvertInvalidUndergroundCavernEdgesIntoSurfacePlantEdges();
		
		if( SeedWindstormLostAtLocation && IsExterior )
			SeedWindstormLostAtLocationAtVeryEnd( Random );

		// Style-specific content is placed after all cleanup so later passes cannot remove it;
		// CavernNPCRescue makes three separate calls.
		switch( InteriorStyle )
		{
		case InteriorGenerationStyle.CavernNPCRescue: //Seed three random locations
			SeedUndergroundNPCRescueLocationAtVeryBottom( Random );
			SeedUndergroundNPCRescueLocationAtVeryBottom( Random );
			SeedUndergroundNPCRescueLocationAtVeryBottom( Random );
			break;
		case InteriorGenerationStyle.ExteriorSupplyDepot_140_100:
			SeedCratePiles( 100, 6, 8, 15, Random );
			break;
		}
		
		//Scale down layout to fit content
		if( !IsTutorial && !IsLoadedFromExternalFile )
		{
			// Cropping comes last so every seeded feature lies inside the kept area; tutorial and
			// loaded maps keep their size.
			if( IsUnderground )
			{
				ScaleDownUndergroundToFit();
			}
			else if( IsExterior )
			{
				ScaleDownExteriorToFit();
			}
		}
	}
	
	/// <summary>
	/// Crops an underground map to the bounding box of every cell that is neither Ground nor
	/// GroundNotToDig, with a small margin, copying the kept area into a smaller grid.
	/// </summary>
	void ScaleDownUndergroundToFit()
	{
		int minX = 100000;
		int maxX = -1;
		int minY = 100000;
		int maxY = -1;
		
		//determine top and left most and bottom and right most extents of interior section
		ChunkScriptStampCell tile;
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( !TileMatches( tile, Ground, GroundNotToDig ) )
			{
				if( tile.X < minX )
					minX = tile.X;
				
				if( tile.X > maxX )
					maxX = tile.X;
				
				if( tile.Y < minY )
					minY = tile.Y;
				
				if( tile.Y > maxY )
					maxY = tile.Y;
			}
		}
		
		// If every cell is Ground, the sentinels survive and the map is left as it is.
		if( maxX < 0 )
			return;
		
		// With open cells spanning x 10..29 and y 5..14 this gives minX 9, maxX 31, minY 4, maxY
		// 16 after clamping in range.
		minX -= 1;
		minY -= 1;
		maxX += 2;
		maxY += 2;
		
		if( minX < 0 )
			minX = 0;
		if( minY < 0 )
			minY = 0;
		if( maxX >= CurrentWidth )
			maxX = CurrentWidth - 1;
		if( maxY >= CurrentHeight )
			maxY = CurrentHeight - 1;
		
		// When the padded box already covers the whole map there is nothing to crop.
		if( minX == 0 && minY == 0 && maxX == CurrentWidth - 1 && maxY == CurrentHeight - 1 )
			return;
		
		int oldWidth = CurrentWidth;
		int oldHeight = CurrentHeight;
		
		// The new size is maxX - minX by maxY - minY, 22 by 12 in the example, so new (0,0) reads
		// old (9,4) and the last new cell reads old (30,15); the old size is saved first so
		// GetOldTile can index the previous grid.
		CopyMapGridToOldAndCreateNewSize(maxX - minX, maxY - minY);
		
		for( int i = 0; i < CurrentHeight; i++ )
		{
			for( int j = 0; j < CurrentWidth; j++ )
			{
				SetTileByIndex( j, i, GetOldTile( minX + j, minY + i, oldWidth, oldHeight ).Variable, true );
			}
		}
	}
	
	/// <summary>
	/// Crops an exterior map from the bottom only, keeping full width and every row from the top
	/// down to a few rows below the deepest non-Ground cell.
	/// </summary>
	void ScaleDownExteriorToFit()
	{
		int maxY = -1;
		
		//determine lowest point of non-ground
		ChunkScriptStampCell tile;
		for( int i = 0; i < MapGrid.Count; i++ )
		{
			tile = MapGrid[i];
			
			if( !TileMatches( tile, Ground, GroundNotToDig ) )
			{
				if( tile.Y > maxY )
					maxY = tile.Y;
			}
		}
		
		// With the deepest open row 30 and height 60, maxY becomes 34, so the new grid is 34 rows
		// tall and keeps rows 0..33.
		maxY += 4;
		
		if( maxY >= CurrentHeight )
			maxY = CurrentHeight - 1;
		
		if( maxY == CurrentHeight - 1 )
			return;
		
		int oldWidth = CurrentWidth;
		int oldHeight = CurrentHeight;
		
		CopyMapGridToOldAndCreateNewSize(CurrentWidth, maxY);
		
		for( int i = 0; i < CurrentHeight; i++ )
		{
			for( int j = 0; j < CurrentWidth; j++ )
			{
				SetTileByIndex( j, i, GetOldTile( j, i, oldWidth, oldHeight ).Variable, true );
			}
		}
	}
	#endregion
}
#endregion
