/*
 * Shows a list of elements split into pages of ElementsPerPage each, which the user flips by
 * buttons or by dragging. AddElement and AddPage build the Pages and Elements lists. Every page
 * change goes through the CurrentPage setter, which calls UpdateCurrentPage. That tweens
 * PageContainer sideways and then refreshes the markers, labels and buttons. StartAnimation and
 * StopAnimation are called by name when the tween starts and ends, and the _animating flag they
 * set blocks drag input. FixedUpdate applies the spring offset while a press is held and runs the
 * deferred grid repositioning.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class MultiPageController : MonoBehaviour {

	/// <summary>
	/// Must be above zero, because ReattachElements and PurgeEmptyPages divide by it.
	/// </summary>
	public int ElementsPerPage;
	public GameObject PagePrefab;
	public GameObject ElementPrefab;
	public GameObject PageMarkerPrefab;
	public UIGrid PageContainer;
	public UIGrid MarkerContainer;
	public UILabel LabelCurrPage;
	public UILabel LabelTotalPages;

	public List<MultiPage> Pages;
	public List<MultiPageElement> Elements;

	/// <summary>
	/// Holds one checkbox per page, in page order; UpdateMarkers keeps its count equal to
	/// Pages.Count.
	/// </summary>
	private List<UICheckbox> Markers;

	public AudioClip SlideSound;

	private int _currentPage = -1;
	public int CurrentPage {
		get { return _currentPage; }
		set {
			// Keeps the index within the pages, so with 3 pages a value of 5 becomes 2. Nothing is
			// redrawn when the clamped value equals the current page.
			int realValue = Mathf.Clamp (value, 0, Pages.Count - 1);
			if (realValue != _currentPage) {
				_currentPage = realValue;
				UpdateCurrentPage ();
			}
		}
	}

	private void StartAnimation ()
	{
		// Runs as the tween's onstart callback, so the target page is active and enabled before it
		// slides into view.
		_animating = true;
		if (Pages.Count > 0) {
			if (AutoHidePages) {
				NGUITools.SetActive (Pages [_currentPage].gameObject, true);
			}

			Pages [_currentPage].Enable ();
		}

	}

	private void StopAnimation ()
	{
		// Runs as the tween's oncomplete callback and disables every page except the current one
		// once it is fully in place.
		for (int i = 0, c = Pages.Count; i < c; i++) {
			if (i != _currentPage) {
				Pages [i].Disable ();

				if (AutoHidePages) {
					NGUITools.SetActive (Pages [i].gameObject, false);
				}
			}
		}
		_animating = false;

	}

	public float PageFlipTime = 0.2f;

	public GameObject ControlButtonsBlock;
	public GameObject FirstButton;
	public GameObject PrevButton;
	public GameObject NextButton;
	public GameObject LastButton;

	private void UpdateButtons ()
	{
		// The whole block shows only with two or more pages; first/prev hide on page 0 and
		// next/last hide on the last page.
		if(ControlButtonsBlock != null) {
			NGUITools.SetActive(ControlButtonsBlock, Pages.Count > 1);
		}
		if(FirstButton != null) {
			NGUITools.SetActive(FirstButton, _currentPage > 0);
		}
		if(PrevButton != null) {
			NGUITools.SetActive(PrevButton, _currentPage > 0);
		}
		if(NextButton != null) {
			NGUITools.SetActive(NextButton, _currentPage < Pages.Count - 1);
		}
		if(LastButton != null) {
			NGUITools.SetActive(LastButton, _currentPage < Pages.Count -1);
		}
	}

	private void HideButtons ()
	{
		// With no pages, Pages.Count > 1 is false, so the block is hidden too.
		if(ControlButtonsBlock != null) {
			NGUITools.SetActive(ControlButtonsBlock, Pages.Count > 1);
		}

		if(PrevButton != null) {
			NGUITools.SetActive(PrevButton, false);
		}
		if(NextButton != null) {
			NGUITools.SetActive(NextButton, false);
		}
	}

	public void UpdateCurrentPage ()
	{
		if(Pages.Count > 0) {
			if(SlideSound != null) {
				NGUITools.PlaySound(SlideSound);
			}
			// The target x centres the current cell. For example, cellWidth 400 and page 2 give
			// -(200 + 800) = -1000.
			_pageScroll = -((PageContainer.cellWidth/ 2) + (_currentPage * PageContainer.cellWidth));
			// The callbacks are sent by name to this object, so renaming StartAnimation or
			// StopAnimation silently breaks paging.
			iTween.MoveTo (PageContainer.gameObject, 
			               iTween.Hash ("x", _pageScroll, 
			             "islocal", true, 
			             "time", PageFlipTime, 
			             "easetype", iTween.EaseType.easeOutCubic, 
			             "onstarttarget", gameObject, 
			             "onstart", "StartAnimation", 
			             "oncompletetarget", gameObject, 
			             "oncomplete", "StopAnimation")
			               );
			
			SetMarker (_currentPage);
			SetLabels (_currentPage);
			UpdateButtons ();
		} else {
			HideButtons();
		}
	}
	
	public void PrevPage ()
	{
		// Goes through the setter, so stepping past either end is clamped and does nothing.
		CurrentPage -= 1;
	}
	
	public void NextPage ()
	{
		CurrentPage += 1;
	}

	public void LastPage ()
	{
		CurrentPage = Pages.Count - 1;
	}

	public void FirstPage ()
	{
		CurrentPage = 0;
	}

	private void Awake ()
	{
		// The lists exist only after Awake, so AddPage, AddElement and the setter must not run
		// before it.
		Pages = new List<MultiPage> ();
		Elements = new List<MultiPageElement> ();
		Markers = new List<UICheckbox> ();
		_pageTransform = PageContainer.transform;
		_pageScroll = -_pageTransform.localPosition.x;
	}

	public delegate int ElementComparer (MultiPageElement a, MultiPageElement b);

	public MultiPage AddPage ()
	{
		GameObject pgo = NGUITools.AddChild (PageContainer.gameObject, PagePrefab);
		MultiPage page = pgo.AddComponent<MultiPage> ();
		page.Controller = this;
		// Names are zero-padded from the count before adding, so the fourth page is named
		// "Page_0003".
		pgo.name = "Page_" + Pages.Count.ToString ("D4");
		Pages.Add (page);
		// The grid lays out the new child on its next update.
		PageContainer.repositionNow = true;
		UpdateMarkers ();
		return page;
	}

	public MultiPageElement AddElement ()
	{

		MultiPage gp = null;
		if (Pages.Count == 0) {
			gp = AddPage ();
		} else {
			gp = Pages [Pages.Count - 1];
		}

		GameObject ego = Object.Instantiate (ElementPrefab) as GameObject;
		MultiPageElement element = ego.AddComponent<MultiPageElement> ();
		Elements.Add (element);
		ego.name = "Element_" + Elements.Count.ToString ("D4");

		// A new page opens once the element count exceeds capacity. With 4 per page and one page,
		// the 5th element gives 4 < 5 and creates page two.
		if (Pages.Count * ElementsPerPage < Elements.Count) {
			gp = AddPage ();
		}
		gp.AttachElement (element);
		return element;
	}

	public void ClearPages ()
	{
		foreach (MultiPage p in Pages) {
			NGUITools.Destroy (p.gameObject);
		}
		Pages.Clear ();
		Elements.Clear ();
		// Runs after the lists are cleared, so the clamp sees an empty page list.
		CurrentPage = 0;
	}

	private void ReattachElements ()
	{
		for (int i = 0; i < Elements.Count; i++) {
			// Integer division maps indexes to pages, so with 4 per page element 9 lands on page
			// 2.
			int pageNo = i / ElementsPerPage;
			MultiPageElement e = Elements [i];
			e.Page.DetachElement (e);
			Pages [pageNo].AttachElement (e);
		}
		// The grids are repositioned later, from FixedUpdate, instead of right away.
		_doReattach = true;
	}

	private bool _doReattach = false;
	IEnumerator RepositionContainers ()
	{
		// Waits until the frame ends, so the grids lay out children only after every attach and
		// detach in this frame is done.
		yield return new WaitForEndOfFrame();
		
		PageContainer.repositionNow = true;
		if (MarkerContainer != null) {
			MarkerContainer.repositionNow = true;
		}
		if (Pages.Count > 0) {
			Pages [_currentPage].Enable ();
		}
	
	}

	public void SortBy (IComparer<MultiPageElement> cmp)
	{
		Elements.Sort (cmp);
		for(int i = 0; i < Elements.Count; i++) {
			MultiPageElement e = Elements [i];
			// Names are refreshed after sorting so they follow the new order.
			e.name = "Element_" + i.ToString("N4");
		}
		ReattachElements ();
	}

	private void PurgeEmptyPages ()
	{
		// Uses integer division, so 9 elements at 4 per page gives 2, which differs from 3 pages
		// and triggers the purge check.
		if (Elements.Count / ElementsPerPage != Pages.Count) {

			List<MultiPage> emptyPages = new List<MultiPage> ();

			foreach (MultiPage page in Pages) {
				// Each page decides through AutoPurge whether it should be dropped from the list.
				if (page.AutoPurge ()) {
					emptyPages.Add (page);
				}
			}

			bool updated = false;
			foreach (MultiPage obsoletePage in emptyPages) {
				Pages.Remove (obsoletePage);
				updated = true;
			}
			if (updated) {
				UpdateMarkers ();
			}
		}
	}

	public void DeleteElement (MultiPageElement element)
	{
		// Only elements whose page belongs to this controller are detached and destroyed;
		// reattaching and purging still run for any element.
		if (element.Page.Controller == this) {
			element.Page.DetachElement (element);
			Elements.Remove (element);
			Destroy (element.gameObject);
		}
		ReattachElements ();
		PurgeEmptyPages ();
	}


	public bool AutoHidePages = true;


	private float _currentDrag = 0.0f;
	private bool _canDrag;
	public float DragThreshold = 100f;
	public float SpringDragAmount = 0.25f;
	public float SpringRecoverTime = 0.1f;
	private bool _animating = false;
	private Transform _pageTransform;
	private float _pageScroll = 0.0f;
	/// <summary>
	/// Starts out true, so the drag offset is applied from the start instead of the spring-back.
	/// </summary>
	private bool _pressed = true;
	private float _springSpeed = 0.0f;

	public void OnDrag (Vector2 delta)
	{
		if (_canDrag && !_animating) {
			_currentDrag += delta.x;
			// A leftward drag past the threshold (negative x) goes to the next page, and a
			// rightward one to the previous page. _canDrag then stays false until the next press,
			// so one press flips at most one page.
			if (_currentDrag < -DragThreshold) {
				CurrentPage += 1;
				_canDrag = false;

			} else if (_currentDrag > DragThreshold) {
				CurrentPage -= 1;
				_canDrag = false;
			} 
		}
	}

	public void OnPress (bool press)
	{
		// Each press or release resets the drag total and the spring velocity and allows a flip
		// again.
		_currentDrag = 0;
		_canDrag = true;
		_pressed = press;
		_springSpeed = 0;
	}

	private void SetMarker (int marker)
	{
		for (int i = 0; i < Markers.Count; i++) {
			// Exactly one marker is checked, the one whose index matches; an index outside the
			// list unchecks them all.
			Markers [i].isChecked = (i == marker);			
		}
	}

	private void SetLabels (int marker)
	{
		if(LabelCurrPage != null) {
			// Shows the page number counting from 1, so index 0 displays "1".
			LabelCurrPage.text = (marker + 1).ToString ();
		}
		if (LabelTotalPages) {
			LabelTotalPages.text = Pages.Count.ToString ();
		}
	}

	private void UpdateMarkers ()
	{
		if (MarkerContainer == null) {
			return;
		}
	
		// A positive difference means markers are missing, and a negative one means there are too
		// many.
		int count = Pages.Count - Markers.Count;
		if (count > 0) {
			for (int i = 0; i < count; i++) {
				GameObject go = NGUITools.AddChild (MarkerContainer.gameObject, PageMarkerPrefab);
				UICheckbox cb = go.GetComponentInChildren<UICheckbox> ();
				if (cb != null) {
					cb.radioButtonRoot = PageMarkerPrefab.transform;
					cb.startsChecked = false;
					cb.isChecked = false;
					cb.optionCanBeNone = true;
					Markers.Add (cb);
				} else {
					Debug.LogWarning ("PageMarkerPrefab does not have a checkbox !");
				}
			}
		} else if (count < 0) {
			count = -count;
			Debug.Log ("Will destroy " + count + " markers");
			for (int i = 0; i < count; i++) {
				// Extra markers are destroyed from the front of the list, and the rest are renamed
				// below.
				Destroy (Markers [i].gameObject);
			}
			Markers.RemoveRange (0, count);
		}
		for (int i = 0; i < Markers.Count; i++) {
			Markers [i].name = "Marker_" + i.ToString ("D4");
		}

		MarkerContainer.repositionNow = true;
		SetMarker (_currentPage);
	}


	void FixedUpdate ()
	{
		// The flag is cleared first, so one request starts exactly one reposition coroutine.
		if (_doReattach) {
			_doReattach = false;
			StartCoroutine(RepositionContainers());
		}

		// Springing stops once a flip clears _canDrag or while a page tween runs, so it never
		// fights iTween.
		if (_canDrag) {
			if(!_animating) {
				Vector3 reposition = _pageTransform.localPosition;
				
				if (_pressed) {
					// While pressed, the container follows a damped share of the drag. For
					// example, a drag of -80 at 0.25 moves it 20 units left of the page position.
					reposition.x = _pageScroll + _currentDrag * SpringDragAmount;
				} else {
					// After release it eases back to the page position over about
					// SpringRecoverTime, with _springSpeed carrying the velocity between frames.
					reposition.x = Mathf.SmoothDamp (_pageTransform.localPosition.x, _pageScroll, ref _springSpeed, SpringRecoverTime);
				}
				_pageTransform.localPosition = reposition;
			}
		}
	}

}
