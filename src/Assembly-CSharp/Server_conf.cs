/*
 * Component with four private numeric fields and no methods, so they keep their default value of
 * zero.
 */
using UnityEngine;

public class Server_conf : MonoBehaviour 
{

	int _vidas;
	
	float _spawnSpeed;
	
	float _lifeTime;
	
	int _duracion;
}
