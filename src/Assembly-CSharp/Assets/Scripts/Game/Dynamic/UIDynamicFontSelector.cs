/*
 * Applies the font and colour of the Option whose Key matches the current settings value when the
 * object starts.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UIDynamicFontSelector : MonoBehaviour {

	[Serializable]
	public class Option {
		public string Key;
		public UIFont UseFont;
		public Color UseColor;
	}

	public Option[] Options;

	// Use this for initialization
	void Start () {
		SelectOption(BALF_Settings.Instance.Franquicia);
	}
	
	private Option GetOption(string key) {
		foreach(Option option in Options) {
			// The first option with a matching key wins; with no match the label keeps its current
			// font and colour.
			if(option.Key == key) {
				return option;
			} 
		}
		return null;
	}
	
	public void SelectOption(string Key) {

		Debug.Log("Will select option "+Key);
		Option opt = GetOption (Key);
		if(opt != null) {
			UILabel mLabel = GetComponent<UILabel>();

			if(mLabel != null) {
				mLabel.font = opt.UseFont;
				mLabel.color = opt.UseColor;
			}
		}
	
	}


	// Update is called once per frame
	void Update () {
	
	}
}
