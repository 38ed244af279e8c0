/// <summary>
/// Tests A/B que el cliente sabe comprobar (Config.CheckTestAB): el nombre de cada valor es el flag
/// que llega en la cuenta (cuenta.flagstestsab). Ahora mismo el cliente no comprueba ninguno.
/// </summary>
public enum ETestsAB
{
}
