/*
 * Holds one grid cell's content, either a text string or a list of images, along with its computed
 * size and screen rect. During layout the row calls RecalculateSize, which word-wraps the text or
 * flows the images into lines within the column's MaximumWidth, then clamps the result to the
 * column and row limits. Render draws into LastAdjustedRect, which the row fills in just before.
 * Any change to the text or images sets the grid's NeedsSizeRecheck. OnInput turns a mouse-down
 * into the cell's own click delegate or, when it has none, into the grid's overall click delegate.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelGridCell
{
    public readonly ZenmevelGrid Table;
    public Rect LastAdjustedRect;
    /// <summary>
    /// Holds the text after word wrapping in RecalculateSize; the setter resets it to the unwrapped
    /// text until the next layout.
    /// </summary>
    private string wrappedText = "";
    private string originalText = "";
    public string Text
    {
        get
        {
            return originalText;
        }
        set
        {
            // Assigning the same text returns early, so no relayout is forced.
            if (originalText == value)
                return;
            Table.NeedsSizeRecheck = true;
            originalText = value;
            wrappedText = value;
        }
    }

    /// <summary>
    /// Stays null until the first image is added; GetImageCount reports null as zero.
    /// </summary>
    private List<IGameImage> images = null;

    /// <summary>
    /// The list is null until an image is added, so check GetImageCount before calling this.
    /// </summary>
    public IGameImage GetImage(int ImageIndex)
    {
        return images[ImageIndex];
    }

    public int GetImageCount()
    {
        if (images == null)
            return 0;
        return images.Count;
    }

    public void AddImage(IGameImage Image)
    {
        // The image is asked to load when added, and Render skips images that still need loading.
        Image.CheckIfNeedsToLoad();
        if (images == null)
            images = new List<IGameImage>();
        images.Add(Image);

        Table.NeedsSizeRecheck = true;
    }

    public void ClearImages()
    {
        if (images == null)
            return;
        images.Clear();
        Table.NeedsSizeRecheck = true;
    }

    /// <summary>
    /// These defaults apply only until the first RecalculateSize.
    /// </summary>
    private int effectiveWidth = 300;
    public int EffectiveWidth
    {
        get
        {
            return effectiveWidth;
        }
    }
    private int effectiveHeight = 50;
    public int EffectiveHeight
    {
        get
        {
            return effectiveHeight;
        }
    }
    public Color BackgroundColor = Color.blue;
    public Color ForegoundColor = Color.white;
    /// <summary>
    /// Set by the row's Render: true only when the whole cell rect fitted inside the grid bounds.
    /// Row input ignores cells where it is false.
    /// </summary>
    public bool LastDidRender = false;

    public ZenmevelButtonClickDelegate ClickDelegate = null;
    public bool ShouldDrawAsButton = false;
    private BitmapFontType fontType = BitmapFontType.SommetBlackOutline;
    private float fontSize = 13f;

    public ZenmevelGridCell(ZenmevelGrid Table, string Text, BitmapFontType FontType, float FontSize)
    {
        this.Table = Table;
        this.Text = Text;
        this.fontType = FontType;
        this.fontSize = FontSize;
        this.Table.NeedsSizeRecheck = true;
    }
    /// <summary>
    /// Font and character size come from the grid's bold or normal settings.
    /// </summary>
    public ZenmevelGridCell(ZenmevelGrid Table, string Text, bool IsBold)
    {
        this.Table = Table;
        this.Text = Text;
        if (IsBold)
            this.fontType = Table.FontBold;
        else
            this.fontType = Table.FontNormal;
        if (IsBold)
            this.fontSize = Table.FontBoldCharacterSize;
        else
            this.fontSize = Table.FontNormalCharacterSize;
        this.Table.NeedsSizeRecheck = true;
    }
    /// <summary>
    /// Image cells keep empty text, so Render takes the image branch.
    /// </summary>
    public ZenmevelGridCell(ZenmevelGrid Table, IGameImage Image)
    {
        this.Table = Table;
        this.AddImage(Image);
        this.Table.NeedsSizeRecheck = true;
    }

    public BitmapFontType GetFont()
    {
        return fontType;
    }

    public float GetFontCharacterSize()
    {
        return fontSize;
    }

    /// <summary>
    /// Offset of each image inside the cell, in the same order as images; RecalculateSize fills it
    /// and Render reads it.
    /// </summary>
    private List<Rect> imageRectangles = null;

    /// <summary>
    /// When sizing, images take priority over text. Both paths start from a 4-unit border, but the
    /// text path replaces it with the measured size.
    /// </summary>
    public void RecalculateSize(int RowIndex, int ColumnIndex)
    {
        effectiveWidth = ZenmevelGrid.GRID_BORDER_WIDTH + ZenmevelGrid.GRID_BORDER_WIDTH;
        effectiveHeight = ZenmevelGrid.GRID_BORDER_WIDTH + ZenmevelGrid.GRID_BORDER_WIDTH;

        ZenmevelGridColumnDefinition column = Table.ColumnDefinitions[ColumnIndex];
        ZenmevelGridRow row = Table.Rows[RowIndex];

        if (images != null && images.Count > 0)
        {
            if (imageRectangles == null)
                imageRectangles = new List<Rect>();
            else
                imageRectangles.Clear();


            int currentRowMaxWidth = 0;
            int currentRowMaxHeight = 0;
            IGameImage image;
            Rect xyr = new Rect();

            for ( int i = 0; i < images.Count; i++ )
            {
                image = images[i];
                xyr.width = image.SpriteWidth;
                xyr.height = image.SpriteHeight;
                // Images flow left to right and wrap when the next one would pass the column's
                // MaximumWidth, though the first image on a line always fits. Example:
                // MaximumWidth 100 and three 40x30 images. The first two sit at x 0 and 41 on y 4.
                // For the third, 82 + 1 + 40 = 123 > 100, so it wraps to x 0, y 35. The cell ends
                // 82 wide and 66 tall.
                if (currentRowMaxWidth != 0 && currentRowMaxWidth + 1 + image.SpriteWidth > column.MaximumWidth)
                {
                    //we are overflowing.  double back!
                    if (effectiveWidth < currentRowMaxWidth)
                        effectiveWidth = currentRowMaxWidth;

                    effectiveHeight += currentRowMaxHeight + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;
                    currentRowMaxWidth = 0;
                    currentRowMaxHeight = 0;

                    //And setup the rect position, as well
                    xyr.x = currentRowMaxWidth;
                    xyr.y = effectiveHeight;
                    currentRowMaxWidth += image.SpriteWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;
                    currentRowMaxHeight = image.SpriteHeight;
                }
                else
                {
                    //fits on this line
                    xyr.x = currentRowMaxWidth;
                    xyr.y = effectiveHeight;
                    currentRowMaxWidth += image.SpriteWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;

                    if (currentRowMaxHeight < image.SpriteHeight)
                        currentRowMaxHeight = image.SpriteHeight;
                }

                imageRectangles.Add(xyr);
            }
            if (effectiveWidth < currentRowMaxWidth)
                effectiveWidth = currentRowMaxWidth;

            //we don't want to take more height for simple if there aren't any images actually on the line 
            if(currentRowMaxHeight != 0)
                effectiveHeight += currentRowMaxHeight + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;
        }
        else if (originalText != null)
        {
            wrappedText = originalText;
            // Wraps wrappedText in place to the column's MaximumWidth and returns the wrapped
            // size.
            ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer(ref wrappedText,
                             GetFont(), GetFontCharacterSize(), column.MaximumWidth);
            //calculated from the word-wrapped sized, plus borders
            effectiveWidth = size.Width;
            effectiveHeight = size.Height;

            if (ClickDelegate != null)
            {
                // Text cells with a click delegate grow by 8 in each direction.
                effectiveWidth += 8;
                effectiveHeight += 8;
            }
        }

        //now that we know the actual max width in the column, inflate or deflate according to your specified mins and maxes
        if (effectiveWidth < column.MinimumWidth)
            effectiveWidth = column.MinimumWidth;
        // The maximum is applied after the minimum, so when MaximumWidth is below MinimumWidth the
        // maximum wins; heights below follow the same order.
        if (effectiveWidth > column.MaximumWidth)
            effectiveWidth = column.MaximumWidth;

        //now same with the row
        if (effectiveHeight < row.MinimumHeight)
            effectiveHeight = row.MinimumHeight;
        if (effectiveHeight > row.MaximumHeight)
            effectiveHeight = row.MaximumHeight;
    }

    /// <summary>
    /// Only cells that have a click delegate or are drawn as buttons react, and only to a
    /// mouse-down while the grid is enabled. The click sound plays first. The cell's own delegate
    /// takes precedence; a ShouldDrawAsButton cell without one reports its row and column to the
    /// grid's OverallClickDelegate.
    /// </summary>
    public void OnInput(int RowIndex, int ColumnIndex)
    {
        if (ClickDelegate != null || ShouldDrawAsButton)
        {
            //if it is a raw mouse click, plus we're enabled still
            if (Table.IsEnabled &&
                ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown
                )
            {
                Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                if (ClickDelegate != null)
                    ClickDelegate();
                else if (Table.OverallClickDelegate != null)
                    Table.OverallClickDelegate(RowIndex, ColumnIndex);
            }
        }
    }

    public void Render(UnityRenderer R, int RowIndex, int ColumnIndex, DrawLayer DrawLayer, Color DrawColor)
    {
        // When drawing, text takes priority over images, the reverse of the order RecalculateSize
        // uses.
        if (!string.IsNullOrEmpty(wrappedText))
        {
            BitmapFontType font = GetFont();
            float fontChar = GetFontCharacterSize();
            ZenmevelSize size = R.MeasureSpriteText(wrappedText, font, fontChar);
            // Text is centred in the rect, but clamped to the left and top edges when it is
            // larger. Example: a rect 100 wide and text 60 wide put x at rect.x + 20, while text
            // 120 wide starts at rect.x.
            int x = (int)Mathf.Round((LastAdjustedRect.x) + (LastAdjustedRect.width - size.Width)/2);
            if (x < LastAdjustedRect.x)
                x = (int)Mathf.Round((LastAdjustedRect.x));

            int y = (int)Mathf.Round((LastAdjustedRect.y) + (LastAdjustedRect.height - size.Height) / 2);
            if (y < LastAdjustedRect.y)
                y = (int)Mathf.Round(LastAdjustedRect.y);

            if (ClickDelegate != null || ShouldDrawAsButton)
                R.Draw9PartSprite(Game.defButton, Mathf.RoundToInt(LastAdjustedRect.x),
                    Mathf.RoundToInt(LastAdjustedRect.y),
                  Mathf.RoundToInt(LastAdjustedRect.width),
                  Mathf.RoundToInt(LastAdjustedRect.height),
                    true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

            // The foreground colour is tinted by the caller's DrawColor.
            R.DrawSpriteText(wrappedText,
                         x,
                         y,
                         fontChar,
                         ForegoundColor * DrawColor,
                         font,
                         DrawIn.ScreenUnits, DrawLayer);
        }
        else if (images != null && images.Count > 0)
        {
            if (imageRectangles == null)
                imageRectangles = new List<Rect>();

            Rect xyr;
            IGameImage image;

            for (int i = 0; i < images.Count; i++)
            {
                image = images[i];
                // Images still loading are skipped this frame and drawn once loaded.
                if (!image.CheckIfNeedsToLoad())
                {
                    xyr = imageRectangles[i];
                    R.DrawImage(image, Mathf.RoundToInt(LastAdjustedRect.x + xyr.x),
                        Mathf.RoundToInt(LastAdjustedRect.y + xyr.y), DrawColor,
                        ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen,
                        DrawLayer);
                }
            }
        }
    }
}
