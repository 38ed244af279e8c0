/// <summary>
/// Ejes en los que UIDynamicCenter centra sus widgets.
/// </summary>
public enum EAlign
{
    HorizontalAndVertical,
    HorizontalOnly,
    VerticalOnly
}
