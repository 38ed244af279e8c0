/*
 * Displays one country row of the World Cup ranking and relays its join button to a controller
 * object. Configure stores the team ranking and the controller, then fills the labels, colours,
 * trend icon and flag from that ranking. The join button works in two steps. The first press plays
 * the expand animation and sends the expand message with this row's GameObject. A second press
 * sends the join message with the ranking. The controller calls RetractButton to play the
 * animation back and clear the pressed state.
 */
using UnityEngine;

public class WorldCupRankingCountryRow : MonoBehaviour {
	public UISprite UpDownSprite;
	public UISprite ColoredSprite;
	public UISprite[] BackgroundSprites;
	public GameObject JoinButton;
	public Animation JoinButtonAnimation;
	public UILabel PositionLabel;
	public UILabel CountryNameLabel;
	public UILabel PointsLabel;
	public UILabel MatchesWinLabel;
	public UILabel MatchesDrawLabel;
	public UILabel MatchesLostLabel;
	public UILabel PlayersLabel;
	public UILabel ShieldCostLabel;
	public UIRemoteTexture CountryFlag;
	
	public Color EvenBgColor;
	public Color OddBgColor;
	public Color PlayerBgColor;
	public Color NonPlayerLabelColor;
	public Color PlayerLabelColor;
	public Color NonPlayerPointsColor;
	public Color PlayerPointsColor;
	public Color[] PositionColors;
	
	bool buttonPressed;
	
	/// <summary>
	/// Default message and clip names. Configure replaces both message names with the ones the
	/// controller passes.
	/// </summary>
	string _controllerMsg			= "OnJoinButtonPressed";
	string _controllerExpandMsg		= "OnJoinButtonExpanded";
	string _animationName			= "WCRankingButtonAnimation";
	
	GameObject _controller;
	WorldCup.TeamRanking _ranking;

	/// <summary>
	/// Must run before any button event, because the handlers read _ranking and _controller.
	/// Calling it again on a pooled row fully resets its text, colours and button state.
	/// </summary>
	public void Configure(WorldCup.TeamRanking rank,
                          GameObject controller,
	                      string controllerMsg, string controllerExpandMsg)
	{
		_ranking	=	rank;
		_controller	=	controller;
		_controllerMsg = controllerMsg;
		_controllerExpandMsg = controllerExpandMsg;
		ConfigureInterface();
	}
	
	void ConfigureInterface()
	{
		ConfigureColors();
		CountryNameLabel.text = _ranking.datosbaseequipo.nombreequipo.ToUpper();
		PointsLabel.text = _ranking.points.ToString();
		MatchesWinLabel.text = _ranking.pg.ToString();
		MatchesDrawLabel.text = _ranking.pe.ToString();
		MatchesLostLabel.text = _ranking.pp.ToString();
		PlayersLabel.text = _ranking.members.ToString("D");
		PositionLabel.text = _ranking.position.ToString();
		// "Free" shows only when both the global changefree flag and this team's freechange are
		// true. Otherwise the label shows the shield cost as a plain integer.
		if (MonoSingleton<WorldCup>.Instance.CurrentStatus.changefree && _ranking.freechange) {
            ShieldCostLabel.text = I18N.GetString("gratis").ToUpper();
        } else {
            ShieldCostLabel.text = _ranking.changecost.ToString("D");
        }
		
		
		// A lastposition of 0 counts as having no previous standing and shows the equal icon. A
		// lower position number means the team climbed: position 3 with lastposition 5 gives
		// "ico_ascenso".
		if (_ranking.lastposition == 0) {
			UpDownSprite.spriteName = "ico_igual";
		} else if (_ranking.position < _ranking.lastposition) {
			UpDownSprite.spriteName = "ico_ascenso";
		} else if (_ranking.position > _ranking.lastposition) {
			UpDownSprite.spriteName = "ico_descenso";
		} else {
			UpDownSprite.spriteName = "ico_igual";
		}
		
		if (_ranking.datosbaseequipo.imagenescudo != null) {
			CountryFlag.gameObject.SetActive(true);
			CountryFlag.LoadTexture(Config.CDN,_ranking.datosbaseequipo.imagenescudo);
		} else {
			CountryFlag.gameObject.SetActive(false);
		}
		
		// Resets the two-step press. Playing the clip from time 0 at negative speed keeps the
		// button at the clip's start, so a reused row does not stay expanded.
		buttonPressed = false;
		AnimationState anim = JoinButtonAnimation[_animationName];
		anim.time = 0f;
		anim.speed = -2f;
		JoinButtonAnimation.Play(_animationName);
		
		// The player's own team gets no join button.
		JoinButton.SetActive(!_ranking.isplayer);
	}
	
	void ConfigureColors()
	{
		// Stripes follow the ranking position, not the row index, so position 4 gets EvenBgColor.
		// The player's row overrides the stripe with PlayerBgColor.
		bool evenRow = _ranking.position % 2 == 0;
		for (int i=0;i<BackgroundSprites.Length;i++) {
			if (_ranking.isplayer) {
				BackgroundSprites[i].color = PlayerBgColor;
			} else {
				BackgroundSprites[i].color = evenRow ? EvenBgColor : OddBgColor;
			}
		}
		
		PointsLabel.color = _ranking.isplayer ? PlayerPointsColor : NonPlayerPointsColor;
		CountryNameLabel.color = _ranking.isplayer ? PlayerLabelColor : NonPlayerLabelColor;
		PositionLabel.color = _ranking.isplayer ? PlayerLabelColor : NonPlayerLabelColor;
		// PositionColors needs at least seven entries. The tiers are 1, 2, 3, then 4–5, 6–10,
		// 11–15 and 16 and up. Position 12, for example, uses PositionColors[5]. A position of 0
		// or below leaves ColoredSprite's colour unchanged.
		if (_ranking.position == 1 ) {
			ColoredSprite.color = PositionColors[0];
		} else if (_ranking.position == 2 ) {
			ColoredSprite.color = PositionColors[1];
		} else if (_ranking.position == 3 ) {
			ColoredSprite.color = PositionColors[2];
		} else if (_ranking.position > 3 && _ranking.position <= 5 ) {
			ColoredSprite.color = PositionColors[3];
		} else if (_ranking.position > 5 && _ranking.position <= 10 ) {
			ColoredSprite.color = PositionColors[4];
		} else if (_ranking.position > 10 && _ranking.position <= 15 ) {
			ColoredSprite.color = PositionColors[5];
		} else if (_ranking.position > 15) {
			ColoredSprite.color = PositionColors[6];
		}
	}
	
	#region Event Handlers
	/// <summary>
	/// The first press expands the button and notifies the controller, which retracts the other
	/// rows. Later presses send the ranking to the controller until RetractButton or Configure
	/// clears buttonPressed.
	/// </summary>
	public void OnJoinButtonPressed()
	{
		if (!buttonPressed) {
			buttonPressed = true;
			AnimationState anim = JoinButtonAnimation[_animationName];
			anim.speed = 2f;
			anim.time = 0;
			JoinButtonAnimation.Play(_animationName,PlayMode.StopAll);
			if (_controller != null) {
				_controller.SendMessage(_controllerExpandMsg,
                                        gameObject,
				                        SendMessageOptions.DontRequireReceiver);
			}
		} else {
			if (_controller != null) {
				_controller.SendMessage(_controllerMsg, _ranking,
				                        SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Only acts on a pressed button that is active in the hierarchy. The clip is reversed from its
	/// end at double speed, but only when it is still playing. Otherwise only the flag is cleared.
	/// </summary>
	public void RetractButton()
	{
		if (buttonPressed && 
            JoinButton.activeSelf &&
            JoinButton.activeInHierarchy) {
			buttonPressed = false;
			if (JoinButtonAnimation.IsPlaying(_animationName)) {
				AnimationState anim = JoinButtonAnimation[_animationName];
				anim.time = anim.length;
				anim.speed = -2f;
				JoinButtonAnimation.Play(_animationName,PlayMode.StopAll);
			}
		}
	}
	#endregion
	
}
