/*
 * Page elements take and drop a context; a delegate reports triggers.
 */
using UnityEngine;

public interface IPageElement
{
    void SetContext(IPageElementContext context);
    void RemoveContext();
}

public delegate void OnElementTriggered(System.Object sender, System.Object context);
