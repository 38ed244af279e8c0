/*
 * Screen state for the user's national team selection. It links its view controller to this
 * GameObject, shows a loading overlay around each page request to WorldCup, and returns to the
 * GUIWorldCup state on close.
 */
using UnityEngine;
using JsonFx.Json;

public class GUIMySelection : GUIEstadoBase
{
    public WorldCupSelectionViewController SelectionViewController;

    public override void Awake()
    {
        base.Awake();
        this.SelectionViewController.Controller = this.gameObject;
    }

    private void OnClose()
    {
        this.CloseAndGotoState("GUIWorldCup");
    }

    public void RequestPageFromServer(int page, WorldCup.ConfirmCallback cb)
    {
		pnFullScreen.ShowLoading(true);
		MonoSingleton<WorldCup>.Instance.GetNationalTeam(page, (bool acept) =>  {
			pnFullScreen.ShowLoading(false);
			cb(acept);
		});
    }
}
