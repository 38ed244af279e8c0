/*
 * Forwards a checkbox's OnActivate to Target as Message, only when the new state equals
 * ActiveState and both the target and the message are set.
 */
using UnityEngine;

public class CheckboxSendMessage : MonoBehaviour
{
    public GameObject Target;
    public string Message = "OnActivate";
	public bool ActiveState = true;
	
    void OnActivate (bool active)
    {
		if (active == ActiveState && Target != null && !string.IsNullOrEmpty(Message))
		{
			Target.SendMessage(Message, SendMessageOptions.DontRequireReceiver);
		}
    }
}
