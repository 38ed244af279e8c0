// Replaces NGUI 2.x (UIFilledSprite): small working replacement, only what the game's code uses.

/// <summary>A sprite drawn partially, by its fillAmount (see UISprite).</summary>
public class UIFilledSprite : UISprite
{
}
