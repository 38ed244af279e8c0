using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Información de la ronda actual del World Cup: una fila (WorldCupRoundInfoRow) por partido de la ronda.
/// Cuando una fila acaba su tiempo de proceso avisa al controlador (GUIWorldCupMatch.RefreshInfoStatus).
/// </summary>
public class WorldCupInfoViewController : MonoBehaviour
{
    /// <summary>Controlador principal (estado GUIWorldCupMatch).</summary>
    public GameObject Controller;
    /// <summary>Prefab de fila de partido.</summary>
    public GameObject RowPrefab;
    /// <summary>Tabla donde se colocan las filas.</summary>
    public UITable RowsTable;
    /// <summary>Título con la ronda actual.</summary>
    public UILabel lblRound;

    readonly List<WorldCupRoundInfoRow> _rows = new List<WorldCupRoundInfoRow>();

    /// <summary>
    /// Vuelve a pintar los partidos de la ronda actual con el estado que tiene WorldCup.
    /// </summary>
    public void Refresh()
    {
        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.WorldCupStatus.MatchInfo[] matches = null;
        if (status != null && status.rounds != null)
        {
            WorldCup.WorldCupStatus.RoundInfo round = status.rounds.Find(r => r.idround == status.currentround);
            if (round != null)
            {
                matches = round.matches;
            }
        }

        if (lblRound != null)
        {
            lblRound.text = status == null ? string.Empty
                : string.Format("{0} {1}/{2}", I18N.GetString("worldcup_ronda"), status.currentround, status.totalrounds).ToUpper();
        }

        int count = matches == null ? 0 : matches.Length;
        for (int i = 0; i < count; i++)
        {
            WorldCupRoundInfoRow row = GetRow(i);
            if (row == null)
            {
                break;
            }
            NGUITools.SetActive(row.gameObject, true);
            WorldCup.WorldCupStatus.MatchInfo match = matches[i];
            row.TimerEndedTarget = Controller;
            row.TimerEndedMessage = "RefreshInfoStatus";
            row.Configure(match, status.GetTeamWithId(match.idteam1), status.GetTeamWithId(match.idteam2), status.teamid);
        }
        for (int i = count; i < _rows.Count; i++)
        {
            NGUITools.SetActive(_rows[i].gameObject, false);
        }

        if (RowsTable != null)
        {
            RowsTable.repositionNow = true;
        }
    }

    WorldCupRoundInfoRow GetRow(int i)
    {
        while (_rows.Count <= i)
        {
            if (RowsTable == null || RowPrefab == null)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(RowsTable.gameObject, RowPrefab);
            go.name = _rows.Count.ToString("D3");
            WorldCupRoundInfoRow row = go.GetComponent<WorldCupRoundInfoRow>();
            if (row == null)
            {
                return null;
            }
            _rows.Add(row);
        }
        return _rows[i];
    }
}
