/*
 * Base for NPC UI parts; both close hooks do nothing unless overridden.
 */
using UnityEngine;

public class UINPCUIItem : MonoBehaviour
{
    public virtual void Close()
    {
    }

    public virtual void CloseFinish()
    {

    }
}
