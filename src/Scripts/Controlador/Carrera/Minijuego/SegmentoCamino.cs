/*
 * Stretches and rotates a tiled path segment from its origin, which it follows through UnitHUD,
 * toward a destination transform. Awake caches the components, and the origin and destination must
 * be set before ActualizarCoordenadas is called to refresh the segment.
 */
using UnityEngine;

public class SegmentoCamino : MonoBehaviour
{
	public float divisorTileado;
	public float alturaTile;

	UnitHUD seguidor;
	UITexture grafico;
	Transform fin;

	Transform referenciaLocalDestino;
	Transform _transform;
	Transform _graficoTransform;

	public Vector3 OffsetOrigen
	{
		get { return seguidor.offset; }
		set { seguidor.offset = value; }
	}

	private void Awake()
	{
		seguidor = GetComponent<UnitHUD>();
		grafico = GetComponentInChildren<UITexture>();
		_transform = transform;
		_graficoTransform = grafico.transform;
	}

	public void SetReferenciasOrigen(Transform origen, Vector3 offsetOrigen)
	{
		seguidor.target = origen;
		seguidor.offset = offsetOrigen;
	}

	public void SetReferenciasDestino(Transform _fin, Transform _localOffset = null)
	{
		fin = _fin;
		referenciaLocalDestino = _localOffset;
	}

	public void ActualizarCoordenadas()
	{
		Vector3 inicio = _transform.localPosition;
		Vector3 final = fin.localPosition;
		if (referenciaLocalDestino != null)
		{
			final -= referenciaLocalDestino.localPosition;
		}
		Vector3 direccion = final - inicio;
		float longitud = direccion.magnitude;

		// Aligns the local X axis with the direction, so the graphic's X scale below runs along
		// the segment.
		_transform.rotation = Quaternion.FromToRotation(new Vector3(1.0f, 0.0f, 0.0f), direccion);

		_graficoTransform.localScale = new Vector3(longitud, alturaTile, 0f);
		// The U repeat is the length divided by divisorTileado; a length of 300 with a divisor of
		// 100 repeats the texture 3 times.
		grafico.uvRect =
			new Rect(grafico.uvRect.x, grafico.uvRect.y, longitud / divisorTileado,
					grafico.uvRect.height);
	}
}
