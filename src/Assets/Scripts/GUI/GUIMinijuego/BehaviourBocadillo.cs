/*
 * A clickable bubble that counts down its lifetime each frame and destroys itself, awarding points
 * through the controller when clicked or costing a life on timeout if valor is positive. Call
 * SetDuracion first, since duration starts at zero and expires on the first Update.
 */
using UnityEngine;

public class BehaviourBocadillo : MonoBehaviour {
    [HideInInspector]
    public GUIMinijuegoMedios Controlador;

    public UISprite spFondo;
    public UISprite spIcono;

    public int valor = 0;
    public int indice = 0;
    public UILabel lbReferencia = null;

    /// <summary>
    /// Tiempo que dura el objeto en la pantalla
    /// </summary>
    private float duracion = 0.0f;

    public TweenScale twAnimacionEscala;

	public void SetDuracion(float dur)
	{
		duracion = dur;
	}

	public void SetEscala(float scale)
	{
		twAnimacionEscala.to = new Vector3(scale, scale, 1);
	}
	
	// Update is called once per frame
	void Update () {
        duracion -= Time.deltaTime;
        if (duracion < 0)
        {
            if (valor > 0)
            {
                //restar vida
                Controlador.RestarVidas(true);
            }
            Die();
        }
	}

    void OnClick()
    {
        Controlador.SumarPuntos(this);
        Die();
    }

    private void Die()
    {
        GameObject.Destroy( this.gameObject);
    }

    public bool DemasiadoCerca(Vector3 posReferencia)
    {
        // The background's x scale serves as the minimum distance, so at scale 40 a point 30 away
        // counts as too close.
        return (posReferencia - transform.localPosition).magnitude < spFondo.transform.localScale.x;
    }
}
