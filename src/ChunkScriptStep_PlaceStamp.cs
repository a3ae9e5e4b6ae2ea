using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class ChunkScriptStep_PlaceStamp : ChunkScriptStep
{
    public string StampName = null;
    public int MinimumLeftmostColumn = 0;
    public int MaximumLeftmostColumn = 0;
    public int MinimumTopmostRow = 0;
    public int MaximumTopmostRow = 0;
    public int NumberOfTriesIfCollides = 200;
    public bool StartsAtChunk00 = false;
    public bool SizesChunkToSelf = false;

    public ChunkScriptStep_PlaceStamp()
    {
    }

    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
        XmlAttribute prop = Node.Attributes["stamp_name"];
        if ( prop != null )
            this.StampName = prop.Value;

        prop = Node.Attributes["min_left_column"];
        if ( prop != null )
            this.MinimumLeftmostColumn = Convert.ToInt32(prop.Value );

        prop = Node.Attributes["max_left_column"];
        if ( prop != null )
            this.MaximumLeftmostColumn = Convert.ToInt32(prop.Value );

        prop = Node.Attributes["min_top_row"];
        if ( prop != null )
            this.MinimumTopmostRow = Convert.ToInt32(prop.Value );

        prop = Node.Attributes["max_top_row"];
        if ( prop != null )
            this.MaximumTopmostRow = Convert.ToInt32(prop.Value );

        prop = Node.Attributes["number_tries_if_collides"];
        if ( prop != null )
            NumberOfTriesIfCollides = Convert.ToInt32(prop.Value );
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random ) {
        ChunkScriptStamp stamp = Context.GetRandomStampWithName( this.StampName, Random );

        // A stamp with no rows, or with an empty first row, places nothing.
        if ( stamp == null || stamp.Cells.Count <= 0 )
            return;
        if ( stamp.Cells[0].Count <= 0 )
            return;

        //First, figure out the boundaries, which is hella different based on if we're in stamp mode or not
        int wid, hei;
        if ( this.SizesChunkToSelf ) {
            //Just do the whole thing
            wid = stamp.Cells[0].Count;
            hei = stamp.Cells.Count;
            
            Chunk.InitializeTilesAndSize( wid, hei );
            Context.Script.Rows = hei;
            Context.Script.Columns = wid;
            Context.RightmostColumn = wid - 1;
            Context.BottommostRow = hei - 1;
        }
        int leftmostCol = 0;
        int topmostRow = 0;
        if ( !StartsAtChunk00 ) {
            // The focal point is stored in units 64 times the tile size, so the shift by 6 gives
            // back the column: 192 gives 3. Because the check is X > 0, a focal point at column 0
            // counts as unset.
            if ( Context.IntraChunkFocalPoint.X > 0 ) {
                //If there is a focal point from another stamp, do this instead
                leftmostCol = Context.IntraChunkFocalPoint.X >> 6;
                topmostRow = Context.IntraChunkFocalPoint.Y >> 6;
            } else {
                // Both bounds are inclusive.
                leftmostCol = Random.NextWithInclusiveUpperBound( this.MinimumLeftmostColumn, this.MaximumLeftmostColumn );
                topmostRow = Random.NextWithInclusiveUpperBound( this.MinimumTopmostRow, this.MaximumTopmostRow );
            }
        }

        // The first stamp placed while this flag is set records its origin, so later stamps can
        // line up with it.
        if ( Context.ShouldSetIntraChunkFocalPoint ) {
            Context.IntraChunkFocalPoint = ZenmevelPoint.Create( leftmostCol << 6, topmostRow << 6 );
            Context.ShouldSetIntraChunkFocalPoint = false;
        }

        int yIter = topmostRow;
        for ( int y = 0; y < stamp.Cells.Count; y++ )
        {
            int xIter = leftmostCol;

            List<ChunkScriptStampCell> row = stamp.Cells[y];
            for ( int x = 0; x < row.Count; x++ )
            {
                ChunkScriptStampCell cell = row[x];
                // First pass, layers only. Entities are placed in the second pass.
                if ( cell != null && cell.Variable != null ) {
                    //Layers should go in first, so that they are behind any entities there
                    if ( !cell.HaveLayersBeenPlaced )
                        ApplyPossibilitiesToCells( Chunk, Context, Random, cell.Variable, leftmostCol, topmostRow, stamp, cell );
                }

                xIter++;
                // Columns and rows past the chunk edge are cut off, not wrapped.
                if ( xIter >= Chunk.CurrentWidthInTiles )
                    break;
            }

            yIter++;
            if ( yIter >= Chunk.CurrentHeightInTiles )
                break;
        }

        yIter = topmostRow;
        int xIter2 = 0;
        for ( int y = 0; y < stamp.Cells.Count; y++ ) {
            xIter2 = leftmostCol;

            List<ChunkScriptStampCell> row = stamp.Cells[y];
            for ( int x = 0; x < row.Count; x++ ) {
                ChunkScriptStampCell cell = row[x];
                if ( cell != null && cell.Variable != null ) {
                    if ( cell.Variable.EntityPossibilities != null && cell.Variable.EntityPossibilities.Count > 0 ) {
                        // ExtraRandomRange adds blank outcomes. With 3 possibilities and an extra
                        // range of 2, an index of 3 or 4 places nothing, a 2 in 5 chance.
                        int determinedEntityIndex = Random.Next( 0, cell.Variable.EntityPossibilities.Count + cell.Variable.ExtraRandomRange );
                        if ( determinedEntityIndex < cell.Variable.EntityPossibilities.Count ) {
                            GameEntityType Type = cell.Variable.EntityPossibilities[determinedEntityIndex].DrawTypeOutOfBag( Context, Random );
                            if ( Type != GameEntityType.None ) {
                                GameEntityTypeData data = GameEntityTypeData.Lookup[(int)Type];
                                int cellY = cell.Y + topmostRow;
                                int cellX = cell.X + leftmostCol;
                                // Entities seeded from the top of a cell are moved by their
                                // collision height so they hang from the tile above.
                                if ( data.IsSeededFromTopOfCell ) {
                                    ZenmevelPoint pos = Chunk.Tiles[cellY][cellX].CalculateEntityUpperCentralSeedSpot();
                                    pos.Y += data.BaseCollisionWithActorHeight;
                                    Chunk.ResultGenerationOnly_AddNewEntity( Type, pos, 1.0f, Random );
                                } else {
                                    GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( Type, Chunk.Tiles[cellY][cellX].CalculateEntityLowerCentralSeedSpot( data.OffsetAboveTileLevelWhenSeeding ), 1.0f, Random );
                                }
                            }
                        }
                    }
                }

                xIter2++;
                if ( xIter2 >= Chunk.CurrentWidthInTiles )
                    break;
            }

            yIter++;
            if ( yIter >= Chunk.CurrentHeightInTiles )
                break;
        }

        Chunk.HandleAnyChunkCellCopies();
    }

    //Cells ignores the leftmost and topmost column before it applies - it assumes it.  So the cells as passed in should be all in local coordinates, not their final positions
    private void ApplyPossibilitiesToCells( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random, ChunkScriptVariable Variable, int LeftmostColumn, int TopmostRow, ChunkScriptStamp Stamp, params ChunkScriptStampCell[] Cells )
    {
        // Cells are marked before the chance roll, so a failed roll still stops them being tried
        // again.
        if ( Variable.LayerPossibilities != null && Variable.LayerPossibilities.Count > 0 ) {
            //Need to mark these so the layers themselves don't layer again
            for ( int i = 0; i < Cells.Length; i++ ) {
                ChunkScriptStampCell cell = Cells[i];
                cell.HaveLayersBeenPlaced = true;
            }

            //Roll to see if layers get applied at all or not
            if ( Variable.ChanceOutOf100OfPlacingLayers < 100 ) {
                // The roll runs from 0 to 99 and only a value above the chance skips. A chance of
                // 30 therefore places layers on 31 rolls in 100.
                if ( Random.Next( 0, 100 ) > Variable.ChanceOutOf100OfPlacingLayers ) {
                    return;
                }
            }

            //Now we need to roll for the itereative chances to see if we do any particular layer
            for ( int i = 0; i < Variable.LayerPossibilities.Count; i++ ) {
                List<ChunkScriptLayerPossibility> possibilities = Variable.LayerPossibilities[i];
                if ( possibilities == null || possibilities.Count <= 0 )
                {
                    continue; //totally legit!  of course we wont' add that "type" (layer)
                }

                // As with entities, ExtraRandomRange adds outcomes that place no layer of this
                // kind.
                int determinedLayerIndex = Random.Next( 0, possibilities.Count + Variable.ExtraRandomRange );
                if ( determinedLayerIndex < possibilities.Count ) {
                    TileLayerType layerType = possibilities[determinedLayerIndex].DrawTypeOutOfBag( Context, Random, Variable.AppendToEndOfLayerSelection );
                    TileLayerTypeData layerTypeData = TileLayerTypeData.Lookup[(int)layerType];
                    

                    if ( layerType != TileLayerType.None ) {
                        //Then, for each cell
                        for ( int i2 = 0; i2 < Cells.Length; i2++ ) {
                            ChunkScriptStampCell cell = Cells[i2]; //  Get the cell.  It's SUPPOSED to be non-null, seeing as we were passed from stuff that already null-checked
                            int cellY = cell.Y + TopmostRow;
                            int cellX = cell.X + LeftmostColumn;
                            Chunk.Tiles[cellY][cellX].SetLayerTileType( layerType );
                        }
                    }
                }
            }
        }

        //  now the non-entity, non-layer tasks, which is to change the behavior type
        if ( Variable.BehaviorType != TileBehaviorType.Normal ) {
            for ( int i = 0; i < Cells.Length; i++ ) {
                ChunkScriptStampCell cell = Cells[i];
                //  Get the cell.  It's SUPPOSED to be non-null, seeing as we were passed from stuff that already null-checked
                //Set the behavior type
                int cellY = cell.Y + TopmostRow;
                int cellX = cell.X + LeftmostColumn;
                Tile tile = Chunk.Tiles[cellY][cellX];
                // Tiles marked NormalButDoNotChangeBehaviorType keep their behaviour type whatever
                // the variable says.
                if ( tile.BehaviorType != TileBehaviorType.NormalButDoNotChangeBehaviorType )
                    tile.BehaviorType = Variable.BehaviorType;
            }
        }
    }
}
