using UnityEngine;

/// <summary>
/// Instance finds an existing component in the scene or creates one. Awake registers whichever
/// instance wakes first.
/// </summary>
public abstract class MonoSingleton <T> : MonoBehaviour where T:MonoSingleton<T>  {
  private static T m_Instance;

  public static T Instance {
    get {
      if (MonoSingleton<T>.m_Instance==null) {

        //Intenta buscarla en la escena
        MonoSingleton<T>.m_Instance = FindObjectOfType(typeof(T)) as T;

        if (MonoSingleton<T>.m_Instance == null) {
          // Si no la encuentra en la escena, la crea en un gameobject nuevo
          MonoSingleton<T>.m_Instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
          MonoSingleton<T>.m_Instance.tag = "singleton";

          if (MonoSingleton<T>.m_Instance == null) {
            //Sigue sin encontrarla
            Debug.LogError("Problem during the creation of " + typeof(T).ToString());
          } else {
            //La encontro en el gameobject, si obliga a que en todas las escenas exista el gameobject
            DontDestroyOnLoad(MonoSingleton<T>.m_Instance.gameObject);
          }
        } else {
          // Init is also called from Awake, so overrides must tolerate being called twice.
          MonoSingleton<T>.m_Instance.Init();
        }
      }

      return MonoSingleton<T>.m_Instance;
    }
  }

  void Awake() {
    if (MonoSingleton<T>.m_Instance == null) {
      MonoSingleton<T>.m_Instance = this as T;
      MonoSingleton<T>.m_Instance.Init();
    }
  }

  public virtual void Init() {

  }
  void OnApplicationQuit() {
    // After quitting starts, the next Instance access searches or creates again.
    m_Instance = null;
  }
}
