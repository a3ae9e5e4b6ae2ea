/*
 * Keeps one draw layer's reusable pools of delayed draw records across frames. During a frame,
 * callers take the next free renderer or text entry, and SortToOptimize reorders the renderer pool
 * before drawing. Reset then frees every entry and empties the per-frame lists. The renderer and
 * text pools grow on demand and never shrink, so a frame no busier than an earlier one adds no new
 * entries. The constructor picks the layer's sorting mode from the layer value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrawLayerData {
    public DrawLayer Layer;
    public List<DelayedRenderer> BaseRenderers = new List<DelayedRenderer>();
    public List<DelayedSpriteText> BaseTexts = new List<DelayedSpriteText>();
    public List<Delayed9PartSprite> Sprite9Parts = new List<Delayed9PartSprite>();
    public List<ZenmevelVectorLineBatch> LineBatches = new List<ZenmevelVectorLineBatch>();
    public List<AbstractZenmevelControl> ControlsForInput = new List<AbstractZenmevelControl>();
    public List<AbstractZenmevelWindow> WindowsForInput = new List<AbstractZenmevelWindow>();

    /// <summary>
    /// Index of the last renderer handed out this frame. A value of -1 means none has been, so the
    /// next request takes slot 0.
    /// </summary>
    private int lastUsedRendererIndex = -1;
    public int lastUsedTextIndex = -1;

    public bool SkipSorting = false;
    public bool SortButNotByShader = false;

    public DrawLayerData( DrawLayer Layer ) {
        this.Layer = Layer;

        // The listed layers never sort, the central entity layer sorts without grouping by shader,
        // and every other layer uses the normal sorter.
        switch ( this.Layer ) {
            case DrawLayer.BottommostHiddenJunkUnsorted:
            case DrawLayer.SkyboxUnsorted:
            case DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted:
            case DrawLayer.PreGUI_InterfaceLinesUnsorted:
            case DrawLayer.WorldMap_WaterUnsorted:
            case DrawLayer.WorldMap_MissionsUnsorted:
            case DrawLayer.PreGUI_FreestandingStuffUnsorted:
            case DrawLayer.PreGUI_ChunkMapNotFullScaleUnsorted:
            case DrawLayer.GUI_InventoryItemsUnsorted:
            case DrawLayer.GUI_Dialogue:
            case DrawLayer.GUI_ChunkMapFullScaleUnsorted:
            case DrawLayer.GUI_MainWindowsUnsorted:
                this.SkipSorting = true;
                break;
            case DrawLayer.Entities_Central_RegularAndOverlay:
                this.SortButNotByShader = true;
                break;
        }
    }

    public DelayedRenderer GetNextFreeDelayedRenderer() {
        this.lastUsedRendererIndex++;
        // The index rises by exactly one per call, so a request adds at most one new entry, and
        // only when the pool is already fully in use.
        if ( this.lastUsedRendererIndex >= this.BaseRenderers.Count ) {
            DelayedRenderer ToReturn = new DelayedRenderer();
            this.BaseRenderers.Add( ToReturn );
        }
        DelayedRenderer Final = this.BaseRenderers[lastUsedRendererIndex];
        Final.ShouldBeDrawn = true;
        // DrawIndex records the order of handout: the third renderer requested in a frame gets 2.
        Final.DrawIndex = this.lastUsedRendererIndex;
        return Final;
    }

    public DelayedSpriteText GetNextFreeDelayedSpriteText() {
        this.lastUsedTextIndex++;
        if ( this.lastUsedTextIndex >= this.BaseTexts.Count ) {
            // A new text receives the renderer index current at the moment it is created. A reused
            // text is not given a fresh one here.
            DelayedSpriteText ToReturn = new DelayedSpriteText( this.lastUsedRendererIndex );
            this.BaseTexts.Add( ToReturn );
        }
        DelayedSpriteText Final = this.BaseTexts[lastUsedTextIndex];
        // Clears whatever text the entry held from its earlier use.
        Final.Text = "";
        return Final;
    }

    public void SortToOptimize() {
        if ( this.SkipSorting )
            return;
        // An index above 0 means at least two renderers were handed out, since fewer need no
        // ordering. The sort covers the whole pool list.
        if ( this.lastUsedRendererIndex > 0 ) {
            if ( this.SortButNotByShader )
                this.BaseRenderers.Sort( DelayedRenderer.DelayedRendererSorterNoShader );
            else
                this.BaseRenderers.Sort( DelayedRenderer.DelayedRendererSorterNormal );
        }
    }

    public void Reset() {
        DelayedRenderer renderer;
        // Only entries that were drawn get their own Reset call, but every entry is marked not
        // drawn and given the large placeholder DrawIndex.
        for ( int i = 0; i < this.BaseRenderers.Count; i++ ) { //iterating manually avoids allocating a new enumerator each time
            renderer = this.BaseRenderers[i];
            if ( renderer.ShouldBeDrawn )
                renderer.Reset();
            renderer.ShouldBeDrawn = false;
            renderer.DrawIndex = 1000000;
        }

        this.lastUsedRendererIndex = -1;
        this.lastUsedTextIndex = -1;

        // These lists hold no pooled objects, so they are simply emptied for the next frame.
        this.Sprite9Parts.Clear();
        this.LineBatches.Clear();
        this.ControlsForInput.Clear();
        this.WindowsForInput.Clear();
    }
}
