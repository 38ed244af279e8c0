/*
 * Keeps the client state of the World Cup mode and talks to the server through UtilidadesRedWC
 * coroutines. Every request method uses one shared busy flag. On success it replaces or patches
 * the cached season status, player action, team roster or last match result. It then reports
 * through TryCallConfirmCallback, which also queues a server message on failure. RefreshStatus
 * fills the season status that RefreshMatch, SetPlayerAction, RefreshRound and the signature code
 * depend on, so it must succeed first. Time-left values count down locally from the moment each
 * one was received.
 */
using System;
using System.Collections.Generic;
using PRINOTRA;

public class WorldCup : MonoSingleton<WorldCup> {

	/// <summary>
	/// Phase of the competition; Disabled is 0 and the others count up from 1 in declared order.
	/// </summary>
	public enum StatusType {
		Disabled = 0,
		WaitingNextMatch,
		InGame,
		Processing,
		WaitingNextRound,
		WaitingNextSeason
	}

	public enum SeasonRewardCategory {
		Invalid = 0,
	    SeasonPlace = 1,
	    GoldenBall = 2,
		RevelationTeam
	}

	/// <summary>
	/// GetRecompensaMisionFromSeasonRewards turns these explicit codes into reward fields.
	/// </summary>
	public enum SeasonRewardType {
		Shields = 1,
		Cash = 3,
		XP = 4,
		Item = 8,
	    SkillPoints = 9
	}

	public delegate void ConfirmCallback( bool ok );

	/// <summary>
	/// Null until RefreshStatus or ChangeSelection succeeds; the other requests only patch fields
	/// of it and fail while it is null.
	/// </summary>
	WorldCupStatus _currentStatus;
	public WorldCupStatus CurrentStatus {
		get { return _currentStatus; }
	}
   
    PlayerActionStatus _currenActionStatus;    
    public PlayerActionStatus CurrentActionStatus {
        get { return _currenActionStatus; }
    }
    

    MatchAppearance _lastMatchAppearance;
    public MatchAppearance LastMatchAppearance {
        get { return _lastMatchAppearance; }
    }

	TeamStatus _currentTeamStatus;
	public TeamStatus CurrentTeamStatus {
		get { return _currentTeamStatus; }
	}

	/// <summary>
	/// Single busy flag for every request: while it is set, a new call with a callback gets false
	/// at once. Each response handler clears it before anything else, so the callback can start the
	/// next request.
	/// </summary>
	bool _doingWCRequest = false;

	public class RefreshRoundStatus {
		public StatusType status;
		public long timeleft;

		public int currentround;
		public WorldCupStatus.MatchInfo[] matches;
	}
    
	/// <summary>
	/// Season snapshot filled from a response; timeleft and seasontimeleft are valid as of
	/// LastProcessedDate, and the Current* properties give the live values.
	/// </summary>
	public class WorldCupStatus {
		public int seasonid;
		public int matchduration;

		public StatusType status;
		public long timeleft;
		public long seasontimeleft;
		public long starttimestamp;
		public int teamid;

		public Match match;
		public TeamRanking[] ranking;
		public SeasonRewardContainer[] rewards;

		public RecompensaMision yourseasonreward;
		public RecompensaMision yourmatchreward;
		public RecompensaMision yourroundreward;

		public bool changefree;

		/// <summary>
		/// Unix time when the time-left fields were last set; ResetTimer writes it.
		/// </summary>
		public long LastProcessedDate;

		public int revelationteam;

		public GoldenBallPlayer goldenball;

		public int currentround;
		public int totalrounds;

		public List<RoundInfo> rounds;


		public class MatchInfo {
			public int idteam1, idteam2;
			public int points1, points2;
			public int goals1, goals2;

			public StatusType status;
			public long timeleft;
		}

		public class RoundInfo {
			public int idround;
			public MatchInfo[] matches;
		}

		public class GoldenBallPlayer {
			public string name;
			public string iduser;

			public int idteam;
			public int points;

			public Jugador_Fisico physical;
		}
		
		/// <summary>
		/// Lazily built id lookup; a miss is stored too, as a null entry, so later calls for that
		/// id return null without a scan.
		/// </summary>
		Dictionary<int,TeamRanking> _teamCache;

		/// <summary>
		/// Adds up the amounts of all rewards into one RecompensaMision. Example: Cash 100, Cash 50
		/// and XP 20 give creditos 150 and fama 20; Item rewards append their extra item. A null or
		/// empty array gives null.
		/// </summary>
		RecompensaMision GetRecompensaMisionFromSeasonRewards(SeasonReward[] rewards) {
			if ( rewards == null || rewards.Length < 1 )
				return null;
			
			RecompensaMision re = new RecompensaMision();

			for ( int i = 0; i < rewards.Length; ++i ) {
				SeasonReward sr = rewards[i];

				switch ( sr.tipo ) {
					case SeasonRewardType.Cash:
						re.creditos += sr.cantidad;
						break;
					case SeasonRewardType.Shields:
						re.escudos += sr.cantidad;
						break;
					case SeasonRewardType.XP:
						re.fama += sr.cantidad;
						break;
                    case SeasonRewardType.SkillPoints:
                        re.phabilidad += sr.cantidad;
                        break;
                    case SeasonRewardType.Item:
						if ( re.objetos == null )
							re.objetos = new List<Item>();

						re.objetos.Add(sr.extra);
						break;
				}
			}

			return re;
		}

        RecompensaMision GetSeasonReward() {
			return yourseasonreward;
		}

		/// <summary>
		/// Example: timeleft 600 received 100 seconds ago gives 500; the value goes negative once
		/// the time has passed.
		/// </summary>
		public long CurrentTimeLeft {
			get {
				long timeProcessed = PlatformInfo.UnixTime - LastProcessedDate;
				return timeleft - timeProcessed;
			}
		}

		public long CurrentSeasonTimeLeft {
			get {
				long timeProcessed = PlatformInfo.UnixTime - LastProcessedDate;
				return seasontimeleft - timeProcessed;
			}
		}

		/// <summary>
		/// Run on every newly received or patched status so the countdown starts from now and
		/// positions match the ranking order.
		/// </summary>
		public void PostProcessData() {
			ResetTimer();

            RecalculateTeamRankings();
		}

		/// <summary>
		/// Returns a new array with 100 generated rows appended: name MASILLA_i, level 1 to 99,
		/// user id "0", points 10 to 999. They use the RankingEntry field layout and are sorted by
		/// points, highest first.
		/// </summary>
		string[][] GenRandomPlayers( string[][] ranking) {
			if ( ranking == null )
				return null;

			List<string[]> newranking = new List<string[]>(ranking);

			const int NUM_PLAYERS = 100;

			for ( int i = 0; i < NUM_PLAYERS; ++i ) {
				string level = UnityEngine.Random.Range(1,100).ToString();
				string points = UnityEngine.Random.Range(10,1000).ToString();

				string[] player = new string[] {
					"MASILLA_" + i,
					level, "0", points
				};

				newranking.Add(player);
			}
			
			// ordenamos por puntos, de mayor a menor
			newranking.Sort((x,y) => {
				int px = int.Parse(x[3]);
				int py = int.Parse(y[3]);

				// A negative result puts x first when it has more points; points stay small here,
				// so the subtraction cannot overflow.
				return py - px;
			});
			
			return newranking.ToArray();
		}

		public void ResetTimer() {
			LastProcessedDate = PRINOTRA.PlatformInfo.UnixTime;
		}

		/// <summary>
		/// Positions are 1-based and taken only from array order, so ranking must already be in
		/// standing order.
		/// </summary>
		public void RecalculateTeamRankings() {
			if ( ranking != null ) {
				for ( int i = 0; i < ranking.Length; ++i ) {
					ranking[i].position = i + 1;
				}
			}
		}

		/// <summary>
		/// Null when there is no ranking; otherwise the cached or scanned team, or null if no team
		/// has that id.
		/// </summary>
		public TeamRanking GetTeamWithId( int id) {
			if ( ranking == null || ranking.Length <= 0 )
				return null;

			if ( _teamCache == null )
				_teamCache = new Dictionary<int, TeamRanking>(ranking.Length);

			TeamRanking re = null;

			if ( !_teamCache.TryGetValue(id, out re) ) {
				re = GetTeamWithIdInternal(id);
				_teamCache.Add(id, re);
			}
			
			return re;
			
		}

		TeamRanking GetTeamWithIdInternal(int id) {
			if ( ranking != null ) {
				foreach ( TeamRanking team in ranking ) {
					if ( id == team.idteam )
						return team;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the team in the current match that is not ours, or 0 with no match. Example:
		/// teamid 5 and a match of 5 against 9 gives 9.
		/// </summary>
		public int GetOtherTeamId() {
			if ( match == null )
				return 0;

			if ( match.idteam1 != teamid )
				return match.idteam1;

			return match.idteam2;
		}
	}

	public class PlayerActionStatus {
		public StatusType status;
		public long timeleft;
		public long idmatch;
		public ActionRival rival;
		public Retos.LineaPartido actionmatch;

		public class ActionRival {
			public string name;
			public long iduser;
			public Jugador_Fisico physical;
		}
	}

    public class MatchAppearance
    {
        public int pointsearned;
        public int pointswin;
        public int pointslose;
        public int appearancewin;
        public int appearancelose;
    }
    
	public class RefreshMatchStatus {
		public long timeleft;
		public StatusType status;
		public Match match;
        public MatchAppearance matchappearance;        
	}

	
	/// <summary>
	/// Clears the cached data only; the busy flag is left as it is.
	/// </summary>
	public void ClearData() {		 
        _currenActionStatus = null;
		_currentStatus = null;
		_currentTeamStatus = null;        
        _lastMatchAppearance = null;
	}
	
	
	/// <summary>
	/// On success the whole season status is replaced by the response.
	/// </summary>
	public void RefreshStatus(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GetData(delegate(ErrorRedBase error, WorldCupStatus respuesta) {
			_doingWCRequest = false;
						
			if ( error != null && error.isOK && respuesta != null ) {

				respuesta.PostProcessData();

				_currentStatus = respuesta;
				TryCallConfirmCallback(callback, true, error);
			} else {
				TryCallConfirmCallback(callback, false, error);
			}
		}));
	}

	public void GetPlayerAction(ConfirmCallback callback) {
        if (_doingWCRequest && callback != null) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GetPlayerAction(delegate(ErrorRedBase error, PlayerActionStatus respuesta) {
			_doingWCRequest = false;
						
			if ( error != null && error.isOK && respuesta != null ) {
                if(respuesta.actionmatch != null)
                {
                    // The action match is marked as an ACCION line before it is cached.
                    respuesta.actionmatch.tipo = Retos.TipoLinea.ACCION;
                }
                
				_currenActionStatus = respuesta;
                
                
                // Copying status and time left with ResetTimer keeps the season countdown in step
                // with the action just received.
                if (_currentStatus != null)
                {
                    _currentStatus.status = respuesta.status;
					_currentStatus.timeleft = respuesta.timeleft;                    
					_currentStatus.ResetTimer();
                }

				TryCallConfirmCallback(callback, true, error);

			} else {
				TryCallConfirmCallback(callback, false, error);
			}
		}));
	}

	// Refrescamos nuestro partido actual
	public void RefreshMatch(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}

        _doingWCRequest = true;
        // Only patches match, status and time left, so the season status must already exist.
        StartCoroutine(UtilidadesRedWC.RefreshMatch(delegate (ErrorRedBase error, RefreshMatchStatus respuesta) {
            _doingWCRequest = false;

            if (error != null && error.isOK && respuesta != null) {
                if (_currentStatus != null)
                {
                    _currentStatus.match = respuesta.match;
                    _currentStatus.status = respuesta.status;
                    _currentStatus.timeleft = respuesta.timeleft;

                    _currentStatus.PostProcessData();

                    TryCallConfirmCallback(callback, true, error);
                }
                else
                {
                    PRINOTRADebug.LogWarning("WorldCup:RefreshMatch: Status = null. Please call GetData first !");
                    TryCallConfirmCallback(callback, false, error);
                }
            }
            else {
                TryCallConfirmCallback(callback, false, error);
            }
		}));
	}

	/// <summary>
	/// Builds the MD5 signature sent with a match result. It needs CurrentActionStatus,
	/// CurrentStatus and Config.Cuenta to be set, or it throws. Example: win with rival 12, user
	/// 345, match 678 hashes "{key}_12_345_678_0:0_1_0_0:0".
	/// </summary>
	string CalcularFirmaCifrada( bool win) {
        long idPartido = _currenActionStatus.idmatch;

        long idEquipoRival = _currentStatus.GetOtherTeamId();

        // Placeholder order is key, rival, user, match, then 0:0, win and loss flags, 0:0; index 7
        // sits before 3 on purpose to follow this order.
        string format = "{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}_{8}:{9}";

		//Añadimos dos ceros extra para añadir la publicidad

        string str = string.Format(format,
            new object[] { CryptoManager.GlobalKey, idEquipoRival, Config.Cuenta.idusuario,
		        0,0,(win) ? 1 : 0,(win) ? 0 : 1,
                idPartido,
                0, 0});


		return ComunRed.Md5Sum(str);
	}

    
    //Finalizamos el partido actual
    public void SetPlayerAction(bool win, ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}

		_doingWCRequest = true;

		Retos.DataSetPartido setmatch = new Retos.DataSetPartido();

		setmatch.ganadas = ((win) ? 1 : 0);
		setmatch.perdidas = ((win) ? 0 : 1);

		string validationSign = CalcularFirmaCifrada(win);

		// The match id is cast from long to int for this call.
		StartCoroutine(UtilidadesRedWC.SetPlayerAction(
			(int) _currenActionStatus.idmatch, setmatch, validationSign,
			delegate(ErrorRedBase error, RefreshMatchStatus respuesta) {
				_doingWCRequest = false;

				if ( error != null && error.isOK && respuesta != null ) {
                    if (_currentStatus != null)
                    {                        
                        // The last match result is cached only when a season status exists.
                        _lastMatchAppearance = respuesta.matchappearance;
                        _currentStatus.match = respuesta.match;
                        _currentStatus.status = respuesta.status;
                        _currentStatus.timeleft = respuesta.timeleft;

                        _currentStatus.PostProcessData();

                        // Reschedules the "match over" reminder to fire when the newly received
                        // time left runs out.
                        ScheduleMatchLocalNotification(_currentStatus.timeleft);
                        TryCallConfirmCallback(callback, true, error);
                    }
                    else
                    {
                        PRINOTRADebug.LogWarning("WorldCup:SetPlayerAction: Status = null. Please call GetData first !");
                        TryCallConfirmCallback(callback, false, error);
                    }
				}
                else {
					TryCallConfirmCallback(callback, false, error);
				}
			}));
	}

	void ClearMatchLocalNotification() {
		PushMsgManager.ClearLocalNotificationWithId("worldcup_match");
	}

	/// <summary>
	/// Clearing first leaves at most one pending "worldcup_match" notification.
	/// </summary>
	void ScheduleMatchLocalNotification(long time_left) {
		PushMsgManager.ClearLocalNotificationWithId("worldcup_match");

		long end_time_left = time_left;
		PushMsgManager.PushLocalNotification(
			end_time_left,
			"worldcup_match", I18N.GetString("worldcup_push_partido_terminado"),
			I18N.GetString("mensaje_push_jugar").ToUpper());
	}

	/// <summary>
	/// The callback runs first; on failure the error is then queued as a server message.
	/// </summary>
	void TryCallConfirmCallback(ConfirmCallback cb, bool ok, ErrorRedBase err) {
		if ( cb != null )
			cb(ok);

		if ( !ok )
			ColaMensajes.EncolarMensajeBasicoServer(err);
	}

	// Cambiamos de equipo o seleccionamos uno nuevo
	public void ChangeSelection(int teamId, ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
        
        _doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.ChangeTeam(teamId,
			delegate(ErrorRedBase error, WorldCupStatus respuesta) {
				_doingWCRequest = false;
							
				if ( error != null && error.isOK && respuesta != null ) {
                    respuesta.PostProcessData();

					_currentStatus = respuesta;

					// nuestros integrantes se quedan invalidos, actualizarlos
					_currentTeamStatus = null;                    

                    // The match reminder belonged to the old team's match, so it is dropped.
                    ClearMatchLocalNotification();
                    
                    TryCallConfirmCallback(callback,true,error);
				} else {
				
					TryCallConfirmCallback(callback, false, error);
				}
			} ));
	}

	// Solicitamos las recompensas de nuestro partido
	public void GetMatchReward(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		// The response text is ignored and no cached state changes; success depends only on
		// err.isOK.
		StartCoroutine(UtilidadesRedWC.GiveMatchReward(
			delegate(ErrorRedBase err, string dummy) {
				_doingWCRequest = false;

				if ( err != null && err.isOK ) {
					TryCallConfirmCallback(callback, true, err);
				} else {
					TryCallConfirmCallback(callback, false, err);
				}
			}));
	}

	// Solicitamos las recompensas de final de ronda
	public void GetRoundReward(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GiveRoundReward(
			delegate(ErrorRedBase err, string dummy) {
				_doingWCRequest = false;

				if ( err != null && err.isOK ) {
					TryCallConfirmCallback(callback, true, err);
				} else {
					TryCallConfirmCallback(callback, false, err);
				}
			}));
	}

	// Solicitamos las recompensas de final de temporada
	public void GetSeasonReward(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GiveSeasonReward(
			delegate(ErrorRedBase err, string dummy) {
				_doingWCRequest = false;
				if ( err != null && err.isOK ) {
				
					TryCallConfirmCallback(callback, true, err);
				} else {
					
					TryCallConfirmCallback(callback, false, err);
				}
			}));
	}

	// Nos traemos los datos inciales del equipo
	public void GetNationalTeam(ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GetNationalTeam(
			delegate(ErrorRedBase err, TeamStatus status) {
				_doingWCRequest = false;
				if ( err != null && err.isOK && status != null ) {

					_currentTeamStatus = status;
					// currentpage is 1-based, so it is turned into the 0-based page index used for
					// member offsets.
					_currentTeamStatus.UpdateMembersFromPage(_currentTeamStatus.currentpage - 1);

					TryCallConfirmCallback(callback, true, err);
				} else {
					TryCallConfirmCallback(callback, false, err);
				}
			}));
	}

	// Nos traemos la pagina X del equipo
	public void GetNationalTeam(int page, ConfirmCallback callback) {
		if ( _doingWCRequest && callback != null ) {
			callback(false);
			return;
		}
		
		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.GetNationalTeam(page,
			delegate(ErrorRedBase err, TeamStatus status) {
				_doingWCRequest = false;

				// Needs a roster from the parameterless overload; without one the call fails and
				// nothing is merged.
				if ( err != null && err.isOK && _currentTeamStatus != null && status != null ) {
					_currentTeamStatus.members = status.members;
					_currentTeamStatus.totalmembers = status.totalmembers;
					_currentTeamStatus.membersperpage = status.membersperpage;
					                    
                    _currentTeamStatus.UpdateMembersFromPage(page - 1);

                    TryCallConfirmCallback(callback, true, err);
				} else {

					TryCallConfirmCallback(callback, false, err);
				}
			}));
	}

	// Refresca la Ronda actual
	public void RefreshRound(ConfirmCallback callback) {
		if (_doingWCRequest && callback != null) {
			callback(false);
			return;
		}

		_doingWCRequest = true;
		StartCoroutine(UtilidadesRedWC.RefreshRound(delegate(ErrorRedBase err, RefreshRoundStatus status) 
		{
			_doingWCRequest = false;
			if (err != null && err.isOK && _currentStatus != null && status != null) {
				_currentStatus.status = status.status;
				_currentStatus.timeleft = status.timeleft;
				_currentStatus.ResetTimer();

				_currentStatus.currentround = status.currentround;

				if ( _currentStatus.rounds == null )
					_currentStatus.rounds = new List<WorldCupStatus.RoundInfo>();

				// The round is matched by id: an existing entry gets the new matches, otherwise a
				// new entry is added.
				int index = _currentStatus.rounds.FindIndex(
					round => round.idround == _currentStatus.currentround);
				
				if ( index >= 0 ) {
					_currentStatus.rounds[index].matches = status.matches;
				} else {
                    WorldCupStatus.RoundInfo newR = new WorldCupStatus.RoundInfo ();
                    newR.idround = _currentStatus.currentround;
                    newR.matches = status.matches;
                    _currentStatus.rounds.Add(newR);
				}

				TryCallConfirmCallback(callback, true, err);
			} else {

				TryCallConfirmCallback(callback, false, err);
			}
		} 
		));
	}
    

	public class Match {
		public int idmatch;

		public int idteam1, idteam2;
		public int points1, points2;
		public int goals1, goals2;
		public int tickets;

		public string[][] ranking1,ranking2;

		public enum RankingType {
			Local = 0,
			Visitor = 1
		}

		/// <summary>
		/// Returns 0 when the chosen side has no ranking.
		/// </summary>
		public int GetRankingLength(RankingType type) {
			string[][] ranking = null;

			switch ( type ) {
				case RankingType.Local:
					ranking = ranking1;
					break;
				
				case RankingType.Visitor:
					ranking = ranking2;
					break;
			}

			if ( ranking == null )
				return 0;

			return ranking.Length;
		}

		/// <summary>
		/// Returns null for a missing ranking or an index outside 0..Length-1; the entry wraps the
		/// same row array.
		/// </summary>
		public RankingEntry GetRankingEntry(RankingType type, int i) {
			string[][] ranking = null;

			switch ( type ) {
				case RankingType.Local:
					ranking = ranking1;
					break;
				
				case RankingType.Visitor:
					ranking = ranking2;
					break;
			}

			if ( ranking == null || i < 0 || i >= ranking.Length )
				return null;

			return new RankingEntry(){
				fields = ranking[i]
			};
		}

		/// <summary>
		/// Row layout: 0 name, 1 level, 2 user id, 3 points, 4 position.
		/// </summary>
		public class RankingEntry {
			public string[] fields;

			public string Name { get { return fields[0]; } }
			public int Level { get { return getIntField(1); } }
			public string LevelStr { get { return getStringField(1); } }

			public int Points { get { return getIntField(3); } }
			public string PointsStr { get { return getStringField(3); } }

			public int UserId { get { return getIntField(2); } }
			public string UserIdStr { get { return getStringField(2); } }

			public int Position { get { return getIntField(4); } }
			public string PositionStr { get { return getStringField(4); } }

			/// <summary>
			/// Returns 0 for an index out of range or text that does not parse, such as "abc".
			/// </summary>
			int getIntField(int i) {
				int num = 0;
				if ( i < fields.Length && i >= 0 ) {
					int.TryParse(fields[i], out num);
				}

				return num;
			}

			string getStringField(int i) {
				if ( i < fields.Length && i >= 0 )
					return fields[i];

				return string.Empty;
			}
		}
	}

	public class TeamRanking {
		public bool freechange;

		public int idteam;
		public int members;
		public int points;
		public int lastposition;
		public int position;

		public int pj;
		public int pg;
		public int pe;
		public int pp;
		public int changecost;

		public DatosBaseEquipo datosbaseequipo;

		/// <summary>
		/// False when no instance or season status exists yet; otherwise true for the team the
		/// player belongs to.
		/// </summary>
		public bool isplayer {
			get {
				if ( MonoSingleton<WorldCup>.Instance == null )
					return false;

				if ( MonoSingleton<WorldCup>.Instance.CurrentStatus == null )
                {                    
					return false;
				}

				return idteam == MonoSingleton<WorldCup>.Instance.CurrentStatus.teamid;
			}
		}
	}

	public class TeamStatus {
		public class TeamMember {
			public long iduser;
			public string name;
			public int level;
			public long points;

			public Equipo equipment;
			public Jugador_Habilidades skills;
			public Jugador_Fisico physical;

			public DatosBaseEquipo datosbaseequipo;
		}

		public TeamMember[] members;
		public long totalmembers;
		public long membersperpage;
		public int currentpage;
		public int yourposition;


		public TeamRanking teamdata;

		Dictionary<int,TeamMember> _membersDictionary;

		/// <summary>
		/// Moves the current page into the dictionary keyed by overall index and then clears
		/// members, so repeated calls do not store it again. Example: membersperpage 20 and page 2
		/// give offset 40, so members[0] becomes key 40.
		/// </summary>
		public void UpdateMembersFromPage(int page_number) {
			if ( members != null ) {
				if ( _membersDictionary == null )
					_membersDictionary = new Dictionary<int, TeamMember>();
				
				int offset = page_number * (int) membersperpage;
				for ( int i = 0; i < members.Length; ++i ) {
					_membersDictionary[i + offset] = members[i];
				}

                members = null;
			}
		}

		/// <summary>
		/// Index is the overall member position; null if that page has not been loaded.
		/// </summary>
		public TeamMember GetMember( int i ) {
			TeamMember re = null;
			if ( _membersDictionary != null )
				_membersDictionary.TryGetValue(i, out re);

			return re;
		}

		/// <summary>
		/// Linear scan of the loaded members; -1 when the id is not among them.
		/// </summary>
		public int GetIndexForMemberId( int id) {
			if ( _membersDictionary == null )
				return -1;

			foreach ( var kpv in _membersDictionary ) {
				if ( kpv.Value.iduser == id )
					return kpv.Key;
			}

			return -1;
		}
	}

    public class SeasonRewardContainer
    {
		public SeasonReward[] rewards;
		public SeasonRewardCategory type;
		/// <summary>
		/// from and to bound the range of places this container applies to.
		/// </summary>
		public int from, to;
		public string color = string.Empty;
	}
	
    public class SeasonReward {
		public SeasonRewardType tipo;
		public int cantidad;

		public int idpremio;
		public global::ImagenCacheable imagen;
		
		public Item extra;
	}
}
