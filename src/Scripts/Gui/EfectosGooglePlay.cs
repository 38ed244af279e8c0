/*
 * Drives a social button: a click starts a login when the user is logged off or the last login
 * failed, and toggles a dropdown of two buttons and a background when logged in. The dropdown is
 * shown and hidden with NGUI tweens. A single visible flag is shared by Start, ToggleVisibility,
 * ShowDropdown and OnClose. ShowDropdown turns the objects on before playing the tweens forward.
 * CloseDropdown only plays the tweens in reverse, so OnClose is what turns the objects off,
 * because by then the flag is false.
 */
using UnityEngine;

public class EfectosGooglePlay : MonoBehaviour
{
    public GameObject GridBotones;
    public UIGrid GridBotones_script;
    public GameObject CartelGooglePlay;
    public GameObject GooglePlay_1;
    public GameObject GooglePlay_2;
    public GameObject GooglePlay_fondo;
    public TweenPosition GooglePlay_1_position;
    public TweenPosition GooglePlay_2_position;
    public TweenScale GooglePlay_fondo_scale;
    public float Centro_X_en_iOS;
    /// <summary>
    /// Open or closed state of the dropdown. Start sets it to false and only ToggleVisibility
    /// changes it after that.
    /// </summary>
    private bool visible;

    /// <summary>
    /// Found and cached the first time OnRanking runs. If the scene has no PanelesFullscreen it
    /// stays null and is searched for again on the next call.
    /// </summary>
    private PanelesFullscreen pnFullScreen;

    void Start ()
    {
        visible = false;
        NGUITools.SetActive(GooglePlay_1, visible);
        NGUITools.SetActive(GooglePlay_2, visible);
        NGUITools.SetActive(GooglePlay_fondo, visible);
        NGUITools.SetActive(CartelGooglePlay, visible);
    }
	
    private void OnAchievements ()
    {
        MonoSingleton<SocialManager>.Instance.ShowAchievements();
    }

    private void OnRanking ()
    {
        // Stays null when no PanelesFullscreen exists, and ShowTops then receives a null locker.
        SocialManager.InteractionLocker iLock = null;
        if(pnFullScreen == null) {
            pnFullScreen = FindObjectOfType<PanelesFullscreen>();
        }
        if(pnFullScreen != null) {
            iLock = new SocialManager.InteractionLocker(pnFullScreen.ShowLoading);
        }
        StartCoroutine(SocialManager.ShowTops(iLock, 30f));
    }

    void OnClick()
    {
        // Any status other than the three listed cases does nothing.
        switch (MonoSingleton<SocialManager>.Instance.Status) {
            case SocialManager.LoginStatus.LOGGED_OFF:
            case SocialManager.LoginStatus.LOGIN_FAILED:
                MonoSingleton<SocialManager>.Instance.Login();
                break;
            case SocialManager.LoginStatus.LOGGED_IN:
                ToggleVisibility();
                break;
        }
    }

	void ToggleVisibility()
	{
        if (visible) {
            visible = false;
        }
        else {
            visible = true;
        }

		if (visible)
        {
			ShowDropdown();
		} else {
			CloseDropdown();
		}
	}
    
	void ShowDropdown() 
	{
        // The objects must be active before their tweens play forward, because inactive objects do
        // not update their tweens.
        NGUITools.SetActive(GooglePlay_1, visible);
        NGUITools.SetActive(GooglePlay_2, visible);
        NGUITools.SetActive(GooglePlay_fondo, visible);

        GooglePlay_1_position.PlayForward();
		GooglePlay_2_position.PlayForward();
		GooglePlay_fondo_scale.PlayForward();
	}
	
	void CloseDropdown()
	{
		// The objects stay active here. OnClose later sets their active state from the flag, which
		// is false at this point.
		GooglePlay_1_position.PlayReverse();
		GooglePlay_2_position.PlayReverse();
		GooglePlay_fondo_scale.PlayReverse();
    }

    public void OnClose ()
    {
        NGUITools.SetActive(GooglePlay_1, visible);
        NGUITools.SetActive(GooglePlay_2, visible);
        NGUITools.SetActive(GooglePlay_fondo, visible);
    }
}
