/*
 * Animates five radial fill sprites, one per ability, from their current fill to new targets.
 * Actualizar records the start fills, the targets and the animation time, and Update interpolates
 * between them each frame. Awake must cache the sprites before Actualizar reads them, and Start
 * empties all five at once. Pulsado mirrors the press state that NGUI reports through OnPress
 * until ResetPulsado clears it.
 */
using UnityEngine;
public class UIBotonRadialReto : MonoBehaviour {
	
	
	/// <summary>
	/// Length in seconds of a fill animation. Update divides by it, so it must be above zero.
	/// </summary>
	public float SegundosAnimacion = 1f;
	
	public GameObject RadialAtaque;
	public GameObject RadialDefensa;
	public GameObject RadialMoral;
	public GameObject RadialTecnica;
	public GameObject RadialVelocidad;

    private bool _pulsado = false;
	private float _segundosRestantes = 0;
	
	private UIFilledSprite _rad_ataque;
	private UIFilledSprite _rad_defensa;
	private UIFilledSprite _rad_velocidad;
	private UIFilledSprite _rad_moral;
	private UIFilledSprite _rad_tecnica;

	private float _target_ataque=0;
	private float _target_defensa;
	private float _target_velocidad;
	private float _target_moral;
	private float _target_tecnica;
	
	private float _prev_ataque=0;
	private float _prev_defensa;
	private float _prev_velocidad;
	private float _prev_moral;
	private float _prev_tecnica;
    public bool Pulsado { get { return _pulsado; } }
	
	void Awake () {
		_rad_ataque = RadialAtaque.GetComponent<UIFilledSprite>();
		_rad_defensa = RadialDefensa.GetComponent<UIFilledSprite>();
		_rad_moral = RadialMoral.GetComponent<UIFilledSprite>();
		_rad_tecnica = RadialTecnica.GetComponent<UIFilledSprite>();
		_rad_velocidad = RadialVelocidad.GetComponent<UIFilledSprite>();
	}
	
	public void Actualizar(float ataque, float defensa, float moral, float tecnica, float velocidad, bool anim){
		// Starting from the fills as they are now lets a call made mid-animation carry on from the
		// visible position without a jump.
		_prev_ataque = _rad_ataque.fillAmount;
		_prev_defensa = _rad_defensa.fillAmount;
		_prev_velocidad = _rad_velocidad.fillAmount;
		_prev_moral = _rad_moral.fillAmount;
		_prev_tecnica = _rad_tecnica.fillAmount;
		
		_target_ataque = ataque;
		_target_defensa = defensa;
		_target_moral = moral;
		_target_tecnica = tecnica;
		_target_velocidad = velocidad;
		// With anim false the remaining time is zero, so the next Update lands straight on the
		// targets.
		_segundosRestantes = anim ? SegundosAnimacion : 0f;
	}
	
	// Use this for initialization
	public void Start () 
    {
		Reset();
	}
	
	// Update is called once per frame
	public void Update () {
		if(_segundosRestantes >= 0){
			// f runs from 0 to 1 as time runs out. With SegundosAnimacion 1 and 0.25 s left, f is
			// 0.75, so each fill sits three quarters of the way from its start to its target. Once
			// the time reaches zero, f stays 1 and the targets are written again every frame.
			_segundosRestantes = Mathf.Max(_segundosRestantes - Time.deltaTime,0);
			float f = 1 - _segundosRestantes/SegundosAnimacion;
			
			_rad_ataque.fillAmount = Mathf.Lerp(_prev_ataque, _target_ataque, f);
			_rad_defensa.fillAmount = Mathf.Lerp(_prev_defensa, _target_defensa,f);
			_rad_moral.fillAmount = Mathf.Lerp(_prev_moral, _target_moral,f);
			_rad_tecnica.fillAmount = Mathf.Lerp(_prev_tecnica, _target_tecnica,f);
			_rad_velocidad.fillAmount = Mathf.Lerp(_prev_velocidad, _target_velocidad,f);
		}else{
            _segundosRestantes = 0f;
			_rad_ataque.fillAmount = _target_ataque;
			_rad_defensa.fillAmount = _target_defensa ;
			_rad_moral.fillAmount = _target_moral;
			_rad_tecnica.fillAmount = _target_tecnica;
			_rad_velocidad.fillAmount = _target_velocidad;
			_prev_ataque = _target_ataque;
			_prev_defensa = _target_defensa;
			_prev_moral = _target_moral;
			_prev_tecnica = _target_tecnica;
			_prev_velocidad = _target_velocidad;
		}
	}
	
	public void Reset(){
		// All targets are zero and there is no animation, so the bars are empty after the next
		// Update.
		Actualizar(0,0,0,0,0,false);
        ResetPulsado();
	}

    public void ResetPulsado()
    {
        _pulsado = false;
    }
	
	/// <summary>
	/// NGUI sends true on press and false on release, so Pulsado stays true while the button is
	/// held.
	/// </summary>
	private void OnPress(bool pressed)
    {
        _pulsado = pressed;
	}
}
