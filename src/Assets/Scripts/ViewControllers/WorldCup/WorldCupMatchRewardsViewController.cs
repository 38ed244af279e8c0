using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Premios de la temporada del World Cup: una fila (WorldCupPrizeCategoryRow) por categoría
/// (puestos de la clasificación, balón de oro, equipo revelación) con lo que se gana.
/// </summary>
public class WorldCupMatchRewardsViewController : MonoBehaviour
{
    /// <summary>Prefab de fila de categoría de premios.</summary>
    public GameObject RowPrefab;
    /// <summary>Tabla donde se colocan las filas.</summary>
    public UITable RowsTable;

    readonly List<WorldCupPrizeCategoryRow> _rows = new List<WorldCupPrizeCategoryRow>();

    void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Vuelve a pintar los premios de la temporada con el estado que tiene WorldCup.
    /// </summary>
    public void Refresh()
    {
        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.SeasonRewardContainer[] premios = status != null ? status.rewards : null;
        int count = 0;

        if (premios != null)
        {
            for (int i = 0; i < premios.Length; i++)
            {
                if (premios[i] == null || premios[i].rewards == null)
                {
                    continue;
                }
                WorldCupPrizeCategoryRow row = GetRow(count);
                if (row == null)
                {
                    break;
                }
                NGUITools.SetActive(row.gameObject, true);
                row.Configure(premios[i], count, TextoCategoria(premios[i]));
                count++;
            }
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

    static string TextoCategoria(WorldCup.SeasonRewardContainer premio)
    {
        switch (premio.type)
        {
            case WorldCup.SeasonRewardCategory.GoldenBall:
                return I18N.GetString("worldcup_balondeoro").ToUpper();
            case WorldCup.SeasonRewardCategory.RevelationTeam:
                return I18N.GetString("worldcup_equiporevelacion").ToUpper();
            default:
                return premio.from == premio.to ? premio.from + "º" : premio.from + "º - " + premio.to + "º";
        }
    }

    WorldCupPrizeCategoryRow GetRow(int i)
    {
        while (_rows.Count <= i)
        {
            if (RowsTable == null || RowPrefab == null)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(RowsTable.gameObject, RowPrefab);
            go.name = _rows.Count.ToString("D3");
            WorldCupPrizeCategoryRow row = go.GetComponent<WorldCupPrizeCategoryRow>();
            if (row == null)
            {
                return null;
            }
            _rows.Add(row);
        }
        return _rows[i];
    }
}
