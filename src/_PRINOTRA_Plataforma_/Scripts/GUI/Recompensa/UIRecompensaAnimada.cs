/*
 * Lists the reward categories an animated reward widget tells apart, and gives two setup calls:
 * one takes an amount with a category, the other takes an equipment item.
 */
using UnityEngine;

public class UIRecompensaAnimada : MonoBehaviour
{
    public enum TipoRecompensa
    {
        ESCUDOS = 0,
        CASH = 1,
        ENERGIA = 2,
        TICKETS = 3,
        FAMA = 4,
        OBJETO = 5,
        LEAGUE_UP = 6
    }

    public void SetupCantidad(int amount, TipoRecompensa tipo)
    {
        PRINOTRADebug.LogWarning("TODO: SetupCantidad");

    }

    public void SetupItem(Item equipamiento)
    {
        PRINOTRADebug.LogWarning("TODO: SetupItem");
    }
}
