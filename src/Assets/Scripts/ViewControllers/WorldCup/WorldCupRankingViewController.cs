/*
 * Drives the World Cup ranking screen. Every frame it checks whether the WorldCup singleton's
 * status holds a different ranking array. If it does, it rebuilds the rows from a reusable pool,
 * refreshes the header cards and restarts the season countdown. Rows are WorldCupRankingCountryRow
 * components set up to send their join and expand messages back to this object. An expand retracts
 * every other active row. A join opens a confirmation dialog that either asks the player to buy
 * shields or forwards the team id to Controller and clears the chat. A clone of the table header
 * under StaticHeaderAnchor appears once the table scrolls past StaticHeaderOffset, and the
 * countdown text goes to both headers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldCupRankingViewController : MonoBehaviour {
	
	/// <summary>
	/// Widgets of one header card: the revelation team, the leading team or the golden ball player.
	/// </summary>
	[Serializable]
	public class TeamHeaderContainer
	{
		public GameObject Container;
		public UILabel Name;
		public UILabel Quantity;
		public UIRemoteTexture Flag;
	}
    
	/// <summary>Main Controller</summary>
	public GameObject Controller;
	/// <summary>Item prefab for instantiating more</summary>
	public GameObject RankingPrefab;
	/// <summary>Grid where to instantiate</summary>
	public UIGrid RankingGrid;
	/// <summary>NGUI Table</summary>
	public UITable RankingTable;
	/// <summary>Static table header reference</summary>
	public GameObject TableHeader;
	/// <summary>Reference to a point we want to see the header (static )</summary>
	public GameObject StaticHeaderAnchor;
	/// <summary>Anchor offset</summary>
	public float StaticHeaderOffset;
	/// <summary>Timer label for header</summary>
	public UILabel TableHeaderTimer;
	/// <summary>List of rows that are on pool</summary>
	public List<GameObject> RowPool;
	/// <summary>Chat controller reference, used to clear the chat</summary>
	public WorldCupChatViewController Chat;
	
	public TeamHeaderContainer RevelationTeam;
	public TeamHeaderContainer FirstTeam;
	public TeamHeaderContainer GoldenBall;
	
	/// <summary>Teams that are on the ranking</summary>
	private WorldCup.TeamRanking[] _teams;
	/// <summary>
	/// Set by the TeamsRanking setter or by CheckUpdate. It is consumed and cleared in CheckUpdate.
	/// </summary>
	private bool _teamsUpdateRequested;
	private Transform _rankingTableTransform;
	private GameObject _tableHeaderClone;
	/// <summary>
	/// Seconds left in the season. UpdateCounter stops changing the labels once this drops below
	/// zero.
	/// </summary>
	private float _counterTimeLeft;
	private UILabel _tableHeaderCloneTimer;
	/// <summary>Format used to show time left in days</summary>
	private string _formatDays;
	/// <summary>Format used to show time left in hours</summary>
	private string _formatHours;
	/// <summary>Format used to show time left in minutes</summary>
	private string _formatMinutes;
	/// <summary>
	/// Blocks a second confirmation dialog while one is open. The dialog callback clears it.
	/// </summary>
	private bool _joinButtonPressed;
	
	/// <summary>
	/// The setter compares references, so assigning the same array does nothing. A different array
	/// only marks a rebuild, because CheckUpdate then reloads _teams from the singleton's status.
	/// </summary>
	public WorldCup.TeamRanking[] TeamsRanking
	{
		get
		{
			return _teams;
		}
		
		set
		{
			if (_teams != value)
			{
				_teams = value;
				_teamsUpdateRequested = true;
			}		
		}
		
	}
	
#region Unity callbacks
	void Awake()
	{
		_rankingTableTransform = RankingTable.transform;
	}
	
	/// <summary>
	/// Reference comparison: the table is rebuilt only when the status holds a new array object or
	/// a rebuild was requested. Changes made inside the same array are not picked up.
	/// </summary>
	void CheckUpdate()
	{
		if (MonoSingleton<WorldCup>.Instance != null &&
			MonoSingleton<WorldCup>.Instance.CurrentStatus != null &&
			MonoSingleton<WorldCup>.Instance.CurrentStatus.ranking != _teams)
			_teamsUpdateRequested = true;
		
		if (_teamsUpdateRequested)
		{
			_teams = MonoSingleton<WorldCup>.Instance.CurrentStatus.ranking;
			_teamsUpdateRequested = false;
			UpdateTeams();
			UpdateHeader();
			RankingGrid.repositionNow = true;
		}
	}
	
	void Update()
	{
		// Header visibility comes first, then the countdown, and the rebuild runs last in the
		// frame.
		ActivateStaticHeader(_rankingTableTransform.localPosition.y >= StaticHeaderOffset);
		UpdateCounter(Time.deltaTime);
		CheckUpdate();
	}
	
	void OnEnable()
	{
		// Clears a dialog lock that may be left over from before the view was disabled. The format
		// strings are reloaded on every enable.
		_joinButtonPressed = false;
		_formatDays = I18N.GetString("worldcup_copa_termina_en_dias");
		_formatHours = I18N.GetString("worldcup_copa_termina_en_horas");
		_formatMinutes = I18N.GetString("worldcup_copa_termina_en_minutos");
		// Fills the table as soon as the view is enabled instead of waiting for the next Update.
		CheckUpdate();
	}

#endregion
	
#region Event Handlers	
	void OnJoinButtonPressed(WorldCup.TeamRanking ranking)
	{
		if (!_joinButtonPressed) {
			_joinButtonPressed = true;
			// Same free-change rule the row uses for its cost label.
			bool freeChange = MonoSingleton<WorldCup>.Instance.CurrentStatus.changefree && ranking.freechange;
			string title = I18N.GetString("worldcup_cambiar_seleccion_titulo");
            string message = freeChange ? I18N.GetString("worldcup_cambiar_seleccion_gratis") : I18N.GetString("worldcup_cambiar_seleccion");
            // If the localized text is not a valid format string, the dialog shows it unformatted.
            try {
                message = String.Format(message, ranking.changecost.ToString("D"));
            } catch (Exception ex) {
                PRINOTRADebug.LogWarning("OnJoinButtonPressed: Bad format string " + ex.Message);
            }
            ColaMensajes.EncolarMensajeConfirmacion(title,message,
                                                   delegate(bool acept) {
                                                        _joinButtonPressed = false;
                                                        if (acept) {
                                                            // The shield check is skipped when the change is
                                                            // free. With 5 shields, a cost of 10 and no free
                                                            // change, the shield purchase dialog opens instead.
                                                            if (DatosJugador.Jugador.recursos.escudos < ranking.changecost
                                                                && !freeChange) {
                                                                ColaMensajes.EncolarMensajeCompraEscudos();
                                                            } else {
                                                                Controller.SendMessage("ChangeSelection", ranking.idteam);
                                                                // Clear the chat
                                                                Chat.BorrarMensajes();
                                                            }
                                                        }
                                                   });
		} 
	}
	
	/// <summary>Called when a row is expading his button</summary>
	void OnJoinButtonExpanded(GameObject sender)
	{
		// Keeps at most one row expanded by retracting every other active pooled row.
		for (int i = 0; i < RowPool.Count; i++) {
			GameObject row = RowPool[i];
			if (row.activeSelf && row != sender) {
				row.SendMessage("RetractButton",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
#endregion
#region Private Methods
	/// <summary>Activates the static header if needed</summary>
	private void ActivateStaticHeader(bool activate)
	{
		// The clone is created on the first call. After that the clone is only toggled when its
		// state differs. Its timer label is found by the original timer's name among the clone's
		// direct children.
		if (_tableHeaderClone == null) {
			_tableHeaderClone = NGUITools.AddChild(StaticHeaderAnchor.gameObject,TableHeader);
			_tableHeaderClone.SetActive(true);
			if (_tableHeaderClone != null) {
			
				Transform t = _tableHeaderClone.transform.Find(TableHeaderTimer.name);
				if (t != null) {
					_tableHeaderCloneTimer = t.GetComponent<UILabel>();
				}
			}
		}
		
		if (activate != _tableHeaderClone.activeSelf) {
			_tableHeaderClone.SetActive(activate);
		}
	}
	
	/// <summary>Update the teams, clearing the old ones</summary>
	private void UpdateTeams()
	{
		Debug.Log("UpdateTeams !");
		// Hides every pooled row first, so rows beyond the new team count stay hidden.
		ClearTable();
		if (_teams == null) {
			return;
		}
		for (int i = 0; i < _teams.Length; i++) {
			WorldCup.TeamRanking team = _teams[i];
			GameObject newRow = GetObjectFromPool(i);
			newRow.SetActive(true);
			// The index is zero-padded to three digits: index 7 becomes
			// "WorldCup_TeamRanking_007".
			newRow.name = "WorldCup_TeamRanking_" + i.ToString("D3");
			WorldCupRankingCountryRow comp = newRow.GetComponent<WorldCupRankingCountryRow>();
			if (comp != null) {
				comp.Configure(team,gameObject,"OnJoinButtonPressed","OnJoinButtonExpanded");
			}
		}
		RankingGrid.repositionNow = true;
		// Restarts the countdown from the status. A delta of 0 forces the label text to refresh
		// immediately.
		_counterTimeLeft = MonoSingleton<WorldCup>.Instance.CurrentStatus.CurrentSeasonTimeLeft;
		UpdateCounter(0f);
	}
	
	private void UpdateHeader()
	{
        UpdateRevelation();
        UpdateFirstTeam();
        UpdateGoldenBall();
	}
	
    /// <summary>Configure the revelation team</summary>
    private void UpdateRevelation()
    {
		// Hide the info by default
        RevelationTeam.Container.SetActive(false);
		// Check world cup status
		WorldCup.WorldCupStatus wcstatus = MonoSingleton<WorldCup>.Instance.CurrentStatus;
		if (wcstatus == null) {
            return;
        }
		// Check if we have no revelation team 
		if (wcstatus.revelationteam <= 0) {
            return;
        }
		// Get the team info
		WorldCup.TeamRanking team = wcstatus.GetTeamWithId(wcstatus.revelationteam);
		if (team == null || team.datosbaseequipo == null) {
            return;
        }
		// Create the UI info
		RevelationTeam.Container.SetActive(true);
		RevelationTeam.Name.text = team.datosbaseequipo.nombreequipo.ToUpper();
		// Places moved, in either direction. A team that went from 9th to 2nd shows 7.
		RevelationTeam.Quantity.text = Mathf.Abs(team.position - team.lastposition).ToString();
		if (team.datosbaseequipo.imagenescudo != null) {
			RevelationTeam.Flag.gameObject.SetActive(true);
			RevelationTeam.Flag.LoadTexture(Config.CDN,team.datosbaseequipo.imagenescudo);
		} else {
			RevelationTeam.Flag.gameObject.SetActive(false);
		}
		
    }
    
    /// <summary>Configure the first team</summary>
    private void UpdateFirstTeam()
    {
        WorldCup.WorldCupStatus wcstatus = MonoSingleton<WorldCup>.Instance.CurrentStatus;
		if (wcstatus == null) {
            return;
        }
		// Get the team info
		if (wcstatus.ranking == null || wcstatus.ranking.Length == 0) {
            return;
        }
		// Treats the first ranking entry as the leader. Unlike the other two cards, this container
		// is never hidden here.
		WorldCup.TeamRanking team = wcstatus.ranking[0];
		if (team == null || team.datosbaseequipo == null) {
            return;
        }
		// Create the UI info
		FirstTeam.Name.text = team.datosbaseequipo.nombreequipo.ToUpper();
        try {
	        FirstTeam.Quantity.text = String.Format(I18N.GetString("worldcup_firstplace_puntos"),team.points.ToString("D"));
        } catch(Exception ex) {
            PRINOTRADebug.LogWarning("WCRankingViewController:UpdateFirstTeam: Format error " + ex.Message);
        }
		if (team.datosbaseequipo.imagenescudo != null) {
			FirstTeam.Flag.gameObject.SetActive(true);
			FirstTeam.Flag.LoadTexture(Config.CDN,team.datosbaseequipo.imagenescudo);
		} else {
			FirstTeam.Flag.gameObject.SetActive(false);
		}
    }
    
    /// <summary>Configure the golden ball</summary>
    private void UpdateGoldenBall()
    {
		// Hide the info by default
        GoldenBall.Container.SetActive(false);
		// Check world cup status
		WorldCup.WorldCupStatus wcstatus = MonoSingleton<WorldCup>.Instance.CurrentStatus;
		if (wcstatus == null) {
            return;
        }
        // The golden ball card needs a revelation team id above 0 as well as a golden ball player.
        if (wcstatus.revelationteam <= 0) {
            return;
        }
		WorldCup.WorldCupStatus.GoldenBallPlayer player = wcstatus.goldenball;
		if (player == null) {
            return;
        }
        GoldenBall.Container.SetActive(true);
		GoldenBall.Name.text = player.name.ToUpper();
		GoldenBall.Quantity.text = player.points.ToString();
		WorldCup.TeamRanking team = MonoSingleton<WorldCup>.Instance.CurrentStatus.GetTeamWithId(player.idteam);
        if (team != null) {
			DatosBaseEquipo db = team.datosbaseequipo;
            if (db == null || db.imagenescudo == null) {
                GoldenBall.Flag.gameObject.SetActive(false);
            } else {
                GoldenBall.Flag.gameObject.SetActive(true);
                GoldenBall.Flag.LoadTexture(Config.CDN,db.imagenescudo);
            }
        } else {
            GoldenBall.Flag.gameObject.SetActive(false);
        }
    }    
    /// <summary>Update the timer</summary>
    private void UpdateCounter(float delta)
    {
		// Text is redrawn only when the rounded-up seconds cross a whole second, or when delta is
		// 0. With 10.2 s left and a delta of 0.3, secs is 11 and secsN is 10, so the labels
		// update. The minutes format is replaced by the hours format when Hours > 0, and by the
		// days format when Days > 0. Days, hours and minutes are always passed as arguments 0, 1
		// and 2.
		if (_counterTimeLeft >= 0) {
			int secs = (int)Mathf.Ceil(_counterTimeLeft);
			_counterTimeLeft-=delta;
			int secsN = (int)Mathf.Ceil(_counterTimeLeft);
			if (secs > secsN || delta == 0) {
				TimeSpan timeLeft = new TimeSpan(0,0,secsN);
				DateTime now = System.DateTime.Now.ToUniversalTime();
				string format = _formatMinutes;
				if (timeLeft.Hours > 0) {
					format = _formatHours;
				}
				if (timeLeft.Days > 0) {
					format = _formatDays;
				}
				try {
					format = String.Format(format,timeLeft.Days,timeLeft.Hours,timeLeft.Minutes);
					UpdateTimeLabels(format.ToUpper());
				} catch (Exception ex) {
					Debug.LogWarning("UpdateCounter: error formatting " + ex.Message);
				}
			}
		}
    }
    
	// Update the Header time labels
	private void UpdateTimeLabels(string time)
	{
		// The clone's timer label may not have been found, so only the original timer is
		// guaranteed.
		if (_tableHeaderCloneTimer != null) {
			_tableHeaderCloneTimer.text = time;
		}
		TableHeaderTimer.text = time;
	}
	
	/// <summary>Gets a game object from the pool</summary>
	private GameObject GetObjectFromPool(int index)
	{
		// An index past the end adds one new row under the grid and returns the last row. Because
		// UpdateTeams asks for indices in order, the new row lands at the requested index.
		if (index < 0) {
			return null;
		}
		if (index >= RowPool.Count) {
			GameObject newRow = NGUITools.AddChild(RankingGrid.gameObject,RankingPrefab);
			RowPool.Add(newRow);
			index = RowPool.Count - 1;
		}
		return RowPool[index];
	}
	
	/// <summary>Clears the table</summary>
	private void ClearTable()
	{
		for (int i = 0; i < RowPool.Count; i++) {
			RowPool[i].SetActive(false);
		}
	}
#endregion
}
