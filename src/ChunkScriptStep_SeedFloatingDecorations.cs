/*
 * Scatters randomly placed, drifting floating decorations over a chunk. ReadFromNode fills every
 * setting from XML attributes, and it must run before Execute, since FloatingDecorationTypes stays
 * null until then. Execute skips surface node types and tutorial chunks. Otherwise it rolls a
 * count and a starting velocity, then for each decoration picks a type, a position and a layer
 * list. Velocity is either shared by all decorations or rerolled after each one, depending on
 * AllUseSameDirection.
 */
using System;
using System.Linq;
using System.Xml;

public class ChunkScriptStep_SeedFloatingDecorations : ChunkScriptStep
{
  /// <summary>
  /// Filled by ReadFromNode from the comma-separated target_float_types attribute; Execute picks
  /// entries from it at random.
  /// </summary>
  public FloatingDecorationType[] FloatingDecorationTypes;

  public int MinimumNumberOfDecorations = 0;
  public int MaximumNumberOfDecorations = 0;
  public int MinimumDXPerSecond = 0;
  public int MaximumDXPerSecond = 0;
  public int MinimumDYPerSecond = 0;
  public int MaximumDYPerSecond = 0;
  public bool AllowDXInversion = false;
  public bool AllowDYInversion = false;
  public bool AllUseSameDirection = false;

  public ChunkScriptStep_SeedFloatingDecorations()
  {
  }
  /// <summary>
  /// Every attribute is required; a missing one makes the lookup yield null and .Value throws. The
  /// flags count as true only when the value is exactly 1.
  /// </summary>
  public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
  {
    // Convert.ToInt32 throws on text that is not a whole number, so a malformed value stops the
    // read partway, with the earlier fields already set.
    MinimumNumberOfDecorations = Convert.ToInt32(Node.Attributes["minimum_number_of_decorations"].Value);
    MaximumNumberOfDecorations = Convert.ToInt32(Node.Attributes["maximum_number_of_decorations"].Value);
    MinimumDXPerSecond = Convert.ToInt32(Node.Attributes["minimum_dx_per_second"].Value);
    MaximumDXPerSecond = Convert.ToInt32(Node.Attributes["maximum_dx_per_second"].Value);
    MinimumDYPerSecond = Convert.ToInt32(Node.Attributes["minimum_dy_per_second"].Value);
    MaximumDYPerSecond = Convert.ToInt32(Node.Attributes["maximum_dy_per_second"].Value);
    AllowDXInversion = (Convert.ToInt32(Node.Attributes["allow_dx_inversion"].Value) == 1);
    AllowDYInversion = (Convert.ToInt32(Node.Attributes["allow_dy_inversion"].Value) == 1);
    AllUseSameDirection = (Convert.ToInt32(Node.Attributes["all_use_same_direction"].Value) == 1);

    // Tokens go to ParseFromString exactly as split, so spaces around commas are passed along, and
    // the array length equals the number of tokens.
    string[] FloatingDecorationTypeStrings = Node.Attributes["target_float_types"].Value.Split(',');
    FloatingDecorationTypes = new FloatingDecorationType[FloatingDecorationTypeStrings.Length];
    for (int i = 0; i < FloatingDecorationTypeStrings.Length; i++)
      FloatingDecorationTypes[i] = FloatingDecorationTypeData.ParseFromString(FloatingDecorationTypeStrings[i]);
  }

  protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
  {
    switch (Chunk.Metadata.DungeonNode.NodeType)
    {
      //NEVER place these on the surface!!!!!
      case DungeonNodeType.GroundLevelSettlement:
      case DungeonNodeType.GroundLevelPotentialWindshelter:
      case DungeonNodeType.GroundLevelActualWindshelter:
      case DungeonNodeType.GroundLevelSecretMissionEntrance:
        // Surface node types fall out of the switch with nothing added to the chunk.
        break;
      default:
        //or on the tutorial levels
        if (Chunk.Metadata.DungeonNode.IsTutorialChunk)
          return;

        // The count and the first velocity are rolled once per chunk, and the first decoration
        // always uses this velocity.
        int CountForThisChunk = Random.Next(this.MinimumNumberOfDecorations, this.MaximumNumberOfDecorations);
        float DXPerSecond = Random.NextFloat(this.MinimumDXPerSecond, this.MaximumDXPerSecond);
        float DYPerSecond = Random.NextFloat(this.MinimumDYPerSecond, this.MaximumDYPerSecond);
        // Each axis gets its own coin flip, so with both inversions allowed a velocity of (12, 5)
        // can become (12, -5), (-12, 5) or (-12, -5).
        if (AllowDXInversion && Random.NextBool())
          DXPerSecond = -DXPerSecond;
        if (AllowDYInversion && Random.NextBool())
          DYPerSecond = -DYPerSecond;
        int ChunkWidth = Chunk.CurrentWidthInPixels;
        int ChunkHeight = Chunk.CurrentHeightInPixels;
        int OurWidth = 3000;//it is 256px, but we want there to be more of them than that
        int OurHeight = 3000;//it is 256px, but we want there to be more of them than that
        int Width = 0;
        int Height = 0;

        FloatingDecorationType FloatingType;
        FloatingDecorationTypeData FloatingData;
        for (int i = 0; i < CountForThisChunk; i++)
        {
          FloatingType = FloatingDecorationTypes[Random.Next(0, FloatingDecorationTypes.Length)];
          FloatingData = FloatingDecorationTypeData.Lookup[(int)FloatingType];
          // Screen-space types are spread over the fixed 3000 by 3000 area, and all other types
          // over the chunk's current pixel size.
          if (FloatingData.ExistsInScreenCoordinates)
          {
            Width = OurWidth;
            Height = OurHeight;
          }
          else
          {
            Width = ChunkWidth;
            Height = ChunkHeight;
          }
          FloatingDecoration D = FloatingDecoration.Create(FloatingType, ZenmevelPoint.Create(Random.Next(0, Width), Random.Next(0, Height)), DXPerSecond, DYPerSecond);
          // The type data, not this step, decides whether the decoration joins the background list
          // or the foreground list.
          if (D.TypeData.IsBackgroundFloatingDecoration)
            Chunk.FloatingDecorationsBackground.Add(D);
          else
            Chunk.FloatingDecorationsForeground.Add(D);
          // With AllUseSameDirection set, every decoration keeps the first velocity and its sign;
          // otherwise the next decoration gets a fresh roll, including fresh inversion flips.
          if (!AllUseSameDirection)
          {
            DXPerSecond = Random.NextFloat(this.MinimumDXPerSecond, this.MaximumDXPerSecond);
            DYPerSecond = Random.NextFloat(this.MinimumDYPerSecond, this.MaximumDYPerSecond);
            //for variety, reroll everything
            if (AllowDXInversion && Random.NextBool())
              DXPerSecond = -DXPerSecond;
            if (AllowDYInversion && Random.NextBool())
              DYPerSecond = -DYPerSecond;
          }
        }
        break;
    }
  }
}
