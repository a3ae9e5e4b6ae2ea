/*
 * Serves as a base for windows that place their controls by hand rather than by auto layout. Text
 * and icon labels are kept in pools. Before every render, SubclassPreRender hides and resets them
 * and rewinds the indices, so a subclass asks for labels again with the GetNext methods, sizes
 * them and positions them. Positioning uses cursors for a running y, an optional row with its own
 * x and bottom, and an optional vertical group inside that row. A batch records the first label
 * indices handed out, so the batch can be measured and moved as a whole. A new game removes the
 * pooled labels from the window entirely.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Universal;
using UnityEngine;

public abstract class CustomPositioningWindow : AbstractZenmevelWindow {
    #region "Constructors"

    public CustomPositioningWindow() {
        //Nothing here.
    }

    #endregion

    #region "Fields"

    /// <summary>
    /// Pools that grow by one label at a time and are reused across frames. Labels are never
    /// removed except on a new game.
    /// </summary>
    readonly List<ZenmevelDoubleBufferedLabel> customPositioning_textLabels = new List<ZenmevelDoubleBufferedLabel>();
    readonly List<ZenmevelLabel> customPositioning_iconLabels = new List<ZenmevelLabel>();

    /// <summary>
    /// Labels below this index are in use in the current frame, and the next request returns the
    /// label at this index.
    /// </summary>
    int customPositioning_nextTextLabelIndex = 0;
    /// <summary>
    /// First labels of the current batch, used by the batch bounds and move methods.
    /// </summary>
    int customPositioning_currentBatchFirstTextLabelIndex = 0;
    int customPositioning_nextIconLabelIndex = 0;
    int customPositioning_currentBatchFirstIconLabelIndex = 0;

    /// <summary>
    /// Running y outside a row: the lowest bottom edge placed so far.
    /// </summary>
    int customPositioning_currentY = 0;
    
    bool customPositioning_inRow = false;
    /// <summary>
    /// Lowest bottom edge inside the current row, which becomes the running y at EndRow.
    /// </summary>
    int customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
    int customPositioning_xToPutNextControlAtDuringCurrentRow = 0;

    bool customPositioning_inVerticalGroupWithinRow = false;
    /// <summary>
    /// Right edge reached inside the vertical group, which becomes the row's x cursor when the
    /// group ends.
    /// </summary>
    int customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
    int customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;

    /// <summary>
    /// Read by the justifications that place a control relative to the previous one.
    /// </summary>
    Rect customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;
    /// <summary>
    /// Brown means no default was set, and labels are recoloured on reset only when this differs
    /// from Brown.
    /// </summary>
    Color customPositioning_defaultColor = ColorMath.Brown;

    #endregion

    #region "Public Enumerations"

    /// <summary>
    /// Center, Left and Right place from the cursors. The other values place relative to the last
    /// positioned control, and the left-justified ones leave a 4-pixel gap.
    /// </summary>
    public enum CustomPositioning_Justification {
        Center,
        Left,
        Right,
        LeftJustifiedAgainstLastControlCenterVertically,
        LeftJustifiedAgainstLastControlAlignVertically,
        BottomJustifiedAgainstLastControl,
        TopJustifiedAgainstLastControl,
    }

    #endregion

    #region "Overrides"

    protected override void SubclassReinitializeForNewGame(){
        this.CustomPositioning_Reinitialize(true);
    }

    /// <summary>
    /// Layout is done by hand through the methods below.
    /// </summary>
    protected override void SubclassInit() {
        autoLayoutEnabled = false;
    }

    /// <summary>
    /// Runs every frame: labels are reset but kept, and the cursors restart for the subclass's
    /// layout pass.
    /// </summary>
    protected override bool SubclassPreRender() {
        this.CustomPositioning_Reinitialize(false);
        return true;
    }

    #endregion

    /// <summary>
    /// With true, each label is taken out of the control list and the pool, and i-- makes up for
    /// RemoveAt shifting the list, so both pools end empty. With false, labels are hidden,
    /// disabled, zero-sized and stripped of style, text and mouseover. A reused text label comes
    /// back with SommetLight at 14, while a freshly created one starts with SommetBlackOutline at
    /// 13.
    /// </summary>
    private void CustomPositioning_Reinitialize(bool RemoveControlsFromMemory) {
        for (int i = 0; i < customPositioning_textLabels.Count; i++) {
            ZenmevelDoubleBufferedLabel textLabel = customPositioning_textLabels[i];
            if (RemoveControlsFromMemory) {
                controls.Remove(textLabel);
                customPositioning_textLabels.RemoveAt(i);
                i--;
            } else {
                textLabel.IsVisible = false;
                textLabel.IsEnabled = false;
                textLabel.childBounds = ZenmevelRectangle.UnityRect_Empty;
                textLabel.SetFontType(BitmapFontType.SommetLight, 14f);
                textLabel.CustomBoxStyle = null;
                textLabel.Buffer.EnsureResetForNextUpdate();
                textLabel.SetMouseoverDelegate(null);
                if (customPositioning_defaultColor != ColorMath.Brown) {
                    textLabel.InnerColor = customPositioning_defaultColor;
                }
            }
        }
        customPositioning_nextTextLabelIndex = 0;

        for (int i = 0; i < customPositioning_iconLabels.Count; i++) {
            ZenmevelLabel iconLabel = customPositioning_iconLabels[i];
            if (RemoveControlsFromMemory) {
                controls.Remove(iconLabel);
                customPositioning_iconLabels.RemoveAt(i);
                i--;
            } else {
                iconLabel.IsVisible = false;
                iconLabel.IsEnabled = false;
                iconLabel.childBounds = ZenmevelRectangle.UnityRect_Empty;
                iconLabel.InnerColor = ColorMath.White;
                iconLabel.SetMouseoverDelegate(null);
            }
        }
        customPositioning_nextIconLabelIndex = 0;

        CustomPositioning_PrepareForNewBatch();
    }

    /// <summary>
    /// The batch starts at the next unused label, so bounds and moves touch only labels handed out
    /// afterwards. All cursors and the last bounds go back to zero.
    /// </summary>
    private void CustomPositioning_PrepareForNewBatch() {
        customPositioning_currentBatchFirstTextLabelIndex = customPositioning_nextTextLabelIndex;
        customPositioning_currentBatchFirstIconLabelIndex = customPositioning_nextIconLabelIndex;

        customPositioning_currentY = 0;

        customPositioning_inRow = false;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;

        customPositioning_inVerticalGroupWithinRow = false;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;

        customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;
    }

    public ZenmevelDoubleBufferedLabel CustomPositioning_GetNextTextLabel() {
        ZenmevelDoubleBufferedLabel textLabel;
        // A new label is added only when every pooled one is already in use in this frame.
        if (customPositioning_textLabels.Count == customPositioning_nextTextLabelIndex) {
            textLabel = AddDoubleBufferedLabel(20, 20, BitmapFontType.SommetBlackOutline, 13f);
            customPositioning_textLabels.Add(textLabel);
        }

        ZenmevelDoubleBufferedLabel retVal = customPositioning_textLabels[customPositioning_nextTextLabelIndex];
        retVal.IsVisible = true;
        retVal.IsEnabled = true;
        customPositioning_nextTextLabelIndex++;

        return retVal;
    }

    /// <summary>
    /// The first two overloads size against the window's bounds. The third takes explicit minimum
    /// and maximum widths.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel) {
        return TextLabel.SizeTextLabel(this.Bounds);
    }
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel, int MinWidth) {
        return TextLabel.SizeTextLabel(this.Bounds, MinWidth);
    }
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel, int MinWidth, int MaxWidth) {
        return TextLabel.SizeTextLabel(MinWidth, MaxWidth);
    }

    public ZenmevelLabel CustomPositioning_GetNextIconLabel() {
        ZenmevelLabel iconLabel;
        if (customPositioning_iconLabels.Count == customPositioning_nextIconLabelIndex) {
            iconLabel = AddLabel(20, 20, "");
            customPositioning_iconLabels.Add(iconLabel);
            // A newly created icon is moved to just before the first text label in the control
            // list, keeping all icons ahead of the text labels.
            if (customPositioning_textLabels.Count > 0) {
                controls.Remove(iconLabel);
                controls.Insert(controls.IndexOf(customPositioning_textLabels[0]), iconLabel);
            }
        }

        ZenmevelLabel retVal = customPositioning_iconLabels[customPositioning_nextIconLabelIndex];
        // Text and image are cleared every time, so the caller must set Image before sizing, since
        // sizing reads the sprite's dimensions.
        retVal.SetText("");
        retVal.Image = null;
        retVal.IsVisible = true;
        retVal.IsEnabled = true;
        customPositioning_nextIconLabelIndex++;

        return retVal;
    }

    public ZenmevelSize CustomPositioning_SizeIconLabel(ZenmevelLabel IconLabel) {
        return CustomPositioning_SizeIconLabel(IconLabel, -1);
    }
    /// <summary>
    /// A MaxHeight of zero or less means no limit, and only the height is clamped. A 64x64 sprite
    /// with MaxHeight 32 is sized 64x32.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeIconLabel(ZenmevelLabel IconLabel, int MaxHeight) {
        ZenmevelSize retVal;
        retVal.Width = IconLabel.Image.SpriteWidth;
        retVal.Height = IconLabel.Image.SpriteHeight;
        if (MaxHeight > 0 && retVal.Height > MaxHeight) retVal.Height = MaxHeight;
        IconLabel.childBounds.width = retVal.Width;
        IconLabel.childBounds.height = retVal.Height;
        IconLabel.TextureScale = 1f;
        IconLabel.UseTextureScale = false;
        return retVal;
    }
    public ZenmevelSize CustomPositioning_SizeScaledIconLabel(ZenmevelLabel IconLabel, float Scale) {
        // A scale of exactly 1 takes the unscaled path, which also turns texture scaling off.
        if (Scale == 1f) return this.CustomPositioning_SizeIconLabel(IconLabel);

        ZenmevelSize retVal;
        retVal.Width = IconLabel.Image.SpriteWidth;
        retVal.Height = IconLabel.Image.SpriteHeight;
        // Truncated toward zero: a 50-pixel sprite at 0.75 becomes 37.
        retVal.Width = (int)(retVal.Width * Scale);
        retVal.Height = (int)(retVal.Height * Scale);
        IconLabel.childBounds.width = retVal.Width;
        IconLabel.childBounds.height = retVal.Height;
        IconLabel.TextureScale = Scale;
        IconLabel.UseTextureScale = true;
        return retVal;
    }

    /// <summary>
    /// Places the control, then grows whichever extent is active. Outside a row that is the running
    /// y. Inside a row it is the row's bottom and next x. Inside a vertical group it is the group's
    /// right edge and next y, and the row's bottom.
    /// </summary>
    public void CustomPositioning_PositionControl(AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse) {
        CustomPositioning_PositionControlJustifyHelper(Control, JustificationToUse, null);

        // The extents only grow, so a smaller control never pulls a cursor back.
        int controlYMax = (int)Control.childBounds.yMax;
        int controlXMax = (int)Control.childBounds.xMax;
        if (!customPositioning_inRow) {
            if (customPositioning_currentY < controlYMax) customPositioning_currentY = controlYMax;
        } else if (!customPositioning_inVerticalGroupWithinRow) {
            if (customPositioning_yToPutNextControlAtAfterEndingCurrentRow < controlYMax) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = controlYMax;
            if (customPositioning_xToPutNextControlAtDuringCurrentRow < controlXMax) customPositioning_xToPutNextControlAtDuringCurrentRow = controlXMax;
        } else {
            if (customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow < controlXMax) customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = controlXMax;
            if (customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow < controlYMax) customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = controlYMax;
            if (customPositioning_yToPutNextControlAtAfterEndingCurrentRow < controlYMax) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = controlYMax;
        }
    }

    private void CustomPositioning_PositionControlJustifyHelper(AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse, AbstractZenmevelControl OtherControl) {
        // Starts at x 0, or at the row's x cursor inside a row. The y is the running y, or the
        // group's y cursor inside a vertical group.
        int actualXStart = 0;
        int actualYStart = customPositioning_currentY;
        if (customPositioning_inRow) actualXStart = customPositioning_xToPutNextControlAtDuringCurrentRow;
        if (customPositioning_inVerticalGroupWithinRow) actualYStart = customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow;

        switch (JustificationToUse) {
            case CustomPositioning_Justification.Center:
                // Centred in the space right of the cursor: window width 400, cursor 100 and
                // control width 80 give 100 + 150 - 40 = 210.
                Control.childBounds.x = actualXStart + ((this.Bounds.width - actualXStart) / 2) - (Control.childBounds.width / 2);
                // Center, Left and Right use the group's y cursor inside a vertical group, and the
                // running y otherwise.
                Control.childBounds.y = actualYStart;
                break;
            case CustomPositioning_Justification.Left:
                Control.childBounds.x = actualXStart;
                Control.childBounds.y = actualYStart;
                break;
            case CustomPositioning_Justification.Right:
                // Flush with the window's right edge, ignoring the x cursor.
                Control.childBounds.x = Bounds.width - Control.childBounds.width;
                Control.childBounds.y = actualYStart;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4;
                // Centred on the last control's middle: last top 10, last height 40 and control
                // height 20 give 10 + 20 - 10 = 20.
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin + (customPositioning_lastPositionedControlBounds.height / 2) - (Control.childBounds.height / 2);
                break;
            case CustomPositioning_Justification.BottomJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMax;
                break;
            case CustomPositioning_Justification.TopJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x;
                // Placed directly above the last control, sharing its left edge.
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.y - Control.childBounds.height;
                break;
        }

        // Every justification records the bounds, so the next relative placement is made against
        // this control.
        customPositioning_lastPositionedControlBounds = Control.childBounds;
    }

    public void CustomPositioning_BeginRow() {
        customPositioning_inRow = true;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
        // The row's bottom starts at the running y, so an empty row leaves the running y
        // unchanged.
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = customPositioning_currentY;
    }
    public void CustomPositioning_EndRow() {
        customPositioning_inRow = false;
        customPositioning_currentY = customPositioning_yToPutNextControlAtAfterEndingCurrentRow;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
    }
    public void CustomPositioning_BeginVerticalGroupWithinRow() {
        customPositioning_inVerticalGroupWithinRow = true;
        // The group's y starts at the running y, which stays at the row's top while the row is
        // open. The group's right edge starts at the row's x cursor.
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = customPositioning_currentY;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = customPositioning_xToPutNextControlAtDuringCurrentRow;
    }
    public void CustomPositioning_EndVerticalGroupWithinRow() {
        customPositioning_inVerticalGroupWithinRow = false;
        // After the group, the row continues from the group's right edge.
        customPositioning_xToPutNextControlAtDuringCurrentRow = customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
    }
    /// <summary>
    /// Outside a row, moves the running y down by the amount. It throws while a row is open.
    /// </summary>
    public void CustomPositioning_SkipHeight(int AmountToSkip) {
        if (customPositioning_inRow) {
            throw new Exception("SkipHeight not supported while in a row");
        } else if (customPositioning_inVerticalGroupWithinRow) {
            customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow += AmountToSkip;
        } else {
            customPositioning_currentY += AmountToSkip;
        }
    }
    /// <summary>
    /// Moves the row's x cursor right, and throws when no row is open.
    /// </summary>
    public void CustomPositioning_SkipWidth(int AmountToSkip) {
        if (customPositioning_inRow) {
            customPositioning_xToPutNextControlAtDuringCurrentRow += AmountToSkip;
        } else {
            if (customPositioning_inVerticalGroupWithinRow) {
                throw new Exception("SkipWidth not supported while in a vertical group within a row");
            } else {
                throw new Exception("SkipWidth not supported while not in a row");
            }
        }
    }

    /// <summary>
    /// Union of the bounds of every text and icon label handed out in this batch. It returns an
    /// all-zero rectangle when there are none.
    /// </summary>
    public ZenmevelRectangle CustomPositioning_GetBoundsOfAllCustomPositioningTextAndIconLabelsInCurrentBatch() {
        ZenmevelRectangle retVal = ZenmevelRectangle.AllZerosInstance;
        bool foundFirst = false;

        AbstractZenmevelControl control;
        for (int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++) {
            control = customPositioning_textLabels[i];
            if (foundFirst) {
                retVal = retVal.GetUnionWith(ZenmevelRectangle.FromUnityRect(control.childBounds));
            } else {
                retVal = ZenmevelRectangle.FromUnityRect(control.childBounds);
                foundFirst = true;
            }
        }
        for (int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++) {
            control = customPositioning_iconLabels[i];
            if (foundFirst) {
                retVal = retVal.GetUnionWith(ZenmevelRectangle.FromUnityRect(control.childBounds));
            } else {
                retVal = ZenmevelRectangle.FromUnityRect(control.childBounds);
                foundFirst = true;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Shifts only this batch's labels, for instance to centre them after measuring. Cursors, last
    /// bounds and non-label controls stay put.
    /// </summary>
    public void CustomPositioning_MoveAllTextAndIconLabelsInCurrentBatchByOffset(ZenmevelPoint Offset) {
        AbstractZenmevelControl control;
        for (int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++) {
            control = customPositioning_textLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }
        for (int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++) {
            control = customPositioning_iconLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }
    }

    /// <summary>
    /// Passing Brown turns off recolouring on reset.
    /// </summary>
    public void CustomPositioning_SetDefaultLabelColor(Color NewColor) {
        customPositioning_defaultColor = NewColor;
    }

    /// <summary>
    /// Labels already handed out keep their places, while the cursors restart at zero for the new
    /// batch.
    /// </summary>
    public void CustomPositioning_BeginNewControlBatch() {
        CustomPositioning_PrepareForNewBatch();
    }
}
