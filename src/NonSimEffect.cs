/*
 * Spawns and runs short-lived visual effects that move, spin, fade, scale and animate but take no
 * part in the game simulation. NonSimEffectSpawningProfile holds value ranges. Its CreateEffect
 * overloads check the process mode, the additive-blending setting and the emission timer. They
 * then work out how many effects to make, and CreateEffectInner rolls each effect's values from
 * Configuration.PermanentRandom and builds it through NonSimEffect.Create. Each effect is added to
 * one of the chunk's four effect lists and is also collected in the static
 * NewlyCreatedNonSimEffects list, which the entity-relative overloads read straight afterwards to
 * attach the effects to that entity. Once spawned, an effect is advanced by UpdateNonSim each
 * frame using Game.Instance.GameDeltaTime and is removed when it returns false; Render draws it
 * from its rounded location.
 */
#pragma warning disable 1591

using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Similar to GraphicsEffect, but simpler in structure and logic.
/// </summary>
public class NonSimEffect
{
    /// <summary>
    /// Fetched in the constructor by indexing NonSimEffectTypeData.Lookup with the type's int
    /// value. It supplies the reference animator images, SkipsFirstFrame and the AnchorType used
    /// when drawing.
    /// </summary>
    public NonSimEffectTypeData TypeData;

    /// <summary>
    /// Only Render reads this, subtracting it from CurrentLocation.Y, so the image is drawn shifted
    /// by this many units while movement and removal checks use the unshifted location.
    /// </summary>
    public int OffsetAboveForCenter;

    /// <summary>
    /// Created per effect in the constructor from the type's reference animator. Render draws its
    /// Image, and its Counter.HasHitEnd can end a non-looping effect in UpdateNonSim.
    /// </summary>
    public OtherAnimator Animator;

    /// <summary>
    /// Passed to OtherAnimator.Create at construction and also read on every UpdateNonSim call.
    /// After StopLooping clears it, the next time the counter reports HasHitEnd the effect returns
    /// false instead of resetting the flag, unless UseDisappearAtRotation is set.
    /// </summary>
    public bool LoopAnimation;

    //NOTE: It's also generally considered wise to check this one for being upside down and rotate it 180 degrees if
    //so, but this is totally most depending on your image so I am leaving that to your discretion.
    public bool MirrorOnXAxis = false;

    //NOTE: It's also generally considered wise to check this one for being upside down and rotate it 180 degrees if
    //so, but this is totally most depending on your image so I am leaving that to your discretion.
    public bool MirrorOnYAxis = false;

    /// <summary>
    /// Kept within 0..360 by the wrap-around in UpdateNonSim and passed to the renderer as the draw
    /// rotation.
    /// </summary>
    public float RotationDegrees = 0f;
    /// <summary>
    /// Degrees per second, multiplied by GameDeltaTime each frame. A negative value turns the other
    /// way, and zero skips the rotation block, including the DisappearAtRotation check.
    /// </summary>
    public float RotationSpeed = 0f;
    /// <summary>
    /// Only used when UseDisappearAtRotation is true. The effect is removed on the frame whose
    /// rotation step reaches or passes this angle.
    /// </summary>
    public float DisappearAtRotation = 0f;
    /// <summary>
    /// When true, the animation-end check in UpdateNonSim is skipped, so only the rotation target,
    /// the offset targets or NeedsToDieImmediately can end the effect.
    /// </summary>
    public bool UseDisappearAtRotation = false;

    /// <summary>
    /// Units per second. When attached to an entity this moves OffsetFromEntity; otherwise it moves
    /// the absolute location.
    /// </summary>
    public float DXPerSecond = 0f;
    public float DYPerSecond = 0f;

    /// <summary>
    /// Only read by the constructor when building the animator.
    /// </summary>
    public float AnimatorSpeed = 40f;

    /// <summary>
    /// Render may swap this for a normal variant for a single draw when OverrideAsCompletelyBlack
    /// is set. The field itself is left unchanged.
    /// </summary>
    public ShaderType Shader = ShaderType.NormalImmuneToDiffuseOffsets;
    /// <summary>
    /// Render combines this with CurrentAlpha through ColorMath.FromAlphaAndColor whenever the
    /// alpha is below 1.
    /// </summary>
    public Color DiffuseColor = Color.white;

    /// <summary>
    /// Checked before anything else in UpdateNonSim, so the effect is removed even while it is
    /// still in its show delay.
    /// </summary>
    public bool NeedsToDieImmediately = false;

    /// <summary>
    /// Multiplied into DiffuseColor at draw time. Fading only ever clamps it and never removes the
    /// effect on its own.
    /// </summary>
    public float CurrentAlpha = 1f;
    /// <summary>
    /// Alpha per second added while IsFadingIn. Zero skips the fade-in and lets fade-out run from
    /// the first updated frame.
    /// </summary>
    public float AlphaFadeInSpeed = 0f;
    /// <summary>
    /// Alpha per second subtracted once fade-in has finished. The value stops at
    /// MinimumFadeOutAlpha, so a fully faded effect lingers until something else ends it.
    /// </summary>
    public float AlphaFadeOutSpeed = 0f;
    public float MinimumFadeOutAlpha = 0f;
    public float MaximumFadeInAlpha = 1f;
    /// <summary>
    /// Cleared when fade-in reaches MaximumFadeInAlpha and never set back to true in the shown
    /// code, so each effect fades in at most once.
    /// </summary>
    public bool IsFadingIn = true;

    /// <summary>
    /// Seconds left before the effect starts. While positive, UpdateNonSim only counts it down, so
    /// fade, scale, rotation, movement and animation all wait, and Render draws nothing.
    /// </summary>
    public float RemainingTimeToDelayBeforeShow = 0f;

    /// <summary>
    /// When this is exactly 1, Render uses the unscaled DrawImage call.
    /// </summary>
    public float CurrentScale = 1f;
    public float TargetScale = 1f;
    /// <summary>
    /// Units of scale per second toward TargetScale. It is reset to 0 once the target is reached,
    /// so a later change to TargetScale also needs a new speed. Zero or negative values skip
    /// scaling entirely.
    /// </summary>
    public float ScaleChangeSpeed = 0f;

    /// <summary>
    /// When non-null, movement and gravity go into OffsetFromEntity, and the absolute location is
    /// rebuilt every update from this entity's CurrentLocationF plus the offset plus its bob.
    /// </summary>
    public GameEntity PositionedRelativeToEntity = null;
    public Vector2 OffsetFromEntity;

    /// <summary>
    /// The X and Y removal tests compare OffsetFromEntity before and after this frame's movement.
    /// Reaching or crossing the value from either side ends the effect, as does starting exactly on
    /// it. For example, with DisappearAtOffsetX 10, an old offset of 8 and a new one of 11, the
    /// effect is removed.
    /// </summary>
    public bool UseDisappearAtOffsetX = false;
    public float DisappearAtOffsetX = 0f;
    public bool UseDisappearAtOffsetY = false;
    public float DisappearAtOffsetY = 0f;

    //This is a sort of strange hack used when when we know ahead of time there will be a huge quantity of NonSimEffects
    //and want to be pretty well assured that it won't hitch massively while they are all being created. Since the non-sim effects
    //aren't assigned their images until they are put into the chunk list and rendered for the first time, what we do is flag one earlier,
    //and then come back later, causing a deliberate time slice between rendering it to its final form with an image and making it active.
    public bool NeedsToSkipNextFrame = false;

    /// <summary>
    /// Handed to the renderer's NextHueShift only when the shader used for the draw is HSV or
    /// HSVAdditive.
    /// </summary>
    public float HueShift = 0f;

    //NOTE: In this context, gravity means that it adds to DYPerSecond. Meaning that positive values go downward, and that negative ones head upward.
    public float GravityRate = 0f;

    /// <summary>
    /// Holds the unrounded position so that small per-frame steps build up. For example, 30 units
    /// per second at 0.016 s per frame is 0.48 a frame, which would round away every frame if only
    /// the integer point were kept.
    /// </summary>
    private Vector2 currentLocationF;
    /// <summary>
    /// Rounded copy of currentLocationF. It is what Render draws at and what the entity overloads
    /// use to compute offsets.
    /// </summary>
    private ZenmevelPoint currentLocation;
    public ZenmevelPoint CurrentLocation { get { return currentLocation; } }

    /// <summary>
    /// Copied from the spawning profile after Create and passed straight to the renderer.
    /// </summary>
    public DrawFrom DrawFrom = DrawFrom.CenterGameUnits;

    /// <summary>
    /// Sets both the integer and float positions from an exact point, so there is no leftover
    /// fraction.
    /// </summary>
    private void SetCurrentLocation(ZenmevelPoint Location)
    {
        currentLocation = Location;
        currentLocationF.x = Location.X;
        currentLocationF.y = Location.Y;
    }
    /// <summary>
    /// Stores the float position and rounds each axis with Mathf.RoundToInt, which sends halves to
    /// the even integer (2.5 becomes 2, 3.5 becomes 4).
    /// </summary>
    private void SetCurrentLocation(float X, float Y)
    {
        currentLocationF.x = X;
        currentLocationF.y = Y;
        currentLocation = ZenmevelPoint.Create(UnityEngine.Mathf.RoundToInt(currentLocationF.x),
                                            UnityEngine.Mathf.RoundToInt(currentLocationF.y));
    }
    /// <summary>
    /// For an attached effect only the offset changes, and the absolute X is recomputed later in
    /// the same UpdateNonSim. Otherwise the float X is advanced and the rounded X refreshed,
    /// leaving Y untouched.
    /// </summary>
    private void AddToLocationXRelativeOrNormal(float XDiff)
    {
        if(this.PositionedRelativeToEntity != null)
        {
            this.OffsetFromEntity.x += XDiff;
        }
        else
        {
            currentLocationF.x += XDiff;
            currentLocation.X = UnityEngine.Mathf.RoundToInt(currentLocationF.x);
        }
    }
    /// <summary>
    /// Same split as the X version. Both DYPerSecond and GravityRate steps come through here.
    /// </summary>
    private void AddToLocationYRelativeOrNormal(float YDiff)
    {
        if(this.PositionedRelativeToEntity != null)
        {
            this.OffsetFromEntity.y += YDiff;
        }
        else
        {
            currentLocationF.y += YDiff;
            currentLocation.Y = UnityEngine.Mathf.RoundToInt(currentLocationF.y);
        }
    }

    #region Construction

    /// <summary>
    /// Reachable only through Create, which sets the remaining fields afterwards.
    /// NeedsToSkipNextFrame starts from the type's SkipsFirstFrame, so Render can skip its first
    /// eligible draw.
    /// </summary>
    private NonSimEffect(NonSimEffectType Type,
                            int OffsetAboveForCenter,
                            float AnimatorSpeed,
                            bool LoopAnimation)
    {
        this.AnimatorSpeed = AnimatorSpeed;
        TypeData = NonSimEffectTypeData.Lookup[(int)Type];
        this.LoopAnimation = LoopAnimation;
        this.OffsetAboveForCenter = OffsetAboveForCenter;

        Animator = OtherAnimator.Create(TypeData.ReferenceAnimator.BaseImageName, TypeData.ReferenceAnimator.Images, this.LoopAnimation, this.AnimatorSpeed);

        this.NeedsToSkipNextFrame = TypeData.SkipsFirstFrame;
    }

    #endregion

    /// <summary>
    /// Only changes LoopAnimation; the animator keeps the loop setting it was created with.
    /// </summary>
    public void StopLooping()
    {
        LoopAnimation = false;
    }

    /// <returns>False if it needs to die, true if it can stick around.</returns>
    public bool UpdateNonSim(int PixelWidthOfChunk, int PixelHeightOfChunk)
    {
        // The steps run in this order: removal flag, show delay, fade, scale, rotation, movement,
        // gravity, offset-crossing tests, re-anchoring to the entity, animator update, then the
        // removal decision. The crossing tests must come after movement but before re-anchoring,
        // because they compare offsets rather than absolute positions.
        if(this.NeedsToDieImmediately)
            return false; //this one gets to skip all the lines below

        if(this.RemainingTimeToDelayBeforeShow > 0f)
        {
            // Any overshoot below zero is dropped, so the first active frame still uses a full
            // delta rather than the leftover.
            this.RemainingTimeToDelayBeforeShow -= Game.Instance.GameDeltaTime;
            return true;
        }

        // Fade-in runs first. Fade-out can only begin once fade-in has reached MaximumFadeInAlpha
        // and cleared IsFadingIn. With a zero fade-in speed, fade-out starts straight away.
        if(this.AlphaFadeInSpeed > 0f
            && this.IsFadingIn)
        {
            // Example: alpha 0, speed 2, delta 0.1 gives 0.2 per frame. On the fifth frame it hits
            // 1, clamps to MaximumFadeInAlpha and ends fade-in, and fade-out can begin on the next
            // frame.
            this.CurrentAlpha += this.AlphaFadeInSpeed * Game.Instance.GameDeltaTime;
            if(this.CurrentAlpha >= this.MaximumFadeInAlpha)
            {
                this.CurrentAlpha = this.MaximumFadeInAlpha;
                this.IsFadingIn = false;
            }
        }
        else if(this.AlphaFadeOutSpeed > 0f
            && (!this.IsFadingIn || this.AlphaFadeInSpeed <= 0f))
        {
            // Example: alpha 1, fade-out speed 0.5, delta 0.5 gives 0.75, then 0.5, and so on
            // until it clamps at MinimumFadeOutAlpha.
            this.CurrentAlpha -= this.AlphaFadeOutSpeed * Game.Instance.GameDeltaTime;
            if(this.CurrentAlpha <= this.MinimumFadeOutAlpha)
            {
                this.CurrentAlpha = this.MinimumFadeOutAlpha;
            }
        }

        // Example: scale 1, target 0.5, speed 1, delta 0.3 gives 0.7, then 0.4, which clamps to
        // 0.5 and zeroes the speed.
        if(this.ScaleChangeSpeed > 0f)
        {
            if(this.TargetScale < this.CurrentScale)
            { 
                this.CurrentScale -= this.ScaleChangeSpeed * Game.Instance.GameDeltaTime;
                if(this.TargetScale >= this.CurrentScale)
                {
                    this.CurrentScale = this.TargetScale;
                    this.ScaleChangeSpeed = 0f;
                }
            }
            else if(this.TargetScale > this.CurrentScale)
            { 
                this.CurrentScale += this.ScaleChangeSpeed * Game.Instance.GameDeltaTime;
                if(this.TargetScale <= this.CurrentScale)
                {
                    this.CurrentScale = this.TargetScale;
                    this.ScaleChangeSpeed = 0f;
                }
            }
            else
                this.ScaleChangeSpeed = 0f;
        }

        // Set before the step is applied, because the distance to the target is measured from this
        // frame's starting angle.
        bool IsDoneAtRotation = false;
        if(RotationSpeed != 0)
        {
            float ChangeInRotation = RotationSpeed * Game.Instance.GameDeltaTime;
            if(UseDisappearAtRotation)
            {   //Can't check for >= start rotation because it won't run until it has gone all the way around!
                // Distance is the angle still to travel in the direction of spin. Spinning up from
                // 350 toward 10 gives (360 - 350) + 10 = 20. Spinning down from 10 toward 350
                // gives 10 + (360 - 350) = 20. When the current angle equals the target, the
                // distance is 0, so any step ends the effect at once.
                float distance = 0;
                if(RotationSpeed > 0)
                {
                    if(DisappearAtRotation < RotationDegrees)
                        distance = (360 - RotationDegrees) + DisappearAtRotation;
                    else
                        distance = DisappearAtRotation - RotationDegrees;
                }
                else
                {
                    if(DisappearAtRotation < RotationDegrees)
                        distance = RotationDegrees - DisappearAtRotation;
                    else
                        distance = RotationDegrees + (360 - DisappearAtRotation);
                }

                // Example: a speed of 250 with delta 0.1 gives a step of 25, which covers the
                // distance of 20, so the effect is flagged this frame.
                if(Mathf.Abs(ChangeInRotation) >= Mathf.Abs(distance))
                    IsDoneAtRotation = true;
            }
            // A single add or subtract of 360 keeps the angle in range only while one frame's step
            // is under 360 degrees.
            RotationDegrees += ChangeInRotation;
            //might be negative if the rotation speed is negative, in that case clamp up, otherwise clamp down
            if(RotationDegrees < 0)
                RotationDegrees = 360 + RotationDegrees;
            if(RotationDegrees > 360)
                RotationDegrees = RotationDegrees - 360;
        }

        // The offset is captured before any movement so the crossing tests can see both ends of
        // this frame's travel.
        float oldTX = this.OffsetFromEntity.x;
        float oldTY = this.OffsetFromEntity.y;
        if(DXPerSecond != 0 || DYPerSecond != 0)
        {
            if(DXPerSecond != 0)
            {
                float XDiff = DXPerSecond * Game.Instance.GameDeltaTime;
                this.AddToLocationXRelativeOrNormal(XDiff);
            }
            if(DYPerSecond != 0)
            {
                float YDiff = DYPerSecond * Game.Instance.GameDeltaTime;
                this.AddToLocationYRelativeOrNormal(YDiff);
            }
        }
        // Moves Y by GravityRate * delta each frame, a constant extra speed on top of DYPerSecond.
        // DYPerSecond itself is not changed, so there is no acceleration.
        if(GravityRate != 0)
            this.AddToLocationYRelativeOrNormal(GravityRate * Game.Instance.GameDeltaTime);

        // Both flags stay false unless their Use switches are set.
        bool IsDoneAtOffsetX = false;
        bool IsDoneAtOffsetY = false;
        if(this.UseDisappearAtOffsetX)
        {   //Check for overlapping the one direction in X
            if(oldTX <= this.DisappearAtOffsetX
                    && this.OffsetFromEntity.x >= this.DisappearAtOffsetX)
                IsDoneAtOffsetX = true;
            //Check for the other direction in X
            if(oldTX >= this.DisappearAtOffsetX
                    && this.OffsetFromEntity.x <= this.DisappearAtOffsetX)
                IsDoneAtOffsetX = true;
        }
        if(this.UseDisappearAtOffsetY)
        {   //Check for overlapping the one direction in Y
            if(oldTY <= this.DisappearAtOffsetY
                    && this.OffsetFromEntity.y >= this.DisappearAtOffsetY)
                IsDoneAtOffsetY = true;
            //Check for the other direction in Y
            if(oldTY >= this.DisappearAtOffsetY
                    && this.OffsetFromEntity.y <= this.DisappearAtOffsetY)
                IsDoneAtOffsetY = true;
        }

        //Finally, remap us based on our parent
        if(this.PositionedRelativeToEntity != null)
        {   //This bit is pulled straight from GraphicsEffect, which we need to use for e.g. positioning mouse perturbations
            // Applies the parent's vertical bob so the effect moves with the bobbing entity. Unary
            // minus binds before the shift, so an amount of 8 gives -8 >> 1 = -4. The sine term
            // then adds between -8 and 8, giving a range of about -12 to 4.
            int AmountToAdd = 0;
            if(this.PositionedRelativeToEntity.TypeData.AmountToBobUpAndDown > 0)
            {
                AmountToAdd = (-this.PositionedRelativeToEntity.TypeData.AmountToBobUpAndDown >> 1)
                        - Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime
                            * this.PositionedRelativeToEntity.TypeData.SpeedToBobUpAndDown)
                            * this.PositionedRelativeToEntity.TypeData.AmountToBobUpAndDown);
            }
            // The integer location is rebuilt from the parent each frame, so an attached effect
            // follows the entity even when it has no movement of its own.
            this.SetCurrentLocation((float)this.PositionedRelativeToEntity.CurrentLocationF.X + this.OffsetFromEntity.x,
                                    (float)this.PositionedRelativeToEntity.CurrentLocationF.Y + this.OffsetFromEntity.y + AmountToAdd);
        }

        // Advanced even on frames where the rotation or offset tests have already decided to
        // remove the effect.
        Animator.UpdateNonSim();
        if(!this.UseDisappearAtRotation
            && Animator.Counter.HasHitEnd)
        {   //Just in case this is used with animated images, it should not despawn then
            if(this.LoopAnimation)
                Animator.Counter.HasHitEnd = false;
            else
                return false;
        }

        // Checked only after the animation test, so a non-looping animation that has ended causes
        // removal first either way.
        if(IsDoneAtRotation
            || IsDoneAtOffsetX
            || IsDoneAtOffsetY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Nothing is drawn until the image has loaded and the show delay has ended.
    /// NeedsToSkipNextFrame is consumed on the first call that gets past those checks, giving
    /// exactly one skipped draw. The loading check comes first, so the skip happens after the image
    /// is ready.
    /// </summary>
    public void Render(UnityRenderer R, bool OverrideAsCompletelyBlack, DrawLayer Layer)
    {
        IGameImage Image = Animator.Image;
        if(Image.CheckIfNeedsToLoad())
            return;

        if(RemainingTimeToDelayBeforeShow > 0)
            return;

        if(this.NeedsToSkipNextFrame)
        {
            this.NeedsToSkipNextFrame = false;
            return;
        }

        ShaderType ShaderTypeToUse = this.Shader;
        // At full alpha the colour is used as is, without a ColorMath call.
        Color ColorToUse = this.CurrentAlpha < 1
            ? ColorMath.FromAlphaAndColor(this.DiffuseColor, this.CurrentAlpha)
            : this.DiffuseColor;

        // Black added through an additive blend would leave the pixels beneath unchanged, so the
        // additive and HSV shaders are swapped for their normal counterparts to draw an opaque
        // silhouette. Shaders not listed keep their type but still get black.
        if(OverrideAsCompletelyBlack)
        {
            ColorToUse = ColorMath.Black;
            switch(ShaderTypeToUse)
            {
                case ShaderType.Additive:
                case ShaderType.InverseAdditive:
                case ShaderType.InverseAdditiveWithAlpha:
                case ShaderType.HSV:
                case ShaderType.HSVAdditive:
                    ShaderTypeToUse = ShaderType.Normal;
                    break;
                case ShaderType.AdditiveAffectsLighting:
                    ShaderTypeToUse = ShaderType.NormalAffectsLighting;
                    break;
            }
        }
        // Set on the renderer just before the draw call, for the HSV shaders only.
        switch (ShaderTypeToUse)
        {
            case ShaderType.HSV:
            case ShaderType.HSVAdditive:
                R.NextHueShift = HueShift;
                break;
        }

        // Both calls draw at the rounded location raised by OffsetAboveForCenter, with the
        // rotation, mirroring, DrawFrom, the type's anchor and the given layer.
        if(this.CurrentScale != 1)
           R.DrawImageScaled(Image,
                            this.CurrentLocation.X,
                            (this.CurrentLocation.Y - this.OffsetAboveForCenter),
                            ColorToUse,
                            ShaderTypeToUse,
                            this.RotationDegrees,
                            0,
                            this.CurrentScale,
                            this.MirrorOnXAxis,
                            this.MirrorOnYAxis,
                            false,
                            DrawFrom,
                            TypeData.AnchorType,
                            Layer);
        else
           R.DrawImage(Image,
                            this.CurrentLocation.X,
                            (this.CurrentLocation.Y - this.OffsetAboveForCenter),
                            ColorToUse,
                            ShaderTypeToUse,
                            this.RotationDegrees,
                            0,
                            this.MirrorOnXAxis,
                            this.MirrorOnYAxis,
                            false,
                            DrawFrom,
                            TypeData.AnchorType,
                            Layer);
    }

    /// <summary>
    /// Builds the effect through the private constructor and copies the rolled values in. DrawFrom,
    /// the entity link, the disappear-at fields and the removal flag are left at their defaults for
    /// the caller to set. IsFadingIn starts true, so a positive AlphaFadeInSpeed runs before any
    /// fade-out.
    /// </summary>
    public static NonSimEffect Create(NonSimEffectType Type,
                                        int OffsetAboveForCenter,
                                        ZenmevelPoint Location,
                                        float DXPerSecond,
                                        float DYPerSecond,
                                        float RotationDegrees,
                                        float RotationSpeed,
                                        Color DiffuseColor,
                                        float AnimatorSpeed,
                                        bool LoopAnimation,
                                        ShaderType Shader,
                                        bool MirrorOnXAxis,
                                        bool MirrorOnYAxis,
                                        float CurrentAlpha,
                                        float AlphaFadeInSpeed,
                                        float AlphaFadeOutSpeed,
                                        float MinimumFadeOutAlpha,
                                        float MaximumFadeInAlpha,
                                        float RemainingTimeToDelayBeforeShow,
                                        float CurrentScale,
                                        float TargetScale,
                                        float ScaleChangeSpeed,
                                        float HueShift,
                                        float GravityRate)
    {
        NonSimEffect toReturn = new NonSimEffect(Type, OffsetAboveForCenter, AnimatorSpeed, LoopAnimation);

        // Uses the exact-point overload, so the float and integer positions start equal.
        toReturn.SetCurrentLocation(Location);
        toReturn.DXPerSecond = DXPerSecond;
        toReturn.DYPerSecond = DYPerSecond;
        toReturn.RotationDegrees = RotationDegrees;
        toReturn.RotationSpeed = RotationSpeed;

        toReturn.DiffuseColor = DiffuseColor;
        toReturn.Shader = Shader;
        toReturn.MirrorOnXAxis = MirrorOnXAxis;
        toReturn.MirrorOnYAxis = MirrorOnYAxis;

        toReturn.CurrentAlpha = CurrentAlpha;
        toReturn.AlphaFadeInSpeed = AlphaFadeInSpeed;
        toReturn.AlphaFadeOutSpeed = AlphaFadeOutSpeed;
        toReturn.MinimumFadeOutAlpha = MinimumFadeOutAlpha;
        toReturn.MaximumFadeInAlpha = MaximumFadeInAlpha;

        toReturn.RemainingTimeToDelayBeforeShow = RemainingTimeToDelayBeforeShow;

        toReturn.CurrentScale = CurrentScale;
        toReturn.TargetScale = TargetScale;
        toReturn.ScaleChangeSpeed = ScaleChangeSpeed;

        toReturn.HueShift = HueShift;
        toReturn.GravityRate = GravityRate;

        return toReturn;
    }
}

/// <summary>
/// This is the class you should `Create` when you want to spawn a non-sim effect in the world. You can 
/// create it once and then cache the profile either locally or in const fields, or you can just
/// create it every time you need it - either way.
/// </summary>
public class NonSimEffectSpawningProfile
{
    /// <summary>
    /// Filled by Create from the type enum. Its Type and NonSimEffectLevel are read again when each
    /// effect is spawned.
    /// </summary>
    public NonSimEffectTypeData TypeData;
    /// <summary>
    /// When FillBoundingBoxOfEntity does not apply, each spawn's offset from the given location is
    /// drawn from these ranges.
    /// </summary>
    public int MinimumXOffset;
    public int MaximumXOffset;
    public int MinimumYOffset;
    public int MaximumYOffset;

    /// <summary>
    /// Each spawn rolls a starting angle and a spin speed within these ranges.
    /// </summary>
    public void SetRotations(float MinimumRotation, float MaximumRotation, float MinimumRotationSpeed, float MaximumRotationSpeed)
    {
        this.MinimumRotation = MinimumRotation;
        this.MaximumRotation = MaximumRotation;
        this.MinimumRotationSpeed = MinimumRotationSpeed;
        this.MaximumRotationSpeed = MaximumRotationSpeed;
    }

    /// <summary>
    /// The values are stored before they are checked, so they stay set even when the exception is
    /// thrown. The angle range is left as it was.
    /// </summary>
    public void SetMovement(float MinimumSpeed, float MaximumSpeed)
    {
        this.MinimumSpeed = MinimumSpeed;
        this.MaximumSpeed = MaximumSpeed;
        if(this.MinimumSpeed < 0f || this.MaximumSpeed < this.MinimumSpeed)
            throw new Exception("SetMovement invalid value for " + this.TypeData.Type);
    }

    /// <summary>
    /// The angles are not validated here. CreateEffectInner wraps the rolled direction back into
    /// 0..360.
    /// </summary>
    public void SetMovement(float MinimumSpeed, float MaximumSpeed, int MinAngle, int MaxAngle)
    {
        this.MinimumSpeed = MinimumSpeed;
        this.MaximumSpeed = MaximumSpeed;
        this.MinAngle = MinAngle;
        this.MaxAngle = MaxAngle;
        if(this.MinimumSpeed < 0f || this.MaximumSpeed < this.MinimumSpeed)
            throw new Exception("SetMovement invalid value for " + this.TypeData.Type);
    }

    public void SetOffsets(int MinimumXOffset, int MaximumXOffset, int MinimumYOffset, int MaximumYOffset)
    {
        this.MinimumXOffset = MinimumXOffset;
        this.MaximumXOffset = MaximumXOffset;
        this.MinimumYOffset = MinimumYOffset;
        this.MaximumYOffset = MaximumYOffset;
    }

    /// <summary>
    /// The starting alpha is rolled per spawn. The fade speeds and limits are copied unchanged onto
    /// every effect.
    /// </summary>
    public void SetFades(float MinimumStartingAlpha, float MaximumStartingAlpha, float AlphaFadeInSpeed, float AlphaFadeOutSpeed,
                            float MinimumFadeOutAlpha, float MaximumFadeInAlpha)
    {
        this.MinimumStartingAlpha = MinimumStartingAlpha;
        this.MaximumStartingAlpha = MaximumStartingAlpha;
        this.AlphaFadeInSpeed = AlphaFadeInSpeed;
        this.AlphaFadeOutSpeed = AlphaFadeOutSpeed;
        this.MinimumFadeOutAlpha = MinimumFadeOutAlpha;
        this.MaximumFadeInAlpha = MaximumFadeInAlpha;
    }

    public void SetDelay(float MinimumTimeToDelayBeforeShow, float MaximumTimeToDelayBeforeShow)
    {
        this.MinimumTimeToDelayBeforeShow = MinimumTimeToDelayBeforeShow;
        this.MaximumTimeToDelayBeforeShow = MaximumTimeToDelayBeforeShow;
    }

    /// <summary>
    /// Both the start and end scale are rolled per spawn and may be shrunk further when
    /// FillBoundingBoxOfEntity scales to the entity.
    /// </summary>
    public void SetScale(float MinimumStartingScale, float MaximumStartingScale, float MinimumEndingScale, float MaximumEndingScale,
                            float ScaleChangeSpeed)
    {
        this.MinimumStartingScale = MinimumStartingScale;
        this.MaximumStartingScale = MaximumStartingScale;
        this.MinimumEndingScale = MinimumEndingScale;
        this.MaximumEndingScale = MaximumEndingScale;
        this.ScaleChangeSpeed = ScaleChangeSpeed;
    }

    public void SetHSVShifts(float HueShift)
    {
        this.HueShift = HueShift;
    }

    /// <summary>
    /// A rolled speed of zero or less gives a direction of 0 and no motion.
    /// </summary>
    public float MinimumSpeed = 0f;
    public float MaximumSpeed = 0f;

    public int MinAngle = 0;
    public int MaxAngle = 360;

    /// <summary>
    /// A divisor on the emitting entity's collision area that applies only when greater than 1. For
    /// example, a 20 by 30 box with a value of 50 spawns 600 / 50 = 12 effects, with at least 1 and
    /// at most 100.
    /// </summary>
    public int CreateExtrasFromBoundingBoxOfEntity = 0;
    public bool SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity = false;
    /// <summary>
    /// Only has an effect when the bounding box was fetched, that is, when
    /// CreateExtrasFromBoundingBoxOfEntity is above 1 and an entity was passed. Otherwise the
    /// rectangle stays all zeros.
    /// </summary>
    public bool FillBoundingBoxOfEntity = false;

    /// <summary>
    /// When allowed, each axis gets its own coin flip per spawn.
    /// </summary>
    public bool AllowMirrorOnXAxis = true;
    public bool AllowMirrorOnYAxis = true;

    /// <summary>
    /// When the two bounds are equal, that value is used without a random roll.
    /// </summary>
    public float MinimumRotation = 0f;
    public float MaximumRotation = 360f;

    public float MinimumRotationSpeed = 0f;
    public float MaximumRotationSpeed = 0f;

    public Color DiffuseColor = Color.white;

    public ShaderType Shader = ShaderType.Normal;

    public float AnimatorSpeed = 40f;

    /// <summary>
    /// The forward push is skipped only when both movement components are below this speed.
    /// </summary>
    public int OffsetInFrontOfMinSpeed = 5;
    /// <summary>
    /// Distance to push each spawn along the emitter's movement direction.
    /// </summary>
    public int OffsetInFrontOf = 0;
    public int OffsetAboveForCenter = 0;

    public bool LoopAnimation = false;

    public float MinimumStartingAlpha = 1f;
    public float MaximumStartingAlpha = 1f;
    public float AlphaFadeInSpeed = 0f;
    public float AlphaFadeOutSpeed = 0f;

    public float MinimumFadeOutAlpha = 0f;
    public float MaximumFadeInAlpha = 1f;

    public float MinimumTimeToDelayBeforeShow = 0f;
    public float MaximumTimeToDelayBeforeShow = 0f;

    public float MinimumStartingScale = 1f;
    public float MaximumStartingScale = 1f;
    public float MinimumEndingScale = 1f;
    public float MaximumEndingScale = 1f;
    public float ScaleChangeSpeed = 0f;

    public bool ShouldStayRelativeToEntity = false;

    /// <summary>
    /// Checked against the DisableAdditiveBlending game setting each time an emission is attempted.
    /// </summary>
    public bool ShouldHideWhenAdditiveBlendingDisabled = false;

    /// <summary>
    /// Example: at 0.5 with a delta of 0.2, the caller's accumulator goes 0.2, 0.4, 0.6. On the
    /// third call it emits and resets to 0, dropping the extra 0.1.
    /// </summary>
    public float SecondsBetweenEmissions = 0f;

    public float HueShift = 0f;

    //NOTE: In this context, gravity means that it adds to DYPerSecond. Meaning that positive values go downward, and that negative ones head upward.
    public float GravityRate = 0f;

    /// <summary>
    /// The effect goes to a non-default list if either this or the type data asks for that layer.
    /// The order checked is BetweenParallax1And2, then Background, then PreForeground.
    /// </summary>
    public NonSimEffectLevel NonSimEffectLevel = NonSimEffectLevel.PreCentral;


    public DrawFrom DrawFrom = DrawFrom.CenterGameUnits;

    #region Construction

    private NonSimEffectSpawningProfile()
    {
    }

    /// <summary>
    /// The only way to obtain a profile, since the constructor is private. All other settings start
    /// from the field defaults.
    /// </summary>
    public static NonSimEffectSpawningProfile Create(NonSimEffectType TypeToSpawn, 
                                                        int OffsetAboveForCenter)
    {
        return new NonSimEffectSpawningProfile()
        {
            TypeData = NonSimEffectTypeData.Lookup[(int)TypeToSpawn],
            OffsetAboveForCenter = OffsetAboveForCenter
        };
    }

    #endregion

    /// <summary>
    /// Shared by every profile. Its contents hold only the effects from the most recent emission
    /// until the next one clears the list.
    /// </summary>
    public static List<NonSimEffect> NewlyCreatedNonSimEffects = new List<NonSimEffect>();

    //emits the effect, without setting the relative position fields
    public void CreateEffect(Chunk Chunk, 
                                GameEntity EmittingEntity,
                                ZenmevelPoint Location,
                                float EmitterMovementX,
                                float EmitterMovementY,
                                ref float AccumulatedSecondsSinceLastEmisson)
    {
        // Returns before the inner call, so on a multiplayer server this overload leaves
        // NewlyCreatedNonSimEffects as it was.
        if(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;

        this.CreateEffect(Chunk, EmittingEntity, Location, EmitterMovementX, EmitterMovementY, ref AccumulatedSecondsSinceLastEmisson, false);
    }

    public void CreateEffect(Chunk Chunk, 
                                GameEntity EmittingEntity,
                                ZenmevelPoint Location,
                                float EmitterMovementX,
                                float EmitterMovementY,
                                ref float AccumulatedSecondsSinceLastEmisson,
                                bool SetRelativePositionFields)
    {
        // The list is cleared before the early returns, so a skipped emission on this path leaves
        // it empty rather than holding old effects.
        NewlyCreatedNonSimEffects.Clear();

        if(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;

        if(this.ShouldHideWhenAdditiveBlendingDisabled
            && Game.Instance.GameSettings.DisableAdditiveBlending)
        {   //it was disabled, so skip it
            return;
        }

        // The caller owns the accumulator through ref, so each emitter keeps its own timer even
        // when it shares a profile.
        if(this.SecondsBetweenEmissions > 0)
        {
            AccumulatedSecondsSinceLastEmisson += Game.Instance.GameDeltaTime;
            if(AccumulatedSecondsSinceLastEmisson >= this.SecondsBetweenEmissions)
                AccumulatedSecondsSinceLastEmisson = 0;
            else
                return;
        }

        int NumToCreate = 1;
        ZenmevelRectangle EmittingEntityRect = ZenmevelRectangle.AllZerosInstance;
        int NumPerChunk;
        if(this.CreateExtrasFromBoundingBoxOfEntity > 1
            && EmittingEntity != null)
        {
            EmittingEntityRect = EmittingEntity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
            // The area is divided as integers, so a result below 1 is raised to 1 and anything
            // over 100 is capped, with a developer warning unless that is suppressed.
            NumPerChunk = EmittingEntityRect.Width * EmittingEntityRect.Height;
            NumPerChunk /= this.CreateExtrasFromBoundingBoxOfEntity;
            if(NumPerChunk < 1)
                NumPerChunk = 1;
            if(NumPerChunk > 100)
            {
                if(!SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity)
                    ZenmevelDebugging.TellTheDeveloper(NumPerChunk + " effects tried to spawn of type:" + this.TypeData.Type + "!");
                NumPerChunk = 100;
            }
            NumToCreate = NumPerChunk;
        }
        NonSimEffect effect = null;
        // Every spawn goes through CreateEffectInner, which always returns an effect, so each one
        // is added to the list.
        for(int j = 0; j < NumToCreate; j++)
        {
            effect = this.CreateEffectInner(Chunk, EmittingEntityRect, Location, EmitterMovementX, EmitterMovementY, SetRelativePositionFields);
            if(effect != null)
                NewlyCreatedNonSimEffects.Add(effect);
        }
    }

    /// <summary>
    /// Rolls one effect's values, places it, adds it to the chunk's matching list and returns it.
    /// The location arrives by value and is changed only inside this method.
    /// </summary>
    private NonSimEffect CreateEffectInner(Chunk Chunk,
                                            ZenmevelRectangle EmittingEntityRect,
                                            ZenmevelPoint Location,
                                            float EmitterMovementX,
                                            float EmitterMovementY,
                                            bool SetRelativePositionFields)
    {
        int XOffset = 0;
        int YOffset = 0;

        float ExtraScale = 1;

        if(this.FillBoundingBoxOfEntity
            && EmittingEntityRect.Width > 0
            && EmittingEntityRect.Height > 0)
        {
            // Picks a random point inside the entity's box and stores it as an offset from the
            // emission location. This replaces the profile's offset ranges.
            int NewX = Configuration.PermanentRandom.NextInclus(EmittingEntityRect.Left,
                                                                    EmittingEntityRect.Right);
            int NewY = Configuration.PermanentRandom.NextInclus(EmittingEntityRect.Top,
                                                                    EmittingEntityRect.Bottom);
            XOffset = NewX - Location.X;
            YOffset = NewY - Location.Y;
            if(this.TypeData.AnimatorSpriteSize > 0)
            {   //scale down the image to match the entity we're drawing it on top of
                // Example: a 16 by 10 box with a 64 pixel sprite gives 16 / 64 = 0.25, which is
                // raised to the 0.4 floor. A box at least as large as the sprite keeps a scale of
                // 1.
                int Size = EmittingEntityRect.Width > EmittingEntityRect.Height
                            ? EmittingEntityRect.Width
                            : EmittingEntityRect.Height;
                if(Size < this.TypeData.AnimatorSpriteSize)
                    ExtraScale = (float)Size / (float)this.TypeData.AnimatorSpriteSize;
                if(ExtraScale < 0.4f)
                    ExtraScale = 0.4f;
            }
        }
        else
        {
            XOffset = Configuration.PermanentRandom.Next(this.MinimumXOffset, this.MaximumXOffset);
            YOffset = Configuration.PermanentRandom.Next(this.MinimumYOffset, this.MaximumYOffset);
        }

        Location.X += XOffset;
        Location.Y += YOffset;

        bool MirrorOnXAxis = false;
        bool MirrorOnYAxis = false;
        if(this.AllowMirrorOnXAxis)
            MirrorOnXAxis = Configuration.PermanentRandom.NextBool();
        if(this.AllowMirrorOnYAxis)
            MirrorOnYAxis = Configuration.PermanentRandom.NextBool();

        bool SkipTheOffsetInFrontOf = false;
        if(System.Math.Abs(EmitterMovementX) < this.OffsetInFrontOfMinSpeed
            && System.Math.Abs(EmitterMovementY) < this.OffsetInFrontOfMinSpeed)
        { //not enough movement to factor in, and in fact we'd rather it was to the ship's rear, so skip it
            SkipTheOffsetInFrontOf = true;
        }

        //figure out how we're shooting out from this
        float MovementRadians = (float)Mat.AngleBetweenPointsRadiansDouble(0, 0, EmitterMovementX, EmitterMovementY);
        float DXPerSecond;
        float DYPerSecond;
        float Speed = Configuration.PermanentRandom.NextFloat(this.MinimumSpeed, this.MaximumSpeed);
        float DirectionInDegrees;
        if(Speed > 0)
        {
            if(EmitterMovementX == 0 && EmitterMovementY == 0)
            {
                if(Configuration.PermanentRandom.NextBool())
                {
                    if(Configuration.PermanentRandom.NextBool())
                        EmitterMovementX = -1;
                    else
                        EmitterMovementX = 1;
                }
                else
                {
                    if(Configuration.PermanentRandom.NextBool())
                        EmitterMovementY = -1;
                    else
                        EmitterMovementY = 1;
                }
            }

            // Example: with MinAngle -45 and MaxAngle 45, a roll of -30 wraps to 330.
            DirectionInDegrees = Configuration.PermanentRandom.NextFloat(this.MinAngle, this.MaxAngle);

            while(DirectionInDegrees < 0)
                DirectionInDegrees = 360 + DirectionInDegrees;
            while(DirectionInDegrees > 360)
                DirectionInDegrees -= 360;
        }
        else
        {   //we're not emitting in this case
            DirectionInDegrees = 0;
        }

        if(this.OffsetInFrontOf != 0
            && !SkipTheOffsetInFrontOf)
        {
            // Pushes the spawn point along the emitter's direction of movement. This shift is not
            // included in XOffset and YOffset.
            Location.X += Mathf.RoundToInt(this.OffsetInFrontOf * UnityEngine.Mathf.Cos(MovementRadians));
            Location.Y += Mathf.RoundToInt(this.OffsetInFrontOf * UnityEngine.Mathf.Sin(MovementRadians));
        }

        // DirectionInDegrees is converted to radians for Cos and Sin.
        DXPerSecond = (float)(Speed * System.Math.Cos((double)DirectionInDegrees * System.Math.PI / 180.0));
        // Example: speed 50 at 180 degrees gives DX -50 and DY close to 0.
        DYPerSecond = (float)(Speed * System.Math.Sin((double)DirectionInDegrees * System.Math.PI / 180.0));

        // Random values are rolled in argument order: rotation when the bounds differ, spin speed,
        // alpha, delay, start scale, then end scale.
        NonSimEffect toReturn = NonSimEffect.Create(
             this.TypeData.Type,
             this.OffsetAboveForCenter,
             Location,
             DXPerSecond,
             DYPerSecond,
             this.MinimumRotation == this.MaximumRotation
                ? this.MinimumRotation
                : Configuration.PermanentRandom.NextFloat(this.MinimumRotation,
                                                            this.MaximumRotation),
             Configuration.PermanentRandom.NextFloat(this.MinimumRotationSpeed,
                                                        this.MaximumRotationSpeed),
             this.DiffuseColor,
             AnimatorSpeed,
             this.LoopAnimation,
             this.Shader,
             MirrorOnXAxis,
             MirrorOnYAxis,
             Configuration.PermanentRandom.NextFloat(this.MinimumStartingAlpha,
                                                        this.MaximumStartingAlpha),
             this.AlphaFadeInSpeed,
             this.AlphaFadeOutSpeed,
             this.MinimumFadeOutAlpha,
             this.MaximumFadeInAlpha,
             Configuration.PermanentRandom.NextFloat(this.MinimumTimeToDelayBeforeShow,
                                                        this.MaximumTimeToDelayBeforeShow),
             Configuration.PermanentRandom.NextFloat(this.MinimumStartingScale,
                                                        this.MaximumStartingScale)
             * ExtraScale,
             Configuration.PermanentRandom.NextFloat(this.MinimumEndingScale,
                                                        this.MaximumEndingScale)
             * ExtraScale,
             this.ScaleChangeSpeed,
             this.HueShift,
             this.GravityRate
             );

        toReturn.DrawFrom = this.DrawFrom;

        // These offsets exclude the forward push. The entity overloads overwrite them afterwards
        // with the actual distance from the entity.
        if(SetRelativePositionFields)
        {
            toReturn.OffsetFromEntity.x = XOffset;
            toReturn.OffsetFromEntity.y = YOffset;
        }

        // Because either source can select a layer, a profile cannot move an effect back to
        // PreCentral when its type data asks for another layer.
        if(TypeData.NonSimEffectLevel == NonSimEffectLevel.BetweenParallax1And2
            || this.NonSimEffectLevel == NonSimEffectLevel.BetweenParallax1And2)
            Chunk.NonSimEffectsBetweenParallax1And2.Add(toReturn);
        else if(TypeData.NonSimEffectLevel == NonSimEffectLevel.Background
                || this.NonSimEffectLevel == NonSimEffectLevel.Background)
            Chunk.NonSimEffectsBackground.Add(toReturn);
        else if(TypeData.NonSimEffectLevel == NonSimEffectLevel.PreForeground
                || this.NonSimEffectLevel == NonSimEffectLevel.PreForeground)
            Chunk.NonSimEffectsPreForeground.Add(toReturn);
        else
            Chunk.NonSimEffectsPreCentral.Add(toReturn);

        return toReturn;
    }

    #region Overload for when you have an entity to use (and want its Mouse Observations to be offset it to move with it)

    //emits the effect, always calling SetRelativePositionFields
    public void CreateEffect(GameEntity RelativeToEntity,
                                ZenmevelPoint StartingRelativePosition,
                                float EmitterMovementX,
                                float EmitterMovementY,
                                ref float AccumulatedSecondsSinceLastEmisson)
    {
        if(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        
        // The start position is taken relative to the entity's integer location at the moment of
        // emission.
        ZenmevelPoint Location = ZenmevelPoint.Create(RelativeToEntity.CurrentLocation.X + StartingRelativePosition.X,
                                                RelativeToEntity.CurrentLocation.Y + StartingRelativePosition.Y);

        // Passing the entity as the emitter also enables the bounding-box extras and the fill
        // behaviour for these spawns.
        this.CreateEffect(RelativeToEntity.CurrentChunk, RelativeToEntity, Location, EmitterMovementX, EmitterMovementY,
                            ref AccumulatedSecondsSinceLastEmisson, true);

        NonSimEffect toSet = null;
        for(int i = 0; i < NewlyCreatedNonSimEffects.Count; i++)
        {
            toSet = NewlyCreatedNonSimEffects[i];
            if(toSet != null)
            {
                toSet.PositionedRelativeToEntity = RelativeToEntity;
                // Measured from the rounded spawn location, including any random and forward
                // offsets. UpdateNonSim then adds this offset to the entity's position every
                // frame.
                toSet.OffsetFromEntity.x = toSet.CurrentLocation.X - RelativeToEntity.CurrentLocation.X;
                toSet.OffsetFromEntity.y = toSet.CurrentLocation.Y - RelativeToEntity.CurrentLocation.Y;
            }
        }
    }

    //emits the effect, always calling SetRelativePositionFields
    public void CreateEffect(GameEntity RelativeToEntity,
                                float EmitterMovementX,
                                float EmitterMovementY,
                                ref float AccumulatedSecondsSinceLastEmisson)
    {
        if(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;

        // Emits at the entity's own location with the same attachment behaviour.
        CreateEffect(RelativeToEntity,
                        ZenmevelPoint.Create(0,0),
                        EmitterMovementX,
                        EmitterMovementY,
                        ref AccumulatedSecondsSinceLastEmisson);
    }

    #endregion
}
