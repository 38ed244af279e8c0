/*
 * Polls the IronSource offerwall for earned credits on a fixed interval. PollingRoutine loops
 * forever: it waits PollingInterval seconds and asks for credits only while the offerwall is
 * available. GetCreditsOk reads the credits earned since the last check and refreshes the player's
 * resources when that amount is positive. GetCreditsFail only logs a warning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceCoinsPolling : MonoSingleton<IronSourceCoinsPolling>
{    
    /// <summary>
    /// Seconds between credit requests. It is read again on every loop pass, so a change takes
    /// effect at the next wait.
    /// </summary>
    public float PollingInterval = 30f;


    public override void Init()
    {
        return;
    }

    IEnumerator PollingRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(PollingInterval);
            if (IronSource.Agent.isOfferwallAvailable())
            {
                IronSource.Agent.getOfferwallCredits();
            }
        }
    }
    
    void GetCreditsFail(IronSourceError error)
    {
        PRINOTRADebug.LogWarning("IronSourceCoinsPolling:GetCreditsFail " + error.ToString());
    }

    void GetCreditsOk(Dictionary<string, object> result)
    {
        string totalCredits = result["totalCredits"].ToString();
        string creditsDesdeUltimaComprobacion = result["credits"].ToString();

        int creditosActualizados = 0;
        // A value that is not numeric leaves 0, so resources are not refreshed. For example, "5"
        // gives 5 and triggers ActualizarRecursos.
        int.TryParse(creditsDesdeUltimaComprobacion, out creditosActualizados);
        if (creditosActualizados > 0)
        {
            DatosJugador.ActualizarRecursos();
        }
    }
}
