using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep {

    /// <summary>
    /// The open counterpart of GetClosedTemplates: layouts whose outer walls have gaps, so that
    /// rooms placed side by side and above one another run into each other. Same cell codes: 'F'
    /// solid, ',' open, 'H' ladder, 'C' crates. Built on the first call; later calls return the
    /// same cached list.
    /// </summary>
    private List<RoomTemplate> GetOpenTemplates() {
        if (templates_Open.Count > 0)
            return templates_Open;

        // A hall open at both ends.
        templates_Open.Add(new RoomTemplate(
            "FFFFFFFFFFFFFFFFFF",
            ",,,,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,,,",
            "FFFFFFFFFFFFFFFFFF"
        ));
        // A shaft open at top and bottom, climbed by a ladder.
        templates_Open.Add(new RoomTemplate(
            "FF,,,,FF",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "F,,H,,,F",
            "FF,H,,FF"
        ));
        // A room with a doorway on each side and a ledge in the middle.
        templates_Open.Add(new RoomTemplate(
            "FFFFFFFF,,,FFFFFFFFF",
            "F,,,,,,,,,,,,,,,,,,F",
            "F,,,,,,,,,,,,,,,,,,F",
            ",,,,,,,FFFFFF,,,,,,,",
            ",,,,,,,,,,,,,,,,,,,,",
            ",,,,,,,,,,,,,,,,,,,,",
            "F,,,,,,,,,,,,,,,,,,F",
            "FFFFFFFFFFFFFFFFFFFF"
        ));
        // A storeroom open to the left, with crates along the floor.
        templates_Open.Add(new RoomTemplate(
            "FFFFFFFFFFFF",
            ",,,,,,,,,,,F",
            ",,,,,,,,,,,F",
            ",,,,,,,,,,,F",
            ",,,,,,CC,CCF",
            "FFFFFFFFFFFF"
        ));
        // A stepped cavern open to the right and above.
        templates_Open.Add(new RoomTemplate(
            "FFFFF,,,,,,,FFFF",
            "F,,,,,,,,,,,,,,,",
            "F,,,,,,,,,,,,,,,",
            "F,,,,,,,,,,,,,,,",
            "F,,,,,,,,,FFFFFF",
            "F,,,,,FFFFFFFFFF",
            "FFFFFFFFFFFFFFFF"
        ));

        return templates_Open;
    }
}
