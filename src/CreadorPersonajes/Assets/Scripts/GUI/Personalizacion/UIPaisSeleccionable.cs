/*
 * Shows a country's uppercased name on its child label at Start, and on click sends that Pais to
 * the method named InvocarMetodo on InvocarObjeto.
 */
using UnityEngine;

public class UIPaisSeleccionable : MonoBehaviour
{
    public UtilidadesRedConfig.Pais Pais;
    public GameObject InvocarObjeto;
    public string InvocarMetodo;

    private void Start()
    {
        Actualizar();
    }

    private void Actualizar()
    {
        UILabel texto = GetComponentInChildren<UILabel>();
        texto.text = Pais.texto.ToUpper();
    }

    private void OnClick()
    {
        Debug.Log("Click!");
        if (InvocarObjeto != null)
        {
            InvocarObjeto.SendMessage(InvocarMetodo, Pais);
        }
    }
}
