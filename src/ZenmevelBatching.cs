/*
 * Builds and updates a reusable Unity mesh of nine quads that draws an image as a nine-slice
 * frame. The corners keep their pixel size, the edges stretch along one axis, and the center
 * stretches both ways. Sprite9PartMeshDefinition holds the image, border widths and padding.
 * SetFromDefinition applies a definition with a tint and a target rectangle, recomputing UVs from
 * the texture size and vertex positions from the rectangle. Separately, GameMechanicTypeData fills
 * a static table of toggleable mechanics, each with its unlock requirement and its localized name
 * and description.
 */
using System;
using UnityEngine;

/// <summary>
/// Used by the sprite texter in order to interrupt things just enough so that the 9 part thingers can get in there right, in the right order
/// </summary>
public class Sprite9PartMesh {
    /// <summary>
    /// One mesh per instance, rebuilt in place on every SetFromDefinition call rather than
    /// recreated.
    /// </summary>
    public Mesh mesh;

    /// <summary>
    /// Nine quads, each with 4 vertices and 6 triangle indices (two triangles).
    /// </summary>
    protected int[] faces = new int[6 * 9];
    protected Vector3[] vertices = new Vector3[4 * 9];
    protected Vector2[] uvs = new Vector2[4 * 9];
    protected Color[] colors = new Color[4 * 9];

    /// <summary>
    /// Caches the last tint. It starts as black so that the constructor's white call actually
    /// writes the colors.
    /// </summary>
    private Color lastColor = Color.black;

    public Sprite9PartMesh() {
        this.mesh = new Mesh();

        // Vertices stay at zero until the first CalcVertices call. Normals are left as zero
        // vectors.
        this.mesh.Clear();
        this.mesh.vertices = vertices;
        this.mesh.uv = this.uvs;
        this.mesh.normals = new Vector3[ 4 * 9 ];

        // Each quad's vertices run top-left, bottom-left, bottom-right, top-right, giving the
        // triangles (0,3,1) and (3,2,1). Quad 2, for example, uses vertices 8 to 11 as 8,11,9 and
        // 11,10,9.
        for ( int i = 0; i < 9; i++ ) {
            this.faces[i * 6] = i * 4;
            this.faces[i * 6 + 1] = i * 4 + 3;
            this.faces[i * 6 + 2] = i * 4 + 1;
            this.faces[i * 6 + 3] = i * 4 + 3;
            this.faces[i * 6 + 4] = i * 4 + 2;
            this.faces[i * 6 + 5] = i * 4 + 1;
        }

        this.mesh.triangles = this.faces;
        this.mesh.Optimize();

        this.SetColor( ColorMath.White );
    }

    private void SetColor( Color Diffuse ) {
        // Skips the 36-entry rewrite and the mesh upload when the tint is exactly unchanged.
        if ( Diffuse == this.lastColor )
            return;
        this.lastColor = Diffuse;

        for ( int i = 0; i < this.colors.Length; i++ )
            this.colors[i] = Diffuse;
        
        this.mesh.colors = this.colors;
    }

    public void SetFromDefinition( Sprite9PartMeshDefinition Def, Color Diffuse, float X, float Y, int Width, int Height ) {
        // Without an image, nothing is updated and the mesh keeps its previous state. If the
        // texture is not loaded yet, loading is queued and the call returns, so the mesh is only
        // built on a later call after loading.
        if ( Def.Image == null )
            return;
        if ( Def.Image.Texture == null ) {
            Def.Image.QueueForLoading();
            return;
        }

        // UVs must be recomputed on each call because they depend on the current definition's
        // texture size and borders.
        this.SetColor( Diffuse );
        this.SetUVs( Def );
        this.CalcVertices( Def, X, Y, Width, Height );
    }

    /// <summary>
    /// Quads are laid out row by row from the bottom (0 to 2 bottom, 3 to 5 middle, 6 to 8 top),
    /// each row going left, center, right. For a 64-pixel-wide texture with 8-pixel side borders,
    /// the columns split at U 0.125 and 0.875 (56/64).
    /// </summary>
    private void SetUVs( Sprite9PartMeshDefinition Def ) {
        this.SetUVForIndex( 0, 0, this.UVXFromX( Def.BorderLeft, Def ), this.UVYFromY( 0, Def ), this.UVYFromY( Def.BorderBottom, Def ) );
        this.SetUVForIndex( 1, this.UVXFromX( Def.BorderLeft, Def ), this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), this.UVYFromY( 0, Def ), this.UVYFromY( Def.BorderBottom, Def ) );
        this.SetUVForIndex( 2, this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), 1, this.UVYFromY( 0, Def ), this.UVYFromY( Def.BorderBottom, Def ) );

        this.SetUVForIndex( 3, 0, this.UVXFromX( Def.BorderLeft, Def ), this.UVYFromY( Def.BorderBottom, Def ), this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ) );
        this.SetUVForIndex( 4, this.UVXFromX( Def.BorderLeft, Def ), this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), this.UVYFromY( Def.BorderBottom, Def ), this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ) );
        this.SetUVForIndex( 5, this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), 1, this.UVYFromY( Def.BorderBottom, Def ), this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ) );

        this.SetUVForIndex( 6, 0, this.UVXFromX( Def.BorderLeft, Def ), this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ), this.UVYFromY( Def.Image.Texture.height, Def ) );
        this.SetUVForIndex( 7, this.UVXFromX( Def.BorderLeft, Def ), this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ), this.UVYFromY( Def.Image.Texture.height, Def ) );
        this.SetUVForIndex( 8, this.UVXFromX( Def.Image.Texture.width - Def.BorderRight, Def ), 1, this.UVYFromY( Def.Image.Texture.height - Def.BorderTop, Def ), this.UVYFromY( Def.Image.Texture.height, Def ) );
        this.mesh.uv = this.uvs;
    }

    /// <summary>
    /// Writes the UV corners in the same order as the vertices from SetVertexesForIndex, so each
    /// texture corner lands on the matching mesh corner.
    /// </summary>
    private void SetUVForIndex( int Index, float XStart, float XEnd, float YStart, float YEnd ) {
        this.uvs[Index * 4].x = XStart;
        this.uvs[Index * 4].y = YEnd;

        this.uvs[Index * 4 + 1].x = XStart;
        this.uvs[Index * 4 + 1].y = YStart;

        this.uvs[Index * 4 + 2].x = XEnd;
        this.uvs[Index * 4 + 2].y = YStart;

        this.uvs[Index * 4 + 3].x = XEnd;
        this.uvs[Index * 4 + 3].y = YEnd;
    }

    /// <summary>
    /// Padding moves the frame's origin right and up and shrinks the stretchable center, while
    /// borders always keep their pixel size. For example, Width 100 with 8-pixel borders and
    /// 2-pixel padding gives a centerWidth of 80, with columns starting at X+2, X+10 and X+90 and
    /// ending at X+98.
    /// </summary>
    private void CalcVertices( Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height ) {

        X += Def.PaddingLeft;
        Y += Def.PaddingBottom;
        int centerWidth = Width - Def.BorderLeft - Def.BorderRight - Def.PaddingLeft - Def.PaddingRight;
        // When the rectangle is smaller than borders plus padding, the center collapses to zero
        // and the border quads extend past the rectangle.
        if ( centerWidth < 0 )
            centerWidth = 0;
        int centerHeight = Height - Def.BorderTop - Def.BorderBottom - Def.PaddingTop - Def.PaddingBottom;
        if ( centerHeight < 0 )
            centerHeight = 0;

        this.SetVertexesForIndex( 0, X, Def.BorderLeft, Y, Def.BorderBottom );
        this.SetVertexesForIndex( 1, X + Def.BorderLeft, centerWidth, Y, Def.BorderBottom );
        this.SetVertexesForIndex( 2, X + Def.BorderLeft + centerWidth, Def.BorderRight, Y, Def.BorderBottom );

        this.SetVertexesForIndex( 3, X, Def.BorderLeft, Y + Def.BorderBottom,  centerHeight );
        this.SetVertexesForIndex( 4, X + Def.BorderLeft, centerWidth, Y + Def.BorderBottom, centerHeight );
        this.SetVertexesForIndex( 5, X + Def.BorderLeft + centerWidth, Def.BorderRight, Y + Def.BorderBottom, centerHeight );

        this.SetVertexesForIndex( 6, X, Def.BorderLeft, Y + Def.BorderBottom + centerHeight, Def.BorderTop );
        this.SetVertexesForIndex( 7, X + Def.BorderLeft, centerWidth, Y + Def.BorderBottom + centerHeight, Def.BorderTop );
        this.SetVertexesForIndex( 8, X + Def.BorderLeft + centerWidth, Def.BorderRight, Y + Def.BorderBottom + centerHeight, Def.BorderTop );
        this.mesh.vertices = vertices;
        // Bounds are recomputed because Unity culls using them, and they would otherwise keep the
        // old extents.
        this.mesh.RecalculateBounds();
    }

    private void SetVertexesForIndex( int Index, float X, float Width, float Y, float Height ) {
        // Corners are written top-left, bottom-left, bottom-right, top-right, matching the
        // triangle indices set in the constructor.
        this.vertices[Index * 4] = new Vector3( X, Y + Height, 0 );
        this.vertices[Index * 4 + 1] = new Vector3( X, Y, 0 );
        this.vertices[Index * 4 + 2] = new Vector3( X + Width, Y, 0 );
        this.vertices[Index * 4 + 3] = new Vector3( X + Width, Y + Height, 0 );
    }

    /// <summary>
    /// Converts a pixel position to a 0-to-1 texture coordinate. A texture width of zero would
    /// divide by zero.
    /// </summary>
    private float UVXFromX( float SpriteX, Sprite9PartMeshDefinition Def ) {
        return SpriteX / Def.Image.Texture.width;
    }

    private float UVYFromY( float SpriteY, Sprite9PartMeshDefinition Def ) {
        return SpriteY / Def.Image.Texture.height;
    }
}

/// <summary>
/// Describes how one image is sliced for Sprite9PartMesh. Image is not set by the constructor and
/// must be assigned before the mesh will draw anything.
/// </summary>
public class Sprite9PartMeshDefinition {
    public GameImage Image;
    public int BorderTop = 0;
    public int BorderLeft = 0;
    public int BorderRight = 0;
    public int BorderBottom = 0;
    public int OffsetX = 0;
    public int OffsetY = 0;
    public int PaddingTop = 0;
    public int PaddingLeft = 0;
    public int PaddingRight = 0;
    public int PaddingBottom = 0;

    /// <summary>
    /// Border arguments come in the order top, left, right, bottom.
    /// </summary>
    public Sprite9PartMeshDefinition( int BorderTop, int BorderLeft, int BorderRight, int BorderBottom ) {
        this.BorderTop = BorderTop;
        this.BorderLeft = BorderLeft;
        this.BorderRight = BorderRight;
        this.BorderBottom = BorderBottom;
    }

    public Sprite9PartMeshDefinition Offsets( int OffsetX, int OffsetY ) {
        this.OffsetX = OffsetX;
        this.OffsetY = OffsetY;
        return this;
    }

    /// <summary>
    /// Uses the same top, left, right, bottom order and returns this for chaining, as in new
    /// Sprite9PartMeshDefinition(4,4,4,4).Padding(2,2,2,2).
    /// </summary>
    public Sprite9PartMeshDefinition Padding( int PaddingTop, int PaddingLeft, int PaddingRight, int PaddingBottom ) {
        this.PaddingTop = PaddingTop;
        this.PaddingLeft = PaddingLeft;
        this.PaddingRight = PaddingRight;
        this.PaddingBottom = PaddingBottom;
        return this;
    }
}

/// <summary>
/// This represents the game's internal idea of game mechanics that can be toggled on/off and what they have set for them.
/// </summary>
public class GameMechanicTypeData {
    public GameMechanicType Type;
    public string Name;
    public string Description;
    /// <summary>
    /// With no requirement the mechanic counts as unlocked. Otherwise the world is asked on every
    /// read, so the result is never cached.
    /// </summary>
    public bool IsUnlockedCalculated {
        get {
            if ( MustBeUnlockedBy == UnlockConditionType.None )
                return true;
            return World.Instance.GetIsConditionUnlocked( this.MustBeUnlockedBy );
        }
    }

    public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
    private static bool HasInitialized = false;
    /// <summary>
    /// Indexed by the enum value and filled by Initialize. Entries stay null until then.
    /// </summary>
    public static GameMechanicTypeData[] Lookup = new GameMechanicTypeData[(int)GameMechanicType.Length];
    

    public GameMechanicTypeData( GameMechanicType Type ) {
        this.Type = Type;

        // None and Length get no text, leaving Name and Description null. A type missing from the
        // switch is reported to the developer but still loads its text and has no unlock
        // requirement.
        bool load = true;
        switch (this.Type) {
            case GameMechanicType.None:
            case GameMechanicType.Length:
                load = false;
                break;
            case GameMechanicType.Skill4And5GuardianPowerScrolls:
                MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                break;
            case GameMechanicType.EnvironmentalThreats:
                MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                break;
            case GameMechanicType.MissionsPerContinent_3:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_3;
                break;
            case GameMechanicType.MissionsPerContinent_4:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_4;
                break;
            case GameMechanicType.MissionsPerContinent_5:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_6;
                break;
            case GameMechanicType.MissionsPerContinent_6:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_10;
                break;
            case GameMechanicType.MissionsPerContinent_7:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_12;
                break;
            case GameMechanicType.MissionsPerContinent_8:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_16;
                break;
            case GameMechanicType.MissionsPerContinent_9:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_20;
                break;
            case GameMechanicType.MissionsPerContinent_10:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_24;
                break;
            case GameMechanicType.MissionsPerContinent_11:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_28;
                break;
            case GameMechanicType.MissionsPerContinent_12:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_30;
                break;
            case GameMechanicType.MissionsPerContinent_13:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_34;
                break;
            case GameMechanicType.MissionsPerContinent_14:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_38;
                break;
            case GameMechanicType.MissionsPerContinent_15:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_42;
                break;
            case GameMechanicType.MissionsPerContinent_16:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_46;
                break;
            case GameMechanicType.MissionsPerContinent_17:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_50;
                break;
            case GameMechanicType.MissionsPerContinent_18:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_54;
                break;
            case GameMechanicType.MissionsPerContinent_19:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_58;
                break;
            case GameMechanicType.MissionsPerContinent_20:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_60;
                break;
            case GameMechanicType.GuardianPowerScrolls:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_4;
                break;
            case GameMechanicType.WorldMapMissionsInWindstorms:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_20;
                break;
            case GameMechanicType.WorldMapMissionsInOceanShallows:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_30;
                break;
            case GameMechanicType.UmbraVortex_EnemiesGetInfiniteJumps:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_UmbraVortex_3;
                break;
            case GameMechanicType.UmbraVortex_FiveEnemiesPer:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_UmbraVortex_5;
                break;
            case GameMechanicType.UmbraVortex_EightEnemiesPer:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_UmbraVortex_20;
                break;
            case GameMechanicType.UmbraVortex_TenEnemiesPer:
                MustBeUnlockedBy = UnlockConditionType.WinNumberOfMissions_UmbraVortex_30;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper( "No switch statement defined for GameMechanicType " + this.Type + "!" );
                break;
        }
        if ( load ) {
            // Keys are built from the enum name, for example
            // "GameMechanicType_Name_EnvironmentalThreats".
            this.Name = Language.Current.GetValue( "GameMechanicType_Name_" + this.Type );
            this.Description = Language.Current.GetValue( "GameMechanicType_Desc_" + this.Type );
        }
    }
    /// <summary>
    /// Guarded to run only once. It needs Language.Current to be set, because each constructor
    /// reads localized text.
    /// </summary>
    public static void Initialize() {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( GameMechanicType type = GameMechanicType.None; type < GameMechanicType.Length; type++ )
            Lookup[(int)type] = new GameMechanicTypeData( type );
    }
}
