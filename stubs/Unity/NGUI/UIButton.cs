// Replaces NGUI 2.x (UIButton): small working replacement, only what the game's code uses.

/// <summary>A button with hover colors (see UIButtonColor); clicks are sent by UIButtonMessage.</summary>
public class UIButton : UIButtonColor
{
}
