/*
 * Contract for a game image: it hands out a texture and a material per shader type, reports
 * whether loading is needed, can unload, and exposes sprite sizes and sorting flags.
 */
using UnityEngine;

public interface IGameImage
{
    int ID { get; }
    Material GetMaterial(FinalShaderType ShaderType);
    Texture2D GetTexture();
    bool CheckIfNeedsToLoad();
    bool IsImmuneToOverallRotations { get; set; }
    bool IsTextureReady { get; }
    bool ShouldSkipSortingBasedOnShader { get; set; }
    bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    int SpriteWidth { get; }
    int SpriteHalfWidth { get; }
    int SpriteHeight { get; }
    int SpriteHalfHeight { get; }
    string ImageDisplayName { get; }
    void UnloadTexture();
    TextureWrapMode WrapMode { get; }
}
