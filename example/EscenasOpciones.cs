// The scene table's "Opciones" scene: options menu, my account, support, promo codes, about, account linking and
// fans, with what their prefabs hold (language picker rows, checkbox marks, inputs, translated titles).
using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Opciones: GUIOpciones first; its sub-screens are states of the same StateManager.</summary>
        static void Opciones()
        {
            GameObject sm = GestorEstados("GUIOpciones");

            GameObject opciones = Estado(sm, "GUIOpciones");
            Titulo(opciones, "opciones_titulo", ECapitalizacionCadena.TodoMayusculas);

            GameObject cuenta = Estado(sm, "GUIMiCuenta");
            if (cuenta != null)
            {
                Titulo(cuenta, "micuenta_titulo", ECapitalizacionCadena.TalCual);
                Component c = cuenta.GetComponent(Tipo("GUIMiCuenta"));
                // Las casillas de sonido y música avisan al estado al cambiar; su marca "CheckOFF" se ve apagada
                Casilla(c, "cbSonido", cuenta, "OnToggleEfectos");
                Casilla(c, "cbMusica", cuenta, "OnToggleMusica");
                // Los campos de correo: al enviar no llaman a nada (lo hace el botón OnAgregarEmail)
                EntradaDe(c, "tbEmailNuevo", null, null);
                EntradaDe(c, "tbEmailCambio", null, null);
            }

            GameObject about = Estado(sm, "GUIAbout");
            Titulo(about, "about_titulo", ECapitalizacionCadena.TodoMayusculas);

            GameObject soporte = Estado(sm, "GUISoporte");
            Titulo(soporte, "soporte_titulo", ECapitalizacionCadena.TodoMayusculas);

            GameObject codigos = Estado(sm, "GUICodigosPromocionales");
            if (codigos != null)
            {
                Titulo(codigos, "codigos_titulo", ECapitalizacionCadena.TodoMayusculas);
                // El código: escribirlo y Enter pulsa Aceptar
                Component c = codigos.GetComponent(Tipo("GUICodigosPromocionales"));
                EntradaDe(c, "inCodigo", codigos, "OnAceptar");
            }

            GameObject enlazar = Estado(sm, "GUIEnlazarPRINOTRAAccount");
            if (enlazar != null)
            {
                Entrada(enlazar, "tbUsuario", enlazar, "OnUser");
                Entrada(enlazar, "tbPassword", enlazar, "OnPass");
            }

            Estado(sm, "GUIFans");

            GameObject raiz = PanelesFullscreen();
            SelectorConFilas(raiz);
            BarraRecursos();
            BarraMenu("Opciones");
        }

        /// <summary>A title label of the state translated by UII18N: its text is the key, as the scene file holds it.</summary>
        static void Titulo(GameObject estado, string clave, ECapitalizacionCadena estilo)
        {
            if (estado == null) return;
            GameObject go = Objeto("lbTitulo", estado, typeof(UILabel), typeof(UII18N));
            go.GetComponent<UILabel>().text = clave;
            go.GetComponent<UII18N>().estilo = estilo;
        }

        /// <summary>The state's input field (its placeholder) with its label; submitting sends funcion to receptor.</summary>
        static void EntradaDe(Component c, string campo, GameObject receptor, string funcion)
        {
            UIInput input = (UIInput)c.GetType().GetField(campo).GetValue(c);
            if (input == null) return;
            if (input.label == null)
                input.label = Objeto("Label", input.gameObject, typeof(UILabel)).GetComponent<UILabel>();
            input.eventReceiver = receptor;
            if (funcion != null) input.functionName = funcion;
        }

        /// <summary>A checkbox field of the state that sends funcion(bool) to receptor, with its "CheckOFF" mark.</summary>
        static void Casilla(Component c, string campo, GameObject receptor, string funcion)
        {
            UICheckbox cb = (UICheckbox)c.GetType().GetField(campo).GetValue(c);
            if (cb == null) return;
            cb.eventReceiver = receptor;
            cb.functionName = funcion;
            if (cb.transform.Find("CheckOFF") == null)
                Objeto("CheckOFF", cb.gameObject, typeof(UISprite));
        }

        /// <summary>The selector popup's list (a table inside a draggable panel) and its row prefab: a button that sends
        /// OnSeleccionar to the popup, with its label.</summary>
        static void SelectorConFilas(GameObject raiz)
        {
            GUIMensajeSelector selector = raiz.GetComponentInChildren<GUIMensajeSelector>(true);
            if (selector == null) return;
            UIButtonMessage hecho = selector.PrefabOpcion != null ? selector.PrefabOpcion.GetComponents<UIButtonMessage>().FirstOrDefault() : null;
            if (hecho != null && hecho.functionName == "OnSeleccionar") return; // ya lo tiene (PanelesPopups)
            GameObject lista = Objeto("Lista", selector.gameObject, typeof(UIPanel), typeof(UIDraggablePanel));
            if (selector.tbOpciones != null) UnityEngine.Object.Destroy(selector.tbOpciones.gameObject);
            selector.tbOpciones = Objeto("tbOpciones", lista, typeof(UITable)).GetComponent<UITable>();

            if (selector.PrefabOpcion != null) UnityEngine.Object.Destroy(selector.PrefabOpcion);
            Transform t = selector.transform.Find("Prefabs");
            GameObject holder = t != null ? t.gameObject : EngineHost.CreateSceneObject("Prefabs", selector.gameObject, false);
            GameObject fila = Objeto("PrefabOpcion", holder, typeof(UIButtonMessage));
            fila.GetComponent<UIButtonMessage>().functionName = "OnSeleccionar";
            Objeto("Label", fila, typeof(UILabel));
            selector.PrefabOpcion = fila;
        }
    }
}
