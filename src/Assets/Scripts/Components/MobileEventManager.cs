/*
 * Treats app pause and quit as focus changes and measures how long the app was away. On leaving it
 * stores the time and schedules local inactivity reminders. On returning it works out the elapsed
 * seconds, starts a new counted session and reports the idle time if the gap passes the configured
 * limit, resets the player's reloads, and clears the reminders it scheduled. Nothing runs until
 * the static GlobalEnable is set. The session counter kept in PlayerPrefs also decides when a
 * store review request is flagged.
 */
using System;
using UnityEngine;
using PRINOTRA;

public class MobileEventManager : MonoBehaviour
{
    /// <summary>
    /// Time of the last focus loss; null means no pending away period, so OnGainFocus only measures
    /// a gap once per loss.
    /// </summary>
    DateTime? prev = null;
    /// <summary>
    /// DontDestroyOnLoad keeps the object alive across scene loads, so pause tracking continues for
    /// the whole run, and the launch itself counts as a session.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad( this );
        UpdateSessionCounter();
    }

    /// <summary>
    /// Unity calls this with pause true when the app goes to the background and false when it comes
    /// back.
    /// </summary>
    void OnApplicationPause( bool pause )
    {
        Focus( !pause );
        
        if (pause) {
            IronSource.Agent.onApplicationPause(pause);
        } else {
            IronSource.Agent.onApplicationPause(pause);
        }
    }

    void OnApplicationQuit()
    {
        Focus( false );
    }
    
    /// <summary>
    /// Focus(false) can arrive while a loss is still pending, for example a quit right after a
    /// pause; the pending gap is closed through OnGainFocus first, so it is not lost, and then the
    /// new loss is recorded.
    /// </summary>
    void Focus( bool focus)
    {
        // Static and false by default, so pause and quit events are ignored until other code
        // enables the manager.
        if (!GlobalEnable)
            return;
        
        if ( focus )
            OnGainFocus();
        else {
            // Ghost focus loss
            if (prev != null)
                OnGainFocus();

            OnLostFocus();
        }
    }
    
    /// <summary>
    /// Only the first call after a loss measures a gap, because prev is cleared right after it is
    /// read; the notification clean-up below runs on every call.
    /// </summary>
    void OnGainFocus()
    {
        if(prev != null)
        {
            TimeSpan elapsed = DateTime.Now - prev.Value;
            prev = null;
            
            double secondsElapsed = elapsed.TotalSeconds;
            
            Console.WriteLine("MobileEventManager: returning from previous state, elapsed " + secondsElapsed);
            
            if (Config.Cuenta != null && Config.Configuracion != null) {
                // Example: with max_tiempo_inactividad 300, a 400-second absence counts a new
                // session and reports the 400 seconds, while a 200-second one changes neither.
                if( secondsElapsed > Config.Configuracion.max_tiempo_inactividad )
                {
                    Console.WriteLine("MobileEventManager: too much time idle, resetting session");
                    UpdateSessionCounter();
                    StartCoroutine(UtilidadesRedRegistro.SetInactividadUsuario(secondsElapsed, null));   
                }
            }
            
            // Resetear recargas al terminar inactividad
            if (DatosJugador.ExisteInstancia) {
                DatosJugador DS = DatosJugador.ObtenerDatosJugador();
                if (DS != null)
                {
                    Console.WriteLine("MobileEventManager: resetting reload");
                    // Reloads are reset with the elapsed seconds whenever player data exists, even
                    // if no account or configuration is loaded.
                    DS.ResetRecargas(secondsElapsed);
                }
            }
        }
        
        // Ids are cleared in the same scheme OnLostFocus used to create them: a single
        // "inactividad" id, or one "inactividad_i" per dictionary entry.
        if (PushMsgManager.Ready && Config.Configuracion != null) {            
            if (Config.Configuracion.inactividades == null) {
                PushMsgManager.ClearLocalNotificationWithId("inactividad");
            } else {
                // Clearing ids 0 to Count-1 covers every id OnLostFocus can create, because it
                // numbers only the reminders it actually scheduled, from zero, one per entry at
                // most.
                for (int c = Config.ConfigActual.config.inactividades.Count, i = 0; i < c; ++i) {
                    string key = "inactividad_" + i;
                    PushMsgManager.ClearLocalNotificationWithId(key);
                }
            }
        }
    }

    /// <summary>
    /// Stores the loss time first so the next gain can measure the gap, then schedules reminders to
    /// fire if the player stays away.
    /// </summary>
    void OnLostFocus()
    {
        prev = DateTime.Now;
        
        if (PushMsgManager.Ready && Config.Configuracion != null) {            
            if (Config.Configuracion.inactividades == null) {

                // Seven days is used unless the configuration gives a positive
                // max_dias_inactividad.
                int n_iter = 7; // Número de dias
                if (global::Config.Configuracion != null) {
                    int v = global::Config.Configuracion.max_dias_inactividad;
                    if (v > 0) {
                        n_iter = v;
                    }
                }
                
                // The delay is in seconds: 7 days gives 7*24*3600 = 604800.
                PushMsgManager.PushLocalNotification(n_iter*24*3600,
                    "inactividad", I18N.GetString("mensaje_push_inactividad"), I18N.GetString("mensaje_push_jugar"));
            } else {
                
                // Each entry maps a delay to an array of message keys; one reminder per entry is
                // scheduled.
                var dict = Config.ConfigActual.config.inactividades;

                int index = 0;
                foreach(var kpv in dict) {
                    int p = 7; // Número de dias
                    // The dictionary key is read as the reminder delay in days.
                    int.TryParse(kpv.Key, out p);
                    
                    var keys = kpv.Value;
                    
                    if (keys != null && keys.Length != 0) {
                        // One message key is picked at random; Random.Range with ints excludes the
                        // upper bound, so r stays a valid index.
                        int r = UnityEngine.Random.Range(0, keys.Length);
                        string l = keys[r];
                        string v = null;
                        if (Config.Localizacion.mensajesinactividad.TryGetValue (l, out v)) {
                            var n_iter = new TimeSpan(p, 0, 0, 0);
                            string t = I18N.GetString("mensaje_push_jugar");

                            PushMsgManager.PushLocalNotification((int)n_iter.TotalSeconds,
                                "inactividad_"+index, v, t);

                            // The index only advances when a reminder is scheduled, so ids stay
                            // consecutive from zero, as OnGainFocus expects.
                            ++index;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called at launch and after a long idle gap, so every "session" here is a launch or a return
    /// after too long away.
    /// </summary>
    public void UpdateSessionCounter()
    {
        Console.WriteLine("MobileEventManager: UpdateSessionCounter");
        // Update session counter
        int SessionCounter = PlayerPrefs.GetInt("SessionCounter", 0);
        SessionCounter++;
        PlayerPrefs.SetInt("SessionCounter", SessionCounter);

        // Google Play Store review code: just serious players shoud review our game
        int RejectedReviews = PlayerPrefs.GetInt("RejectedReviews", 0);
        // The request flag is set on sessions 4, 7, 10 and so on: for 4, (4-1)%3 is 0, for 5 it is
        // 1. It stops once ReviewDone exists or more than five reviews were rejected.
        if (!PlayerPrefs.HasKey("ReviewDone") && RejectedReviews <= 5 && SessionCounter > 1 && (((SessionCounter - 1) % 3) == 0))
        {
            PlayerPrefs.SetInt("RequestReview", 1);
        }
        // Saving right away keeps the counter and flag on disk even if the app is killed before a
        // normal save.
        PlayerPrefs.Save();
    }

    public static bool GlobalEnable = false;
}
