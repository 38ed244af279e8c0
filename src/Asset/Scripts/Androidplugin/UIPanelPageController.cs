/*
 * Shows one page at a time from a UIGrid whose UIPanelPageElement children are sorted by object
 * name and numbered in that order. GotoPage clamps the requested index, runs the selection hooks
 * on the elements, tells InvokeTarget the new index and slides the grid so the chosen element sits
 * at x=0. It also updates the arrow buttons and page markers. Pages can be changed from the
 * arrows, by horizontal drags past DragThreshold, or by an optional carousel coroutine that wraps
 * around and stops once a drag begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPanelPageController : MonoBehaviour {
	
	/// <summary>
	/// The grid.
	/// </summary>
	public UIGrid Grid;
	
	public GameObject InvokeTarget;
	public string InvokeMessage;
	
	public GameObject FlechaDerecha;
	public GameObject FlechaIzquierda;
	public UICheckbox[] PageMarkers;
	
	public bool Carrusel;
	public float TiempoCarrusel=3;
	public float DragThreshold=100;
	
	private bool _canDrag = true;
	private float _currentDrag = 0;	
	private UIPanelPageElement[] _pageElements;
	/// <summary>
	/// Starts at -1, so IsFirstPage is false until the first GotoPage clamps it to a real page.
	/// </summary>
	private int _currentPageElement = -1;
	
	public AudioClip SlideSound;
	
	#region monobehaviour
	void Start(){
		Reset();
	}
	private void Reactivar(){
		if( Grid == null )
		{
			Grid = GetComponentInChildren<UIGrid>();	
		}
		
		if( Grid != null )
		{
			_pageElements = Grid.GetComponentsInChildren<UIPanelPageElement>();
		
			// Sort pages by name!
			System.Array.Sort( _pageElements, ( a,b ) => { return a.name.CompareTo(b.name); } );
			
			for( int i = 0; i < _pageElements.Length; i++ ){
				_pageElements[i].PageNumber = i;
			}
			
			ActualizarFlechas();
		}
		else
		{
			Debug.LogWarning("UIPanelPageController:Reactivar: No encontré un UIGrid disponible !");	
		}
	}
	
	public void Reset(){
		Reactivar();
		this.GotoPage(0,true);
		// The carousel is started and stopped by name, which is what lets StopCoroutine(string)
		// find it. Reset restarts it after a drag has stopped it.
		this.StopCoroutine("RutinaCarrusel");
		if( Carrusel ){
			this.StartCoroutine("RutinaCarrusel");
		}
	}
	
	private void ActualizarFlechas(){
		if( FlechaDerecha!=null ){
			NGUITools.SetActive(FlechaDerecha,(!IsLastPage && _pageElements.Length!=0 ));
		}
		
		if( FlechaIzquierda!=null ){
			NGUITools.SetActive(FlechaIzquierda,(!IsFirstPage && _pageElements.Length!=0 ));
		}
	}
	
	private void ActualizarMarcadores(){
		for( int i = 0; i < PageMarkers.Length; i++ ){
			// Markers beyond the number of pages are hidden.
			NGUITools.SetActive(PageMarkers[i].gameObject ,( i<_pageElements.Length ) );
		}
		
		if( _currentPageElement >=0  && _currentPageElement < PageMarkers.Length )
		{
			UICheckbox chk = PageMarkers[_currentPageElement];
			if( chk!=null ){
				chk.isChecked = true;
			}
		}
	}
	
	public void GotoPage( int num, bool force ){
		if( _pageElements!=null && _pageElements.Length > 0 ){
			int old = _currentPageElement;
			// The index is clamped to the page range. For example, with 4 pages a request for 7
			// gives 3 and a request for -1 gives 0.
			_currentPageElement = Mathf.Min(_pageElements.Length-1,Mathf.Max(0,num));
			
			// Other pages are deselected only when the page changed or force is set. The current
			// page is selected, and the message sent, every time.
			if( old!=_currentPageElement || force){
				for( int i = 0; i < _pageElements.Length; i++ ){
					if( i != _currentPageElement ){
						UIPanelPageElement pe = _pageElements[i];
						if( pe != null )
						{
							pe.OnDeSelect();
						}
					}
				}
			}
			
			UIPanelPageElement pageElement = _pageElements[_currentPageElement];
			if( pageElement != null ){
				
				pageElement.OnSelect();
				if( InvokeTarget!=null ){
					InvokeTarget.SendMessage( this.InvokeMessage, _currentPageElement, SendMessageOptions.DontRequireReceiver );	
				}
				
				ActualizarFlechas();
				ActualizarMarcadores();
				
				TweenPosition tp = Grid.GetComponent<TweenPosition>();
				if( tp != null ){
					tp.enabled = true;
					tp.from = Grid.transform.localPosition;
					// Moving the grid by the negated x of the element brings that element to the
					// grid parent's origin.
					tp.to =  new Vector3( -pageElement.transform.localPosition.x,0,0f);
					
					tp.Play(true);
					tp.Reset();
				}
				else{
					Vector3 lpos = Grid.transform.localPosition;
					lpos.x = -pageElement.transform.localPosition.x;
					
					Grid.transform.localPosition = lpos;
				}
			} else {
				PRINOTRADebug.LogWarning(string.Format("UIPanelPageController:GotoPage(num={0},force={1},obj={2}). Null page",num,force,this.name));	
			}
		}
	}
	
	public IEnumerator GotoPageDeferred( int num, bool force )
	{
		// Waits until Reactivar has collected the pages and this object is active, then performs
		// the page change.
		while( _pageElements == null || !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy )
		{
			yield return new WaitForEndOfFrame();	
		}
		
		GotoPage( num, force );
	}

	public void NextPage( bool force ){
		if( SlideSound!=null ){
			NGUITools.PlaySound(SlideSound);	
		}
		GotoPage(_currentPageElement+1,force);
	}
	public void PrevPage( bool force ){
		if( SlideSound!=null ){
			NGUITools.PlaySound(SlideSound);	
		}
		GotoPage(_currentPageElement-1,force);
	}
	
	public void OnNextPage(){
		this.NextPage(false);		
	}
	
	public void OnPrevPage(){
		this.PrevPage(false);
	}
	
	#endregion
	#region properties
	public bool IsFirstPage
	{
		get { return _currentPageElement==0; }
	}
	public bool IsLastPage
	{
		get { return _currentPageElement>= (_pageElements.Length-1); }
	}
	#endregion
	
	public void OnPress( bool pressed ){
		// NGUI sends this on both press and release, so each touch re-arms dragging and restarts
		// the accumulated distance.
		_currentDrag = 0;
		_canDrag = true;
	}
	
	public IEnumerator RutinaCarrusel()
	{
		while( true )
		{
			yield return new WaitForSeconds(TiempoCarrusel);
			if( _pageElements != null && _pageElements.Length>0 )
			{
				// Wraps with modulo. For example, with 3 pages, page 2 advances to page 0.
				int nextPage = (_currentPageElement + 1)%_pageElements.Length;
				GotoPage( nextPage,false );
			}
		}
	}
	
	public void OnDrag( Vector2 delta ){
		if( _canDrag ){
			this.StopCoroutine("RutinaCarrusel");
			
			_currentDrag += delta.x;
			// A leftward drag beyond the threshold goes forward and a rightward drag goes back.
			// _canDrag then blocks further changes until the next OnPress, so a single drag moves
			// at most one page.
			if( _currentDrag < -DragThreshold ){
				_canDrag = false;
				
				this.NextPage(false);
			} else if( _currentDrag > DragThreshold ){
				_canDrag = false;
				
				this.PrevPage(false);
			}
		}
	}
	
}
