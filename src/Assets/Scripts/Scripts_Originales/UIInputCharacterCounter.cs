using System.Text;
using UnityEngine;

/// <summary>
/// Texto para un input, muestra la cantidad restante de caracteres y
/// evita que se pueda escribir más allá de ese límite.
/// </summary>
public class UIInputCharacterCounter : MonoBehaviour {
	public UILabel counter;
	public UIInput _input;

	public UIDragPanelContents _dragPanel;

	void Start()
	{
	}

	void Update () {
		if (_input != null && counter != null)
		{
			// Counted in UTF-8 bytes, so "é" uses 2 of maxChars.
			int charactersLeft = _input.maxChars - Encoding.UTF8.GetByteCount(_input.text);
			counter.text = charactersLeft.ToString("N0");

			// Trims the last character until the text fits.
			while (charactersLeft < 0)
			{
				_input.text = _input.text.Substring(0, _input.text.Length - 1);
				charactersLeft = _input.maxChars - Encoding.UTF8.GetByteCount(_input.text);
			}
		}

		if (_dragPanel != null && _dragPanel.draggablePanel != null) {
			_dragPanel.draggablePanel.RestrictWithinBounds( false );
		}
	}
}
