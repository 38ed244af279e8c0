/*
 * Fills up to three fixed bonus slots, each with a label and an attribute icon, from the first
 * three entries of an Incremento. Configurar records in inc1 to inc3 which slots received data.
 * Show can then hide all the slots and later bring back only the filled ones. A null Incremento
 * hides every slot and clears all three flags.
 */
using UnityEngine;

public class UIIncrementos : MonoBehaviour {
	public GameObject Incremento1;
	public UILabel lbIncremento1;
	public UISprite spIncremento1;
	
	public GameObject Incremento2;
	public UILabel lbIncremento2;
	public UISprite spIncremento2;
	
	public GameObject Incremento3;
	public UILabel lbIncremento3;
	public UISprite spIncremento3;
	
	/// <summary>
	/// Remembers which slots held data at the last Configurar, so Show(true) does not reveal empty
	/// slots.
	/// </summary>
	private bool inc1;
	private bool inc2;
	private bool inc3;
	
	public void Configurar( Incremento incrementos ){
		Configurar( incrementos, false );
	}
	
	/// <summary>
	/// With clear set, a slot that has no data is destroyed rather than hidden. Once it is
	/// destroyed, Unity's null comparison makes later calls skip that slot.
	/// </summary>
	public void Configurar( Incremento incrementos, bool clear ){
		if( incrementos == null ){
			NGUITools.SetActive( Incremento1, false );
			NGUITools.SetActive( Incremento2, false );
			NGUITools.SetActive( Incremento3, false );
			inc1 = false;
			inc2 = false;
			inc3 = false;
			return;
		}
		
		DatoIncremento dato;
		
		if( Incremento1 != null ){
			dato = incrementos.GetIncremento(0);
			if( dato != null ){
				NGUITools.SetActive( Incremento1, true );
				// Non-negative values get an explicit sign: 5 becomes "+5" and 0 becomes "+0".
				// Negative values already carry "-", so -3 stays "-3".
				lbIncremento1.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
				// The icon sprite name is the attribute's name in lower case after a fixed prefix.
				spIncremento1.spriteName = "icono-habilidad-" + dato.Atributo.ToString().ToLower();
				inc1 = true;
			} else {
				if( clear ){
					DestroyObject( Incremento1.gameObject );
				} else {
					NGUITools.SetActive( Incremento1, false );
				}
				inc1 = false;
			}
		}
		
		if( Incremento2 != null ){
			dato = incrementos.GetIncremento(1);
			if( dato != null ){
				NGUITools.SetActive( Incremento2, true );
				lbIncremento2.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
				spIncremento2.spriteName = "icono-habilidad-" + dato.Atributo.ToString().ToLower();
				inc2 = true;
			} else {
				if( clear ){
					DestroyObject( Incremento2 );
				} else {
					NGUITools.SetActive( Incremento2, false );
				}
				inc2 = false;
			}
		}
		
		if( Incremento3 != null ){
			dato = incrementos.GetIncremento(2);
			if( dato != null ){
				NGUITools.SetActive( Incremento3, true );
				lbIncremento3.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
				spIncremento3.spriteName = "icono-habilidad-" + dato.Atributo.ToString().ToLower();
				inc3 = true;
			} else {
				if( clear ){
					DestroyObject( Incremento3 );
				} else {
					NGUITools.SetActive( Incremento3, false );
				}
				inc3 = false;
			}
		}
	}
	
	public void Show( bool visible ){
		if( visible ){
			if( Incremento1 != null ){
				NGUITools.SetActive( Incremento1, inc1 );
			}
			if( Incremento2 != null ){
				NGUITools.SetActive( Incremento2, inc2 );
			}
			if( Incremento3 != null ){
				NGUITools.SetActive( Incremento3, inc3 );
			}
		} else {
			if( Incremento1 != null ){
				NGUITools.SetActive( Incremento1, false );
			}
			if( Incremento2 != null ){
				NGUITools.SetActive( Incremento2, false );
			}
			if( Incremento3 != null ){
				NGUITools.SetActive( Incremento3, false );
			}
		}
	}
}
