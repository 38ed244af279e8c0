using UnityEngine;

/// <summary>
/// Estado de la máquina de estados de una escena: un GameObject hijo del StateManager con el nombre del estado.
/// El StateManager lo activa y llama a BeginState al entrar, y llama a EndState y lo desactiva al salir.
/// </summary>
public class GameState : MonoBehaviour
{
    /// <summary>
    /// Virtual so states can override the Unity messages. Overrides call base, as GUIEstadoBase
    /// does.
    /// </summary>
    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Unity calls this every frame on active states even when it is empty.
    /// </summary>
    public virtual void Update()
    {
    }

    /// <summary>
    /// Se llama al entrar en el estado (el objeto del estado ya está activo).
    /// </summary>
    public virtual void BeginState()
    {
    }

    /// <summary>
    /// Se llama al salir del estado, antes de desactivar su objeto.
    /// </summary>
    public virtual void EndState()
    {
    }

    /// <summary>
    /// Tecla atrás (Android) mientras este es el estado actual.
    /// </summary>
    public virtual void OnEscape()
    {
    }
}
