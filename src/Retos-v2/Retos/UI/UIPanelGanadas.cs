/*
 * Shows the first ganadas entries as won and the rest as lost. With 5 entries and ganadas 2,
 * entries 0 and 1 show as won.
 */
using UnityEngine;


public class UIPanelGanadas : MonoBehaviour
{
	[System.Serializable]
	public class Jugada 
	{
		public GameObject SpriteGanada;
		public GameObject SpritePerdida;
	};

	public Jugada[] ListadoSprites;

	public void Actualizar(int ganadas)
	{
		for(int i= 0; i < ListadoSprites.Length;i++)
		{
			bool ganada = i<ganadas;
			NGUITools.SetActive(ListadoSprites[i].SpriteGanada, ganada);
			NGUITools.SetActive(ListadoSprites[i].SpritePerdida, !ganada);
		} 
	}
}
