/*
 * UserBaseData is the player's account record as sent by the server. It appears as the owner field
 * in MsgUserStatus and in several other replies. Parse turns an already parsed JsonData node into
 * this class by serializing the node back to text and running that text through JsonMapper,
 * logging each step. A null or non-object node yields null.
 */
using UnityEngine;
using NvLitJson;

public class UserBaseData
{
    public int chara_num;      // キャラ数
    
    public int flg;
    
    public int last_notice;
    
    public int friend_num;     // フレンド数
    
    public int status;         // アカウントの停止状態

    public int login_date;     // 最終ログイン時刻
    
    public int scroll_num;     // スクロール数
    
    public int lv;             // レベル
    
    public int maturity;       // 年齢制限
    
    public int equip_num;      // 装備品数
    
    public int equip_slot;     // 装備スロット数
    
    public int gold;           // 通貨（ゲーム内通貨）

    public int chara_slot;     // キャラ枠数
    
    public int pet_slot;       // ペットスロット数
    
    public int craft_slot;     // 作成アイテムストック数
    
    public int craft_num;      // 作成アイテムストック数
    
    public int player_id;      // プレイヤーID
    
    public int chara_id;       // 選択キャラID
    
    public string portraitName;  // 選択キャラの画像
    
    public int school;         // 選択キャラのスクール
    
    public int gender;         // 選択キャラの性別 0:男 1:女

    public int mod_date;       // ユーザデータ最終更新時間
    
    public int quest_num;      // クエスト数
    
    public string nickname;  // ニックネーム
    
    public int item_num;       // アイテム数
    
    public int last_pve;       // 最後にPVEした時刻
    
    public int energy_pvp;     // PVPエナジー
  
    public int building_num;   // 拠点施設数
    
    public int device;         // デバイス：1- PC，2- China
    
    public int last_pvp;       // 最後にPVPした時刻
  
    public int point;          // 魔法力
  
    public int mcoin;          // 通貨（リアルマネー）
  
    public int energy_pve;     // PVEエナジー
  
    public int login_combo;    // ログイン連続
    
    public int reg_date;       // ユーザ登録時刻
    
    public int user_id;        // ユーザID
    
    public int material_num;   // 素材数
    
    public int building_slot;  // 拠点施設スロット数
    
    public int collection_num; // モンスター図鑑数
    
    public int trap_num;       // トラップ数
    
    public int vip_lv;         // VIPレベル
    
    public int rank;           //ランキング位置
    
    public int wealth_dot;     //拠点施設の素晴らしさ

    /// <summary>
    /// Round-trips through JSON text so that JsonMapper's name matching fills every field, instead
    /// of copying each key by hand.
    /// </summary>
    public static UserBaseData Parse( JsonData data )
    {
        // Logs the node's JSON type, or "null", before any check, so the log shows why parsing
        // might be skipped.
        NvUtil.Utility.DebugLog( "#############=========@@@ UserBaseData Parse type=" + ( data != null ? data.GetJsonType().ToString() : "null" ) );
        if ( data != null && data.IsObject )
        {
            NvUtil.Utility.DebugLog( "#############=========@@@ UserBaseData Parse step0" );
            
            // The nickname is read separately only for the error-level log below. The returned
            // object gets its nickname from the mapper, not from this variable.
            string tmpnickname = string.Empty;

            if ( data["nickname"] != null )
            {
                tmpnickname = data["nickname"].ValueAsString();

            }
			
			UnityEngine.Debug.LogError("==>>> UserBaseData nicknametmp: " + tmpnickname + "___end");
			
            // Re-serializes the node. The full text is logged on the next line, so every field of
            // the record reaches the debug log.
            string jsonText = data.ToJson();
			
            NvUtil.Utility.DebugLog( "#############=========@@@ UserBaseData Parse step1 = " + jsonText );
			
            UserBaseData ud = JsonMapper.ToObject<UserBaseData>( jsonText );
			
            NvUtil.Utility.DebugLog( "#############=========@@@ UserBaseData Parse ud finish" );
			
			return ud;
        }
        // Reached for null input and for array or scalar nodes; all of these return null.
        NvUtil.Utility.DebugLog( "#############=========@@@ UserBaseData Parse null finish" );
        return null;
    }
}

public class MsgUserStatus : MsgBase
{
    public UserBaseData owner;
}
