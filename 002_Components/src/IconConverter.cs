using Peppermint.DataBinding;

/// <summary>
/// Holds the preloaded "avatar" sprite set, which the patch screen loads once and keeps for the
/// rest of the session.
/// </summary>
public static class IconConverter
{
    public static SpriteSet SpriteSet;

    /// <summary>
    /// Replaces any set loaded before.
    /// </summary>
    public static void SetSpriteSet(SpriteSet spriteSet)
    {
        SpriteSet = spriteSet;
    }
}
