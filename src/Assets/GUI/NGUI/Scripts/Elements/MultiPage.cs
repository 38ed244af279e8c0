/*
 * Holds the MultiPageElement list for one page. Each attached element is reparented under this
 * object, and any UITable or UIGrid on it is told to lay the children out again. Enable and
 * Disable forward to every element and send Instanciate or Deactivate messages, but only while the
 * page is active. AutoPurge destroys the page once it has no elements.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiPage : MonoBehaviour 
{
	public MultiPageController Controller;
	
	private List<MultiPageElement> Elements;
	
	private UITable _table;
	private UIGrid _grid;
	
	void Awake()
	{
		Elements = new List<MultiPageElement>();
	}
	
	void Start()
	{
		// The layout components are cached in Start, so an element attached before Start runs gets
		// no reposition request.
		_table = GetComponent<UITable>();
		_grid = GetComponent<UIGrid>();
	}
	
	public void Enable()
	{
		if (gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			foreach (MultiPageElement elt in Elements)
			{
				elt.Enable();
				// DontRequireReceiver lets an element without an Instanciate handler ignore the
				// message without an error.
				elt.gameObject.SendMessage("Instanciate", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void Disable()
	{
		if (gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			foreach (MultiPageElement elt in Elements)
			{
				elt.gameObject.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
				elt.Disable();
			}
		}
	}
	
	public void DetachElement(MultiPageElement element)
	{
		// Page is cleared only when the element was in this list, so detaching another page's
		// element leaves its Page intact.
		if (Elements.Remove(element))
		{
			element.Page = null;
		}
	}
	
	public void AttachElement(MultiPageElement element)
	{
		Elements.Add(element);

		// Unit scale and zero position let the table or grid place the element.
		element.transform.parent = this.transform;
		element.transform.localScale = Vector3.one;
		element.transform.localPosition = Vector3.zero;
		
		element.Page = this;
		
		if (_table != null)
			_table.repositionNow = true;
		
		if (_grid != null)
			_grid.repositionNow = true;
	}
	
	public bool AutoPurge()
	{
		if (Elements.Count <= 0)
		{
			Destroy(gameObject);
			return true;
		}
		return false;
	}
}
