/*
 * Tracks one requested resource: its name, id, type, the loaded object, and a reference count that
 * only acquire and free change.
 */
using UnityEngine;

public class ResourceHandle
{
    public ResourceManager.EResourceType resType = ResourceManager.EResourceType.eRT_Misc;

    public int id;

    public string resourceName;
    public Object resourceObj;

    public object userObj;

    public bool success;

    private int reference_count;
    public bool isRequesting;

    public int refCnt
    {
        get { return reference_count; }
    }

    public bool isLoaded
    {
        get { return resourceObj != null; }
    }

    public void free()
    {
        // Clamps at zero, so an extra free after the count reaches zero does nothing.
        if (reference_count > 0)
        {
            --reference_count;
        }
    }

    public void acquire()
    {
        ++reference_count;
    }
}
