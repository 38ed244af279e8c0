/*
 * Logs one analytics event when the scene starts, chosen by the name of the active scene; this
 * component must sit in each scene that should be tracked.
 */
using UnityEngine;
using PRINOTRA;
using UnityEngine.SceneManagement;

public class LogScreens : MonoBehaviour
{
    void Start()
    {
        switch (SceneManager.GetActiveScene().name) {
        case "Home":
            AnalyticsPRINOTRA.Log_Home();
            break;
        case "Retos":
            AnalyticsPRINOTRA.Log_Jugar();
            break;
        case "Carrera":
            AnalyticsPRINOTRA.Log_Carrera();
            break;
        case "WorldCup":
            AnalyticsPRINOTRA.Log_WorldCup();
            break;
        case "Tienda":
            AnalyticsPRINOTRA.Log_Vestuario();
            break;
        case "Propiedades":
            AnalyticsPRINOTRA.Log_Propiedades();
            break;
        case "Opciones":
            AnalyticsPRINOTRA.Log_More();
            break;
        // A scene name with no case here logs an error and sends no analytics event.
        default:
            Debug.LogError("DEFAULT");
            break;
        }
    }
}
