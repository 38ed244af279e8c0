/*
 * Rotates three slot-machine reel transforms about their local X axis so that a chosen face shows.
 * Because of ExecuteInEditMode this also runs in the editor, where the two bool flags act as
 * one-shot inspector buttons that apply either the set faces or random ones.
 */
using UnityEngine;
using System;
using I2.Loc;

[ExecuteInEditMode]
public class ControlMinijuegoTragaperras : MonoBehaviour {

	public Transform transformPalanca;
	public Transform transCilindroIzq;
	public Transform transCilindroCentro;
	public Transform transCilindroDer;

	public UISprite spBtnSalir;
	public UILabel lbEnergia;
	public UILabel lbRefEnergia;
	public UILabel lbPuntos;
	public UILabel lbRecaudar;
	public GameObject goTapTap;

	public bool rodilloSetNow;
	public bool rodilloSetRandom;
	public int nCara1;
	public int nCara2;
	public int nCara3;

	void Update () {
		if (rodilloSetNow)
		{
			SetRodilloACara(1, nCara1);
			SetRodilloACara(2, nCara2);
			SetRodilloACara(3, nCara3);
			rodilloSetNow = false;
		}

		if (rodilloSetRandom)
		{
			// Integer Range excludes its upper bound, so random faces fall in 0 to 16 and face 17
			// is never picked here.
			nCara1 = UnityEngine.Random.Range(0, 17);
			nCara2 = UnityEngine.Random.Range(0, 17);
			nCara3 = UnityEngine.Random.Range(0, 17);

			SetRodilloACara(1, nCara1);
			SetRodilloACara(2, nCara2);
			SetRodilloACara(3, nCara3);
			rodilloSetRandom = false;
		}
	}

	public void SetRodilloACara(int nRodillo, int nCara)
	{
		// The C# remainder keeps the sign, so -5 stays -5 and is then clamped to 0, while 20 wraps
		// to 2.
		nCara %= 18;
		nCara = (nCara >= 0) ? nCara : 0;
		float angulo = NCaraToGrados(nCara);

		if (nRodillo == 1)
		{
			transCilindroIzq.localEulerAngles = new Vector3(angulo, 0, 0);
		}
		if (nRodillo == 2)
		{
			transCilindroCentro.localEulerAngles = new Vector3(angulo, 0, 0);
		}
		if (nRodillo == 3)
		{
			transCilindroDer.localEulerAngles = new Vector3(angulo, 0, 0);
		}
	}

	public static float NCaraToGrados(int nCara)
	{
		// Each of the 18 faces spans 20 degrees, offset by 10: face 3 gives 70 and face 17 gives
		// 350.
		return (nCara * 20 + 10)%360;
	}

}
