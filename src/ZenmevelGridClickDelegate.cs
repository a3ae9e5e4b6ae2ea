/*
 * Grid click and mouseover callbacks, each given a row and column index.
 */
using Zenmevel.Universal;

    public delegate void ZenmevelGridClickDelegate( int RowIndex, int ColumnIndex );
    public delegate void ZenmevelGridMouseoverDelegate( int RowIndex, int ColumnIndex );
