/*
 * On start, loads the named level additively in a coroutine and waits until loading finishes. It
 * then sends the configured message to the target object, if one is set.
 */
using UnityEngine;
using System.Collections;

public class LoadAdditive : MonoBehaviour
{
    public string Level;

    // Invoke
    public GameObject InvokeTarget;
    public string InvokeMsg;

    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        AsyncOperation loadop = Application.LoadLevelAdditiveAsync(Level);

        while(!loadop.isDone)
            yield return new WaitForEndOfFrame();

        if(InvokeTarget != null)
        {
            InvokeTarget.SendMessage(InvokeMsg);
        }
    }
}
