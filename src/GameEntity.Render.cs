/*
 * Builds the pause-menu hover tooltip for an entity and draws the entity each frame through a
 * UnityRenderer. DoPauseMenuHover appends colour-tagged text to the shared PausedMenuBuffer when
 * the mouse is over the entity's collision rectangle. Render picks a drawing path by entity
 * category: static objects draw one sprite or a grid of tiles, and actors draw a posed, rotated
 * and bobbing main image with overlays. Both methods first skip entities that are shrunk to zero,
 * not meant to render, or absent from their chunk for display; with collision-box debugging on,
 * the hover skips these checks. GetEffectiveRotationAnchorType supplies the rotation anchor to
 * every main-image draw.
 */
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// Returns the anchor the sprite rotates around. The west-facing alternate is used only when it
    /// is set to something other than AnchorLocation.Length, the entity is an Actor, and its actor
    /// instance currently faces West. In every other case the type's normal RotationAnchorType is
    /// returned.
    /// </summary>
    public AnchorLocation GetEffectiveRotationAnchorType()
    {
        if (this.TypeData.RotationAnchorTypeWhenFacingWest == AnchorLocation.Length || this.TypeData.Category != GameEntityCategory.Actor || this.ActorInstanceSubData.Facing != ActorFacingDirection.West)
            return this.TypeData.RotationAnchorType;
        else
            return this.TypeData.RotationAnchorTypeWhenFacingWest;
    }

    #region Pause Menu Hover
    /// <summary>
    /// Appends this entity's tooltip text to PausedMenuBuffer when the mouse's world point lies
    /// inside its collision rectangle. Several entities can write to the same buffer in one pass,
    /// so each entry is separated from the text already there.
    /// </summary>
    public void DoPauseMenuHover()
    {
        // With collision-box debugging on, these visibility checks are skipped, so shrunk, hidden
        // or absent entities can still be hovered and inspected.
        if (!Game.Instance.DebugShowCollisionBoxes)
        {
            if (this.CurrentScaleSim <= 0)
                return;
            if (!this.GetShouldRender())
                return;
            if (this.GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
                return;
        }
        if (!this.TypeData.IsVisibleToPauseMenuHover)
            return;
        // Returns when the cursor sits over a visible GUI window, so the world tooltip does not
        // appear under open UI.
        if (ZenmevelGUIManager.Instance.GetIsPointWithinAShownWindow(ZenmevelMouseInput.Instance.ScreenPoint.ToVector2()))
            return;
        // Uses the slightly enlarged collision box, which makes small entities easier to hover.
        // The hit test then compares it with the mouse's world point, not its screen point.
        ZenmevelRectangle rect = this.GetCollisionRectangle(CollisionType.SmallExtraBorder, CollisionFlavor.EitherPartyIsASpell);
        if (rect.ContainsPoint(ZenmevelMouseInput.Instance.WorldPoint))
        {
            float maxStamina = this.GetEffectiveMaxStamina(HealthMaxType.Normal);
            float stamina = this.CurrentStamina;

            // Two newlines only when earlier text exists, so the first entry has no leading blank
            // lines.
            if (PausedMenuBuffer.GetLength() > 0)
                PausedMenuBuffer.Add("\n\n");
            // Chooses the name's colour tag. Monster-scaled types, monster spells and monster
            // spawners take the first tag, NPC-capable types the second, and everything else the
            // third. Entities without ActorSubData always take the third.
            if (this.TypeData.ActorSubData != null && (this.TypeData.ActorSubData.MonsterScale > 0 || this.TypeData.ActorSubData.IsMonsterSpell || this.TypeData.ActorSubData.MonsterSpawnerType > 0))
                PausedMenuBuffer.Add("[#ff2626]");
            else if (this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC(false, false))
                PausedMenuBuffer.Add("[#26ff26]");
            else
                PausedMenuBuffer.Add("[#fffc26]");

            PausedMenuBuffer.Add(TypeData.Name);
            // The tier goes right after the type name, so a tiered entry reads as the name, a
            // space, then the tier text.
            if (this.GetShouldShowTier())
                PausedMenuBuffer.Add(" ").Add(this.GetTierDisplay());
            // The personal name is appended only when first name, separator and last name are all
            // non-null and non-empty. A single missing part drops the whole " - First…Last"
            // suffix.
            if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.FirstName != null && this.CharacterInstanceSubData.NameCharacterSeparator != null && this.CharacterInstanceSubData.LastName != null && this.CharacterInstanceSubData.FirstName != "" && this.CharacterInstanceSubData.NameCharacterSeparator != "" && this.CharacterInstanceSubData.LastName != "")
                PausedMenuBuffer.Add(" - ").Add(this.CharacterInstanceSubData.FirstName).Add(this.CharacterInstanceSubData.NameCharacterSeparator).Add(this.CharacterInstanceSubData.LastName);
            // The health, shielding and invincibility lines appear only for destructible types.
            if (TypeData.CanBeDestroyed)
            {
                PausedMenuBuffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_CurrentHealth")).Add(": [#ffffff]").Add(stamina.ToString("#,##0.#"));
                // The maximum is shown only when the rounded-up stamina is below it. With a max of
                // 100, stamina 99.2 rounds up to 100 and shows just "99.2", while 98.6 rounds up
                // to 99 and shows "98.6 / 100".
                if (Mathf.CeilToInt(stamina) < maxStamina)
                    PausedMenuBuffer.Add(" / ").Add(maxStamina.ToString("#,##0.#") );
                if (TypeData.ActorSubData != null && TypeData.ActorSubData.GetCanBeNPC(true, true))
                {
                    // Falls back to tier 1 when the entity is on no continent. The shield
                    // percentage is 100 minus the damage modifier times 100.
                    Continent continent = GetContinentIAmOnEvenIfNotInChunk();
                    int continentTier = continent == null ? 1 : continent.GetCurrentContinentTier();
                    float percent = 100f - Configuration.GetCharacterIncomingDamageModifierForTier(continentTier, World.Instance.CombatDifficulty) * 100f;
                    // Only shielding above 10% is listed. A modifier of 0.85 gives 15% and is
                    // shown, while 0.95 gives 5% and is left out.
                    if (percent > 10)
                        PausedMenuBuffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_ContinentShielding")).Add(": [#ffffff]").Add(percent.ToString("#,##0.##")).Add("%");
                }
                // The reason text follows TypeData flags: protector to the left is checked first,
                // then protector to the right, then the generic message.
                if (ActorInstanceSubData != null && ActorInstanceSubData.IsInvincibleThisFrame)
                {
                    PausedMenuBuffer.Add("\n[#999999]");
                    if (TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft)
                        PausedMenuBuffer.Add(Language.Current.GetValue("CharacterStats_CurrentlyInvincibleThanksToProtectorToLeft"));
                    else if (TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight)
                        PausedMenuBuffer.Add(Language.Current.GetValue("CharacterStats_CurrentlyInvincibleThanksToProtectorToRight"));
                    else
                        PausedMenuBuffer.Add(Language.Current.GetValue("CharacterStats_CurrentlyInvincible"));
                }
            }
            // In collision-debug mode the removal-state fields replace all the combat stats in the
            // else branch.
            if (Game.Instance.DebugShowCollisionBoxes)
            {
                PausedMenuBuffer.Add("\nSec-Sin-Death-By-Serv: ").Add(this.SecondsSinceDeathByProcessedByServer.ToString("0.0"));
                PausedMenuBuffer.Add("  TBR-AS: ").Add(this.ToBeRemovedAfterShrinks ? "Y" : "N");
                PausedMenuBuffer.Add("  TBR-Now: ").Add(this.DoNotSetDirectly_ToBeRemovedNow ? "Y" : "N");
            }
            else
            {
                float attackStrength;
                // The overall attack multiplier is listed for NPC-capable types and for any
                // character with a boss type. A value of 1.25 prints as "125%".
                if ((this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC(true, true)) || (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.BossType != BossType.None))
                {
                    attackStrength = this.GetEffectiveAttackStrengthPercentage(0);
                    PausedMenuBuffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_Attack")).Add(": [#ffffff]");
                    PausedMenuBuffer.Add((attackStrength * 100f).ToString("0")).Add("%");
                }
                // Scans every behaviour pattern of a non-player actor for the lowest and highest
                // effective melee and ranged strengths. -1 marks "none found yet".
                if (this.PlayerCharacterInstanceSubData == null && this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.BehaviorPatterns != null)
                {
                    float meleeLow = -1f;
                    float meleeHigh = -1f;
                    float rangedLow = -1f;
                    float rangedHigh = -1f;
                    for (int i = 0; i < this.TypeData.ActorSubData.BehaviorPatterns.Count; i++)
                    {
                        BehaviorPattern bp = this.TypeData.ActorSubData.BehaviorPatterns[i];
                        // A pattern counts only when it has positive power and an attack object.
                        // Patterns failing this leave the bounds untouched.
                        if (bp.MeleeAttackPower > 0 && bp.MeleeAttack != null)
                        {
                            attackStrength = bp.MeleeAttack.GetEffectiveAttackStrengthForEntity(this, -1);
                            // The `< 0` test lets the first real value replace the -1 starting
                            // point. Later values only lower the minimum.
                            if (meleeLow < 0 || attackStrength < meleeLow)
                                meleeLow = attackStrength;
                            if (attackStrength > meleeHigh)
                                meleeHigh = attackStrength;
                        }
                        if (bp.RangedAttackPower > 0 && bp.RangedAttack != null)
                        {
                            attackStrength = bp.RangedAttack.GetEffectiveAttackStrengthForEntity(this, -1);
                            if (rangedLow < 0 || attackStrength < rangedLow)
                                rangedLow = attackStrength;
                            if (attackStrength > rangedHigh)
                                rangedHigh = attackStrength;
                        }
                    }
                    // Nothing is printed unless both bounds are positive. Patterns giving 12.5 and
                    // 20 print "12.5 - 20.0", and a single value such as 20 prints "20.0".
                    if (meleeLow > 0 && meleeHigh > 0)
                    {
                        PausedMenuBuffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_MeleeAttackStrength")).Add(": [#ffffff]");
                        if (meleeLow != meleeHigh)
                        {
                            PausedMenuBuffer.Add(meleeLow.ToString("#,##0.0"));
                            PausedMenuBuffer.Add(" - ");
                            PausedMenuBuffer.Add(meleeHigh.ToString("#,##0.0"));
                        }
                        else
                        {
                            PausedMenuBuffer.Add(meleeHigh.ToString("#,##0.0"));
                        }
                    }
                    // Same range display as melee, built from the ranged bounds.
                    if (rangedLow > 0 && rangedHigh > 0)
                    {
                        PausedMenuBuffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_RangedAttackStrength")).Add(": [#ffffff]");

                        if (rangedLow != rangedHigh)
                        {
                            PausedMenuBuffer.Add(rangedLow.ToString("#,##0.0"));
                            PausedMenuBuffer.Add(" - ");
                            PausedMenuBuffer.Add(rangedHigh.ToString("#,##0.0"));
                        }
                        else
                        {
                            PausedMenuBuffer.Add(rangedHigh.ToString("#,##0.0"));
                        }
                    }
                }
                // Fills the shared workingMagicElements list that the next loop reads. It must run
                // first, or the loop would list stale or empty data.
                this.CalculateWorkingEffectiveElementalResistance();
                for (int i = 0; i < workingMagicElements.Count; i++)
                {
                    Pair<MagicElement, int> pair = workingMagicElements[i];
                    MagicElementData element = MagicElementData.Lookup[(int)pair.LeftItem];
                    // The sign picks the label and the absolute value is printed. +30 reads "30% …
                    // weakness", and -25 or 0 reads as a resistance, for example "25% …
                    // resistance".
                    PausedMenuBuffer.Add('\n').Add(element.Name).Add(": ").Add(Mathf.Abs(pair.RightItem)).Add("% [#999999]").Add(Language.Current.GetValue(pair.RightItem > 0 ? "CharacterStats_ElementalWeakness" : "CharacterStats_ElementalResistance")).Add("[#ffffff]");
                }
                // Knockback resistance is listed only for monster-scaled actors. The stored rate
                // is divided by 2400 and turned into a rounded percentage, so 1200 prints 50 and
                // 600 prints 25.
                if (this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.MonsterScale > 0 )
                {
                    if (this.TypeData.ActorSubData.KockbackRateResistance > 0)
                        PausedMenuBuffer.Add('\n').Add(string.Format(Language.Current.GetValue("CharacterStats_ResistantToKnockback"), Mathf.RoundToInt(((float)this.TypeData.ActorSubData.KockbackRateResistance / 2400f) * 100f)));
                }
                // Hazard immunities are listed only for destructible actor types, each on its own
                // line.
                if (this.TypeData.ActorSubData != null && this.TypeData.CanBeDestroyed)
                {
                    if (this.TypeData.ActorSubData.IsImmuneToAcidWater)
                        PausedMenuBuffer.Add('\n').Add(Language.Current.GetValue("CharacterStats_ImmuneToAcidWater"));
                    if (this.TypeData.ActorSubData.IsImmuneToLava)
                        PausedMenuBuffer.Add('\n').Add(Language.Current.GetValue("CharacterStats_ImmuneToLava"));
                }
                // Developer mode adds AI type, chase target with its lock and homing markers, and
                // fire target. It does so only for actors currently placed in a chunk.
                if (Game.Instance.IsDeveloperMode)
                {
                    if (this.ActorInstanceSubData != null && this.CurrentChunk != null)
                    {
                        if (this.ActorInstanceSubData.LastMonsterAIType != MonsterAIType.None)
                            PausedMenuBuffer.Add("\nDev-AI:").Add(this.ActorInstanceSubData.LastMonsterAIType.ToString());
                        if (this.ActorInstanceSubData.PursuingTarget != null)
                        {
                            PausedMenuBuffer.Add("\nDev-Chase:").Add(this.ActorInstanceSubData.PursuingTarget.GetEffectiveEntityName());
                            if (this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie)
                                PausedMenuBuffer.Add(" (Locked)");
                            if (this.ActorInstanceSubData.IsCurrentlyHoming)
                                PausedMenuBuffer.Add(" (Homing)");
                        }
                        if (this.ActorInstanceSubData.FiringAtTarget != null)
                            PausedMenuBuffer.Add("\nDev-Fire:").Add(this.ActorInstanceSubData.FiringAtTarget.GetEffectiveEntityName());
                    }
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Draws the entity for one frame. The switch on category chooses between the static-object and
    /// actor paths. A return inside the try skips the debug and warning text at the end, while a
    /// break out of the switch still reaches it.
    /// </summary>
    public void Render(UnityRenderer R)
    {
        if (this.CurrentScaleSim <= 0)
            return;
        if (!this.GetShouldRender())
            return;
        if (this.GetIsConsideredAbsentFromChunk( AbsenteeType.Display ))
            return;
        // Filled only on the static-object path, where it holds that type's animator array.
        OtherAnimator[] animatorsToUse = null;
        try
        {
            
            // The locally controlled entity gets an extra 0.6 of diffuse-offset resistance on top
            // of its light amount, and every other entity uses the light amount alone. The result
            // is capped at 1, so light 0.5 on the controlled entity becomes 1.1 and is clamped to
            // 1.
            if (Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
                R.DiffuseOffsetResistance = 0.6f + this.CurrentLightAmount;
            else
                R.DiffuseOffsetResistance = this.CurrentLightAmount;
            if (R.DiffuseOffsetResistance > 1f)
                R.DiffuseOffsetResistance = 1f;

            #region Scrolling Floor or whatever
            // The scrolling underlay is drawn before the category-specific images, tiled from the
            // entity's bottom centre. It is skipped while the entity is suppressed.
            if (this.TypeData.ScrollingUnderlay != null)
            {
                if (!this.CalculateIsBeingSuppressed())
                    R.DrawImage(this.TypeData.ScrollingUnderlay, this.CurrentLocation.X, this.CurrentLocation.Y, ColorMath.White,
                        ShaderType.Normal, 0, 0, false, false, this.TypeData.ScrollingUnderlayUVX, this.TypeData.ScrollingUnderlayUVY, this.TypeData.ScrollingUnderlayWidth, this.TypeData.ScrollingUnderlayHeight, false,UVUseType.ExtendedTiled, 
                        DrawFrom.BottomCenterGameUnits, AnchorLocation.Down, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, this.TypeData.ScrollingUnderlayFadeType, this.GetDrawLayer(true, false));
            }
            #endregion Scrolling Floor or whatever
            switch (this.TypeData.Category)
            {
                #region Static Object
                // A static object with no animators draws nothing and leaves through the finally
                // block.
                case GameEntityCategory.StaticObject:
                    if (this.TypeData.StaticObjectSubData.Animators == null || this.TypeData.StaticObjectSubData.Animators.Length == 0)
                        return;
                    animatorsToUse = this.TypeData.StaticObjectSubData.Animators;
                    bool needsToLoad = false;
                    // Every animator is checked rather than stopping at the first, so each image
                    // that is not ready can start loading. If any is still loading, the whole
                    // object is skipped this frame rather than drawn in part.
                    for (int a = 0; a < animatorsToUse.Length; a++)
                    {
                        if (animatorsToUse[a].Image.CheckIfNeedsToLoad())
                            needsToLoad = true;
                    }
                    if (needsToLoad)
                        return;
                    // Reset each frame so a type without bobbing keeps no offset from an earlier
                    // frame.
                    LastExtraOffsetY = 0;
                    if (this.TypeData.AmountToBobUpAndDown > 0)
                    {
                        // The bob starts from minus half the amount and subtracts a rounded sine
                        // swing. For an amount of 10 the offset moves between -15 and 5 around -5.
                        this.LastExtraOffsetY = ((-this.TypeData.AmountToBobUpAndDown) >> 1) - Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime * this.TypeData.SpeedToBobUpAndDown) * this.TypeData.AmountToBobUpAndDown);
                    }
                    GameEntityInstanceStaticObjectSubData inst = this.StaticObjectInstanceSubData;
                    ShaderType shader = this.TypeData.StaticObjectSubData.Shader;
                    Color diffuse = this.GetEntityDiffuseColor();
                    int numLoopsOverrideForSeized = 1;
                    // A seized object is drawn twice. The first pass is a dark half-alpha
                    // silhouette, and the second a white hue-shifted additive layer.
                    if (inst.HasBeenSeized)
                    {
                        diffuse = ColorMath.BlackHalfA;
                        numLoopsOverrideForSeized++;
                    }
                    for (int overrideForSeized = 0; overrideForSeized < numLoopsOverrideForSeized; overrideForSeized++)
                    {
                        // diffuse and shader are changed in place for the second pass only.
                        // Because the first pass has already drawn, the later values do not affect
                        // it.
                        if (inst.HasBeenSeized && overrideForSeized > 0)
                        {
                            diffuse = ColorMath.White;
                            shader = ShaderType.HSVAdditive;
                            R.NextHueShift = TileLayerTypeData.IceAgeHue;
                        }
                        if (animatorsToUse.Length == 1)
                        {
                            // Sums type, extra and windstorm rotation, and a negative total is
                            // lifted by 360 once. A seized object always draws unrotated.
                            float rotationDegrees = this.TypeData.BaseRotationDegrees + this.AdditionalRotationDegrees + inst.WindstormRotationDegrees;
                            if (rotationDegrees < 0)
                                rotationDegrees += 360;
                            if (inst.HasBeenSeized)
                                rotationDegrees = 0;
                            IGameImage imageToDraw = animatorsToUse[0].Image;
                            int additionalOffset = 0;
                            // Centre-anchored types are shifted up by half the sprite height. This
                            // offset is reused for the flash and icon draws below.
                            switch (this.TypeData.DrawFrom)
                            {
                                case DrawFrom.CenterGameUnits:
                                    additionalOffset -= imageToDraw.SpriteHalfHeight; break;
                            }
                            // Doors with a destroyed-state image swap to it when the linked
                            // dungeon node behind them has been destroyed.
                            if (this.TypeData.StaticObjectSubData.DestroyedDoorImage != null)
                            {
                                DungeonNode node = this.GetLinkedDungeonNodeBehindDoorNonSim(0, false);
                                if (node != null && node.HasBeenDestroyed)
                                    imageToDraw = this.TypeData.StaticObjectSubData.DestroyedDoorImage;
                            }
                            // Sets the type's HSV state on the renderer, if it has one, just
                            // before the draw that should use it.
                            this.TypeData.StaticObjectSubData.SetHSVIfNeeded(R);
                            R.DrawImageScaled(imageToDraw, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset + this.GetMainImageOffsetY(), diffuse,
                                shader, rotationDegrees, 0, this.CurrentScaleSim, inst.MirrorOnXAxis, inst.MirrorOnYAxis, false, this.TypeData.DrawFrom,
                                this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, false));
                            // While flashing, the same image is drawn again with the flash colour
                            // through the inverse-additive shader on the overlay layer. It uses
                            // identical placement so the flash lines up with the sprite.
                            if (this.FlashAmount > 0)
                            {
                                R.DrawImageScaled(imageToDraw, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset + this.GetMainImageOffsetY(), this.GetEntityFlashColor(),
                                    ShaderType.InverseAdditiveWithAlpha, rotationDegrees, 0, this.CurrentScaleSim, inst.MirrorOnXAxis, inst.MirrorOnYAxis, false, this.TypeData.DrawFrom,
                                    this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, true));
                            }
                            // A fixed entrance icon, when set, is drawn green two-thirds of the
                            // collision height above the base. It takes priority over the icon
                            // chosen from the node type, and integer division applies, so a height
                            // of 90 gives 60.
                            if (this.TypeData.StaticObjectSubData.EntranceIconToAlwaysDraw != null)
                            {
                                R.DrawImage(this.TypeData.StaticObjectSubData.EntranceIconToAlwaysDraw, this.CurrentLocation.X, this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset - this.TypeData.BaseCollisionWithActorHeight * 2 / 3, ColorMath.Green, ShaderType.Normal, 0, 0, false, false, false, DrawFrom.CenterGameUnits, this.GetDrawLayer(false, true));
                            }
                            else if (this.TypeData.StaticObjectSubData.ShouldDrawEntranceIconBasedOnNodeType)
                            {
                                DungeonNode node = this.GetLinkedDungeonNodeBehindDoorNonSim(0, false);
                                if (node != null)
                                {
                                    DungeonNodeTypeData nodeType = DungeonNodeTypeData.Lookup[(int)node.NodeType];
                                    // A door leading back to the current chunk's parent node uses
                                    // the parent-specific icon. Any other door uses the node
                                    // type's normal icon.
                                    IGameImage image = node == this.CurrentChunk.Metadata.DungeonNode.ParentNode ? nodeType.DoorIconIfParentNode : nodeType.DoorIcon;
                                    if (image != null)
                                    {
                                        // A destroyed node whose door has a destroyed image gets
                                        // its icon tinted red at half alpha. Otherwise the icon is
                                        // green when the node has a chunk (ChunkID >= 0) and white
                                        // when it does not.
                                        if (node.HasBeenDestroyed && this.TypeData.StaticObjectSubData.DestroyedDoorImage != null)
                                            R.DrawImageScaled(image, this.CurrentLocation.X, this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset - this.TypeData.BaseCollisionWithActorHeight * 2 / 3, ColorMath.RedHalfA, ShaderType.Normal, 0, 0, this.CurrentScaleSim, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, this.GetDrawLayer(false, true));
                                        else
                                        {
                                            Color colorToUse = ColorMath.White;
                                            if (node.ChunkID >= 0)
                                                colorToUse = ColorMath.Green;
                                            R.DrawImageScaled(image, this.CurrentLocation.X, this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset - this.TypeData.BaseCollisionWithActorHeight * 2 / 3, colorToUse, ShaderType.Normal, 0, 0, this.CurrentScaleSim, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, this.GetDrawLayer(false, true));
                                        }
                                    }
                                    // Doors without a destroyed-door image show destruction
                                    // through the shared destroyed icon instead. It sits at one
                                    // third of the collision height and is drawn in the entity's
                                    // diffuse colour.
                                    if (node.HasBeenDestroyed && this.TypeData.StaticObjectSubData.DestroyedDoorImage == null)
                                    {
                                        Color colorToUse = ColorMath.White;
                                        if (node.ChunkID >= 0)
                                            colorToUse = ColorMath.Green;
                                        R.DrawImageScaled(DungeonNodeTypeData.DestroyedIcon, this.CurrentLocation.X, this.CurrentLocation.Y + this.LastExtraOffsetY + additionalOffset - this.TypeData.BaseCollisionWithActorHeight / 3, diffuse, ShaderType.Normal, 0, 0, this.CurrentScaleSim, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, this.GetDrawLayer(false, true));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // xInc sets the horizontal start offset, and yInc is the number of
                            // tiles per row before wrapping. An unlisted AnimatorDict leaves both
                            // at 0, so every tile starts a new row.
                            int xInc = 0;
                            int yInc = 0;
                            switch (this.TypeData.StaticObjectSubData.AnimatorDict)
                            {
                                case AnimatorDict.d1024_2PerRow:
                                    xInc = 2048;
                                    yInc = 2;
                                    break;
                                case AnimatorDict.d512_1PerRow:
                                    xInc = 512;
                                    yInc = 1;
                                    break;
                                case AnimatorDict.d1024_1PerRow:
                                    xInc = 1024;
                                    yInc = 1;
                                    break;
                            }
                            int startingY = this.CurrentLocation.Y + this.GetMainImageOffsetY();
                            // The X start takes the main image's X offset, and
                            // half of xInc is added so tiles start right of the anchor and step
                            // leftward.
                            int startingX = this.CurrentLocation.X + this.GetMainImageOffsetX() + (xInc >> 1);
                            int currentX = startingX;
                            int count = 0;

                            // Walks the animators from last to first. Each tile is drawn with its
                            // upper-left corner one sprite width and height back from the cursor,
                            // so its bottom-right corner lands on (currentX, startingY). Tiles are
                            // drawn unrotated and unscaled.
                            for (int i = animatorsToUse.Length - 1; i >= 0; i--)
                            {
                                IGameImage activeImage = animatorsToUse[i].Image;
                                this.TypeData.StaticObjectSubData.SetHSVIfNeeded(R);
                                #region StandardMultiTilesDraw
                                R.DrawImage(activeImage, currentX - activeImage.SpriteWidth, startingY + this.LastExtraOffsetY - activeImage.SpriteHeight, diffuse, shader, 0, 0, inst.MirrorOnXAxis, inst.MirrorOnYAxis, false, DrawFrom.UpperLeftGameUnits, this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, false));
                                #endregion
                                count++;
                                // After yInc tiles, X returns to the start and the row moves up
                                // one sprite height. Otherwise the next tile steps one width to
                                // the left. For d1024_2PerRow the first row's right edges sit at
                                // startingX and startingX minus one width.
                                if (count >= yInc)
                                {
                                    currentX = startingX;
                                    startingY -= activeImage.SpriteHeight;
                                    count = 0;
                                }
                                else
                                {
                                    currentX -= activeImage.SpriteWidth;
                                }
                            }
                        }
                    }
                    break;
                #endregion Static Object
                #region Actor
                case GameEntityCategory.Actor:
                    // In C# the locals declared in the static-object section (diffuse, shader)
                    // share the whole switch block's scope, so this section assigns them again.
                    GameEntityInstanceActorSubData am = this.ActorInstanceSubData;
                    if (this.TypeData.ActorSubData.HasEmptyMainImage)
                    {
                        //do nothing, this character is drawn via custom shaders or other visuals, and the root image is blank
                    }
                    else
                    {
                        // Types that cannot flip are forced to face East on the instance itself,
                        // so the West flip and the west anchor never apply to them.
                        if (!this.TypeData.ActorSubData.CanFlipImageBasedOnFacing)
                            am.SetFacing(ActorFacingDirection.East, true);
                        bool flip = am.Facing == ActorFacingDirection.West;
                        IGameImage image = this.TypeData.ActorSubData.ImageSet.GetActorMainImage(am.Stance, am.CurrentAnimationIndex);
                        int itemIndexOfIconInUpperLeft = -1;
                        // Types that display a held item replace the stance image with the icon of
                        // the single item in their inventory, when one exists and has an image.
                        if (this.TypeData.ActorSubData.DrawsItemIconIfContainsOnlyOne && this.Inventory != null)
                        {
                            InventoryItem item = this.Inventory.GetSingleItemInEntireInventoryOrNull(out itemIndexOfIconInUpperLeft);
                            if (item != null)
                            {
                                IGameImage itemImage = item.GetIconAnimatorImage();
                                if (itemImage != null)
                                    image = itemImage;
                            }
                        }
                        // A missing image ends the actor draw. Item-icon types do so without a
                        // log, since an empty inventory is expected, and all other types log the
                        // stance, facing and frame.
                        if (image == null)
                        {
                            if (this.TypeData.ActorSubData.DrawsItemIconIfContainsOnlyOne)
                            {
                                //might be missing an item
                                break;
                            }
                            else
                            {
                                UnityEngine.Debug.Log("Missing image: " + this.TypeData.Type + "," + am.Stance + ", " + am.Facing + "," + am.CurrentAnimationIndex + " null!");
                            }
                        }
                        else
                        {
                            // An image that is still loading skips the actor for this frame.
                            // Breaking rather than returning keeps the debug and warning text
                            // below.
                            if (image.CheckIfNeedsToLoad())
                                break;
                            else
                            {
                                if (Game.Instance.DebugHideGhost && Game.Instance.LocalPlayerAccount != null && this == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity)
                                    return;
                                // Sources are applied in order and the last one that applies wins.
                                // The base is the ground-slope rotation, then soft-outline
                                // rotation while its scaler runs, then the shared jump spin, then
                                // movement-direction rotation.
                                float currentRotation = this.ActorInstanceSubData.CurrentRotationFromStandingOnAngle;
                                if (am.SoftOutlineScaler != null && !am.SoftOutlineScaler.HasFinished)
                                    currentRotation = this.ActorInstanceSubData.SoftOutlineRotation;
                                if (am.Stance == ActorImageStance.Jump && TypeData.ActorSubData.SpinsWhileJumping)
                                    currentRotation = Game.Instance.CurrentNonSimJumpRotation;
                                if (this.TypeData.ActorSubData.RotatesImageToMatchMovement)
                                {
                                    // Movement rotation is recomputed only on frames with
                                    // movement, so a stopped actor keeps its last heading. The
                                    // target point is 100 steps along the last move, 90 is added,
                                    // and the result is kept within 0–360.
                                    if (this.ActorInstanceSubData != null && (this.ActorInstanceSubData.LastMovedX != 0 || this.ActorInstanceSubData.LastMovedY != 0))
                                    {
                                        this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees = 90 + (float)Mat.AngleBetweenPointsDegreesDouble(this.CurrentLocation.X, this.CurrentLocation.Y, this.CurrentLocation.X + this.ActorInstanceSubData.LastMovedX * 100, this.CurrentLocation.Y + this.ActorInstanceSubData.LastMovedY * 100);
                                        if (this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees > 360)
                                            this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees -= 360;
                                        if (this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees < 0)
                                            this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees += 360;
                                    }
                                    currentRotation = this.ActorInstanceSubData.CurrentRotationFromTargetMovementDegrees;
                                }
                                if (this.AdditionalRotationDegrees != 0)
                                    currentRotation += this.AdditionalRotationDegrees;
                                // On flat ground a west-facing actor's rotation is mirrored, so 30
                                // becomes 330, to match the flipped sprite. On a slope it is left
                                // as is.
                                if (Mathf.RoundToInt(this.ActorInstanceSubData.CurrentRotationFromStandingOnAngle) == 0)
                                {
                                    if (this.ActorInstanceSubData.Facing == ActorFacingDirection.West)
                                        currentRotation = 360 - currentRotation;
                                }
                                // Unlike the single static-object case, every multiple of 360 is
                                // added until the angle is no longer negative.
                                while (currentRotation < 0)
                                    currentRotation += 360;
                                LastExtraOffsetY = 0;
                                if (this.TypeData.AmountToBobUpAndDown > 0)
                                {
                                    this.LastExtraOffsetY = ((-this.TypeData.AmountToBobUpAndDown) >> 1) - Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime * this.TypeData.SpeedToBobUpAndDown) * this.TypeData.AmountToBobUpAndDown);
                                }
                                // The shrink offset adds to the bob before scaling, so both shrink
                                // with the entity.
                                if (this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY != 0)
                                    this.LastExtraOffsetY += Mathf.RoundToInt(this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY);
                                int additionalOffset = 0;

                                switch (this.TypeData.DrawFrom)
                                {
                                    case DrawFrom.CenterGameUnits:
                                        additionalOffset -= image.SpriteHalfHeight; break;
                                }
                                float extraScaleToUse = this.CurrentScaleSim;
                                // During the casting stance the scale dips by 0.1 plus a sine of
                                // 0.1 swinging eight radians per second, so between 0 and 0.2. It
                                // never goes below 0.
                                if (this.TypeData.ActorSubData.UsesMagicCastingScaling && this.ActorInstanceSubData != null && this.ActorInstanceSubData.Stance == ActorImageStance.Magic)
                                {
                                    extraScaleToUse -= 0.1f + Mathf.Sin(Game.Instance.NonSimTime * 8f) * 0.1f;
                                    if (extraScaleToUse < 0)
                                        extraScaleToUse = 0;
                                }

                                if (this.ActorInstanceSubData.IsDucking)
                                    this.LastExtraOffsetY += 5;

                                // The combined bob, shrink and duck offset is scaled with the
                                // entity. For example -15 at scale 0.6 becomes -9.
                                if (this.LastExtraOffsetY != 0)
                                    this.LastExtraOffsetY = Mathf.RoundToInt(this.LastExtraOffsetY * this.CurrentScaleSim);

                                // An actor attached to an actor parent discards its own offset and
                                // copies the parent's, so it moves with the parent. The rescue
                                // lift below still applies after this.
                                if (this.ParentEntity != null && this.ParentEntity.ActorInstanceSubData != null)
                                    this.LastExtraOffsetY = this.ParentEntity.LastExtraOffsetY;

                                if (this.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
                                    this.LastExtraOffsetY += 50;

                                diffuse = this.GetEntityDiffuseColor();
                                bool drewMainImage = true;
                                // Types with both background images draw one of them behind the
                                // sprite on the background layer. When the local player already
                                // holds the item, the main image is also suppressed.
                                if (this.TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemHeld != null && this.TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemNotHeld != null)
                                {
                                    bool hasItem = this.GetDoesLocalPlayerAlreadyHaveItemNonSim();
                                    GameImage backgroundImage = hasItem ? this.TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemHeld : this.TypeData.ActorSubData.DrawsImageAsBackgroundWhenItemNotHeld;
                                    if (hasItem)
                                        drewMainImage = false;
                                    R.DrawImageScaled(backgroundImage, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY + additionalOffset, diffuse, this.TypeData.ActorSubData.ImageSet.Shader, currentRotation, 0, extraScaleToUse, flip, false, false, this.TypeData.DrawFrom, this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(true, false));
                                }
                                #region Glyph Bearer
                                // The glyph bearer is drawn only above the living, locally
                                // controlled player during play, and not when the entity is drawn
                                // black. It is tinted red while the glyph's damage timer is
                                // running.
                                if (this.PlayerCharacterInstanceSubData != null
                                    && Game.Instance.RunStatus != RunStatus.GameStart
                                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this
                                    && Game.animGlyphBearer != null
                                    && Game.animGlyphBearer.Image != null
                                    && !this.TypeData.IsDeadPlayer
                                    && this.TypeData.Type != GameEntityType.PlayerGhost
                                    && diffuse != ColorMath.Black)
                                {
                                    ZenmevelPoint pointToUse = this.CurrentLocation;
                                    pointToUse.Y += this.LastExtraOffsetY;
                                    // Rises above the base by the collision height less 40, scaled
                                    // by both overall and height-only scale. A height of 100 at
                                    // scale 1 places it 60 units up.
                                    pointToUse.Y -= Mathf.RoundToInt((this.TypeData.BaseCollisionWithActorHeight - 40) * this.CurrentScaleSim * this.CurrentHeightOnlyScaleSim);
                                    pointToUse.X += Mathf.RoundToInt(this.PlayerCharacterInstanceSubData.LastOffsetXOfGlyphBearer);
                                    R.DrawImageScaled(Game.animGlyphBearer.Image, pointToUse.X, pointToUse.Y, this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged > 0 ? ColorMath.Red : ColorMath.White, ShaderType.Normal, 0, 0, this.CurrentScaleSim, DrawFrom.BottomCenterGameUnits, this.GetDrawLayer(true, false));
                                }
                                #endregion
                                if (drewMainImage)
                                {
                                    shader = this.TypeData.ActorSubData.ImageSet.Shader;
                                    R.DrawImageScaled(image, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY + additionalOffset, diffuse, shader, currentRotation, 0, extraScaleToUse, flip, false, false, this.TypeData.DrawFrom, this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, false));
                                }
                                // Overlays are skipped for black-drawn actors. An attached actor
                                // uses its parent's outline and flash state, so both parts light
                                // up together.
                                if (diffuse != ColorMath.Black)
                                {
                                    GameEntity whoToUse = this;
                                    if (this.ParentEntity != null && this.ParentEntity.ActorInstanceSubData != null)
                                        whoToUse = this.ParentEntity;
                                    // A running soft outline takes precedence over the flash. Its
                                    // colour is drawn at 80% of the scaler's current value as
                                    // alpha.
                                    if (whoToUse.ActorInstanceSubData != null && whoToUse.ActorInstanceSubData.SoftOutlineScaler != null && whoToUse.ActorInstanceSubData.SoftOutlineScaler.Scale > 0 && whoToUse.ActorInstanceSubData.SoftOutlineColor != ColorMath.Transparent)
                                    {
                                        R.DrawImageScaled(image, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY + additionalOffset,
                                            ColorMath.FromAlphaAndColor(whoToUse.ActorInstanceSubData.SoftOutlineColor, whoToUse.ActorInstanceSubData.SoftOutlineScaler.Scale * .8f), ShaderType.InverseAdditiveWithAlpha, currentRotation, 0,
                                            extraScaleToUse, flip, false, false, this.TypeData.DrawFrom, this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, true));
                                    }
                                    else if (whoToUse.FlashAmount > 0)
                                    {
                                        R.DrawImageScaled(image, this.CurrentLocation.X + this.GetMainImageOffsetX(), this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY + additionalOffset, whoToUse.GetEntityFlashColor(),
                                            ShaderType.InverseAdditiveWithAlpha, currentRotation, 0,
                                            extraScaleToUse, flip, false, false, this.TypeData.DrawFrom, this.GetEffectiveRotationAnchorType(), this.GetDrawLayer(false, true));
                                    }
                                }
                            }
                        }
                    }
                    break;
                #endregion Actor
            }
        }
        finally
        {
            //always clean up the color we were given
            R.DiffuseOffsetResistance = 0;
        }
        #region Warning and Debug Stuff
        // Debug text is drawn 100 units above the entity's location, on the unsorted pre-GUI
        // layer.
        if (this.DebugText != null)
        {
            R.DrawSpriteText(this.DebugText, this.CurrentLocation.X, this.CurrentLocation.Y - 100, 11, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.PreGUI_FreestandingStuffUnsorted);
        }
        if (this.WarningText != null)
        {
            // The warning text is measured first so it can be centred horizontally on the entity's
            // X.
            ZenmevelSize size = R.MeasureSpriteText(this.WarningText, BitmapFontType.SommetBlackOutline, 12);
            R.DrawSpriteText(this.WarningText, this.CurrentLocation.X - size.Width / 2, this.CurrentLocation.Y - 0, 12, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.PreGUI_FreestandingStuffUnsorted);
        }
        #endregion Warning and Debug Stuff
    }
}
