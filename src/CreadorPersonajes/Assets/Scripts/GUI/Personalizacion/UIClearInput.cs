/*
 * Empties the UIInput and its child label on the first selection only, then turns ClearInput off
 * so later selections keep the text.
 */
using UnityEngine;

public class UIClearInput : MonoBehaviour
{
    public bool ClearInput = true;

    private void OnSelect(bool selected)
    {
        if (ClearInput && selected)
        {
            GetComponent<UIInput>().text = string.Empty;
            GetComponentInChildren<UILabel>().text = string.Empty;
            ClearInput = false;
        }
    }
}
