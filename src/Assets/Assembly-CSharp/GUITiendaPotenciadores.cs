/// <summary>
/// Booster shop state whose startup only calls the base BeginState.
/// </summary>
public class GUITiendaPotenciadores : GUIEstadoBase
{
	public override void BeginState()
	{
		base.BeginState();
	}
}
