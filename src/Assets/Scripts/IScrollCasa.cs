/// <summary>
/// Estado que se deja desplazar con ScrollCasa (arrastrar por la casa y doble toque).
/// </summary>
public interface IScrollCasa
{
    void OnDrag(float drag);
    void OnDoubleClick();
}
