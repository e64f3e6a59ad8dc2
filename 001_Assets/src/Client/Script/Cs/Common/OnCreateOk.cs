/*
 * Holds an effect-creation callback, its listener and the extra arguments to pass. Two instances
 * are equal when the callback and listener match, whatever the arguments, so the same pair counts
 * as a duplicate. GetHashCode sums the two non-null hashes, which keeps it consistent with Equals.
 */
using UnityEngine;

public class OnCreateOk
{
    public NvEfxController.OnEfxCreateOk _CallBack;

    public Object _Listener;

    public object[] _ParaList;



    public OnCreateOk(NvEfxController.OnEfxCreateOk onok, Object obj, object[] para)
    {
        _CallBack = onok;
        _Listener = obj;
        _ParaList = para;
    }


    public override bool Equals(System.Object obj)
    {
        // If parameter is null return false.
        OnCreateOk item = obj as OnCreateOk;
        if (item == null)
        {
            return false;
        }

        if (_CallBack == item._CallBack && _Listener == item._Listener)
        {
            return true;
        }

        return false;
    }


    public override int GetHashCode()
    {
        int temp = 0;

        if (this._CallBack != null)
        {
            temp += this._CallBack.GetHashCode();
        }

        if (this._Listener != null)
        {
            temp += this._Listener.GetHashCode();
        }
        
        return temp;

    }
}
