/// <summary>
/// Cómo se escribe un texto traducido (UII18N).
/// </summary>
public enum ECapitalizacionCadena
{
    TodoMayusculas,
    TodoMinusculas,
    TalCual
}
