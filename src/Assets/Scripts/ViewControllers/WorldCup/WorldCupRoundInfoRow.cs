/*
 * Shows one match of a World Cup round with both teams, the match status and a live timer.
 * Configure chooses the background, mirrored when the player's team is the visitor, fills both
 * team views and sets the status. It then starts a coroutine for timed states. The timers measure
 * remaining seconds as match.timeleft minus the seconds elapsed since the status's
 * LastProcessedDate. Waiting leads into in-game, in-game leads into processing, and processing
 * sends TimerEndedMessage with this row to TimerEndedTarget after 60 seconds. The coroutines write
 * the new status back into the match object.
 */
using UnityEngine;
using System;
using System.Collections;

public class WorldCupRoundInfoRow : MonoBehaviour {
	
	[System.Serializable]
	public class TeamView
	{
		public UILabel PositionLabel;
		public UIRemoteTexture FlagTexture;
		public UILabel NameLabel;
		public UILabel Goals;
	}
	
	public UITexture Background;
	public Texture2D NormalBg;
	public Texture2D PlayerBg;
	public UISprite StatusBgSprite;
	
	public UILabel StatusLabel;
	public UILabel TimeLeftLabel;
	public Color WaitingColor;
	public Color InGameColor;
	public Color FinishedColor;
	public Color LabelColor;
	public Color PlayerLabelColor;

    public GameObject TimerEndedTarget;
    public string TimerEndedMessage;
	
	public TeamView LocalTeam;
	public TeamView VisitorView;
	
	/// <summary>
	/// Captured once in Awake, so flipping the sign for visitor rows does not build up when a row
	/// is reconfigured.
	/// </summary>
	private float _bgHorizontalScale;
	
	private void Awake() 
	{
		_bgHorizontalScale = Background.transform.localScale.x;
	}
	
	public void Configure(WorldCup.WorldCupStatus.MatchInfo match,WorldCup.TeamRanking localTeam,WorldCup.TeamRanking visitorTeam,int playerTeamId)
	{
		// Stops the previous match's timers before reconfiguring. With a null input the row keeps
		// its old content but has no running timer.
		StopAllCoroutines();
		if (localTeam == null || match == null || visitorTeam == null) {
			return;
		}

		// The row counts as the player's when the player's team is either side.
		bool isPlayer = playerTeamId == match.idteam1 || playerTeamId == match.idteam2;
		Vector3 bgScale = Background.transform.localScale;
		if (isPlayer) {
			Background.mainTexture = PlayerBg;
			if (playerTeamId == match.idteam1) {
				bgScale.x = _bgHorizontalScale;
			} else {
				bgScale.x = _bgHorizontalScale * -1 ;
			}
		} else {
			Background.mainTexture = NormalBg;
			bgScale.x = _bgHorizontalScale;
		}
		Background.transform.localScale = bgScale;
		ConfigureTeam(LocalTeam,localTeam,match.status,match.goals1,isPlayer);
		ConfigureTeam(VisitorView,visitorTeam,match.status,match.goals2,isPlayer);
		
		// Update Status timer
		long correctedTime = PRINOTRA.PlatformInfo.UnixTime - MonoSingleton<WorldCup>.Instance.CurrentStatus.LastProcessedDate;
		
		switch (match.status) {
		case WorldCup.StatusType.InGame:
			StatusBgSprite.color = InGameColor;
			StatusLabel.text = I18N.GetString("worldcup_info_ingame").ToUpper();
			TimeLeftLabel.gameObject.SetActive(true);
			break;
		
		case WorldCup.StatusType.Processing:
			StatusBgSprite.color = FinishedColor;
			StatusLabel.text = I18N.GetString("worldcup_info_procesando").ToUpper();
			TimeLeftLabel.gameObject.SetActive(false);
			break;
		
		case WorldCup.StatusType.WaitingNextRound:
			StatusBgSprite.color = FinishedColor;
			StatusLabel.text = I18N.GetString("worldcup_info_finalizado").ToUpper();
			TimeLeftLabel.gameObject.SetActive(false);
			break;
		default:
			StatusBgSprite.color = WaitingColor;
			StatusLabel.text = I18N.GetString("worldcup_info_esperando").ToUpper();
			// Covers every status not listed above. The time label shows only while time remains.
			TimeLeftLabel.gameObject.SetActive((match.timeleft - correctedTime) > 0);
			break;
		}
		TimeLeftLabel.color = isPlayer ? PlayerLabelColor : LabelColor;
		// Only InGame, Processing and WaitingNextMatch start a timer. WaitingNextRound and any
		// other status run none.
		switch (match.status) {
		case WorldCup.StatusType.InGame: StartCoroutine(InGameTimer(match)); break;
		case WorldCup.StatusType.Processing: StartCoroutine(ProcessingTimer()); break;
		case WorldCup.StatusType.WaitingNextMatch: StartCoroutine(WaitingTimer(match)); break;
		default:
			break;
		}
	}
	
	public void ConfigureTeam(TeamView view,WorldCup.TeamRanking team,WorldCup.StatusType status,int goals,bool isPlayer)
	{
		view.PositionLabel.text = team.position.ToString() + "º"; 
		view.Goals.text = goals.ToString();
		// Goals are shown only in WaitingNextRound.
		view.Goals.gameObject.SetActive(status == WorldCup.StatusType.WaitingNextRound);
		if (team.datosbaseequipo != null) {
			view.NameLabel.text = team.datosbaseequipo.nombreequipo.ToUpper();
			if (team.datosbaseequipo.imagenescudo != null) {
				view.FlagTexture.gameObject.SetActive(true);
				view.FlagTexture.LoadTexture(Config.CDN,team.datosbaseequipo.imagenescudo);
			} else {
				view.FlagTexture.gameObject.SetActive(false);
			}
		} else {
			view.NameLabel.text = string.Empty;
		}
		view.Goals.color = isPlayer ? PlayerLabelColor : LabelColor;
		view.NameLabel.color = view.Goals.color;
	}
	
	private IEnumerator InGameTimer(WorldCup.WorldCupStatus.MatchInfo match)
	{
		while (true) {
			long correctedTime = PRINOTRA.PlatformInfo.UnixTime - MonoSingleton<WorldCup>.Instance.CurrentStatus.LastProcessedDate;
			
			// A timeleft of 300 with 60 seconds elapsed leaves 240, shown as "4'". Under one
			// minute the label shows "< 60S".
			long left = match.timeleft - correctedTime;
			if (left <= 0) {
				StatusBgSprite.color = FinishedColor;
				StatusLabel.text = I18N.GetString("worldcup_info_procesando").ToUpper();
				TimeLeftLabel.gameObject.SetActive(false);
				match.status  = WorldCup.StatusType.Processing;
				// The status moves to Processing and the row waits out the processing delay inside
				// this coroutine.
				yield return StartCoroutine(ProcessingTimer());
				yield break;
			}
			TimeSpan ts = new TimeSpan(0,0,(int)left);
			int minutes = Mathf.FloorToInt( (float)ts.TotalMinutes);
			TimeLeftLabel.text = minutes.ToString() + "'";
			if( minutes == 0 ) {
				TimeLeftLabel.text = "< 60S";
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private IEnumerator ProcessingTimer()
	{
		// A fixed 60-second wait, after which the timer-ended message is sent.
		yield return new WaitForSeconds(60);
		// Throw message
		SendTimerMessage();
	}
	
	private IEnumerator WaitingTimer(WorldCup.WorldCupStatus.MatchInfo match)
	{
		while (true) {
			long correctedTime = PRINOTRA.PlatformInfo.UnixTime - MonoSingleton<WorldCup>.Instance.CurrentStatus.LastProcessedDate;
			
			// Subtracting matchduration makes this count down to kickoff. With a timeleft of 900,
			// a duration of 600 and 100 seconds elapsed, 200 seconds remain. InGameTimer then
			// counts the same timeleft down to the match's end.
			long left = match.timeleft - correctedTime - MonoSingleton<WorldCup>.Instance.CurrentStatus.matchduration;
			if (left <= 0) {
				StatusBgSprite.color = InGameColor;
				StatusLabel.text = I18N.GetString("worldcup_info_ingame").ToUpper();
				TimeLeftLabel.gameObject.SetActive(true);
				match.status = WorldCup.StatusType.InGame;
				yield return StartCoroutine(InGameTimer(match));
				yield break;
			}
			TimeSpan ts = new TimeSpan(0,0,(int)left);
			TimeLeftLabel.text = ts.ToStringFormatShort();
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private void SendTimerMessage()
	{
		// Does nothing unless both a target and a message name are set. Missing receivers are
		// ignored.
		if (TimerEndedTarget != null && !string.IsNullOrEmpty(TimerEndedMessage)) {
			TimerEndedTarget.SendMessage(TimerEndedMessage,this,SendMessageOptions.DontRequireReceiver);
		}
	}
}
