using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chat de la selección en el World Cup: pide al servidor los mensajes nuevos cada cierto tiempo
/// (UtilidadesRedChat), los pinta en una tabla y deja escribir uno nuevo respetando el tiempo mínimo
/// entre mensajes que marca el servidor.
/// </summary>
public class WorldCupChatViewController : MonoBehaviour
{
    /// <summary>Mensaje del chat.</summary>
    public class ChatMensaje
    {
        public int id;
        public long idusuario;
        public string nombre;
        public string texto;
    }

    /// <summary>Respuesta de getChatMessages: los mensajes posteriores al último pedido.</summary>
    public class Chat
    {
        public List<ChatMensaje> mensajes = new List<ChatMensaje>();
    }

    /// <summary>Respuesta de getChatMessageTimeConfig: segundos mínimos entre dos mensajes del jugador.</summary>
    public class ChatMensajeTime
    {
        public int tiempo;
    }

    /// <summary>Respuesta de getChatRefreshTimeConfig: cada cuántos segundos se piden mensajes nuevos.</summary>
    public class ChatMensajeRefreshTime
    {
        public int tiempo;
    }

    /// <summary>Tabla donde se cuelgan los mensajes.</summary>
    public UITable tablaMensajes;
    /// <summary>Prefab de una línea de chat (con un UILabel).</summary>
    public GameObject PrefabMensaje;
    /// <summary>Caja de texto para escribir.</summary>
    public UIInput inputMensaje;
    /// <summary>Aviso de cuánto falta para poder mandar otro mensaje.</summary>
    public UILabel lbEspera;
    /// <summary>Mensajes que se guardan en pantalla como máximo.</summary>
    public int MaxMensajes = 50;

    int _ultimoId;
    float _tiempoEntreMensajes;
    float _tiempoRefresco = 10f;
    float _proximoEnvio;
    bool _pidiendo;
    readonly List<GameObject> _lineas = new List<GameObject>();

    void OnEnable()
    {
        StartCoroutine(Refresco());
    }

    void OnDisable()
    {
        StopAllCoroutines();
        _pidiendo = false;
    }

    void Update()
    {
        if (lbEspera != null)
        {
            float falta = _proximoEnvio - Time.time;
            NGUITools.SetActive(lbEspera.gameObject, falta > 0f);
            if (falta > 0f)
            {
                lbEspera.text = Mathf.CeilToInt(falta).ToString() + "s";
            }
        }
    }

    IEnumerator Refresco()
    {
        yield return StartCoroutine(UtilidadesRedChat.GetChatMessageTimeConfig((ErrorRedBase err, ChatMensajeTime conf) =>
        {
            if (err != null && err.isOK && conf != null)
            {
                _tiempoEntreMensajes = conf.tiempo;
            }
        }));
        yield return StartCoroutine(UtilidadesRedChat.GetChatRefreshTimeConfig((ErrorRedBase err, ChatMensajeRefreshTime conf) =>
        {
            if (err != null && err.isOK && conf != null && conf.tiempo > 0)
            {
                _tiempoRefresco = conf.tiempo;
            }
        }));

        while (true)
        {
            PedirMensajes();
            yield return new WaitForSeconds(_tiempoRefresco);
        }
    }

    void PedirMensajes()
    {
        if (_pidiendo)
        {
            return;
        }
        _pidiendo = true;
        StartCoroutine(UtilidadesRedChat.GetChatMessages(_ultimoId, OnMensajes));
    }

    void OnMensajes(ErrorRedBase err, Chat chat)
    {
        _pidiendo = false;
        if (err == null || !err.isOK || chat == null || chat.mensajes == null)
        {
            return;
        }
        foreach (ChatMensaje mensaje in chat.mensajes)
        {
            if (mensaje.id > _ultimoId)
            {
                _ultimoId = mensaje.id;
            }
            AgregarLinea(mensaje);
        }
        while (_lineas.Count > MaxMensajes)
        {
            Destroy(_lineas[0]);
            _lineas.RemoveAt(0);
        }
        if (tablaMensajes != null)
        {
            tablaMensajes.repositionNow = true;
        }
    }

    void AgregarLinea(ChatMensaje mensaje)
    {
        if (tablaMensajes == null || PrefabMensaje == null)
        {
            return;
        }
        GameObject linea = NGUITools.AddChild(tablaMensajes.gameObject, PrefabMensaje);
        linea.name = mensaje.id.ToString("D8");
        UILabel lb = linea.GetComponentInChildren<UILabel>();
        if (lb != null)
        {
            lb.text = "[b]" + mensaje.nombre + ":[/b] " + mensaje.texto;
        }
        _lineas.Add(linea);
    }

    /// <summary>
    /// Botón de enviar: manda el texto escrito si ha pasado el tiempo mínimo desde el último.
    /// </summary>
    public void OnEnviar()
    {
        if (inputMensaje == null || Time.time < _proximoEnvio)
        {
            return;
        }
        string texto = inputMensaje.text == null ? string.Empty : inputMensaje.text.Trim();
        if (texto.Length == 0)
        {
            return;
        }
        _proximoEnvio = Time.time + _tiempoEntreMensajes;
        StartCoroutine(UtilidadesRedChat.SetChatMessage(texto, (ErrorRedBase err, string dummy) =>
        {
            if (err != null && err.isOK)
            {
                inputMensaje.text = string.Empty;
                PedirMensajes();
            }
            else
            {
                ColaMensajes.EncolarMensajeBasicoServer(err);
            }
        }));
    }

    /// <summary>
    /// Vacía el chat (al cambiar de selección) y vuelve a pedir los mensajes desde el principio.
    /// </summary>
    public void BorrarMensajes()
    {
        foreach (GameObject linea in _lineas)
        {
            if (linea != null)
            {
                Destroy(linea);
            }
        }
        _lineas.Clear();
        _ultimoId = 0;
        if (tablaMensajes != null)
        {
            tablaMensajes.repositionNow = true;
        }
        if (isActiveAndEnabled)
        {
            PedirMensajes();
        }
    }
}
