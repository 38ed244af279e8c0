/*
 * Pages through a data source of any length using two reusable UITable pages and a fixed pool of
 * element objects. The data source reports the element count, fills each element for its absolute
 * index and is told when the page changes. Without animation, GotoPage sets the page and requests
 * a refresh, which Update carries out by repopulating the visible page. With animation, the hidden
 * page is filled with the destination content and both pages are tweened. After the tween time,
 * the two buffers swap roles, the page number is committed and the data source is notified. While
 * an animation runs, page changes are ignored and refreshes wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UIInfiniteDataSource : MonoBehaviour{
	public abstract int GetTotalElements( UIInfinitePageController controller );
	public abstract void FillElementForIndex( UIInfinitePageController controller, GameObject element, int index );
	public abstract void PageNumberChanged( UIInfinitePageController controller, int pageNumber );
}

/// <summary>
/// Awake must run before any paging call, because it creates the second page, the element pool and
/// the three layout positions.
/// </summary>
public class UIInfinitePageController : MonoBehaviour {
	/// <summary>
	/// Como animar la paginacion.
	/// </summary>
	public enum Direction{
		HORIZONTAL,
		VERTICAL,
	}
	
	/// <summary>
	/// Data Source
	/// </summary>
	public UIInfiniteDataSource DataSource;
	/// <summary>
	/// UITable Object to use as page render
	/// </summary>
	public UITable PageTable;
	/// <summary>
	/// Number of Elements per page.
	/// </summary>
	public int ElementsPerPage;
	/// <summary>
	/// Enable animated swipes.
	/// </summary>
	public bool Animated = true;
	/// <summary>
	/// Direction of the animation
	/// </summary>
	public Direction AnimationDirection;
	/// <summary>
	/// Animation Time
	/// </summary>
	public float AnimationTime = 0.5f;
	/// <summary>
	/// Space between pages canvases
	/// </summary>
	public float Separation;
	
	/// <summary>
	/// Prefab to be used for each element
	/// </summary>
	public GameObject ElementPrefab;
	/// <summary>
	/// Animation curve used to anim pages
	/// </summary>
	public AnimationCurve AnimationPageCurve;
	
	private int _pageNumber;
	/// <summary>
	/// Holds ElementsPerPage*2 elements, split between the two pages by SetupElementPool.
	/// </summary>
	private GameObject[] _elementPool;
	/// <summary>
	/// Index 0 is always the visible page and index 1 is the off-screen page used during animation.
	/// AnimatePages swaps them.
	/// </summary>
	private UITable[] _pagesBuffer;
	private TweenPosition[] _tweensBuffer;
	
	private bool _refreshRequested;
	private bool _animating;
	
	/// <summary>
	/// Layout positions
	/// </summary>
	private Vector3 _centerPagePosition;
	private Vector3 _prevPagePosition;
	private Vector3 _nextPagePosition;
	
	/// <summary>
	/// Shared group number given to the page tweens and passed to UtilidadesNGUI.PlayAllTweens when
	/// they are started.
	/// </summary>
	private static int _tweenGroup = 9999;
	
	// Page property, readonly
	public int PageNumber
	{
		get{ return _pageNumber; }	
	}
	
	/// <summary>
	/// Triggers repopulation of the current page
	/// </summary>
	public void Refresh(){
		_refreshRequested = true;	
	}
	
	/// <summary>
	/// Returns the total number of pages in the DataSource
	/// </summary>
	/// <returns>
	/// The total number of pages
	/// </returns>
	public int GetTotalPages(){
		// Rounds up so that a partial last page counts. For example, 23 elements at 10 per page
		// gives 2.3, which becomes 3 pages.
		float result = ((float)DataSource.GetTotalElements(this)  / ElementsPerPage);
		return Mathf.CeilToInt(result);
	}
	
	public int GetElementsForPage( int pagenumber ){
		int totalElements = DataSource.GetTotalElements(this);
		
		// Worked example: with 23 elements at 10 per page, page 2 starts at 20. Its end of 29 is
		// clamped to 22, giving 3 elements.
		int startIndex = ( pagenumber*ElementsPerPage ) ;
		int endIndex = startIndex + ElementsPerPage - 1;
		
		endIndex = Mathf.Min( endIndex, totalElements-1 );
		
		return endIndex - startIndex + 1;
	}
	
	/// <summary>
	/// Returns the first inactive pool element, or null when every pooled element is active.
	/// </summary>
	public GameObject GetReusableElementFromPool(){
		for( int i = 0; i < _elementPool.Length; i++ ){
			if( !_elementPool[i].activeSelf ){
				return _elementPool[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gotoes the next page animated.
	/// </summary>
	public void NextPage(){
		NextPage( Animated );
	}
	
	public void NextPage( bool anim ){
		GotoPage( _pageNumber + 1, anim );	
	}
	
	/// <summary>
	/// Gotoes the prev page animated.
	/// </summary>
	public void PrevPage(){
		PrevPage( Animated );	
	}
	
	public void PrevPage( bool anim ){
		GotoPage( _pageNumber - 1, anim );	
	}
	
	/// <summary>
	/// Animated jump to the first page
	/// </summary>
	public void FirstPage(){
		if( _pageNumber !=0 ){
			GotoPage(0,Animated);
		}
	}
	
	public void LastPage(){
		int newpage = GetTotalPages() - 1;
		
		if( _pageNumber != newpage ){
			GotoPage( newpage, Animated );
		}
	}
	
	public void GotoPage( int page, bool anim ){
		// Requests outside 0 to GetTotalPages()-1, or made during an animation, are silently
		// dropped.
		if( page >= 0 && page < GetTotalPages() && !_animating )
		{
			if( !anim )
			{
				_pageNumber = page;
				if( DataSource != null ){
					DataSource.PageNumberChanged( this, _pageNumber );	
				}
				// The data source is notified at once, but the elements are repopulated on the
				// next Update.
				Refresh();
			}
			else
			{
				AnimatePageTo( page );
			}
		}
	}
	
	public void SendMessageToElements( string msg, object param, SendMessageOptions options ){
		if( _pagesBuffer == null || _pagesBuffer.Length == 0 || string.IsNullOrEmpty(msg) )
			return;
		
		_pagesBuffer[0].BroadcastMessage( msg, param, SendMessageOptions.DontRequireReceiver );
	}
	#region Monobehaviour
	
	void Awake(){
		_pageNumber = 0;
		
		SetupPageBuffer();
		SetupElementPool();
		CalculatePagePositions();
	}
	
	void SetupPageBuffer(){
		_pagesBuffer = new UITable[2];
		
		_pagesBuffer[0] = PageTable;
		
		// The second page is a clone of PageTable, placed under the same parent and starting at
		// the same position.
		_pagesBuffer[1] = NGUITools.AddChild( PageTable.transform.parent.gameObject, PageTable.gameObject ).GetComponent<UITable>();
		_pagesBuffer[0].gameObject.SetActive(true);
		_pagesBuffer[1].gameObject.SetActive(false);
		
		// Offset for animated
		_pagesBuffer[1].transform.localPosition = _pagesBuffer[0].transform.localPosition;
	}
	
	void SetupPageTweens(){
		if( _tweensBuffer == null ){
			// Built lazily on the first animation, so a controller that never animates never gets
			// TweenPosition components.
			_tweensBuffer = new TweenPosition[_pagesBuffer.Length];
			
			for( int i = 0; i < _pagesBuffer.Length; i++ ){
				Vector3 initialPos = _pagesBuffer[i].transform.localPosition;
				_tweensBuffer[i] =_pagesBuffer[i].gameObject.AddComponent<TweenPosition>();
				// Puts the page back where it was, so adding the tween component leaves the layout
				// unchanged.
				_pagesBuffer[i].transform.localPosition = initialPos;
			}
		}
	}
	
	void SetupElementPool(){
		_elementPool = new GameObject[ElementsPerPage*2];
		
		for( int i = 0; i < _elementPool.Length; i++ ){
			// Alternates pages, so pool element i goes to page i%2 and each page receives
			// ElementsPerPage children.
			int index = i%2;
			
			_elementPool[i] = NGUITools.AddChild( _pagesBuffer[index].gameObject , ElementPrefab );
			_elementPool[i].SetActive(false);
		}
	}
	
	void CalculatePagePositions(){
		_centerPagePosition = _pagesBuffer[0].transform.localPosition;
		
		Vector3 sep = Vector3.zero;
		
		switch( AnimationDirection )
		{
		case Direction.HORIZONTAL:
			sep.x = Separation;
			break;
		case Direction.VERTICAL:
			// Vertical separation is negated so that the next page sits below the current one,
			// since local y grows upward.
			sep.y = -Separation;
			break;
		}
		
		_nextPagePosition = _centerPagePosition + sep;
		_prevPagePosition = _centerPagePosition - sep;
	}
	
	void PopulatePage( UITable page, int pageNumber ){
		Transform tPage = page.transform;
		
		// Every child is hidden first, so slots beyond the page's element count stay off.
		for( int i = 0; i < tPage.childCount; i++ ){
			Transform tElement = tPage.GetChild(i);
			if( tElement != null ){
				tElement.gameObject.SetActive(false);
			}
		}
		
		int totalElements = GetElementsForPage(pageNumber);
		
		for( int i = 0; i < totalElements; i++){
			Transform tElement = tPage.GetChild(i);
			
			if( tElement != null ){
				tElement.gameObject.name = "InfiniteElement_" + i.ToString("D3");
				tElement.gameObject.SetActive(true);
				
				// The index passed is absolute across all pages. For example, slot 3 of page 2 at
				// 10 per page is index 23.
				DataSource.FillElementForIndex( this, tElement.gameObject, (i + pageNumber*ElementsPerPage));
			}
		}
		// Asks the UITable to lay out the newly activated children again.
		page.repositionNow = true;
	}
	

	
	// Update is called once per frame
	void Update () {
		// A refresh requested during an animation stays pending and runs on the first Update after
		// the animation ends.
		if( _refreshRequested && !_animating ){
			_refreshRequested = false;
			
			DoRefreshCurrentPage();
		}
	}
	
	private void DoRefreshCurrentPage(){
		PopulatePage( _pagesBuffer[0], _pageNumber );
	}
	
	private void AnimatePageTo( int destinationPage ){
		_animating = true;
		
		// Going forward, the visible page tweens from the centre to the previous-page position and
		// the destination page comes in from the next-page position. Going backward, the
		// directions are mirrored.
		bool moveLeft = destinationPage > _pageNumber;
		
		Vector3 sourcePos = moveLeft ? _prevPagePosition : _nextPagePosition;
		Vector3 endPosMain = moveLeft ? _nextPagePosition : _prevPagePosition;
		
		_pagesBuffer[1].gameObject.SetActive(true);
		PopulatePage( _pagesBuffer[1], destinationPage );
		
		SetupPageTweens();
		
		PrepareAnimation( _tweensBuffer[0], _centerPagePosition, sourcePos );
		PrepareAnimation( _tweensBuffer[1], endPosMain	, _centerPagePosition );
		
		StartCoroutine( AnimatePages( destinationPage ) );
	}
	
	private IEnumerator AnimatePages( int destinationPage ){
		float duration = UtilidadesNGUI.PlayAllTweens( this.gameObject, true, true, _tweenGroup );
		
		// Waits for the duration returned by the tween helper before committing, so the page
		// number and buffers change only after the pages reach their end positions.
		yield return new WaitForSeconds(duration);
		// End of sequence, restore pages to main stack.
		
		UITable tmpPage = _pagesBuffer[0];
		_pagesBuffer[0] = _pagesBuffer[1];
		_pagesBuffer[1] = tmpPage;
		
		TweenPosition tmpTween = _tweensBuffer[0];
		_tweensBuffer[0] = _tweensBuffer[1];
		_tweensBuffer[1] = tmpTween;
		
		_pageNumber = destinationPage;
		
		// The outgoing page, now at index 1, is hidden in its off-centre position until the next
		// animation reuses it.
		_pagesBuffer[1].gameObject.SetActive(false);
		_animating = false;
		if( DataSource != null ){
			DataSource.PageNumberChanged( this, _pageNumber );	
		}
	}
	
	private void PrepareAnimation( TweenPosition tween, Vector3 from, Vector3 to ){
		tween.enabled = false;
		tween.duration = AnimationTime;
		tween.delay = 0.0f;
		tween.animationCurve = AnimationPageCurve;
		tween.steeperCurves = false;
		tween.ignoreTimeScale = false;
		tween.tweenGroup = _tweenGroup;
		tween.from = from;
		tween.to = to;
	}
	
	#endregion
}
