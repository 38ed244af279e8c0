/*
 * Shows the members of the player's national team one page at a time, using a growing pool of
 * reusable rows. ShowPage clamps the requested page and, when that page's first member is not
 * loaded yet, asks GUIMySelection for it and paints only after a successful reply; otherwise it
 * paints at once. Paint reads WorldCup.Instance.CurrentTeamStatus, fills and hides rows, then
 * updates the labels and the previous/next buttons. The current page and the selected member are
 * kept between calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mi selección en el World Cup: los miembros del equipo nacional del jugador, por páginas
/// (WorldCupSelectionPlayerRow por miembro). Las páginas que aún no se tienen se piden al servidor
/// a través del controlador (GUIMySelection.RequestPageFromServer).
/// </summary>
public class WorldCupSelectionViewController : MonoBehaviour
{
    /// <summary>Controlador principal (estado GUIMySelection).</summary>
    public GameObject Controller;
    /// <summary>Prefab de fila de miembro.</summary>
    public GameObject RowPrefab;
    /// <summary>Rejilla donde se colocan las filas.</summary>
    public UIGrid RowsGrid;
    public UILabel lblTeamName;
    public UILabel lblMembers;
    public UILabel lblPage;
    public GameObject btnPrevPage;
    public GameObject btnNextPage;

    readonly List<WorldCupSelectionPlayerRow> _rows = new List<WorldCupSelectionPlayerRow>();
    /// <summary>
    /// Zero-based page last painted; OnPrevPage and OnNextPage step from it.
    /// </summary>
    int _page;
    /// <summary>
    /// Member index across the whole team, not within the page, so the highlight is kept when
    /// moving between pages; -1 means nothing is selected.
    /// </summary>
    int _selected = -1;

    void OnEnable()
    {
        WorldCup.TeamStatus team = WorldCup.Instance.CurrentTeamStatus;
        // The team's currentpage is one-based, so currentpage 3 opens index 2; a missing team
        // falls back to page 0.
        _page = team != null ? Mathf.Max(0, team.currentpage - 1) : 0;
        _selected = -1;
        ShowPage(_page);
    }

    int PerPage(WorldCup.TeamStatus team)
    {
        // Keeps perPage at least 1 even if membersperpage is 0.
        return Mathf.Max(1, (int)team.membersperpage);
    }

    int PageCount(WorldCup.TeamStatus team)
    {
        // For example, 23 members at 10 per page gives ceil(2.3) = 3 pages; 0 members still gives
        // 1 page, so the clamp's upper bound is never negative.
        return Mathf.Max(1, Mathf.CeilToInt(team.totalmembers / (float)PerPage(team)));
    }

    /// <summary>
    /// Enseña la página indicada (base 0); si sus miembros no se tienen aún se piden al servidor.
    /// </summary>
    public void ShowPage(int page)
    {
        WorldCup.TeamStatus team = WorldCup.Instance.CurrentTeamStatus;
        if (team == null)
        {
            Paint(null, 0);
            return;
        }
        // Clamping makes a press past either end simply repaint the edge page.
        page = Mathf.Clamp(page, 0, PageCount(team) - 1);
        int first = page * PerPage(team);
        // Only the page's first member is checked to decide whether the page is loaded; page 2 at
        // 10 per page checks member 20.
        if (first < team.totalmembers && team.GetMember(first) == null)
        {
            GUIMySelection gui = Controller != null ? Controller.GetComponent<GUIMySelection>() : null;
            if (gui != null)
            {
                // Server pages are one-based, hence page + 1. If the reply is not ok, nothing is
                // repainted and _page keeps its old value.
                gui.RequestPageFromServer(page + 1, (bool ok) =>
                {
                    if (ok)
                    {
                        Paint(WorldCup.Instance.CurrentTeamStatus, page);
                    }
                });
                // Returning here leaves the previous page on screen until the reply arrives.
                return;
            }
        }
        Paint(team, page);
    }

    void Paint(WorldCup.TeamStatus team, int page)
    {
        _page = page;
        int count = 0;
        if (team != null)
        {
            int perPage = PerPage(team);
            // The bound on totalmembers lets the last page be short, and members not loaded are
            // skipped, so fewer rows than perPage may be shown.
            for (int i = page * perPage; i < (page + 1) * perPage && i < team.totalmembers; i++)
            {
                WorldCup.TeamStatus.TeamMember member = team.GetMember(i);
                if (member == null)
                {
                    continue;
                }
                // Rows are taken by visible position (count), not by member index.
                WorldCupSelectionPlayerRow row = GetRow(count);
                if (row == null)
                {
                    break;
                }
                NGUITools.SetActive(row.gameObject, true);
                row.SelectedTarget = gameObject;
                row.SelectedMessage = "OnPlayerSelected";
                row.Configure(member, i, i == _selected);
                count++;
            }
        }
        // Rows left over from a fuller page are hidden, not destroyed, for reuse.
        for (int i = count; i < _rows.Count; i++)
        {
            NGUITools.SetActive(_rows[i].gameObject, false);
        }
        if (RowsGrid != null)
        {
            RowsGrid.repositionNow = true;
        }

        int pages = team != null ? PageCount(team) : 1;
        if (lblTeamName != null)
        {
            lblTeamName.text = team != null && team.teamdata != null && team.teamdata.datosbaseequipo != null
                ? team.teamdata.datosbaseequipo.nombreequipo.ToUpper() : string.Empty;
        }
        if (lblMembers != null)
        {
            lblMembers.text = team != null ? team.totalmembers.ToString() : "0";
        }
        if (lblPage != null)
        {
            lblPage.text = (page + 1) + "/" + pages;
        }
        if (btnPrevPage != null)
        {
            NGUITools.SetActive(btnPrevPage, page > 0);
        }
        if (btnNextPage != null)
        {
            NGUITools.SetActive(btnNextPage, page + 1 < pages);
        }
    }

    public void OnPrevPage()
    {
        ShowPage(_page - 1);
    }

    public void OnNextPage()
    {
        ShowPage(_page + 1);
    }

    /// <summary>
    /// Una fila se ha seleccionado: las demás vuelven a su estado normal.
    /// </summary>
    void OnPlayerSelected(int index)
    {
        _selected = index;
        // BroadcastMessage reaches this object and all its children, so each row gets the selected
        // index and can clear its own highlight.
        BroadcastMessage("OnRowDeselected", index, SendMessageOptions.DontRequireReceiver);
    }

    WorldCupSelectionPlayerRow GetRow(int i)
    {
        // Creates rows until index i exists; a missing grid or prefab, or a prefab without the row
        // component, returns null and makes Paint stop filling.
        while (_rows.Count <= i)
        {
            if (RowsGrid == null || RowPrefab == null)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(RowsGrid.gameObject, RowPrefab);
            go.name = _rows.Count.ToString("D3");
            WorldCupSelectionPlayerRow row = go.GetComponent<WorldCupSelectionPlayerRow>();
            if (row == null)
            {
                return null;
            }
            _rows.Add(row);
        }
        return _rows[i];
    }
}
