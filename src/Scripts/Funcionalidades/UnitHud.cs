using UnityEngine;

/// <summary>
/// Simple example script of how a 3D object can be used to display an interactive Unity GUI panel.
/// </summary>
[AddComponentMenu("NGUI/Examples/Unit HUD")]
[ExecuteInEditMode]
public class UnitHUD : MonoBehaviour
{
    public Transform target;                            // Target the health bar should be attached to
    public float MaxCamDist = -1f;                      // Do objetos mas lejanos de esta cota, no mostramos el HUD
	
	// Caches
	
    Transform mTrans;
    Camera mGameCam;
	public Camera GameCamera;
    Transform mGameCamTrans;

    Camera mUICam;
    public Camera UICamera;

	Vector3 mPos;
	
    public Vector3 offset = Vector3.zero;              // Offset the UI sprite a bit
    private bool mVisible = true;

    /// <summary>
    /// A HUD with no target is destroyed at once. Cameras left unassigned are found by layer and
    /// stored back into the public fields.
    /// </summary>
    void Start()
    {
        // Si no hay jugador destruimos el objeto actual 
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        mTrans = transform;

		// Obtenemos las cámaras
		if (GameCamera == null)
		{
        	mGameCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
			GameCamera = mGameCam;		
		}
		else mGameCam = GameCamera;
		
        mGameCamTrans = mGameCam.transform;

		if (this.UICamera == null)
		{
        	mUICam = NGUITools.FindCameraForLayer(gameObject.layer);
			this.UICamera = mUICam;
		}
        else mUICam = this.UICamera;
    }

    void LateUpdate()
    
    {
		// Si no hay jugador destruimos el objeto actual 
        if (target == null)
        {
            // If the target is destroyed later, the HUD goes with it.
            Destroy(gameObject);
            return;
        }

        // Calculamos la posición del HUD y la obstrucción de la cámara
        Vector3 targetPos = target.position + offset;
        // Viewport z is the depth in front of the camera, so a negative value means the target is
        // behind it.
        mPos = mGameCam.WorldToViewportPoint(targetPos);
		
    	// Si el personaje está detrás de la cámara invertimos la posición del HUD
   		if (mPos.z < 0)
   		{
			// En lugar de desplazar la x del viewport, eso provocaba que el HUD se quedara cambiado a la izquierda trás vovler el target a la cámara
			// introducimos una transformada de proyección respecto del foco de la cámara			
			Vector3 localTargetPos = mGameCamTrans.InverseTransformPoint(targetPos);
			// Mirrors the point in front of the camera along its forward axis. The projected x,y
			// then stay on the target's side instead of being flipped.
			localTargetPos.z = Mathf.Abs(localTargetPos.z);
			mPos = mGameCam.WorldToViewportPoint(mGameCamTrans.TransformPoint(localTargetPos));			
		}
       	
        // A este objeto no está asociado ningún componente UIWidget. Ver el el HPBar Sample de NGUI Example Pack para ver un ejemplo con ese componente
        bool visible = true;

        // Miramos si el objeto esta demasiado lejos para mostrar
        if (MaxCamDist > 0f)
        {
            float dist = (targetPos - mGameCamTrans.position).magnitude;
            // With MaxCamDist 50 and a target 60 units away, the HUD is hidden.
            visible = ((MaxCamDist < 0f || MaxCamDist > dist) && visible);
        }

        // Si visible no ha cambiado no hacemos atualizados
        if (mVisible != visible)
        {
            mVisible = visible;

            UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
            for (int i = 0, j = widgets.Length; i < j; ++i)
                widgets[i].enabled = mVisible;
        }

        if (mVisible)
        {
            // Convertimos el posición del HUD
            mPos = mUICam.ViewportToWorldPoint(mPos);
            // The HUD keeps its own z, so its depth in the UI is unchanged.
            mPos.z = mTrans.position.z;

            // Actualizamos la posición del HUD relativa a la cámara ui
            mTrans.position = mPos;
        }
        Debug.DrawLine(target.position, targetPos, Color.green);
    }
}
