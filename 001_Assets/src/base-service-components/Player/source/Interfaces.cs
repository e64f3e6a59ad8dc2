using System;

namespace PlayerInfo
{
    public interface IPlayerDataListener
    {
        void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj);
        void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj);
    }

    public interface IPlayerFieldValueListener
    {
        void OnPlayerFieldValueChange(string fieldName, System.Object oldValue, System.Object newValue);
    }
}
