using System;

//namespace PlayerInfo (a class PlayerInfo, MsgWorld.cs, takes that name; the users name the interfaces unqualified)
//{
    public interface IPlayerDataListener
    {
        void OnPlayerDataOk(NvPlayer player, uint msgId, object msgObj, object userObj);
        void OnPlayerDataFailed(NvPlayer player, uint msgId, string errMessage, object userObj);
    }

    public interface IPlayerFieldValueListener
    {
        void OnPlayerFieldValueChange(string fieldName, System.Object oldValue, System.Object newValue);
    }
//}
