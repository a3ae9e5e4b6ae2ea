/*
 * Builds a catalogue of room layouts drawn as text grids the first time it is asked for, and
 * returns that same list on every later call. GetClosedTemplates reads the shared field
 * templates_Closed: an empty list is filled by appending RoomTemplate objects in the order written
 * below, and a list that already has entries is returned as it is. Each template is a set of
 * strings, one per row, made of 'F', ',', lowercase 'f' and space characters. Many later grids
 * reuse an earlier outline and add inner F blocks, extra rows or side wings.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep {

    /// <summary>
    /// Lazily fills and returns templates_Closed. The field must already hold a list, because the
    /// code reads its Count before adding anything. Row and column positions in the comments below
    /// are zero-based and count from the top-left character of each grid.
    /// </summary>
    private List<RoomTemplate> GetClosedTemplates() {
        // Any existing entry skips construction entirely, so the Add calls below run only while
        // the list is empty. If anything else has put even one template into the field first, none
        // of these are added.
        if (templates_Closed.Count > 0)
            return templates_Closed;
        
        // The first entry, at index 0, is the simplest outline: a one-cell F border around an 18
        // by 6 block of comma cells.
        templates_Closed.Add(new RoomTemplate(
            //width = 20
            //height = 8
            "FFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // Same 20-column frame as the previous entry, with three more rows, giving an 18 by 9
        // comma interior.
        templates_Closed.Add(new RoomTemplate(
            //width = 20
            //height = 11
            "FFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The 20 by 11 frame with two 2-wide F columns. One sits at columns 14-15 on rows 1-6 and
        // joins the top border. The other sits at columns 4-5 on rows 4-9 and joins the bottom
        // border. The comma cells form a single winding path around their free ends.
        templates_Closed.Add(new RoomTemplate(
            //width = 20
            //height = 11
            "FFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,FF,,,F",
            "F,,,,,,,,,,,,,FF,,,F",
            "F,,,,,,,,,,,,,FF,,,F",
            "F,,,FF,,,,,,,,FF,,,F",
            "F,,,FF,,,,,,,,FF,,,F",
            "F,,,FF,,,,,,,,FF,,,F",
            "F,,,FF,,,,,,,,,,,,,F",
            "F,,,FF,,,,,,,,,,,,,F",
            "F,,,FF,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A low 20 by 6 box whose comma interior is 18 by 4.
        templates_Closed.Add(new RoomTemplate(
            //width = 20
            //height = 6
            "FFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The same four-row interior as the previous entry, stretched to 27 columns, giving a 25
        // by 4 comma block.
        templates_Closed.Add(new RoomTemplate(
            //width = 27
            //height = 6
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Two 25 by 3 comma bands are split by an F row at row 4. That row's only opening is the
        // four comma cells at columns 14-17.
        templates_Closed.Add(new RoomTemplate(
            //width = 27
            //height = 9
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFF,,,,FFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The 27-column box from earlier with a three-row comma arm at rows 2-4 that reaches
        // column 32. Rows 0 and 6 end in spaces above and below the arm, so every row is 34
        // characters long.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF       ",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF       "
        ));
        // The outline of the previous entry plus two 2-wide F columns. One is at columns 16-17 on
        // rows 1-3, touching the top. The other is at columns 8-9 on rows 3-6, touching the
        // bottom. They overlap on row 3.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF       ",
            "F,,,,,,,,,,,,,,,FF,,,,,,,,FFFFFFFF",
            "F,,,,,,,,,,,,,,,FF,,,,,,,,,,,,,,,F",
            "F,,,,,,,FF,,,,,,FF,,,,,,,,,,,,,,,F",
            "F,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,FF,,,,,,,,,,,,,,,,FFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF       "
        ));
        // Like the 34-column arm layout, but the arm runs through column 41 before closing at
        // column 42, making each row 43 characters long.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF                ",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF                "
        ));
        // The long-arm outline with a 2 by 3 F block at columns 11-12, rows 3-5, resting on the
        // bottom border.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF                ",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,FF,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,FF,,,,,,,,,,,,,FFFFFFFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFF                "
        ));
        // A 22 by 3 comma block on top, with a small comma pocket at the lower right. On row 4 its
        // left edge is a lowercase 'f' at column 18, and on row 5 it is an 'f' at column 19. Each
        // step moves the pocket's edge one column right and narrows it from four cells to three.
        templates_Closed.Add(new RoomTemplate(
            //width = 24
            //height = 7
            "FFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The previous outline plus a 2-wide comma shaft at columns 5-6. The shaft runs down from
        // row 4 to row 8, making the grid 10 rows tall.
        templates_Closed.Add(new RoomTemplate(
            //width = 24
            //height = 10
            "FFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFF,,FFFFFFFFFFFf,,,,F",
            "FFFFF,,FFFFFFFFFFFFf,,,F",
            "FFFFF,,FFFFFFFFFFFFFFFFF",
            "FFFFF,,FFFFFFFFFFFFFFFFF",
            "FFFFF,,FFFFFFFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Same top and shaft as the previous entry, but on rows 6-8 the shaft widens into an
        // 11-cell comma run at columns 5-15. This gives a second chamber below the first.
        templates_Closed.Add(new RoomTemplate(
            //width = 24
            //height = 10
            "FFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFF,,FFFFFFFFFFFf,,,,F",
            "FFFFF,,FFFFFFFFFFFFf,,,F",
            "FFFFF,,,,,,,,,,,FFFFFFFF",
            "FFFFF,,,,,,,,,,,FFFFFFFF",
            "FFFFF,,,,,,,,,,,FFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The stepped pocket from the 24 by 7 entry moved under a taller 22 by 5 comma block. The
        // lowercase 'f' cells sit at columns 18 and 19 on rows 6 and 7.
        templates_Closed.Add(new RoomTemplate(
            //width = 24
            //height = 9
            "FFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The 24 by 9 outline joined to a three-row comma arm at rows 2-4 that runs to column 33.
        // Rows without the arm are padded with 11 trailing spaces to a width of 35.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFF           ",
            "F,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,FFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFf,,,,F           ",
            "FFFFFFFFFFFFFFFFFFFf,,,F           ",
            "FFFFFFFFFFFFFFFFFFFFFFFF           "
        ));
        // A 23 by 5 block feeds a shaft down the right side. The shaft starts five cells wide
        // behind the 'f' at column 18, steps to four, and narrows to three on row 8. An extra F at
        // column 23 causes that narrowing. Rows 9-10 are four wide again.
        templates_Closed.Add(new RoomTemplate(
            //width = 25
            //height = 12
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The same shaft, stopped after row 8. It opens into a lower band that runs back left
        // across rows 9-11 to column 1. The band's right end steps in, with an 'f' at column 22 on
        // row 10.
        templates_Closed.Add(new RoomTemplate(
            //width = 25
            //height = 13
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "F,,,,,,,,,,,,,,,,,,,,,,FF",
            "F,,,,,,,,,,,,,,,,,,,,,fFF",
            "F,,,,,,,,,,,,,,,,,,,,,FFF",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Extends the shaft of the 25 by 12 entry to row 13. A second three-wide narrowing on row
        // 11 is closed on the left side (column 20) instead of the right.
        templates_Closed.Add(new RoomTemplate(
            //width = 25
            //height = 15
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFF,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Along the shaft, rows 9-11 open into a full-width side band, and the shaft then
        // continues on rows 12-14. Unlike the 12-row entry, row 8 here stays four cells wide.
        templates_Closed.Add(new RoomTemplate(
            //width = 25
            //height = 16
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,FF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFF,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Repeats the shaft pattern to row 19, giving a grid 25 wide and 21 tall. A three-wide
        // pinch recurs every three rows, on alternating sides: right at rows 8 and 14, left at
        // rows 11 and 17.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFF,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFF,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The long shaft up to row 13, then a lower room on rows 14-19. Its right edge steps
        // inward with 'f' cells at column 22 on row 15 and column 21 on row 16, before the room
        // widens again on rows 18-19.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFf,,,,,F",
            "FFFFFFFFFFFFFFFFFFFf,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,FF",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFFF,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,FF",
            "F,,,,,,,,,,,,,,,,,,,,,fFF",
            "F,,,,,,,,,,,,,,,,,,,,fFFF",
            "F,,,,,,,,,,,,,,,,,,,FFFFF",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The long shaft ends at row 17, where it opens into a bottom chamber on rows 18-20 that
        // spans columns 20-37. The upper rows carry 14 trailing spaces, so every row is 39
        // characters long.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFF              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "FFFFFFFFFFFFFFFFFFf,,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFf,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,FF              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFFF,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,FF              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFFF,,,FFFFFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The outline of the previous entry with a second opening. On rows 13-16, comma cells run
        // left from the shaft to column 2, forming a side room above the bottom chamber.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFFFFFFFFF              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "F,,,,,,,,,,,,,,,,,,,,,,,F              ",
            "FFFFFFFFFFFFFFFFFFf,,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFf,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,FF              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFFF,,,F              ",
            "FFFFFFFFFFFFFFFFFFFF,,,,F              ",
            "FF,,,,,,,,,,,,,,,,,,,,,,F              ",
            "FF,,,,,,,,,,,,,,,,,,,,,FF              ",
            "FF,,,,,,,,,,,,,,,,,,,,,,F              ",
            "FF,,,,,,,,,,,,,,,,,,,,,,F              ",
            "FFFFFFFFFFFFFFFFFFFFF,,,FFFFFFFFFFFFFFF",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // A 15-wide, 11-row grid whose top-left corner is cut away with leading spaces. An upper
        // chamber on rows 1-6 drops into a lower-left section on rows 7-9. There, lowercase 'f'
        // cells at columns 7, 6 and 5 form a stair-like diagonal edge.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,fFFFFFFF",
            "FF,,,,fFFFFFFFF",
            "FF,,,fFFFFFFFFF",
            "FFFFFFFFFFFFFFF"
        ));
        // The previous outline plus a 2-wide comma strip at columns 12-13 on rows 7-9. It hangs
        // from the upper chamber beside the diagonal section.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,fFFFF,,F",
            "FF,,,,fFFFFF,,F",
            "FF,,,fFFFFFF,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // The previous outline with a 2-wide F column at columns 8-9 on rows 1-3. It splits the
        // top of the chamber into two bays that meet again from row 4.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,FFFFFFF",
            "    F,,,FF,,,,F",
            "   FF,,,FF,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,fFFFFFFF",
            "FF,,,,fFFFFFFFF",
            "FF,,,fFFFFFFFFF",
            "FFFFFFFFFFFFFFF"
        ));
        // The diagonal section is one row taller, on rows 7-10, with 'f' cells stepping from
        // column 8 to column 5. This makes the grid 12 rows tall.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,,fFFFFFF",
            "FF,,,,,fFFFFFFF",
            "FF,,,,fFFFFFFFF",
            "FF,,,fFFFFFFFFF",
            "FFFFFFFFFFFFFFF"
        ));
        // The diagonal section grows to five rows (7-11), with 'f' cells from column 9 to column
        // 5, giving 13 rows.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,,,fFFFFF",
            "FF,,,,,,fFFFFFF",
            "FF,,,,,fFFFFFFF",
            "FF,,,,fFFFFFFFF",
            "FF,,,fFFFFFFFFF",
            "FFFFFFFFFFFFFFF"
        ));
        // The upper chamber's full-width rows are repeated down to row 9 before the five-row
        // diagonal section on rows 10-14. The grid is 16 rows tall.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,,,fFFFFF",
            "FF,,,,,,fFFFFFF",
            "FF,,,,,fFFFFFFF",
            "FF,,,,fFFFFFFFF",
            "FF,,,fFFFFFFFFF",
            "FFFFFFFFFFFFFFF"
        ));
        // The previous outline with a 2-wide comma strip at columns 12-13 on rows 10-14. It is
        // separated from the diagonal section by F cells at columns 10-11 and deeper.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,,,fFF,,F",
            "FF,,,,,,fFFF,,F",
            "FF,,,,,fFFFF,,F",
            "FF,,,,fFFFFF,,F",
            "FF,,,fFFFFFF,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // The previous outline with F cells filling columns 8-13 on rows 5-6. The upper chamber
        // reaches the lower right area only through columns 4-7.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,FFFFFFF",
            "FFFF,,,,FFFFFFF",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FF,,,,,,,fFF,,F",
            "FF,,,,,,fFFF,,F",
            "FF,,,,,fFFFF,,F",
            "FF,,,,fFFFFF,,F",
            "FF,,,fFFFFFF,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // The 16-row outline with a comma wing on rows 4-6 running right to column 25. The rows
        // above and below it are padded with spaces to 27 characters.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF            ",
            "    F,,,,,FFFFF            ",
            "    F,,,,,,,,,F            ",
            "   FF,,,,,,,,,FFFFFFFFFFFFF",
            "   FF,,,,,,,,,,,,,,,,,,,,,F",
            "   FF,,,,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,FFFFFFFFFFFFF",
            "FFFF,,,,,,,,,,F            ",
            "FFFF,,,,,,,,,,F            ",
            "FF,,,,,,,fFFFFF            ",
            "FF,,,,,,fFFFFFF            ",
            "FF,,,,,fFFFFFFF            ",
            "FF,,,,fFFFFFFFF            ",
            "FF,,,fFFFFFFFFF            ",
            "FFFFFFFFFFFFFFF            "
        ));
        // The previous layout with one 2-cell F block at columns 19-20 on row 4, touching the
        // wing's upper border.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF            ",
            "    F,,,,,FFFFF            ",
            "    F,,,,,,,,,F            ",
            "   FF,,,,,,,,,FFFFFFFFFFFFF",
            "   FF,,,,,,,,,,,,,,FF,,,,,F",
            "   FF,,,,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,FFFFFFFFFFFFF",
            "FFFF,,,,,,,,,,F            ",
            "FFFF,,,,,,,,,,F            ",
            "FF,,,,,,,fFFFFF            ",
            "FF,,,,,,fFFFFFF            ",
            "FF,,,,,fFFFFFFF            ",
            "FF,,,,fFFFFFFFF            ",
            "FF,,,fFFFFFFFFF            ",
            "FFFFFFFFFFFFFFF            "
        ));
        // The wing layout with columns 3-11 turned to F on rows 4-5. The upper chamber now
        // connects downward only through columns 12-13.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF            ",
            "    F,,,,,FFFFF            ",
            "    F,,,,,,,,,F            ",
            "   FF,,,,,,,,,FFFFFFFFFFFFF",
            "   FFFFFFFFF,,,,,,,,,,,,,,F",
            "   FFFFFFFFF,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,FFFFFFFFFFFFF",
            "FFFF,,,,,,,,,,F            ",
            "FFFF,,,,,,,,,,F            ",
            "FF,,,,,,,fFFFFF            ",
            "FF,,,,,,fFFFFFF            ",
            "FF,,,,,fFFFFFFF            ",
            "FF,,,,fFFFFFFFF            ",
            "FF,,,fFFFFFFFFF            ",
            "FFFFFFFFFFFFFFF            "
        ));
        // The upper chamber of the stepped-corner family without a diagonal section. Rows 6-8 are
        // each ten comma cells wide, and row 9 closes the grid.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "   FF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // A 15 by 6 compact variant: a five-wide comma top row at columns 5-9 over three rows that
        // widen to columns 4-13.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // A five-wide comma column at columns 5-9, rows 1-6, descends into the same three-row base
        // as the previous entry.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // The previous column pinched twice: to columns 5-7 on row 3 and to columns 7-9 on row 6,
        // so the passage shifts sideways as it descends.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // Same rows as the preceding entry.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // The pinched column plus a parallel 2-wide comma strip at columns 12-13 on rows 1-6. The
        // strip runs down into the three-row base.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FF,,F",
            "    F,,,,,FF,,F",
            "    F,,,FFFF,,F",
            "    F,,,,,FF,,F",
            "    F,,,,,FF,,F",
            "    FFF,,,FF,,F",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // Stacks two copies of the pinched six-row column segment on rows 1-12 above the base,
        // giving 17 rows.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // Three stacked copies of the pinched segment on rows 1-18 above the base, giving 23 rows.
        templates_Closed.Add(new RoomTemplate(
            "    FFFFFFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    F,,,FFFFFFF",
            "    F,,,,,FFFFF",
            "    F,,,,,FFFFF",
            "    FFF,,,FFFFF",
            "FFFFF,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFF"
        ));
        // A 20 by 10 grid whose top is tapered. The comma span widens by one cell on each side per
        // row, from 8 cells on row 1 to 16 cells on row 5, and stays at 18 cells on rows 6-8. Rows
        // 0 and 1 are padded with edge spaces.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFFFF,,,,,,,,,,FFFFF",
            "FFFF,,,,,,,,,,,,FFFF",
            "FFF,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,,,,,,,,,,FF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The tapered top with a central F block on rows 5-6 that narrows to a single F at column
        // 10 on rows 7-9. It divides the lower rows into two halves. Row 9 also fills columns 0-4
        // and 15-19.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFFFF,,,,,,,,,,FFFFF",
            "FFFF,,,,,,,,,,,,FFFF",
            "FFF,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,FFF,,,,,,FF",
            "F,,,,,,,FFFFF,,,,,,F",
            "F,,,,,,,,,F,,,,,,,,F",
            "F,,,,,,,,,F,,,,,,,,F",
            "FFFFF,,,,,F,,,,FFFFF",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A 3-wide F spine at columns 9-11 runs down from the top. It widens to columns 7-13 on
        // row 5 and columns 6-14 on row 6, splitting the tapered area into two lobes that rejoin
        // on rows 7-9.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,FFF,,FFFFF ",
            "FFFFF,,,,FFF,,,FFFFF",
            "FFFF,,,,,FFF,,,,FFFF",
            "FFF,,,,,,FFF,,,,,FFF",
            "FF,,,,,FFFFFFF,,,,FF",
            "F,,,,,FFFFFFFFF,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFF,,,,,,,,,,,,FFFF",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // Like the 11-row block layout, but the block covers only rows 5-6, so rows 7-8 are open
        // across columns 1-18 and row 9 across columns 5-14.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFFFF,,,,,,,,,,FFFFF",
            "FFFF,,,,,,,,,,,,FFFF",
            "FFF,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,FFF,,,,,,FF",
            "F,,,,,,,FFFFF,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFF,,,,,,,,,,FFFFF",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The tapered top with an F mass on rows 5-6 that runs from columns 9 and 8 to the right
        // edge. Lower rows reach the right side only through rows 7-9.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFFFF,,,,,,,,,,FFFFF",
            "FFFF,,,,,,,,,,,,FFFF",
            "FFF,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,FFFFFFFFFFF",
            "F,,,,,,,FFFFFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFF,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A shorter 20 by 7 tapered grid. Its central block, 3 wide on row 4 and 5 wide on row 5,
        // rests on the bottom border.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFF,,,,,,,,,,,,,,FFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,FFF,,,,,,,F",
            "F,,,,,,,FFFFF,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A comma area with a 3-thick left border. A 2-wide F column at columns 12-13 on rows 1-3
        // closes off a small bay at columns 14-16, which opens downward into rows 4-6.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,FFFFFFF ",
            "FFF,,,,,,,,,FF,,,FFF",
            "FFF,,,,,,,,,FF,,,FFF",
            "FFF,,,,,,,,,,,,,,,,F",
            "FFF,,,,,,,,,,,,,,,,F",
            "FFF,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The previous outline plus a 2-wide F column at columns 7-8 on rows 4-6, touching the
        // bottom.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,FFFFFFF ",
            "FFF,,,,,,,,,FF,,,FFF",
            "FFF,,,,,,,,,FF,,,FFF",
            "FFF,,,,FF,,,,,,,,,,F",
            "FFF,,,,FF,,,,,,,,,,F",
            "FFF,,,,FF,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A 29-wide grid with two raised sections on rows 1-2. The left one is tapered, and the
        // right one spans columns 21-25. F cells at columns 14-20 separate them above row 3, and
        // they merge below it. A central block at columns 8-12 rests on the bottom.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  FFFFFF   ",
            " FFFFF,,,,,,,,FFFFF F,,,,FF  ",
            "FFF,,,,,,,,,,,,,,FFFF,,,,,FFF",
            "FF,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",
            "FF,,,,,,FFFFF,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The outline of the previous entry without the divider. The raised top forms one
        // continuous comma span, from column 6 to column 24 on row 1 and from column 3 to column
        // 25 on row 2.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFFFFFFFFFF   ",
            " FFFFF,,,,,,,,,,,,,,,,,,,FF  ",
            "FFF,,,,,,,,,,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",
            "FF,,,,,,FFFFF,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The merged 29-wide outline with a 2-wide F column at columns 20-21 on rows 1-2. The
        // central block is a 3 by 2 piece at columns 9-11 on rows 4-5.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFFFFFFFFFF   ",
            " FFFFF,,,,,,,,,,,,,,FF,,,FF  ",
            "FFF,,,,,,,,,,,,,,,,,FF,,,,FFF",
            "FF,,,,,,,,,,,,,,,,,,,,,,,,,,F",
            "FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",
            "FF,,,,,,,FFF,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // A 20 by 9 tapered grid. Its central F block, columns 9-11 on row 4 and 8-12 on rows 5-7,
        // splits the lower area into a 7-wide left side and a 6-wide right side.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF  ",
            " FFFFF,,,,,,,,FFFFF ",
            "FFF,,,,,,,,,,,,,,FFF",
            "FFF,,,,,,,,,,,,,,FFF",
            "FF,,,,,,,FFF,,,,,,FF",
            "F,,,,,,,FFFFF,,,,,,F",
            "F,,,,,,,FFFFF,,,,,,F",
            "F,,,,,,,FFFFF,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // The previous grid plus a five-wide comma column at columns 22-26 on rows 1-4. It
        // connects to the main area on rows 5-7, which run through column 26. Row 0 uses spaces at
        // columns 18-20 between the two tops.
        templates_Closed.Add(new RoomTemplate(
            "  FFFFFFFFFFFFFFFF   FFFFFFF",
            " FFFFF,,,,,,,,FFFFF  F,,,,,F",
            "FFF,,,,,,,,,,,,,,FFF F,,,,,F",
            "FFF,,,,,,,,,,,,,,FFF F,,,,,F",
            "FF,,,,,,,FFF,,,,,,FFFF,,,,,F",
            "F,,,,,,,FFFFF,,,,,,,,,,,,,,F",
            "F,,,,,,,FFFFF,,,,,,,,,,,,,,F",
            "F,,,,,,,FFFFF,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFF"
        ));
        // A 15 by 10 grid whose comma area moves one column right on each of rows 4-6. Each
        // shifted row starts just after an 'f' at columns 2, 3 and 4. Rows 7-8 stay at columns
        // 5-11.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFF    ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "FFf,,,,,,,FFF  ",
            "FFFf,,,,,,,FFF ",
            "FFFFf,,,,,,,FFF",
            " FFFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "    FFFFFFFFFFF"
        ));
        // The previous outline split by a single F column at column 7 on rows 4-8. The column
        // joins the bottom border.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFF    ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "FFf,,,,F,,FFF  ",
            "FFFf,,,F,,,FFF ",
            "FFFFf,,F,,,,FFF",
            " FFFF,,F,,,,FFF",
            "  FFF,,F,,,,FFF",
            "    FFFFFFFFFFF"
        ));
        // Extends the shifted section to row 11, with a one-cell narrowing on row 8 where the
        // comma cells start at column 6.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFF    ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "FFf,,,,,,,FFF  ",
            "FFFf,,,,,,,FFF ",
            "FFFFf,,,,,,,FFF",
            " FFFF,,,,,,,FFF",
            "  FFFF,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "    FFFFFFFFFFF"
        ));
        // The shifted section runs to row 15, with narrowings on row 8 (left side, from column 7)
        // and row 12 (right side, ending at column 9).
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFF    ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "F,,,,,,,,,FF   ",
            "FFf,,,,,,,FFF  ",
            "FFFf,,,,,,,FFF ",
            "FFFFf,,,,,,,FFF",
            " FFFF,,,,,,,FFF",
            "  FFFFF,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,FFFFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "  FFF,,,,,,,FFF",
            "    FFFFFFFFFFF"
        ));
        // A wider 18-column version of the 15 by 10 shifted grid: 12-cell top rows, then 'f' edges
        // at columns 5, 6 and 7 on rows 4-6 leading to a 7-wide lower part.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "FFFFFf,,,,,,,FFF  ",
            "FFFFFFf,,,,,,,FFF ",
            "FFFFFFFf,,,,,,,FFF",
            " FFFFFFF,,,,,,,FFF",
            "  FFFFFF,,,,,,,FFF",
            "    FFFFFFFFFFFFFF"
        ));
        // The previous grid with its 12-wide top extended to six rows (1-6), giving 13 rows.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "FFFFFf,,,,,,,FFF  ",
            "FFFFFFf,,,,,,,FFF ",
            "FFFFFFFf,,,,,,,FFF",
            " FFFFFFF,,,,,,,FFF",
            "  FFFFFF,,,,,,,FFF",
            "    FFFFFFFFFFFFFF"
        ));
        // The previous grid with a 2-wide F column at columns 5-6 on rows 4-6. It merges with the
        // sloped left side below, and no lowercase 'f' cells appear here.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,FF,,,,,,FF   ",
            "F,,,,FF,,,,,,FF   ",
            "F,,,,FF,,,,,,FF   ",
            "FFFFFFF,,,,,,FFF  ",
            "FFFFFFFF,,,,,,FFF ",
            "FFFFFFFF,,,,,,,FFF",
            " FFFFFFF,,,,,,,FFF",
            "  FFFFFF,,,,,,,FFF",
            "    FFFFFFFFFFFFFF"
        ));
        // The 13-row sloped grid continued downward. On row 12 the comma cells shift back left to
        // columns 6-11, with an 'f' at column 12. Rows 13-15 cover columns 5-11.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "F,,,,,,,,,,,,FF   ",
            "FFFFFf,,,,,,,FFF  ",
            "FFFFFFf,,,,,,,FFF ",
            "FFFFFFFf,,,,,,,FFF",
            " FFFFFFF,,,,,,,FFF",
            "  FFFFFF,,,,,,,FFF",
            "  FFFF,,,,,,fFFF  ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "    FFFFFFFFFFF   "
        ));
        // The lower half of the previous grid under a short top. It widens from columns 6-12 to
        // 6-14 across rows 1-3, then drops to the same back-shift and 'f' at column 12.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "FFFFFF,,,,,,,FFF  ",
            "FFFFFF,,,,,,,,FFF ",
            "FFFFFF,,,,,,,,,FFF",
            " FFFFFFF,,,,,,,FFF",
            "  FFFFFF,,,,,,,FFF",
            "  FFFF,,,,,,fFFF  ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "    FFFFFFFFFFF   "
        ));
        // Like the previous entry, but rows 3-5 widen left so the comma cells begin at column 3
        // before the shaft narrows again on row 6.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF    ",
            "FFFFF,,,,,,,,FFF  ",
            "FFFFFF,,,,,,,,FFF ",
            "FFF,,,,,,,,,,,,FFF",
            " FF,,,,,,,,,,,,FFF",
            "  F,,,,,,,,,,,,FFF",
            "  FFFF,,,,,,fFFF  ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "  FFF,,,,,,,FFF   ",
            "    FFFFFFFFFFF   "
        ));
        // The 17-row sloped grid with a wing on rows 14-16 that runs right to column 24. Rows
        // without the wing are padded with spaces to 26 characters.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFF            ",
            "F,,,,,,,,,,,,FF           ",
            "F,,,,,,,,,,,,FF           ",
            "F,,,,,,,,,,,,FF           ",
            "F,,,,,,,,,,,,FF           ",
            "F,,,,,,,,,,,,FF           ",
            "F,,,,,,,,,,,,FF           ",
            "FFFFFf,,,,,,,FFF          ",
            "FFFFFFf,,,,,,,FFF         ",
            "FFFFFFFf,,,,,,,FFF        ",
            " FFFFFFF,,,,,,,FFF        ",
            "  FFFFFF,,,,,,,FFF        ",
            "  FFFF,,,,,,fFFF          ",
            "  FFF,,,,,,,FFFFFFFFFFFFFF",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "    FFFFFFFFFFFFFFFFFFFFFF"
        ));
        // A 7-wide top passage at columns 8-14 on rows 1-3 that shifts left on row 4, with an 'f'
        // at column 12. It leads into the same lower-right hall as the previous entry.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFF        ",
            " FFFFFFF,,,,,,,FFF        ",
            " FFFFFFF,,,,,,,FFF        ",
            "  FFFFFF,,,,,,,FFF        ",
            "  FFFF,,,,,,fFFF          ",
            "  FFF,,,,,,,FFFFFFFFFFFFFF",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "  FFF,,,,,,,,,,,,,,,,,,,,F",
            "    FFFFFFFFFFFFFFFFFFFFFF"
        ));
        // The previous outline with a 2-wide F column at columns 11-12 on rows 4-8. It replaces
        // the 'f' cell and separates a left pocket at columns 5-10 from the path that continues
        // right to column 24.
        templates_Closed.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFF        ",
            " FFFFFFF,,,,,,,FFF        ",
            " FFFFFFF,,,,,,,FFF        ",
            "  FFFFFF,,,,,,,FFF        ",
            "  FFFF,,,,,FF,,FFF        ",
            "  FFF,,,,,,FF,,FFFFFFFFFFF",
            "  FFF,,,,,,FF,,,,,,,,,,,,F",
            "  FFF,,,,,,FF,,,,,,,,,,,,F",
            "  FFF,,,,,,FF,,,,,,,,,,,,F",
            "    FFFFFFFFFFFFFFFFFFFFFF"
        ));
        // Returns the field's own list rather than a copy, so anything a caller adds or removes is
        // still there on later calls.
        return templates_Closed;
    }
}
