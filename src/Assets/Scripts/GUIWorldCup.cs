/*
 * Navigation handlers that move the state manager to the World Cup match or selection screens.
 * They first fetch the needed data behind a loading overlay and switch only when the request
 * reports success.
 */
using UnityEngine;

public class GUIWorldCup : GUIEstadoBase
{
    /// <summary>
    /// Shared by both handlers, so while either request is pending no second one is started.
    /// </summary>
    private bool _requestingData = false;

    private void GoWorldCupMatch()
    {
        // The status is fetched only when none is cached yet; in every other case the state
        // changes at once.
        if (!_requestingData && MonoSingleton<WorldCup>.Instance.CurrentStatus == null)
        {
            this._requestingData = true;
            pnFullScreen.ShowLoading(true);
            MonoSingleton<WorldCup>.Instance.RefreshStatus((bool ok) =>
            {
                this._requestingData = false;
                pnFullScreen.ShowLoading(false);
                if (ok)
                    StateManager.Instance.currentState = "GUIWorldCupMatch";
            });
        }
        else
            StateManager.Instance.currentState = "GUIWorldCupMatch";
		
		
    }

    private void GoMySelection()
    {
        if (!_requestingData)
        {
            this._requestingData = true;
            pnFullScreen.ShowLoading(true);
            MonoSingleton<WorldCup>.Instance.GetNationalTeam((bool ok) =>
            {
                this._requestingData = false;
                pnFullScreen.ShowLoading(false);
                if (ok)
                    StateManager.Instance.currentState = "GUIMySelection";
            });

        }
        else
            StateManager.Instance.currentState = "GUIMySelection";
		
		
    }
}
