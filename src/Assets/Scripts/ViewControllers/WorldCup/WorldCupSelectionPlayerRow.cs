/*
 * Displays one team member in a selectable list, with colours taken from StatesInfo for the row's
 * state. Configure picks the state from the index's parity, whether the member is the signed-in
 * account, and the selection flag. OnRowSelected applies the selected look and reports this row's
 * index to SelectedTarget. OnRowDeselected restores the configured look on every row except the
 * one with the given index.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldCupSelectionPlayerRow : MonoBehaviour {
	public enum RowState
	{
		Odd,
		Even,
		Player,
		Selected
	}
	
	[System.Serializable]
	public class RowStateInfo
	{
		public RowState state;
		public Color LabelColor;
		public Color LabelPointsColir;
		public Color BGColor;
	}
	
	public List<RowStateInfo> StatesInfo;
	
	public UISprite[] BackgroundSprites;
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel QPLabel;
	public UIEscudoConfigurable ShieldConfig;
	
	public GameObject SelectedTarget;
	public string SelectedMessage;
	
	private RowState _initialConfiguredState;
	private RowState _currentState;
	private int _index = -1;
	
	public void Configure(WorldCup.TeamStatus.TeamMember member,int index, bool isSelected) 
	{
		// Relies on the enum order Odd = 0 and Even = 1. Index 4 gives 1, which is Even, and index
		// 3 gives Odd.
		int s = index % 2 == 0 ? 1 : 0;
		RowState state = (RowState)s;
		// Compares the account's id string with the member's iduser turned into a string.
		bool pl = Config.Cuenta.idusuario == member.iduser.ToString();
		if (pl) {
			state = RowState.Player;
		}
		// Stored before Selected is applied, so deselection returns the row to its stripe or
		// Player colours.
		_initialConfiguredState = state;
		if (isSelected) {
			state = RowState.Selected;
		}
		ConfigureState(state);
		ConfigureShield(member.datosbaseequipo);
		NameLabel.text =member.name;
		LevelLabel.text = member.level.ToString();
		QPLabel.text= member.points.ToString("D");
		_index = index;
	}
	
	private void ConfigureState(RowState st)
	{
		RowStateInfo info = GetStateInfo(st);
		// If StatesInfo has no entry for the state, the colours and _currentState stay unchanged.
		if (info == null) {
			return;
		}
		
		for (int i=0;i<BackgroundSprites.Length;i++) {
			BackgroundSprites[i].color = info.BGColor;
		}
		
		QPLabel.color = info.LabelPointsColir;
		NameLabel.color = info.LabelColor;
		LevelLabel.color = info.LabelColor;
		_currentState = st;
	}

	private void ConfigureShield(DatosBaseEquipo data) 
	{
		ShieldConfig.gameObject.SetActive(false);
		if (data == null) {
			return;
		}
		
		// A shield image takes priority over the JSON shield. When neither is present, the shield
		// stays hidden.
		if (data.imagenescudo != null) {
			ShieldConfig.gameObject.SetActive(true);
			ShieldConfig.Configurar(data.imagenescudo);
			return;
		} else if (data.jsonescudo != null) {
			ShieldConfig.gameObject.SetActive(true);
			ShieldConfig.Configurar(data.jsonescudo);
		}
	}
	
	private RowStateInfo GetStateInfo(RowState st)
	{
		// Returns the first entry for the state, or null if there is none.
		return StatesInfo.Find( 
            delegate(RowStateInfo x){
                return x.state == st;
            }
        );
	}
	
	private void OnRowSelected()
	{
		// Without a target and a message name, selection makes no visual change either.
		if (SelectedTarget == null || string.IsNullOrEmpty(SelectedMessage)) {
			return;
		}
		
		ConfigureState(RowState.Selected);
		SelectedTarget.SendMessage(SelectedMessage,_index,SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnRowDeselected(int selectedIndex)
	{
		// The row whose index was just selected keeps its Selected look.
		if (selectedIndex != _index) {
			if (_initialConfiguredState != _currentState) {
				ConfigureState(_initialConfiguredState);
			}
		}
	}
}
