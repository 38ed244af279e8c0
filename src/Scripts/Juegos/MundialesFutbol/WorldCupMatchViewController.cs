/*
 * Drives the World Cup match screen from a WorldCup.WorldCupStatus taken from the WorldCup
 * singleton. InitialSetup runs on enable, on regained focus and on unpause. It pulls the status
 * and redraws through UpdateStatus when a redraw is flagged or the processed date has not gone
 * backward. It then restarts a once-per-second polling coroutine that asks for a match or status
 * refresh after InGameRefreshInterval has passed. UpdateStatus resets every widget and picks one
 * Configure path by status type; those paths fill team views, result, rankings and rewards and arm
 * the single shared countdown that Update ticks each frame. Every countdown's end callback asks
 * for a status refresh, and a flagged status is redrawn on a later Update.
 */
using UnityEngine;
using PRINOTRA;
using StatusType = WorldCup.StatusType;
using TeamRanking = WorldCup.TeamRanking;

/// <summary>
/// World Cup view controller.
/// 
/// This controller sets initial data, but doesn't clear it onDisable. If we do, we will cause 
/// flicker on every open because of the sound/animation initialization. So, we are leaving the
/// data, processes and animations running in background. Make sure the world cup view is doesn't
/// perform unwanted actions on background.
/// </summary>
public class WorldCupMatchViewController : MonoBehaviour
{
	/// <summary>
	/// Compared in InGameAutoRefresh against the gap between PlatformInfo.UnixTime and the last
	/// processed date; with 30, a status processed at 1000 triggers a refresh once UnixTime reaches
	/// 1031.
	/// </summary>
	public float InGameRefreshInterval = 30.0f;	
	/// <summary>
	/// Seconds PointsEarnedAnimation waits after writing the "+N" label before playing the grow
	/// animation.
	/// </summary>
	public float PointsAnimationDelay = 0.5f;
	
	/// <summary>
	/// Disabled by InitialSetup while the status is InGame and re-enabled in OnDisable.
	/// </summary>
	public Camera MainCamera;
	public UIAlphaFader Fader;
	/// <summary>
	/// Target of the RefreshStatus message sent with DontRequireReceiver, so a missing handler is
	/// not an error.
	/// </summary>
	public GameObject Controller;

	public GameObject MatchView;
	public WaitingView waitingView;
	
	public TeamView LocalTeamView;
	public TeamView VisitorTeamView;
	public CenterView MatchTimeView;
	public ComingSoonView ViewComingSoon;
	public MatchFinishedView FinishedMatchView;
	
	public WorldCupMatchPlayersController LocalPlayersController;
	public WorldCupMatchPlayersController VisitorPlayersController;
	
	public GameObject btnContinue;
	public GameObject btnGetRewards;
	public UILabel lblTicketCost;
	
	public UILabel lblTimeLeftMatch;
	public UISprite sprTickets;
	
	public FieldRandomPlayers RandomPlayersRoot;
	
	public UILabel lblCurrentRound;

    /// <summary>
    /// Match-start countdown formats, reloaded in UpdateStatus and chosen in UpdateWaitingTimer;
    /// each receives hours, minutes and seconds as {0}, {1}, {2}.
    /// </summary>
    private string _waitingFormatSeconds;
    private string _waitingFormatMinutes;
    private string _waitingFormatHours;

    /// <summary>
    /// Formats for the countdown in lblTimeLeftMatch, chosen in ProcessingTimerUpdate with the same
    /// hours, minutes, seconds arguments.
    /// </summary>
    private string _waitingRoundFormatMinutes;
    private string _waitingRoundFormatHours;
    private string _waitingRoundFormatSeconds;

    /// <summary>
    /// Set by the CurrentStatus setter and InGameTimerFinished; Update polls it every frame and
    /// CheckUpdateStatus clears it when it redraws.
    /// </summary>
    private bool _updateStatusRequested = false;
    /// <summary>
    /// True while InGameAutoRefresh waits for a refresh in flight; cleared by the RefreshMatch
    /// callback or by InitialSetup.
    /// </summary>
    private bool _refreshRequested = false;

    public WorldCup.WorldCupStatus CurrentStatus
    {
        get { return _worldCupStatus; }
        // The comparison is by reference, so assigning the same object flags nothing.
        // CheckUpdateStatus later replaces the stored value with the singleton's status whenever
        // the two differ.
        set
        {
            if (_worldCupStatus != value)
            {
                _worldCupStatus = value;
                _updateStatusRequested = true;
            }
        }
    }

    private WorldCup.WorldCupStatus _worldCupStatus = null;    
    
    private delegate void TimerEndedCallback();
    /// <summary>
    /// Receives the frame's elapsed time, the seconds still left and the countdown's starting
    /// value.
    /// </summary>
    private delegate void TimerUpdateCallback(float elapsed, float remaining, float initial);
    
    /// <summary>
    /// State of the one active countdown; ConfigureInternalTimer overwrites all four fields, so
    /// arming a timer drops the previous one's callbacks.
    /// </summary>
    private TimerUpdateCallback _timerUpdateCallback = null;    
    private TimerEndedCallback _timerEndedCallback = null;
	
    /// <summary>
    /// Update ticks this only while it is positive, so setting it to 0 ends the countdown.
    /// </summary>
    private float _timerTimeLeft = 0.0f;
    private float _timerInitialTime = 0.0f;

    /// <summary>
    /// LastProcessedDate of the status last drawn; also the baseline for the refresh interval in
    /// InGameAutoRefresh.
    /// </summary>
    private long _lastProcessedDate = 0;

    /// <summary>
    /// Releases any wait the polling loop is stuck in, hides the main camera during a live match,
    /// redraws if needed and restarts the polling loop.
    /// </summary>
    private void InitialSetup()
    {
        _refreshRequested = false;

        if (MainCamera != null && _worldCupStatus != null && _worldCupStatus.status == StatusType.InGame)
        {
            MainCamera.enabled = false;
        }

        CheckUpdateStatus();


        // Stopping by name first keeps a single polling loop, since InitialSetup runs on every
        // enable, focus gain and unpause.
        StopCoroutine("InGameAutoRefresh");
        StartCoroutine("InGameAutoRefresh");
    }

    public void OnEnable()
    {
        // Fades the view in over 0.3 seconds from its current alpha before the data setup runs.
        Fader.FadeFromCurrent(false, 0.0f, 0.3f, true);
        
        InitialSetup();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Regaining focus re-reads the singleton, so a status that changed while the app was
            // in the background is drawn.
            InitialSetup();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            InitialSetup();
        }
    }

    private void CheckUpdateStatus()
    {
        // check with the instance, in case it was updated.
        if (MonoSingleton<WorldCup>.Instance.CurrentStatus != _worldCupStatus)
        {
            _worldCupStatus = MonoSingleton<WorldCup>.Instance.CurrentStatus;
        }


        if (_worldCupStatus != null)
        {
            // just update if the status was requested, or the dates don't match.
            if (_updateStatusRequested || _lastProcessedDate <= _worldCupStatus.LastProcessedDate)
            {
                // Equal dates pass the <= test, so a refresh that returns the same date still
                // redraws; an older date only redraws when flagged. Example: stored 500 and status
                // 500 redraws, status 480 does not unless _updateStatusRequested is set.
                _lastProcessedDate = _worldCupStatus.LastProcessedDate;
                _updateStatusRequested = false;
                UpdateStatus(_worldCupStatus);
            }
        }
        else
        {
            // The polling loop skips its refresh check while the status is null, so nothing is
            // requested until the singleton provides one.
            PRINOTRADebug.LogWarning("WCMatchViewController: Received null status !");
        }
    }


    public void OnDisable()
    {
        // Restores the camera that InitialSetup may have hidden.
        if (MainCamera != null)
        {
            MainCamera.enabled = true;
        }
    }

    public void UpdateRewards()
    {
        // Needs a non-null status; any one of the match, round or season rewards counts as having
        // rewards.
        bool hasRewards = _worldCupStatus.yourmatchreward != null ||
                          _worldCupStatus.yourroundreward != null ||
                          _worldCupStatus.yourseasonreward != null;

		// With the waiting panel showing, only the season-rewards button is touched and the match
		// view's buttons and label stay as they are.
		if (waitingView.Container.activeSelf) {
			// when we have a seasonreward and we are in the waiting season view, 
			// we change the "GO NEXT" button to "GET REWARDS"
			waitingView.btnGetSeasonRewards.SetActive(hasRewards);
			return;
		}

        btnGetRewards.SetActive(hasRewards);

        bool processing = _worldCupStatus.status == StatusType.Processing;
        bool waitingnextmatch = _worldCupStatus.status == StatusType.WaitingNextMatch;

        // Of the callers here, Processing and WaitingNextMatch both reach this method, so the
        // label and its countdown are used only for WaitingNextRound with a match and no rewards.
        bool hideLabelTimeLeft = !hasRewards && !processing && !waitingnextmatch;
        lblTimeLeftMatch.gameObject.SetActive(hideLabelTimeLeft);
        if (hideLabelTimeLeft)
        {            
            // When this countdown ends, ProcessingTimerFinished asks the controller for a new
            // status.
            ConfigureInternalTimer(_worldCupStatus.CurrentTimeLeft, ProcessingTimerUpdate, ProcessingTimerFinished);
        }
    }

	/// <summary>
	/// Leaves the request itself to whatever component on Controller handles RefreshStatus; nothing
	/// here clears _refreshRequested afterwards.
	/// </summary>
	private void RefreshStatus() {
        Debug.Log("WCMatchViewController:RefreshStatus ");
		Controller.SendMessage("RefreshStatus", SendMessageOptions.DontRequireReceiver);
	}
    
	// This coroutine keeps refreshing the match status in game, to update score and playerRankings
    private System.Collections.IEnumerator InGameAutoRefresh()
    {
        while (true)
        {
            // Ticks once a second; a refresh is only sent once InGameRefreshInterval has passed
            // since the last processed date.
            yield return new WaitForSeconds(1.0f);

            if (_worldCupStatus == null)
            {
                continue;
            }

            // Attempting to fix issue where refresh would repeat in short iterations when refresh failed.
			// This rate of refreshing would consume lots of data by sending GetMatchDetailsChampionnship pack etc.
            if (PlatformInfo.UnixTime - _lastProcessedDate > InGameRefreshInterval)
            {
                Debug.Log("InGameAutoRefresh: Time interval elapsed ");
                // Set before the request so the wait loop below blocks further requests until the
                // flag is cleared.
                _refreshRequested = true;

                // requests inform in game and processing
                if (_worldCupStatus.status == StatusType.InGame)
                {
                    // Only a live match uses the match refresh, whose callback clears the flag.
                    RefreshMatch();
                }
                else  if(_worldCupStatus.status == StatusType.Processing || _worldCupStatus.status == StatusType.Disabled)
                {
                    RefreshStatus();
                }
                else
                {
                    // Other states need no polling, so there is nothing to wait for.
                    _refreshRequested = false;
                }

                // wait to finish already exists refresh processes.
                while (_refreshRequested)
                {
                    // After RefreshMatch the callback clears the flag; after RefreshStatus only
                    // InitialSetup clears it, and it also restarts this loop.
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    private void RefreshMatch()
    {
        // Whatever the outcome, the callback releases InGameAutoRefresh's wait.
        MonoSingleton<WorldCup>.Instance.RefreshMatch(delegate(bool ok)
        {
            _refreshRequested = false;
			// Refreshes correct only if request succeded
			if (ok)
				CheckUpdateStatus();
        });
    }
    
    /// <summary>
    /// Resets every widget to its empty state before the chosen Configure path turns on only what
    /// that state needs, so switching states leaves no stale buttons, labels or result banners.
    /// </summary>
    private void UpdateStatus(WorldCup.WorldCupStatus status)
    {
        LocalTeamView.Clear();
        VisitorTeamView.Clear();
        RandomPlayersRoot.gameObject.SetActive(false);

        lblTimeLeftMatch.gameObject.SetActive(false);
        
        FinishedMatchView.Container.SetActive(false);
        
        MatchTimeView.Clear();
        
        btnContinue.SetActive(false);
        btnGetRewards.SetActive(false);
        ViewComingSoon.Container.SetActive(false);
        
        UpdateCurrentRound();

        // Reloaded on each redraw, before any Configure path arms a timer that formats with them.
        _waitingFormatSeconds = I18N.GetString("worldcup_empieza_en_minutos");
        _waitingFormatMinutes = I18N.GetString("worldcup_empieza_en_horas");
        _waitingFormatHours = I18N.GetString("worldcup_empieza_en_dias");
        
        _waitingRoundFormatMinutes = I18N.GetString("worldcup_jornada_empieza_en_minutos");
        _waitingRoundFormatHours = I18N.GetString("worldcup_jornada_empieza_en_horas");
        _waitingRoundFormatSeconds = I18N.GetString("worldcup_jornada_empieza_en_segundos");

        // A status value not listed here leaves the view in its reset state.
        switch (status.status)
        {
            case StatusType.Disabled:
                ConfigureInMatch(false);
                ConfigureDisabled();
                break;

            case StatusType.InGame:
                ConfigureInMatch(true);
                ConfigureInGame();
                break;

            case StatusType.Processing:
                ConfigureInMatch(true);
                ConfigureMatchFinished();
                break;

            case StatusType.WaitingNextMatch:
                ConfigureInMatch(true); 
                ConfigureWaitingMatch();
                break;
                
            case StatusType.WaitingNextRound:
                // A round wait may or may not carry a match; without one the waiting panel is
                // shown.
                ConfigureInMatch(_worldCupStatus.match != null);
                ConfigureWaitingRound();
                break;

            case StatusType.WaitingNextSeason:
                ConfigureInMatch(false);
                ConfigureWaitingSeason();
                break;
        }
    }

    private void ConfigureInMatch(bool match)
    {
        // The match view and the waiting panel are never shown together.
        MatchView.SetActive(match);
        waitingView.Container.SetActive(!match);
    }

    private void ConfigureDisabled()
    {

    }

    /// <summary>
    /// ConfigureTeams must run before ConfigurePlayersRanking, which copies the team colours it
    /// sets; the status must carry a match.
    /// </summary>
    private void ConfigureInGame()
    {
        ConfigureTeams();
        ConfigureInGameTimer();
        ConfigureRandomPlayers();
        ConfigurePlayersRanking();
        
        btnContinue.SetActive(true);
        btnGetRewards.SetActive(false);
        
        lblTicketCost.text = _worldCupStatus.match.tickets.ToString();
    }

    /// <summary>
    /// Returns null when the team or its base data is missing from the ranking, leaving what the
    /// field shows to FieldRandomPlayers.
    /// </summary>
    private ImagenCacheable getImageLowForId(int teamid)
    {
        var team = _worldCupStatus.GetTeamWithId(teamid);
        if (team == null)
        {
            return null;
        }

        var loBaseTeam = team.datosbaseequipo;
        if (loBaseTeam == null)
        {
            return null;
        }
        return loBaseTeam.imagenlow;
    }

    private void ConfigureRandomPlayers()
    {
        RandomPlayersRoot.gameObject.SetActive(true);
        RandomPlayersRoot.ConfigureTeams(getImageLowForId(_worldCupStatus.match.idteam1), getImageLowForId(_worldCupStatus.match.idteam2));
    }

    /// <summary>
    /// Draws teams, result and rankings and then the reward buttons; used for Processing and for a
    /// round wait that still has a match.
    /// </summary>
    private void ConfigureMatchFinished()
    {
        ConfigureTeams();
        ConfigureFinalResult();
        ConfigurePlayersRanking();

        UpdateRewards();
    }

    private void SetEnableContinueButton(bool enabled)
    {
        btnContinue.SetActive(enabled);
    }

    /// <summary>
    /// Redraws only when the whole-second ceiling changes, or on the first call with elapsed 0.
    /// Example: 59.98 left after a 0.03 frame gives ceil 60 against a previous ceil(60.01) = 61, so
    /// the label is redrawn.
    /// </summary>
    private void ProcessingTimerUpdate(float elapsed, float remaining, float initial)
    {
        long timeLeft = (long)Mathf.Ceil(remaining);
        long prevTimeLeft = (long)Mathf.Ceil(remaining + elapsed);
        
        if (prevTimeLeft > timeLeft || elapsed == 0.0f)
        {
			long hours = 0; 
			long min = 0;
			long sec = 0; 

			TotalSecondsToHoursMinSecs(timeLeft, out hours, out min, out sec);
		
            // Hours outrank minutes, which outrank seconds: 3725 s splits into 1 h 2 min 5 s and
            // takes the hours format.
            string format = _waitingRoundFormatSeconds;
            if(min > 0)
            {
                format = _waitingRoundFormatMinutes;
            }
            if(hours > 0)
            {
                format = _waitingRoundFormatHours;
            }

            try
            {
                string text = string.Format(format, hours, min, sec).ToUpper();
                lblTimeLeftMatch.text = text;
            }
            catch (System.Exception e)
            {
                PRINOTRADebug.LogWarning("UpdateWaitingTimer: Format exception: " + e.Message);
                // Zeroing the time left ends the countdown, so the end check right after, in
                // Update or ConfigureInternalTimer, calls ProcessingTimerFinished.
                _timerTimeLeft = 0;
            }
        }        
    }

    private void ProcessingTimerFinished()
    {
        RefreshStatus();
    }
    
    private void ConfigureFinalResult()
    {
        // Processing has no final score yet, so a "-" and the processing notice take the place of
        // the result banner.
        if (_worldCupStatus.status == StatusType.Processing)
        {
            MatchTimeView.ConfigureResult();
            MatchTimeView.lblResult.text = "-";
            
            ViewComingSoon.Container.SetActive(true);
            ViewComingSoon.Label.text = I18N.GetString("worldcup_procesando_jornada");
            FinishedMatchView.Container.SetActive(false);
            
        }
        else
        {
            ViewComingSoon.Container.SetActive(false);
            FinishedMatchView.Container.SetActive(true);

            MatchTimeView.ConfigureResult();
            MatchTimeView.lblResult.text = string.Format("{0}-{1}", _worldCupStatus.match.goals1, _worldCupStatus.match.goals2);

            // The outcome is read from the player's side, with teamid equal to idteam1 meaning the
            // player is team 1. Example: 2-1 with teamid == idteam1 is a victory; the same score
            // with any other teamid is a defeat.
            if (_worldCupStatus.match.goals1 == _worldCupStatus.match.goals2)
            {
                FinishedMatchView.ConfigureDraw();
            }
            else
            {
                if (_worldCupStatus.match.goals1 > _worldCupStatus.match.goals2)
                {
                    if (_worldCupStatus.teamid == _worldCupStatus.match.idteam1)
                    {
                        FinishedMatchView.ConfigureVictory();
                    }
                    else
                    {
                        FinishedMatchView.ConfigureDefeat();
                    }
                }
                else
                {
                    if (_worldCupStatus.teamid == _worldCupStatus.match.idteam1)
                    {
                        FinishedMatchView.ConfigureDefeat();
                    }
                    else
                    {
                        FinishedMatchView.ConfigureVictory();
                    }
                }
            }
        }
    }

    private void ConfigureWaitingMatch()
    {
        ConfigureTeams();

        FinishedMatchView.Container.SetActive(false);

        // The centre clock shows fixed text while the real countdown runs in the coming-soon
        // label.
        MatchTimeView.lblTimeLeft.text = "90:00";

        ConfigureWaitingTimer();
        SetEnableContinueButton(false);
        UpdateRewards();
    }
    
    private void ConfigureWaitingRound()
    {
        // A round wait with a match shows that match's result; without one it shows the season
        // countdown.
        if (_worldCupStatus.match != null)
        {
            ConfigureMatchFinished();   
        }
        else
        {
            ConfigureWaitingSeason();
        }
        
    }
    
    private void ConfigureWaitingSeason()
    {
        waitingView.LabelHours.text = waitingView.LabelMinutes.text = waitingView.LabelSeconds.text = string.Empty;

        // Counts down from timeleft rather than CurrentTimeLeft, into the hours, minutes and
        // seconds labels of the waiting panel.
        ConfigureInternalTimer(
            _worldCupStatus.timeleft,
            WaitingSeasonUpdate,
            WaitingSeasonFinished);
    }

    private void ConfigureTeams()
    {
        // The session value is read and removed, so the points gain animates once per award; it
        // goes to whichever side matches the player's teamid and the other side gets 0.
        int sessionPointsEarned = MonoSingleton<SessionVariables>.Instance.Get<int>("WorldCupSessionPointsEarned");
        MonoSingleton<SessionVariables>.Instance.Remove("WorldCupSessionPointsEarned");

        bool isLocalTeam = _worldCupStatus.match.idteam1 == _worldCupStatus.teamid;

        ConfigureSingleTeam(LocalTeamView, 
		                    _worldCupStatus.match.idteam1, 
		                    _worldCupStatus.match.points1, 
		                    isLocalTeam ? sessionPointsEarned : 0,
		                    false);

        ConfigureSingleTeam(VisitorTeamView, 
		                    _worldCupStatus.match.idteam2, 
		                    _worldCupStatus.match.points2, 
		                    isLocalTeam ? 0 : sessionPointsEarned, 
		                    true);
    }
    
    /// <summary>
    /// When the team or its base data is missing from the ranking, the view keeps the state Clear
    /// left it in.
    /// </summary>
    private void ConfigureSingleTeam(TeamView teamView, int teamId, int teamPoints, int pointsEarned, bool isVisitor)
    {
        TeamRanking team = _worldCupStatus.GetTeamWithId(teamId);

        if (team == null)
        {
            PRINOTRADebug.LogWarning("ConfigureSingleTeam: Team id not found in ranking :" + teamId);
            return;
        }

        DatosBaseEquipo teamInfo = team.datosbaseequipo;

        if (teamInfo == null)
        {
            PRINOTRADebug.LogWarning("ConfigureSingleTeam: Team data not found in ranking :" + teamId);
            return;
        }
        
        // Shows the total before this session's gain so the animation can add it: 120 points with
        // 15 earned shows 105, and the big label shows "+15". A result of 0 or less shows "-".
        int qualityPointsToShow = teamPoints - pointsEarned;

        teamView.lblName.text = teamInfo.nombreequipo.ToUpper();
        teamView.QualityPoints.text = (qualityPointsToShow > 0) ? qualityPointsToShow.ToString("D") : "-";
        
        if (teamInfo.imagenescudo != null)
        {
            teamView.Flag.gameObject.SetActive(true);
            teamView.Flag.LoadTexture(Config.CDN, teamInfo.imagenescudo);
        }
        else
        {
            teamView.Flag.gameObject.SetActive(false);
        }

        string   color = teamInfo.color;

        // Example: both teams with the same primary colour give the visitor its secondcolor; an
        // empty secondcolor keeps the shared colour.
        if (isVisitor == true)
        {
            // if it's the visitor team, check if they have the same local color, and change it to second one if it is :)
            TeamRanking localTeam = _worldCupStatus.GetTeamWithId(_worldCupStatus.match.idteam1);

            if (localTeam != null && localTeam.datosbaseequipo.color == teamInfo.color )
            {
                color = string.IsNullOrEmpty(teamInfo.secondcolor) ? color : teamInfo.secondcolor;
            }
        }

        teamView.sprColor.color = PRINOTRAExtensions.ColorFromHexString(color, 1f);
        
        // Only a positive gain animates.
        if (pointsEarned >0)
        {
            StartCoroutine(PointsEarnedAnimation(teamView, pointsEarned, teamPoints));
        }
    }
    
    /// <summary>
    /// Rewinds the animation to time 0 at normal speed before playing, so it always starts from its
    /// first frame.
    /// </summary>
    private System.Collections.IEnumerator PointsEarnedAnimation(TeamView teamView, int earnedPoints, int finalPoints)
    {
        teamView.QualityPointsBig.text = "+" + earnedPoints.ToString("D");

        // Delay
        yield return new WaitForSeconds(PointsAnimationDelay);
        // play small to big
        AnimationState animState = teamView.Animation[teamView.AnimationName];
        animState.time = 0.0f;
        animState.speed = 1;
        teamView.Animation.Play(teamView.AnimationName, PlayMode.StopAll);
    }

    /// <summary>
    /// Example: 3725 s gives 62 total minutes, so 5 seconds, 2 minutes and 1 hour.
    /// </summary>
    private void TotalSecondsToHoursMinSecs(long time, out long hours, out long minutes, out long seconds)
    {
        long totalMinutes = time / 60;
        seconds = time % 60;
        minutes = totalMinutes % 60;
        hours = totalMinutes / 60;
    }
    /// <summary>
    /// The centre view switches to time mode; the label starts empty and the immediate first timer
    /// update fills it.
    /// </summary>
    private void ConfigureInGameTimer()
    {   
		MatchTimeView.ConfigureTime();
        
        // Initial text
        MatchTimeView.lblTimeLeft.text = string.Empty;
        
        ConfigureInternalTimer(_worldCupStatus.CurrentTimeLeft, UpdateInGameTimer, InGameTimerFinished);
    }
    
    /// <summary>
    /// Minutes are not split into hours here: 3725 s displays as 62:05.
    /// </summary>
    private void UpdateInGameTimer(float elapsed, float left, float initial)
    {
        long timeLeft = (long)Mathf.Ceil(left);
        long prevTimeLeft = (long)Mathf.Ceil(left + elapsed);
        
        if (prevTimeLeft > timeLeft || elapsed == 0.0f)
        {
			long minutes = timeLeft / 60;
			long seconds = timeLeft % 60;

            MatchTimeView.lblTimeLeft.text = string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
        }
    }
    
    private void InGameTimerFinished()
    {    
        // Marks the status as Processing locally and flags a redraw, so the next Update runs
        // CheckUpdateStatus while the controller is asked for fresh data.
        _worldCupStatus.status = StatusType.Processing;
        _worldCupStatus.timeleft = 0;   
        _updateStatusRequested = true;

        RefreshStatus();
    }
    
    private void ConfigureWaitingTimer()
    {
        // The coming-soon label starts empty and is filled by the timer's immediate first update.
        ViewComingSoon.Container.SetActive(true);
        ViewComingSoon.Label.text = string.Empty; 
        ConfigureInternalTimer(_worldCupStatus.CurrentTimeLeft, UpdateWaitingTimer, WaitingTimerFinished);
    }
    
    /// <summary>
    /// Uses the same whole-second change test and format order as ProcessingTimerUpdate, but with
    /// the match-start formats and the coming-soon label.
    /// </summary>
    private void UpdateWaitingTimer(float elapsed, float left, float initial)
    {
        long timeLeft = (long)Mathf.Ceil(left);
        long prevTimeLeft = (long)Mathf.Ceil(left + elapsed);

        if (prevTimeLeft > timeLeft || elapsed == 0.0f)
        {
			long hours = 0; 
			long min = 0;
			long sec = 0; 

			TotalSecondsToHoursMinSecs(timeLeft, out hours, out min, out sec);
		
            string format = _waitingFormatSeconds;
            if(min > 0)
            {
                format = _waitingFormatMinutes;
            }
            if(hours > 0)
            {
                format = _waitingFormatHours;
            }

            try
            {
                string text = string.Format(format, hours, min, sec).ToUpper();
                ViewComingSoon.Label.text = text;
            }
            catch (System.Exception e)
            {
                PRINOTRADebug.LogWarning("UpdateWaitingTimer: Format exception: " + e.Message);
                // Ends this countdown, so WaitingTimerFinished then asks for a new status.
                _timerTimeLeft = 0;
            }
        }
    }

    public void UpdateCurrentRound()
    {
        if (_worldCupStatus == null)
        {
            lblCurrentRound.text = string.Empty;
            return;
        }

        // Builds the localized label followed by currentround/totalrounds, upper-cased; round 3 of
        // 7 ends in "3/7".
        lblCurrentRound.text = string.Format("{0} {1}/{2}", I18N.GetString("partido"), _worldCupStatus.currentround, _worldCupStatus.totalrounds).ToUpper();
    }
    
    private void WaitingTimerFinished()
    {
        RefreshStatus();
    }
    
    private void WaitingSeasonUpdate(float elapsed, float left, float initial)
    {
        // Uses Floor rather than Ceil, so 59.9 s left shows as 59. Example: 3725 s gives 01, 02
        // and 05 in the three labels.
        long timeLeft = (long)Mathf.Floor(left);
        long prevTimeLeft = (long)Mathf.Floor(left + elapsed);

        if (prevTimeLeft > timeLeft || elapsed == 0.0f)
        {
            System.TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)timeLeft);
            waitingView.LabelHours.text =  timeSpan.Hours.ToString("D2");
            waitingView.LabelMinutes.text = timeSpan.Minutes.ToString("D2");
            waitingView.LabelSeconds.text = timeSpan.Seconds.ToString("D2");
        }
    }

    private void WaitingSeasonFinished()
    {
        RefreshStatus();
    }    
    
    /// <summary>
    /// Colours are copied from the team views, so this must follow ConfigureTeams; Refresh runs
    /// after both controllers have their type and colour.
    /// </summary>
    private void ConfigurePlayersRanking()
    {
        LocalPlayersController.RankingType = WorldCup.Match.RankingType.Local;
        LocalPlayersController.RankingColor = LocalTeamView.sprColor.color;
        LocalPlayersController.gameObject.SetActive(true);
        
        VisitorPlayersController.RankingType = WorldCup.Match.RankingType.Visitor;
        VisitorPlayersController.RankingColor = VisitorTeamView.sprColor.color;
        VisitorPlayersController.gameObject.SetActive(true);
        
        LocalPlayersController.Refresh();
        VisitorPlayersController.Refresh();
    }
    
    /// <summary>
    /// Arms the single shared countdown read by Update, replacing any earlier one.
    /// </summary>
    private void ConfigureInternalTimer(float left, TimerUpdateCallback update, TimerEndedCallback ended)
    {
        _timerInitialTime = left;        
        _timerTimeLeft = left;
        _timerUpdateCallback = update;
        _timerEndedCallback = ended;
        
        if (update != null){
            // The elapsed-0 call lets each update callback draw its first value at once.
            update(0.0f, left, left);
            }
        
        // A start of zero or less fires the ended callback at once, because Update never ticks a
        // timer that is not positive.
        if (_timerTimeLeft <= 0.0f)
        {
            if (ended != null){
                ended();}
        }
    }    
    
    private void UpdatePointsLocal()
    {
        // Writes the full match points with no session gain subtracted.
        LocalTeamView.QualityPoints.text = _worldCupStatus.match.points1.ToString("D");
    }

    private void UpdatePointsVisitor()
    {
        VisitorTeamView.QualityPoints.text = _worldCupStatus.match.points2.ToString("D");
    }

    private void Update()
    {
        if (_timerTimeLeft > 0.0f)
        {
            // Time.deltaTime is passed as elapsed, so callbacks can rebuild the previous value as
            // remaining + elapsed.
            _timerTimeLeft -= Time.deltaTime;

            if (_timerUpdateCallback != null){
                _timerUpdateCallback(Time.deltaTime, _timerTimeLeft, _timerInitialTime);}
            
            // The end callback fires once, since later frames skip this block when the time left
            // is not positive.
            if (_timerTimeLeft <= 0.0f && _timerEndedCallback != null){
                _timerEndedCallback();
                }
        }

        // Polled each frame, so changes from the setter, timers or refresh callbacks are drawn on
        // the next frame.
        if(_updateStatusRequested)
        {
            CheckUpdateStatus();
        }
    }

    [System.Serializable]
    public class TeamView
    {
        public UILabel lblName;
        public UISprite sprColor;
        public UIRemoteTexture Flag;
        
        public UILabel QualityPoints;
        public UILabel QualityPointsBig;
        
        public string AnimationName;
        public Animation Animation;
        
        /// <summary>
        /// Rewinds the points animation to its first frame so PointsEarnedAnimation can replay it,
        /// and sets the colour bar's alpha to 0.
        /// </summary>
        public void Clear()
        {
            lblName.text = string.Empty;
            sprColor.alpha = 0;
            Flag.gameObject.SetActive(false);
            
            QualityPoints.text = "-";
            
            Animation.Stop(AnimationName);
            AnimationState animState = Animation[AnimationName];
            animState.time = 0.0f;
            animState.speed = 1;
        }
    }
    
    [System.Serializable]
    public class WaitingView
    {
        public GameObject Container;
        public UILabel LabelHours;
        public UILabel LabelMinutes;
        public UILabel LabelSeconds;

		public GameObject btnGetSeasonRewards;
    }
    
    [System.Serializable]
    public class CenterView
    {
        public UILabel txtTimeLeft;
        public UILabel lblTimeLeft;
        public UILabel lblResult;
        public UISprite sprBackground;
        
        public void Clear()
        {
            txtTimeLeft.gameObject.SetActive(false);
            lblTimeLeft.gameObject.SetActive(false);
            lblResult.gameObject.SetActive(false);
            sprBackground.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Clear runs first, so only the time widgets remain visible.
        /// </summary>
        public void ConfigureTime()
        {
            Clear();
            txtTimeLeft.gameObject.SetActive(true);
            lblTimeLeft.gameObject.SetActive(true);
            sprBackground.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Clear runs first, so only the result label remains visible.
        /// </summary>
        public void ConfigureResult()
        {
            Clear();
            lblResult.gameObject.SetActive(true);
        }
    }

    [System.Serializable]
    public class ComingSoonView
    {
        public GameObject Container;
        public UILabel Label;
    }
    
    [System.Serializable]
    public class MatchFinishedView
    {
        public GameObject Container;
        public UILabel Label;
        public UITexture bgColorLeft;
        public UITexture bgColorRight;
        public Color Victory;
        public Color Draw;
        public Color Defeat;
        
        /// <summary>
        /// The text is an I18N key; both background halves take the outcome colour.
        /// </summary>
        private void Configure(string text, Color color)
        {        
            Label.text = I18N.GetString(text).ToUpper();
            bgColorLeft.color = color;
            bgColorRight.color = color;
        }
        
        public void ConfigureDraw()
        {
            Configure("worldcup_empate", Draw);
        }

        public void ConfigureVictory()
        {
            Configure("worldcup_victoria", Victory);
        }

        public void ConfigureDefeat()
        {
            Configure("worldcup_derrota", Defeat);
        }

        public void Animate()
        {
            UtilidadesNGUI.PlayAllTweens(Container, true, true);
        }
    }
}
