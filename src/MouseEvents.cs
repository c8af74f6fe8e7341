/*
 * Forwards Unity's built-in mouse messages to Inspector-assignable UnityEvents, one event per
 * message. Unity sends these messages only when the GameObject has a collider or GUI element.
 */
using UnityEngine;
using UnityEngine.Events;

public class MouseEvents : MonoBehaviour
{
    public UnityEvent onMouseEnter;
    public UnityEvent onMouseExit;
    public UnityEvent onMouseDown;
    public UnityEvent onMouseUp;
    /// <summary>
    /// OnMouseOver and OnMouseDrag fire every frame while hovering or holding.
    /// </summary>
    public UnityEvent onMouseOver;
    public UnityEvent onMouseDrag;
    
    void OnMouseEnter()
    {
        // Guards against fields left null when the component is created from script.
        if (onMouseEnter != null)
        {
            onMouseEnter.Invoke();
        }
    }

    void OnMouseExit()
    { 
        if (onMouseExit != null)
        {
            onMouseExit.Invoke();
        }
    }

    void OnMouseDown()
    {
        if (onMouseDown != null)
        {
            onMouseDown.Invoke();
        }
    }

    void OnMouseUp()
    {
        if (onMouseUp != null)
        {
            onMouseUp.Invoke();
        }
    }

    void OnMouseOver()
    {
        if (onMouseOver != null)
        {
            onMouseOver.Invoke();
        }
    }

    void OnMouseDrag()
    {
        if (onMouseDrag != null)
        {
            onMouseDrag.Invoke();
        }
    }
}
