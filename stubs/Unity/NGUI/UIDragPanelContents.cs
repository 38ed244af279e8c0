// Replaces NGUI 2.x (UIDragPanelContents): small working replacement, only what the game's code uses.
using UnityEngine;

/// <summary>Marks an object as content of a draggable panel (found among its parents when not set).</summary>
public class UIDragPanelContents : MonoBehaviour
{
	UIDraggablePanel mPanel;

	public UIDraggablePanel draggablePanel
	{
		get { return mPanel; }
		set { mPanel = value; }
	}

	void Start()
	{
		if (mPanel == null) mPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}
}
