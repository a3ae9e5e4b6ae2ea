/*
 * Represents a drifting, optionally rotating decoration drawn on a background or foreground
 * weather layer. Its type data chooses whether it lives in chunk pixel space or screen space.
 * Position is kept twice: a float vector that accumulates fractional movement, and a rounded
 * integer point used for drawing and edge wrapping. Every setter updates both. UpdateNonSim
 * advances rotation and position by the game's delta time and wraps off-edge positions to the
 * opposite side. Only the type, integer position and velocities are serialized.
 * ConstructNonSerializedData rebuilds mirroring, rotation speed and screen-space positions from a
 * supplied random generator.
 */
using System;
using Zenmevel.Universal;
using UnityEngine;

public class FloatingDecoration {
    public const int BASE_SCREEN_SIZE = 3000;

    public FloatingDecorationTypeData TypeData;
    private ZenmevelPoint currentLocation;

    /// <summary>
    /// Accumulates sub-pixel movement that rounding would otherwise lose. At 10 units per second
    /// and 0.016 s per frame, each step is 0.16, so the integer X advances only about every sixth
    /// or seventh frame instead of never.
    /// </summary>
    private Vector2 currentLocationF;
    public ZenmevelPoint CurrentLocation {  get { return currentLocation; } }
    /// <summary>
    /// Integer input converts exactly, so both copies hold the same position.
    /// </summary>
    public void SetCurrentLocation( ZenmevelPoint Location ) {
        currentLocation = Location;
        currentLocationF.x = Location.X;
        currentLocationF.y = Location.Y;
    }
    /// <summary>
    /// Each axis is rounded with Mathf.RoundToInt to produce the integer copy.
    /// </summary>
    public void SetCurrentLocation(Vector2 LocationF) {
        currentLocationF    = LocationF;
        currentLocation     = ZenmevelPoint.Create(Mathf.RoundToInt(LocationF.x), Mathf.RoundToInt(LocationF.y));
    }
    public void SetCurrentLocationX(float X) {
        currentLocationF.x = X;
        currentLocation.X = Mathf.RoundToInt(X);
    }
    public void SetCurrentLocationY(float Y) {
        currentLocationF.y = Y;
        currentLocation.Y = Mathf.RoundToInt(Y);
    }
    /// <summary>
    /// Adds to the float copy first and rounds from it, so fractions carry over between calls.
    /// </summary>
    public void AddToCurrentLocationX(float XDiff) {
        currentLocationF.x += XDiff;
        currentLocation.X = Mathf.RoundToInt(currentLocationF.x);
    }
    public void AddToCurrentLocationY(float YDiff) {
        currentLocationF.y += YDiff;
        currentLocation.Y = Mathf.RoundToInt(currentLocationF.y);
    }
    
    public bool MirrorOnXAxis = false;
    public bool MirrorOnYAxis = false;
    public float CurrentRotationDegrees = 0f;
        
    public float RotationSpeed = 0f;
    public float DXPerSecond = 0f;
    public float DYPerSecond = 0f;

    private FloatingDecoration( FloatingDecorationType Type ) {
        this.TypeData = FloatingDecorationTypeData.Lookup[ (int)Type ];
    }

    /// <summary>
    /// The chunk size passed in is replaced by the actual screen size for screen-space types, so
    /// their wrapping uses screen edges.
    /// </summary>
    public void UpdateNonSim( int PixelWidthOfChunk, int PixelHeightOfChunk ) {
        if ( this.TypeData.ExistsInScreenCoordinates ) {
            PixelWidthOfChunk = Game.Instance.ActualWidth;
            PixelHeightOfChunk = Game.Instance.ActualHeight;
        }

        if ( this.RotationSpeed != 0f ) {
            this.CurrentRotationDegrees += this.RotationSpeed * Game.Instance.GameDeltaTime;
            // Normalizes the angle into 0–360; for example, -30 becomes 330 and 370 becomes 10.
            while ( this.CurrentRotationDegrees < 0f )
                this.CurrentRotationDegrees = 360f + this.CurrentRotationDegrees;
            while ( this.CurrentRotationDegrees > 360f ) 
                this.CurrentRotationDegrees -= 360f;
        }
        if ( this.DXPerSecond != 0f || this.DYPerSecond != 0f ) {
            if ( this.DXPerSecond != 0f ) {
                float XDiff = this.DXPerSecond * Game.Instance.GameDeltaTime;
                this.AddToCurrentLocationX( XDiff );
                // Wraps only once the decoration is fully past an edge. With width 1000 and size
                // 50, X reaching -51 jumps to 1000, and X reaching 1001 jumps to -50, so it
                // re-enters from the opposite side.
                if ( this.CurrentLocation.X < -this.TypeData.ScaledSize )
                    this.SetCurrentLocationX( PixelWidthOfChunk );
                if ( this.CurrentLocation.X > PixelWidthOfChunk )
                    this.SetCurrentLocationX( -this.TypeData.ScaledSize );
            }
            if ( this.DYPerSecond != 0f ) {
                float YDiff = this.DYPerSecond * Game.Instance.GameDeltaTime;
                this.AddToCurrentLocationY( YDiff );
                if ( this.CurrentLocation.Y < -this.TypeData.ScaledSize )
                    this.SetCurrentLocationY( PixelHeightOfChunk );
                if ( this.CurrentLocation.Y > PixelHeightOfChunk )
                    this.SetCurrentLocationY( -this.TypeData.ScaledSize );
            }
        }
    }

    public void Render(UnityRenderer R) {
        GameImage Image = this.TypeData.Image;
        // Skips drawing this frame while the image still needs loading.
        if ( Image.CheckIfNeedsToLoad() ) return;
        // The type data sets the draw origin (screen or game units) and the layer (background or
        // foreground weather).
        R.DrawImageScaled( Image, this.CurrentLocation.X, this.CurrentLocation.Y, ColorMath.White, this.TypeData.Shader, this.CurrentRotationDegrees, 0f, this.TypeData.DrawScale, this.MirrorOnXAxis, this.MirrorOnYAxis, false, this.TypeData.ExistsInScreenCoordinates ? DrawFrom.UpperLeftScreen : DrawFrom.UpperLeftGameUnits, this.TypeData.AnchorType, this.TypeData.IsBackgroundFloatingDecoration ? DrawLayer.Weather_Background : DrawLayer.Weather_Foreground );
    }

    /// <summary>
    /// Writes type, X, Y, DX, DY in the order DeserializeFrom reads them. Rotation, rotation speed
    /// and mirroring are not saved.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
        Buffer.Add((int)this.TypeData.Type)
              .AddDelimiterAnd(this.CurrentLocation.X)
              .AddDelimiterAnd(this.CurrentLocation.Y)
              .AddDelimiterAnd(this.DXPerSecond)
              .AddDelimiterAnd(this.DYPerSecond);
    }

    public static FloatingDecoration Create( FloatingDecorationType Type, ZenmevelPoint Location, float DXPerSecond, float DYPerSecond ) {
        FloatingDecoration Decoration = new FloatingDecoration( Type );

        Decoration.SetCurrentLocation( Location );
        Decoration.DXPerSecond = DXPerSecond;
        Decoration.DYPerSecond = DYPerSecond;

        return Decoration;
    }
    public static FloatingDecoration DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer) {
        // C# evaluates arguments left to right, so the reads happen in the same order SerializeTo
        // wrote the values.
        return Create( (FloatingDecorationType)InputBuffer.ReadInt32(),
                       ZenmevelPoint.Create( InputBuffer.ReadInt32(),
                                          InputBuffer.ReadInt32() ),
                       InputBuffer.ReadFloat(),
                       InputBuffer.ReadFloat() );
    }

    /// <summary>
    /// Restores what serialization drops, drawing every value from the given generator.
    /// Screen-space types get a fresh position between -ScaledSize and the screen size rather than
    /// the saved one. Rotation speed is randomized only when the min and max differ. It also gets a
    /// random sign, so a range of 10–20 might yield -15.
    /// </summary>
    public void ConstructNonSerializedData( MersenneTwister RandomToUseToReconstructNonSerializedData ) {
        if ( this.TypeData.ExistsInScreenCoordinates ) {
            this.SetCurrentLocationX( RandomToUseToReconstructNonSerializedData.Next(-this.TypeData.ScaledSize, Game.Instance.ActualWidth ) );
            this.SetCurrentLocationY( RandomToUseToReconstructNonSerializedData.Next(-this.TypeData.ScaledSize, Game.Instance.ActualHeight ) );
        }

        if ( this.TypeData.AllowedToRandomlyMirrorOnXAxis )
            this.MirrorOnXAxis = RandomToUseToReconstructNonSerializedData.NextBool();
        if ( this.TypeData.AllowedToRandomlyMirrorOnYAxis )
            this.MirrorOnYAxis = RandomToUseToReconstructNonSerializedData.NextBool();

        if ( this.TypeData.MinRandomRotationSpeed != this.TypeData.MaxRandomRotationSpeed )
            this.RotationSpeed = RandomToUseToReconstructNonSerializedData.NextFloat( this.TypeData.MinRandomRotationSpeed, this.TypeData.MaxRandomRotationSpeed ) * (RandomToUseToReconstructNonSerializedData.NextBool() ? 1 : -1);
    }

    /// <summary>
    /// Calling CheckIfNeedsToLoad starts loading ahead of the first Render, which otherwise skips
    /// frames until the image is ready.
    /// </summary>
    public void PreloadAllImages() {
        if ( this.TypeData.Image != null )
            this.TypeData.Image.CheckIfNeedsToLoad();
    }
}
