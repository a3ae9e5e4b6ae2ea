using UnityEngine;

/// <summary>
/// The fade that covers the screen when the local player leaves a chunk (fading out) and uncovers
/// it in the next one (fading in). Game keeps a queue of them and runs the first each frame.
/// </summary>
public class CrossChunkEffect
{
    private const float SECONDS_PER_FADE = 0.5f;

    public static float TimeSinceWasLastFinished = 0f;
    public static bool LastWasFadingOut = false;
    /// <summary>
    /// How much of the screen the effect covers, from 0 (clear) to 1 (fully black), for the renderer.
    /// </summary>
    public static float ScreenCoverAlpha = 0f;
    private static CrossChunkEffect lastUpdatedEffect = null;

    public readonly Chunk ChunkToUseEffectOn;
    public readonly bool IsFadingOut;
    private float secondsElapsed = 0f;

    public CrossChunkEffect( Chunk ChunkToUseEffectOn, bool IsFadingOut )
    {
        this.ChunkToUseEffectOn = ChunkToUseEffectOn;
        this.IsFadingOut = IsFadingOut;
    }

    public static void UpdateStaticNonSim()
    {
        TimeSinceWasLastFinished += Time.deltaTime;
        // A queued fade-in means the next chunk is there, so nothing is being waited on any more.
        if ( LastWasFadingOut && Game.Instance.QueuedCrossChunkEffects.Exists( Effect => !Effect.IsFadingOut ) )
            LastWasFadingOut = false;
    }

    /// <summary>
    /// Returns true once the fade has finished, when the caller drops it from the queue.
    /// </summary>
    public bool UpdateNonSim()
    {
        lastUpdatedEffect = this;
        secondsElapsed += Time.deltaTime;
        if ( secondsElapsed < SECONDS_PER_FADE )
            return false;
        secondsElapsed = SECONDS_PER_FADE;
        LastWasFadingOut = IsFadingOut;
        TimeSinceWasLastFinished = 0f;
        return true;
    }

    public static void SetRenderVariablesFromLastCrossChunkEffect()
    {
        if ( lastUpdatedEffect == null )
        {
            ScreenCoverAlpha = 0f;
            return;
        }
        float progress = Mathf.Clamp01( lastUpdatedEffect.secondsElapsed / SECONDS_PER_FADE );
        ScreenCoverAlpha = lastUpdatedEffect.IsFadingOut ? progress : 1f - progress;
    }
}
