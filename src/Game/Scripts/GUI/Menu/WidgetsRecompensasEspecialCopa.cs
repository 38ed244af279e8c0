using UnityEngine;

/// <summary>
/// Elementos del panel de recompensas que solo salen al acabar la copa: el trofeo
/// (con la textura de campeón o de subcampeón) y su contenedor.
/// </summary>
[System.Serializable]
public class WidgetsRecompensasEspecialCopa
{
    public GameObject goEspecialesCopa;
    public Renderer trofeo;
    public Texture2D texturaCampeon;
    public Texture2D texturaSubcampeon;
}
