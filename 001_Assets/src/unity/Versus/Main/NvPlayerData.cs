/*
 * Defines the records for a player's characters, pets, equipment, skills, fusion materials and
 * scrolls, plus quest targets. The stat fields are declared once in NvBaseAttrData and inherited
 * through NvBaseCommonData and NvCharaBaseData by the character, pet and equipment records. Each
 * record has a hand-written Clone that copies its fields one by one. The editing helpers of
 * NvCharaAttrData work on such a clone and return it, leaving the record passed in untouched.
 * Equipment stats are added to a character's own totals when an item is put on and subtracted when
 * it is taken off, with one item kept per equipment type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxdalorIF;
using NvUtil;

//------------------------------------------------
public class NvPlayerData 
{
    // パラメータクラス
    [Serializable]
    public class NvBaseAttrData
    {
        /// <summary>
        /// Equipment reuses this stat block, so SetEquipChangeData can add or subtract its values
        /// from a character's fields one for one.
        /// </summary>
        public int hp;   //HP
        public int mp;   //MP
        public int res;  //レジリエンス
        public int wiz;  //ウィズダム
        public int str;  //ちから
        public int def;  //丈夫さ
        public int spr;  //スピリット
        public int dex;  //敏捷性
        public int earth;   //地属性
        public int thunder; //雷属性
        public int fire;    //火属性
        public int water;   //水属性
        public int air;     //風属性
        
        /// <summary>
        /// 魔法属性が設定されているか
        /// </summary>
        /// <returns></returns>
        public bool HasMagicAttr()
        {
            // True when any of the five elemental values is non-zero, negative values included.
            // For example, fire = -3 with the rest at 0 gives true, and all five at 0 gives false.
            if( earth != 0 ||
               thunder != 0 ||
               fire != 0 ||
               water != 0 ||
               air != 0 ){
                return true;
            }
            return false;
        }
    }

	// 共通パラメータクラス
    [Serializable]
    public class NvBaseCommonData : NvBaseAttrData
    {
        public int rank;    //ランク
		public int sell_price; // 売却額
		public int player_id;
		public int reg_date;
		public int mod_date;
		public int flg;		// キャラ or ペット管理情報
		public int pts;		// 累積パフォーマンス値
		public UserBaseData owner;
		
		public NvBaseAttrData training;	// 育成ステータス
	}
	
	// キャラクターベースクラス
    [Serializable]
    public class NvCharaBaseData : NvBaseCommonData
    {
        public int status;      //ステータス状態（編成・潜在ペット管理）
        public int position;    //位置（スロット）
        public int max_exp;
        public int min_exp;
        public int exp;         //経験値
        public int school;      //師範種
        public string charaName;    //名前
        public string charaPortrait;    //画像
		public int single_max_pts;	// シングルのハイスコア
		public int total_max_pts;	// オールスターのハイスコア
		
		// キャラクターはTrue, ペットはFalse
		public bool GetIsChara(){ 
			// Compares the exact runtime type, so a class derived from NvCharaAttrData reports
			// false. A plain NvCharaBaseData instance is neither a character nor a pet.
			return GetType() == typeof(NvCharaAttrData);
		}
		/// <summary>
		/// Returns null unless the runtime type is exactly NvCharaAttrData. GetPet follows the same
		/// rule for NvPetAttrData.
		/// </summary>
		public NvCharaAttrData GetChara(){
			NvCharaAttrData chara = null;
			if( GetType() == typeof(NvCharaAttrData) ){
				chara = this as NvCharaAttrData;
			}
			return chara; 
		}
		public NvPetAttrData GetPet(){ 
			NvPetAttrData pet = null;
			if( GetType() == typeof(NvPetAttrData) ){
				pet = this as NvPetAttrData;
			}
			return pet;
		}
		/// <summary>
		/// Requires the runtime type to be exactly NvCharaAttrData or NvPetAttrData. For any other
		/// type GetPet returns null and reading pet_lv throws. GetId has the same precondition.
		/// </summary>
		public int GetLv(){ 
			bool con = this.GetIsChara();
			NvCharaAttrData chara = GetChara();
			NvPetAttrData pet  = GetPet();
			return con ? chara.chara_lv : pet.pet_lv; 
		}
		public int GetId(){ 
			bool con = GetIsChara();
			NvCharaAttrData chara = GetChara();
			NvPetAttrData pet  = GetPet();
			return con ? chara.chara_id : pet.pet_id; 
		}
    }
	
	// ペットベースクラス
    [Serializable]
    public class NvPetAttrData : NvCharaBaseData
    {
		public int pet_lv;
		public int pet_id;
		/// <summary>
		/// Copies field by field. sell_price, flg, owner and training are not assigned here and
		/// keep their defaults in the clone, so a new field must be added here by hand to carry
		/// over.
		/// </summary>
		public NvPetAttrData Clone()
		{
			NvPetAttrData clone = null;
			
			clone = new NvPetAttrData();
			
			clone.hp = hp;
			clone.mp = mp;
			clone.res = res;
			clone.wiz = wiz;
			clone.str = str;
			clone.def = def;
			clone.spr = spr;
			clone.dex = dex;
			clone.earth = earth;
			clone.thunder = thunder;
			clone.fire = fire;
			clone.water = water;
			clone.air = air;
			clone.rank = rank;
			clone.pet_id = pet_id;
			clone.player_id = player_id;
			clone.reg_date = reg_date;
			clone.mod_date = mod_date;
			
			clone.pet_lv = pet_lv;
			clone.status = status;
			clone.position = position;
			clone.max_exp = max_exp;
			clone.min_exp = min_exp;
			clone.school = school;
			clone.exp = exp;
			clone.charaName = charaName;
			clone.charaPortrait = charaPortrait;
			clone.pts = pts;
			
			clone.single_max_pts = single_max_pts;
			clone.total_max_pts = total_max_pts;
			
			return clone;
		}
		/// <summary>
		/// Fills this pet with a character's stats, ownership and experience data, but takes the
		/// id, level and slot position from the arguments. Fields not assigned here, such as
		/// single_max_pts, keep the value this object already had.
		/// </summary>
		public void SetDUMMY( NvCharaAttrData chara, int petid, int petlv, int pos )
		{
			hp = chara.hp;
			mp = chara.mp;
			res = chara.res;
			wiz = chara.wiz;
			str = chara.str;
			def = chara.def;
			spr = chara.spr;
			dex = chara.dex;
			earth = chara.earth;
			thunder = chara.thunder;
			fire = chara.fire;
			water = chara.water;
			air = chara.air;
			rank = chara.rank;
			pet_id = petid;
			player_id = chara.player_id;
			reg_date = chara.reg_date;
			mod_date = chara.mod_date;
			
			pet_lv = petlv;
			status = chara.status;
			position = pos;
			max_exp = chara.max_exp;
			min_exp = chara.min_exp;
			school = chara.school;
			exp = chara.exp;
			charaName = chara.charaName;
			charaPortrait = chara.charaPortrait;
			pts = chara.pts;
		}
		
    }
	
	// キャラクター職業クラス
    [Serializable]
    public class NvCharaAttrData : NvCharaBaseData
    {
        public int chara_lv;    //キャラクターレベル
        
        public int chara_id;
		public int star; 		// 星レベル
		public int star_exp;		// 現在の経験値
		public int star_exp_max;	// 次に星レベルが上がるための値
		
		public bool isNaked;// 中途状態
		
        /// <summary>
        /// Keyed by equip_type written as a decimal string, for example "3", so each equipment type
        /// holds at most one item.
        /// </summary>
        public Dictionary<string, NvEquipAttrData> equip = new Dictionary<string, NvEquipAttrData>();
			
        /// <summary>
        /// Keyed by the skill's chara_slot as a decimal string, so each slot holds at most one
        /// skill.
        /// </summary>
        public Dictionary<string, NvCraftAttrData> craft = new Dictionary<string, NvCraftAttrData>();
		
		public NvCharaAttrData Clone()
		{
			NvCharaAttrData clone = null;
			
			clone = new NvCharaAttrData();
			
			clone.hp = hp;
			clone.mp = mp;
			clone.res = res;
			clone.wiz = wiz;
			clone.str = str;
			clone.def = def;
			clone.spr = spr;
			clone.dex = dex;
			clone.earth = earth;
			clone.thunder = thunder;
			clone.fire = fire;
			clone.water = water;
			clone.air = air;
			clone.rank = rank;
			clone.chara_id = chara_id;
			clone.player_id = player_id;
			clone.reg_date = reg_date;
			clone.mod_date = mod_date;
			
			clone.chara_lv = chara_lv;
			clone.status = status;
			clone.position = position;
			clone.max_exp = max_exp;
			clone.min_exp = min_exp;
			clone.school = school;
			clone.exp = exp;
			clone.charaName = charaName;
			clone.charaPortrait = charaPortrait;
			clone.pts = pts;
			clone.single_max_pts = single_max_pts;
			clone.total_max_pts = total_max_pts;
			
			// Copied as a reference, so the clone and the original share one training object.
			clone.training = training;
			
			// コレクションも当然コピーする
			clone.equip = equip == null ? null : new Dictionary<string, NvEquipAttrData>(equip);
			clone.craft = craft == null ? null : new Dictionary<string, NvCraftAttrData>(craft);
			clone.star = star;
			clone.star_exp = star_exp;
			clone.star_exp_max = star_exp_max;
			
			return clone;
		}
		
		
		/// <summary>
		/// 装備させるデータ操作
		/// </summary>
		public NvCharaAttrData SetEquipChangeData( NvCharaAttrData orgData, NvEquipAttrData equipData, bool isAdd ){
			// Reads only orgData and returns an edited clone. Neither orgData nor this instance
			// changes, so the caller must keep the returned object.
			NvCharaAttrData orgClone = orgData.Clone();
			
			// データ編集後
			if( isAdd ){
				// 新たに追加する
				orgClone.hp += equipData.hp;	//HP
		        orgClone.mp += equipData.mp;	//MP
        		orgClone.res += equipData.res;	//レジリエンス
		        orgClone.wiz += equipData.wiz;	//ウィズダム
        		orgClone.str += equipData.str;	//ちから
		        orgClone.def += equipData.def;	//丈夫さ
        		orgClone.spr += equipData.spr;	//スピリット
		        orgClone.dex += equipData.dex;	//敏捷性
		        orgClone.earth += equipData.earth;		//地属性
        		orgClone.thunder += equipData.thunder;	//雷属性
        		orgClone.fire += equipData.fire;	//火属性
        		orgClone.water += equipData.water;	//水属性
        		orgClone.air += equipData.air;	//風属性
				
				// 既に装備しているかも知れないのでその分を差っ引く
				if( orgClone.equip.ContainsKey("" + equipData.equip_type) ){
					orgClone.hp		-= orgClone.equip["" + equipData.equip_type].hp;	//HP
			        orgClone.mp 	-= orgClone.equip["" + equipData.equip_type].mp;	//MP
        			orgClone.res	-= orgClone.equip["" + equipData.equip_type].res;	//レジリエンス
			        orgClone.wiz	-= orgClone.equip["" + equipData.equip_type].wiz;	//ウィズダム
        			orgClone.str	-= orgClone.equip["" + equipData.equip_type].str;	//ちから
			        orgClone.def	-= orgClone.equip["" + equipData.equip_type].def;	//丈夫さ
        			orgClone.spr	-= orgClone.equip["" + equipData.equip_type].spr;	//スピリット
			        orgClone.dex	-= orgClone.equip["" + equipData.equip_type].dex;	//敏捷性
			        orgClone.earth	-= orgClone.equip["" + equipData.equip_type].earth;		//地属性
        			orgClone.thunder -= orgClone.equip["" + equipData.equip_type].thunder;	//雷属性
        			orgClone.fire	-= orgClone.equip["" + equipData.equip_type].fire;	//火属性
        			orgClone.water	-= orgClone.equip["" + equipData.equip_type].water;	//水属性
        			orgClone.air	-= orgClone.equip["" + equipData.equip_type].air;	//風属性
					
					// 元のデータは消しておく
					orgClone.equip.Remove( "" + equipData.equip_type );
				}
				
				// 使用装備を登録
    			orgClone.equip.Add( "" + equipData.equip_type, equipData );
			}else if( !isAdd ){
				// 元の値を差し引く
				orgClone.hp -= equipData.hp;	//HP
		        // Subtracts equipData's stats whether or not that item is in the dictionary, and
		        // Remove on a missing key does nothing. To keep the totals consistent, pass the
		        // item currently equipped for its type.
		        orgClone.mp -= equipData.mp;	//MP
        		orgClone.res -= equipData.res;	//レジリエンス
		        orgClone.wiz -= equipData.wiz;	//ウィズダム
        		orgClone.str -= equipData.str;	//ちから
		        orgClone.def -= equipData.def;	//丈夫さ
        		orgClone.spr -= equipData.spr;	//スピリット
		        orgClone.dex -= equipData.dex;	//敏捷性
		        orgClone.earth -= equipData.earth;		//地属性
        		orgClone.thunder -= equipData.thunder;	//雷属性
        		orgClone.fire -= equipData.fire;	//火属性
        		orgClone.water -= equipData.water;	//水属性
        		orgClone.air -= equipData.air;	//風属性
				
				// 元の装備を外しておく
				orgClone.equip.Remove( "" + equipData.equip_type );
			}
			
			return orgClone;
		}
		
		/// <summary>
		/// スキルを用意する
		/// </summary>
		/// <returns>スキル設定後のオリジナルクローン</returns>
		/// <param name='orgData'>オリジナル</param>
		/// <param name='craftData'>スキルデータ</param>
		public NvCharaAttrData AddCraftData( NvCharaAttrData orgData, NvCraftAttrData craftData ){
			// Returns a clone with the skill added under its chara_slot. Dictionary.Add throws
			// ArgumentException if that slot is already filled, so clear the slot with
			// RemoveCraftData first.
			NvCharaAttrData orgClone = orgData.Clone();
			
			// とりあえず追加
			orgClone.craft.Add( "" + craftData.chara_slot, craftData );
			
			return orgClone;
		}
		
		/// <summary>
		/// 指定スロットのスキルを削除する
		/// </summary>
		/// <returns>スキル開放後のオリジナルクローン</returns>
		/// <param name='orgData'>オリジナル</param>
		/// <param name='slot'>スキルスロット位置</param>
		public NvCharaAttrData RemoveCraftData( NvCharaAttrData orgData, int slot ){
			// Removing an empty slot leaves the clone's craft dictionary as it was. No stats are
			// adjusted for skills.
			NvCharaAttrData orgClone = orgData.Clone();
			
			// とりあえず何も考えずに削除
			orgClone.craft.Remove( "" + slot );
			
			return orgClone;
		}
		
    }
	// 装備クラス
	public class NvEquipAttrData : NvBaseCommonData, IPageElementContext
	{
        public int req_school;  //師範職要求値
        public int equip_id;    //ID
        public int craft_id;    //コールHp
        public int pack_idx;    //パックのインデックス
        public int cost;        //消費コスト
        public int equip_type;  //装備タイプ
        public int effect_id;   //特殊効果
        public int mcoin;       //プレミアしか購入不可
        public int price;       //価格
        public int req_lv;      //要求値
        public int chara_reg_date;  //キャラクター登録時間
        public int status;      //潜在状態（なのか位置）
        public int equip_lv;    //レベル
        public int set_id;      //セットID
		public int chara_id;
		
		// UI情報
		public string iconName;
		
		/// <summary>
		/// Copies the equipment and attribute fields, but owner, training, flg and pts keep their
		/// defaults in the clone.
		/// </summary>
		public NvEquipAttrData Clone()
		{
			NvEquipAttrData clone = null;
			
			clone = new NvEquipAttrData();
			
			clone.req_school = req_school;
			clone.equip_id = equip_id;
			clone.craft_id = craft_id;
			clone.pack_idx = pack_idx;
			clone.cost = cost;
			clone.equip_type = equip_type;
			clone.effect_id = effect_id;
			clone.mcoin = mcoin;
			clone.price = price;
			clone.req_lv = req_lv;
			clone.chara_reg_date = chara_reg_date;
			clone.status = status;
			clone.equip_lv = equip_lv;
			clone.set_id = set_id;
			
			clone.hp = hp;
			clone.mp = mp;
			clone.res = res;
			clone.wiz = wiz;
			clone.str = str;
			clone.def = def;
			clone.spr = spr;
			clone.dex = dex;
			clone.earth = earth;
			clone.thunder = thunder;
			clone.fire = fire;
			clone.water = water;
			clone.air = air;
			clone.rank = rank;
			clone.chara_id = chara_id;
			clone.player_id = player_id;
			clone.reg_date = reg_date;
			clone.mod_date = mod_date;
			
			clone.iconName = iconName;
			clone.sell_price = sell_price;
			return clone;
		}
	}
	
	// スキルクラス
    [Serializable]
    public class NvCraftAttrData : IPageElementContext
    {
        /// <summary>
        /// Not derived from NvBaseCommonData, so it declares its own player_id, rank, dates and
        /// owner fields.
        /// </summary>
        public int eff_result;	//効果の結果
        public int req_school;  //要求師範職
        public int craft_id;    //ID
        public int pack_idx;    //パックインデックス
        public int cost;        //消費コスト
        public int mod_date;    //セーブデータ時刻
        public int req_rank;    //必要ランク
        public int eff_side;    //効果が作用する陣営
        public int gamma;       //必要値
        public int mcoin;       //プレミアム
        public int reg_date;    //スキル登録時間
        public int price;       //価格
        public int req_lv;      //要求値
        public int buff_id;     //バフか防御値
        public int chara_id;    //所有者のID
        public int mattack;     //効果
        public int chara_reg_date;  //所有者の登録時間
        public int status;      //状態
        public int attack;      //効果
        public int craft_lv;    //スキルレベル
        public int buff_lv;     //buff効果レベル
        public int earth_atk;   //地属性のダメージ
        public int buff_round;  //バフラウンド
        public int sell_price;  //販売価格
        public int alpha;
        public int air_atk;     //風属性のダメージ
        public int chara_slot;  //所有者のスロット位置
        public int player_id;   //ユーザID
        public int mp_cost;     //MP消費値
        public int req_bldg_lv; //ビルレベル
        public int buff_rate;   //効果倍率
        public int water_atk;   //水属性のダメージ
        public int beta;
        public int fire_atk;    //火属性のダメージ
        public int eff_pos;     //効果の位置
        public int thunder_atk; //雷属性のダメージ
        public int hp_cost;     //HP消費値
        public int eff_type;    //効果タイプ
		public int rank; 		// 装備元キャラクターのランク
        
        public int flg;     //ステータス状態（私するかそうでないか）
		public UserBaseData owner;
		
		// UI情報
		public string iconName;
		
		/// <summary>
		/// rank, flg and owner are not assigned and keep their defaults in the clone.
		/// </summary>
		public NvCraftAttrData Clone()
		{
			NvCraftAttrData clone = new NvCraftAttrData();
			
			clone.eff_result = eff_result;	//効果の結果
			clone.req_school = req_school;  //要求師範職
			clone.craft_id = craft_id;    //ID
			clone.pack_idx = pack_idx;    //パックインデックス
			clone.cost = cost;        //消費コスト
			clone.mod_date = mod_date;    //セーブデータ時刻
			clone.req_rank = req_rank;    //必要ランク
			clone.eff_side = eff_side;    //効果が作用する陣営
			clone.gamma = gamma;       //必要値
			clone.mcoin = mcoin;       //プレミアム
			clone.reg_date = reg_date;    //スキル登録時間
			clone.price = price;       //価格
			clone.req_lv = req_lv;      //要求値
			clone.buff_id = buff_id;     //バフか防御値
			clone.chara_id = chara_id;    //所有者のID
			clone.mattack = mattack;     //効果
			clone.chara_reg_date = chara_reg_date;  //所有者の登録時間
			clone.status = status;      //状態
			clone.attack = attack;      //効果
			clone.craft_lv = craft_lv;    //スキルレベル
			clone.buff_lv = buff_lv;    //buff効果レベル
			clone.earth_atk = earth_atk;   //地属性のダメージ
			clone.buff_round = buff_round;  //バフラウンド
			clone.sell_price = sell_price;  //販売価格
			clone.alpha = alpha;
			clone.air_atk = air_atk;     //風属性のダメージ
			clone.chara_slot = chara_slot;  //所有者のスロット位置
			clone.player_id = player_id;   //ユーザID
			clone.mp_cost = mp_cost;     //MP消費値
			clone.req_bldg_lv = req_bldg_lv; //ビルレベル
			clone.buff_rate = buff_rate;   //効果倍率
			clone.water_atk = water_atk;   //水属性のダメージ
			clone.beta = beta;
			clone.fire_atk = fire_atk;    //火属性のダメージ
			clone.eff_pos = eff_pos;     //効果の位置
			clone.thunder_atk = thunder_atk; //雷属性のダメージ
			clone.hp_cost = hp_cost;     //HP消費値
			clone.eff_type = eff_type;    //効果タイプ
			clone.iconName = iconName;
			clone.sell_price = sell_price;
			return clone;
		}
    }
	
	// 修復用素材クラス
	public class NvFuseAttrData : NvBaseCommonData
	{
		public int item_id;
		
		/// <summary>
		/// Only item_id carries over. Every inherited stat and common field starts at its default
		/// in the clone.
		/// </summary>
		public NvFuseAttrData Clone()
		{
			NvFuseAttrData clone = null;
			
			clone = new NvFuseAttrData();
			
			clone.item_id = item_id;
			return clone;
		}
	}
	
	// スクロール
    [Serializable]
    public class NvScrollAttrData
    {
		/// <summary>
		/// The m1, m2 and m3 groups each pair an id with a dungeon and an amount value.
		/// </summary>
		public int scroll_id;
		public int scroll_type;
		public int m1_id;
		public int m1_dungeon;
		public int m1_amount;
		public int m2_id;
		public int m2_dungeon;
		public int m2_amount;
		public int m3_id;
		public int m3_dungeon;
		public int m3_amount;
		public int player_id;
		public int status;
		public int equip_bldg_lv;
		public int craft_bldg_lv;
		public int target_id;
		public int mod_date;
		public int stack_max;
		public int amount;
		public int mcoin;
		public int reg_date;
		public int price;
		public int req_lv;
		public int cost;
		
		// UI情報
		public string iconName;
    }
}

// アイテム
[Serializable]
public class QuestTargetItem
{
	public int target_id;	// アイテム / キャラ
	public int target_amount;	// 直接ならアイテム数
	public int target_num;	// 連続撃破用
	
	// UI情報
	public string target_name;
}

// クエスト情報
[Serializable]
public class QuestTarget
{
	public Dictionary<int, QuestTargetItem> m_DictItem = new Dictionary<int, QuestTargetItem>();
	/// <summary>
	/// Stays -1 until a dungeon is assigned. m_QuestName starts as an empty string rather than
	/// null.
	/// </summary>
	public int m_DungeonID = -1;
	public string m_QuestName = System.String.Empty;
}
