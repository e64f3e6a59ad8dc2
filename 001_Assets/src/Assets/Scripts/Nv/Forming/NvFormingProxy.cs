/*
 * Keeps a client-side copy of the player's characters and pets, split into fixed field slots,
 * bench lists and full lists, and keeps it in step with the server. Each Request method builds a
 * network argument, packs the entries it concerns into userObj and posts the command with OnOk and
 * OnFailed as callbacks. OnOk uses the command id to pick an Update method, which edits the shared
 * lists in place, and then passes the response on through NotifySuccess. A full chara-list
 * response rebuilds every list, while the other responses patch single entries, so targets can
 * only be resolved once a list has been loaded. Entries are matched on the pair of characterId and
 * reg_date, and the list properties return sorted copies of the arrays that still share the same
 * entry objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// mPlayer, NotifySuccess and NotifyFailed, used throughout, are inherited through NvProxy.
/// </summary>
public class NvFormingProxy : NvProxy
{
	/// <summary>
	/// Kind reported by FormingCharacter.mType.
	/// </summary>
	public enum FormingCharacterType
	{
		Chara,
		Pet,
		Unknow
	}

	/// <summary>
	/// One character or pet as the forming code sees it. The same class serves both kinds, which
	/// are told apart by charaType where the lists are built and separately by school through
	/// IsPet.
	/// </summary>
	public class FormingCharacter
	{
		/// <summary>
		/// Set to 0 for characters and 1 for pets by the Update methods. IsInForming and MixSort
		/// branch on this field, while FindCharAndPet and UpdateFormingProxyData use IsPet instead.
		/// </summary>
		public int charaType;
		public int school;
		public string name;
		public string description;
		public int characterId;
		public int characterLv;
		public int starNum;
		public int star_exp;
		public int star_exp_max;
		public int playerId;
		/// <summary>
		/// Lookups in this proxy match an entry on this value together with characterId.
		/// </summary>
		public int reg_date;
		/// <summary>
		/// A 1-based field slot, where 0 means benched. Characters use slots 1 to 9 and pets use
		/// slots 1 to 8, and each entry is stored at index position - 1 of its slot array.
		/// </summary>
		public int position;
		public string protraitName;
		public int hp;
		public int mp;
		public int res;
		public int wiz;
		public int earth;
		public int fire;
		public int water;
		public int air;
		public int thunder;
		public int def;
		public int str;
		public int dex;
		public int rank;
		public int exp;
		public int max_exp;
		public int pts;
		public int max_pts;
		public int single_max_pts;
		
		/// <summary>
		/// Training values from before the latest lineage step, filled only by
		/// UpdateCharaAfterLinage.
		/// </summary>
		public int o_str;
		public int o_res;
		public int o_wiz;
		public int o_dex;
		public int o_def;
		
		/// <summary>
		/// Current training values. UpdateCharaAfterRetrainning treats str, wiz, def, res and dex
		/// as already including these, and shifts those stats only by the change in training.
		/// </summary>
		public int t_str;
		public int t_res;
		public int t_wiz;
		public int t_dex;
		public int t_def;
		/// <summary>
		/// True when the chara-list entry carried a non-empty equip or craft list. Pets never set
		/// it, so they keep false.
		/// </summary>
		public bool hasEquipmentsOrCrafts;
		
		/// <summary>
		/// CopyTo gives each copy its own array, so an edit to one entry's array never reaches the
		/// other.
		/// </summary>
		public int[] lockedAttrs;
        /// <summary>
        /// True for ids from 500001 up to NvConst.kPlayerCharaIdRangeMax, both ends included.
        /// NormalSort moves every such entry ahead of all others.
        /// </summary>
        public bool IsMainChara
        {
            get {
                return (characterId >= 500001 && characterId <= NvConst.kPlayerCharaIdRangeMax);
            }
        }
		
		/// <summary>
		/// Classifies by school alone: any school above 100 is a pet, so school 100 still counts as
		/// a character.
		/// </summary>
		public bool IsPet()
		{
			return (school > 100)?true:false;
		}
		public bool IsChara()
		{
			return IsPet() ? false : true;
		}
		
		/// <summary>
		/// Derived from school through IsPet and IsChara, not from charaType.
		/// </summary>
		public NvFormingProxy.FormingCharacterType mType {
			get {
					if(IsPet()){
						return FormingCharacterType.Pet;
					}else if(IsChara()){
						return FormingCharacterType.Chara;
					}
					else {
						return FormingCharacterType.Unknow;
					}
			}
		}
		
		/// <summary>
		/// Returns a separate instance filled by CopyTo. The Update methods store clones of
		/// mGeneratedCharacter, so refilling that holder later does not change entries already in
		/// the lists.
		/// </summary>
		public FormingCharacter Clone()
		{
			FormingCharacter newChr = new FormingCharacter();
			CopyTo(newChr);
			return newChr;
		}
		
		/// <summary>
		/// Zeroes the numbers, empties the strings and resets the flag so the holder can be
		/// refilled. lockedAttrs is left as it is.
		/// </summary>
		public void Clear()
		{
			charaType = 0;
			school = 0;
			name = string.Empty;
			description = string.Empty;
			characterId = 0;
			characterLv = 0;
			starNum = 0;
			star_exp = 0;
			star_exp_max = 0;
			playerId = 0;
			reg_date = 0;
			position = 0;
			protraitName = string.Empty;
			hp = 0;
			mp = 0;
			res = 0;
			wiz = 0;
			earth = 0;
			fire = 0;
			water = 0;
			air = 0;
			thunder = 0;
			def = 0;
			str = 0;
			dex = 0;
			rank = 0;
			exp = 0;
			max_exp = 0;
			pts = 0;
			max_pts = 0;
			single_max_pts = 0;
			o_str = 0;
			o_res = 0;
			o_wiz = 0;
			o_dex = 0;
			o_def = 0;
			t_str = 0;
			t_res = 0;
			t_wiz = 0;
			t_dex = 0;
			t_def = 0;
			hasEquipmentsOrCrafts = false;
		}
		
		/// <summary>
		/// Overwrites the target's fields with this entry's values while the target keeps its own
		/// identity. UpdateOneChara relies on this to refresh an entry that the lists and screens
		/// already hold.
		/// </summary>
		public void CopyTo(FormingCharacter chara)
		{
			chara.charaType = charaType;
			chara.school = school;
			chara.name = name;
			chara.description = description;
			chara.characterId = characterId;
			chara.characterLv = characterLv;
			chara.starNum = starNum;
			chara.star_exp = star_exp;
			chara.star_exp_max = star_exp_max;
			chara.playerId = playerId;
			chara.protraitName = protraitName;
			chara.reg_date = reg_date;
			chara.position = position;
			chara.hp = hp;
			chara.mp = mp;
			chara.res = res;
			chara.wiz = wiz;
			chara.str = str;
			chara.def = def;
			chara.dex = dex;
			chara.rank = rank;
			chara.exp = exp;
			chara.pts = pts;
			chara.max_pts = max_pts;
			chara.max_exp = max_exp;
			chara.single_max_pts = single_max_pts;
			chara.earth = earth;
			chara.fire = fire;
			chara.water = water;
			chara.air = air;
			chara.thunder = thunder;
			
			chara.o_def = o_def;
			chara.o_dex = o_dex;
			chara.o_res = o_res;
			chara.o_wiz = o_wiz;
			chara.o_str = o_str;
			
			chara.t_str = t_str;
			chara.t_dex = t_dex;
			chara.t_res = t_res;
			chara.t_wiz = t_wiz;
			chara.t_def = t_def;
			// A new array is allocated, so the two entries never share one. When this entry has no
			// array, the target keeps whatever array it had.
			if(lockedAttrs != null){
				chara.lockedAttrs = new int[lockedAttrs.Length];
				for(int i = 0; i < lockedAttrs.Length; i++){
					chara.lockedAttrs[i] = lockedAttrs[i];
				}
			}
			chara.hasEquipmentsOrCrafts = hasEquipmentsOrCrafts;
		}
		
		/// <summary>
		/// An entry with characterId 0, such as a new or cleared one, counts as empty.
		/// RequestChangePosition uses this check to leave out the swap partner.
		/// </summary>
		public bool isVaild {  get { return (this.characterId > 0);  }  }
	}

	/// <summary>
	/// Holds the last successful chara-list response, stored by OnOk after UpdateForming.
	/// RequestCharaList replays it and mStarUpParam reads from it, so it is null until the first
	/// list arrives and again after ResetAccessCode.
	/// </summary>
	private MsgCharaList mMsgCharaList;

	/// <summary>
	/// Only usable once a chara list has been received and cached. Before that, and after
	/// ResetAccessCode, mMsgCharaList is null.
	/// </summary>
	public StarUpParam mStarUpParam {
		get { return mMsgCharaList.star_up_param; }
	}

	/// <summary>
	/// Set only by a batch pull in UpdateRandomList. It becomes true when the reward held any
	/// material or item, and false when the response carried no reward at all.
	/// </summary>
	public bool isReward = false;
	/// <summary>
	/// Overwritten for each reward entry, so it ends up describing only the last entry processed.
	/// </summary>
	public NvItemInfo mRewardItemInfo = new NvItemInfo();
	/// <summary>
	/// Reusable holder for a pulled character or pet. Each pulled entry is built here first and
	/// then cloned into the lists.
	/// </summary>
	public FormingCharacter mGeneratedCharacter = new FormingCharacter();

	/// <summary>
	/// Characters and pets from the most recent batch pull. These are the same objects that were
	/// also added to the bench and full lists.
	/// </summary>
	protected List<FormingCharacter> mRandomCharas = new List<FormingCharacter>();

	/// <summary>
	/// Nine character field slots, indexed by position - 1, with null marking an empty slot.
	/// </summary>
	protected FormingCharacter[] mCharasOnField = new FormingCharacter[9];
	/// <summary>
	/// Characters with position 0. Every character also sits in mAllCharas, and removals from both
	/// lists go by reference.
	/// </summary>
	protected List<FormingCharacter> mCharasOffField = new List<FormingCharacter>();
	protected List<FormingCharacter> mAllCharas = new List<FormingCharacter>();
	
	/// <summary>
	/// Eight pet field slots, indexed by position - 1, with null marking an empty slot.
	/// </summary>
	protected FormingCharacter[] mPetsOnField = new FormingCharacter[8];
	protected List<FormingCharacter> mPetsOffField = new List<FormingCharacter>();
	protected List<FormingCharacter> mAllPets = new List<FormingCharacter>();
	protected List<FormingSearchButton> mSearchButtons = new List<FormingSearchButton>();
	
	/// <summary>
	/// Access code of the last chara-list request. The value -1 means none, which makes the next
	/// RequestCharaList post.
	/// </summary>
	private int mPrevAccessCode = -1;
	
	/// <summary>
	/// Returns a new array on each call, in the order the buttons were built, holding the same
	/// button objects.
	/// </summary>
	public FormingSearchButton[] SearchButtons
	{ 
		get { return mSearchButtons.ToArray();}
	}
	
	/// <summary>
	/// Hands out the live slot array itself, so a caller writing into it changes the proxy's state.
	/// </summary>
	public FormingCharacter[] CharasOnField
	{ 
		get { return mCharasOnField; }
	}
	
	/// <summary>
	/// Returns a sorted copy made by NormalSort. The list itself stays in insertion order.
	/// </summary>
	public FormingCharacter[] CharasOffField
	{ 
		get { return NormalSort(mCharasOffField.ToArray()); }
	}

	public FormingCharacter[] AllCharas
	{ 
		get {  return NormalSort(mAllCharas.ToArray()) as FormingCharacter[];}
	}

	/// <summary>
	/// MixSort puts pets ahead of characters, then orders each group by rank, exp and characterId,
	/// all descending.
	/// </summary>
	public FormingCharacter[] RandomCharas
	{ 
		get {  return MixSort(mRandomCharas.ToArray()) as FormingCharacter[];}
	}
	
	public FormingCharacter[] PetsOnField
	{ 
		get { return mPetsOnField; }
	}

	public FormingCharacter[] PetsOffField
	{ 
		get { return NormalSort(mPetsOffField.ToArray()); }
	}

	public FormingCharacter[] AllPets
	{ 
		get { return NormalSort(mAllPets.ToArray()); } 
	}
	
	/// <summary>
	/// Holds the same pets as AllPets, ordered by AdvanceSort, which compares characterId before
	/// exp.
	/// </summary>
	public FormingCharacter[] AllAdvancePets
	{ 
		get { return AdvanceSort(mAllPets.ToArray()); } 
	}
	
    /// <summary>
    /// Outside the tutorial, places each button at index location - 1. Locations must therefore run
    /// from 1 to the array length with no repeats. A location outside that range throws, and a
    /// repeated one overwrites an earlier button and leaves a null slot.
    /// </summary>
    private FormingSearchButton[] ButtonSort(FormingSearchButton[] list)
    {
        // During the tutorial the buttons are returned in the order given.
        if (NvTutorialManager.TUTORIAL_FLAG)
        {
            return list;
        }
        FormingSearchButton[] tmp = new FormingSearchButton[list.Length];
        for (int i = 0; i < list.Length; i++)
        {
            tmp[list[i].location - 1] = list[i];
        }
        return tmp;
    }
    
    /// <summary>
    /// An exchange sort in place on the array it receives. For each slot i it scans j from i onward
    /// and swaps whenever entry j belongs before entry i, so slot i ends up holding the first entry
    /// of the remaining range.
    /// </summary>
    private FormingCharacter[] MixSort(FormingCharacter[] list)
    {
        for (int i = 0; i < list.Length; i++) {
            for (int j = i; j < list.Length; j++)
            {
                // For two entries of the same kind, it swaps when j has the higher rank, or equal
                // rank and higher exp, or equal rank and exp and higher characterId. Example: i
                // with rank 3 and exp 50 against j with rank 3 and exp 80 swaps, so exp 80 comes
                // first.
                if ((list[i].charaType == 0 && list[j].charaType == 0) || (list[i].charaType == 1 && list[j].charaType == 1))
                {
                    if ( (list[i].rank == list[j].rank && list[i].exp == list[j].exp && list[i].characterId < list[j].characterId)
                        || (list[i].rank == list[j].rank && list[i].exp < list[j].exp) || (list[i].rank < list[j].rank))
                    {
                        FormingCharacter temp = new FormingCharacter();
                        temp = list[i];
                        list[i] = list[j];
                        list[j] = temp;
                    }
                }
                else if(list[j].charaType == 1)
                {
                    // The kinds differ and j is a pet, so the pet moves up. A pet at i facing a
                    // character at j stays put, which keeps all pets ahead of characters.
                    FormingCharacter temp = new FormingCharacter();
                    temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                }
            }
        }
        return list;
    }
    
    /// <summary>
    /// An exchange sort like MixSort, ordered by main characters first, then fielded entries
    /// (position above 0) before benched ones, then rank, exp and characterId, all descending.
    /// Example: a benched rank 9 entry and a fielded rank 2 entry end with the fielded one first,
    /// because placement is compared before rank.
    /// </summary>
    private FormingCharacter[] NormalSort(FormingCharacter[] list)
    {
        for (int i = 0; i < list.Length; i++) {
            for (int j = i; j < list.Length; j++) {
			    // A main character already at slot i keeps its place, and nothing later can
			    // displace it.
			    if(list[i].IsMainChara){
				    continue;	
			    }
                // A main character found later is pulled up into slot i, even past a fielded
                // entry.
                if(list[j].IsMainChara){
                    FormingCharacter temp = new FormingCharacter();
                    temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                    continue;
                }
                // When both entries are fielded or both are benched, they are ordered by rank,
                // then exp, then characterId, all descending.
                if ((list[i].position > 0 && list[j].position > 0) || (list[i].position == 0 && list[j].position == 0))
                {
                    if ( (list[i].rank == list[j].rank && list[i].exp == list[j].exp && list[i].characterId < list[j].characterId)
                        || (list[i].rank == list[j].rank && list[i].exp < list[j].exp) || (list[i].rank < list[j].rank))
                    {
                        FormingCharacter temp = new FormingCharacter();
                        temp = list[i];
                        list[i] = list[j];
                        list[j] = temp;
                    }
                }
                else if(list[j].position > 0)
                {
                    // Only j is on the field, so it moves ahead of the benched entry at i.
                    FormingCharacter temp = new FormingCharacter();
                    temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                }
            }
        }
        return list;
    }
    
    /// <summary>
    /// An exchange sort by rank descending, then characterId descending, then exp descending,
    /// ignoring placement and main status. Example: two rank 4 pets with ids 120 and 150 put 150
    /// first whatever their exp. Only when the id also matches does the higher exp come first.
    /// </summary>
    private FormingCharacter[] AdvanceSort(FormingCharacter[] list)
    {
        for (int i = 0; i < list.Length; i++) {
            for (int j = i; j < list.Length; j++)
            {
                if ( (list[i].rank == list[j].rank && list[i].characterId == list[j].characterId && list[i].exp < list[j].exp)
                 || (list[i].rank == list[j].rank && list[i].characterId < list[j].characterId) || (list[i].rank < list[j].rank))
                {
                    FormingCharacter temp = new FormingCharacter();
                    temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                }
            }
        }
        return list;
    }
    
	/// <summary>
	/// Drops the cached list and the access code, so the next RequestCharaList posts to the server
	/// whatever code it receives. mStarUpParam cannot be read until a new list arrives.
	/// </summary>
	public void ResetAccessCode()
	{
		this.mPrevAccessCode = -1;
		this.mMsgCharaList = null;
	}
	
	/// <summary>
	/// Searches only the field slots, chosen by charaType: 0 searches the character slots and 1
	/// searches the pet slots. Any other value, or a null entry, returns false. It matches on
	/// characterId and reg_date rather than on reference, so a copy of a fielded entry is found as
	/// well.
	/// </summary>
	public bool IsInForming(FormingCharacter chr)
	{
		if(chr != null)
		{
			if(chr.charaType == 0)
			{
				foreach (FormingCharacter chara in this.mCharasOnField) {
					if (chara != null && chara.characterId == chr.characterId && chara.reg_date == chr.reg_date)
						return true;
				}
			}
			else if(chr.charaType == 1)
			{
				foreach (FormingCharacter pet in this.mPetsOnField) {
					if (pet != null && pet.characterId == chr.characterId && pet.reg_date == chr.reg_date)
						return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when it posted a request and false when it replayed the cached list. A negative
	/// AccessCode always posts, while a code equal to the previous one reuses mMsgCharaList if it
	/// is present. Example: RequestCharaList(5) posts; once the response arrives, a second
	/// RequestCharaList(5) sends the cached message to listeners and returns false, while
	/// RequestCharaList(6) posts again.
	/// </summary>
	public bool RequestCharaList (int AccessCode = -1)
	{
		bool isRspSuccessful = false;

		if (isRspSuccessful == false) {
			if(AccessCode < 0 || this.mPrevAccessCode != AccessCode){
				// The code is recorded when the request is sent, before any response arrives, so a
				// request that fails still marks its code as used. The fallback below handles that
				// case by posting again when there is no cache.
				this.mPrevAccessCode = AccessCode;
				NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, new NetworkUtils.NetworkGenericCallback (this.OnOk), new NetworkUtils.NetworkGenericErrorCallback (this.OnFailed));
				return true;
			}
			else{
				//restore mMsgCharaList
				if(mMsgCharaList != null){
					// Replays the cached message to listeners with a null userObj and does not
					// call UpdateForming. The lists therefore keep any changes that later
					// responses made to them.
					this.NotifySuccess((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, this.mMsgCharaList, null);
				}
				else{
                    // There is no cached list for this code, so the code is reset to -1 and the
                    // list is fetched again.
                    this.mPrevAccessCode = -1;
                    NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed));
				    return true;
				}
			}
		}
		else {
		}
		return false;
	}
	
	/// <summary>
	/// Posts a lineage step for ToChr, fed by up to three source entries. It does nothing unless
	/// ToChr and at least one source are given. UpdateCharaAfterLinage handles the response by
	/// updating the target and removing the sources.
	/// </summary>
	public void RequestLineage (FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter FromChr3, FormingCharacter ToChr)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {

			if((FromChr1 != null || FromChr2 != null || FromChr3 != null) && ToChr != null)
			{
				// Starts from the argument object the network handler returns for this command;
				// the target's chara_id and reg_date are set on it.
				NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA);
				
				dataItemToPost.modifyField("chara_id", ToChr.characterId.ToString());
				dataItemToPost.modifyField("reg_date", ToChr.reg_date.ToString());
				
				// Each source that is given is sent as a numbered id and reg_date pair. A missing
				// source sends nothing for its number, so FromChr2 may be null while FromChr3 is
				// set.
				if(FromChr1 != null){
					dataItemToPost.addField("s1_id", FromChr1.characterId.ToString());
					dataItemToPost.addField("s1_reg_date", FromChr1.reg_date.ToString());
					
					dataItemToPost.modifyField("s1_id", FromChr1.characterId.ToString());
					dataItemToPost.modifyField("s1_reg_date", FromChr1.reg_date.ToString());
				}
				
				if(FromChr2 != null){
					dataItemToPost.addField("s2_id", FromChr2.characterId.ToString());
					dataItemToPost.addField("s2_reg_date", FromChr2.reg_date.ToString());
					
					dataItemToPost.modifyField("s2_id", FromChr2.characterId.ToString());
					dataItemToPost.modifyField("s2_reg_date", FromChr2.reg_date.ToString());
				}
				
				
				if(FromChr3 != null){
					dataItemToPost.addField("s3_id", FromChr3.characterId.ToString());
					dataItemToPost.addField("s3_reg_date", FromChr3.reg_date.ToString());
					
					dataItemToPost.modifyField("s3_id", FromChr3.characterId.ToString());
					dataItemToPost.modifyField("s3_reg_date", FromChr3.reg_date.ToString());
				}
				
				// Resolves every entry to the instance held in mAllCharas or mAllPets, or null,
				// and stores them in argument order. The handler edits and removes these
				// instances, and list removal works by reference, so a caller's copy would not be
				// removed.
				object[] userObj = new System.Object[4]{ 
					FindCharAndPet(FromChr1),
					FindCharAndPet(FromChr2),
					FindCharAndPet(FromChr3),
					FindCharAndPet(ToChr)
				};				
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
			}
		}
		else {
		}
	}
	
	/// <summary>
	/// Maps any entry, including a copy, to the instance in mAllCharas or mAllPets with the same
	/// characterId and reg_date. It returns null when nothing matches or duplicated is null. The
	/// list is chosen by school through IsChara and IsPet, not by charaType, and the first match
	/// wins.
	/// </summary>
	public FormingCharacter FindCharAndPet(FormingCharacter duplicated)
	{
		if(duplicated != null && duplicated.IsChara()){
			foreach (FormingCharacter chara in this.mAllCharas) {
				if (chara != null && chara.characterId == duplicated.characterId && chara.reg_date == duplicated.reg_date){
					return chara;
				}
			}
		}
		if(duplicated != null && duplicated.IsPet()){
			foreach (FormingCharacter pet in this.mAllPets) {
				if (pet.characterId == duplicated.characterId && duplicated.reg_date == pet.reg_date){
					return pet;
				}
			}
		}
		return null;
	}
			
	
	/// <summary>
	/// Pet counterpart of RequestLineage. It uses the same guard, the same numbered source fields
	/// and the same userObj layout, with the target sent as pet_id, and UpdatePetAfterStrengthen
	/// handles the response.
	/// </summary>
	public void RequestStrengthen (FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter FromChr3, FormingCharacter ToChr)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
			if((FromChr1 != null || FromChr2 != null || FromChr3 != null) && ToChr != null)
			{
				NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_STRENGTHEN);
				
				dataItemToPost.modifyField("pet_id", ToChr.characterId.ToString());
				dataItemToPost.modifyField("reg_date", ToChr.reg_date.ToString());
				
				if(FromChr1 != null){
					dataItemToPost.addField("s1_id", FromChr1.characterId.ToString());
					dataItemToPost.addField("s1_reg_date", FromChr1.reg_date.ToString());
					
					dataItemToPost.modifyField("s1_id", FromChr1.characterId.ToString());
					dataItemToPost.modifyField("s1_reg_date", FromChr1.reg_date.ToString());
				}
				
				if(FromChr2 != null){
					dataItemToPost.addField("s2_id", FromChr2.characterId.ToString());
					dataItemToPost.addField("s2_reg_date", FromChr2.reg_date.ToString());
					
					dataItemToPost.modifyField("s2_id", FromChr2.characterId.ToString());
					dataItemToPost.modifyField("s2_reg_date", FromChr2.reg_date.ToString());
				}
				
				
				if(FromChr3 != null){
					dataItemToPost.addField("s3_id", FromChr3.characterId.ToString());
					dataItemToPost.addField("s3_reg_date", FromChr3.reg_date.ToString());
					
					dataItemToPost.modifyField("s3_id", FromChr3.characterId.ToString());
					dataItemToPost.modifyField("s3_reg_date", FromChr3.reg_date.ToString());
				}
				object[] userObj = new System.Object[4]{ 
						FindCharAndPet(FromChr1),
						FindCharAndPet(FromChr2),
						FindCharAndPet(FromChr3),
						FindCharAndPet(ToChr)
					};
				FormingCharacter tmp = userObj[3] as FormingCharacter;
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_STRENGTHEN, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
			}
		}
		else {
		}
	}
	
	/// <summary>
	/// Posts a pet advance that combines two pets, and both must be given. The third userObj slot
	/// is a blank entry that UpdatePetAfterAdvance fills with the resulting pet, while the two
	/// sources are cleared from the field and removed.
	/// </summary>
	public void RequestAdvance (FormingCharacter FromChr1, FormingCharacter FromChr2)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
			if(FromChr1 != null && FromChr2 != null)
			{
				NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_ADVANCE);
				dataItemToPost.modifyField("pet_a_id", FromChr1.characterId.ToString());
				dataItemToPost.modifyField("pet_a_reg_date", FromChr1.reg_date.ToString());
				dataItemToPost.modifyField("pet_b_id", FromChr2.characterId.ToString());
				dataItemToPost.modifyField("pet_b_reg_date", FromChr2.reg_date.ToString());
				
				object[] userObj = new System.Object[3]{
					FindCharAndPet(FromChr1),
					FindCharAndPet(FromChr2),
					new FormingCharacter()
				};
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_ADVANCE, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
			}
		}
		else {
		}
	}
	
	/// <summary>
	/// Builds its own argument with addOrSetField instead of querying the handler, and always sends
	/// mcoin as 0. In userObj, slots 0 and 1 hold the resolved base and material, slot 2 a blank
	/// entry that UpdateCharaAfterEvolution fills from the response, and slot 3 a clone of FromChr1
	/// taken before the request. OnOk reads only the first three slots, and the whole array reaches
	/// listeners through NotifySuccess.
	/// </summary>
	public void RequestEvolution (FormingCharacter FromChr1, FormingCharacter FromChr2)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
			if(FromChr1 != null && FromChr2 != null)
			{
				NetworkUtils.NetworkArgument dataItemToPost = new NetworkUtils.NetworkArgument();
				dataItemToPost.addOrSetField("chara_id", FromChr1.characterId.ToString());
				dataItemToPost.addOrSetField("reg_date", FromChr1.reg_date.ToString());
				dataItemToPost.addOrSetField("s1_id", FromChr2.characterId.ToString());
				dataItemToPost.addOrSetField("s1_reg_date", FromChr2.reg_date.ToString());
				dataItemToPost.addOrSetField("mcoin","0");
				
				object[] userObj = new System.Object[4]{  
						FindCharAndPet(FromChr1),
						FindCharAndPet(FromChr2),
						new FormingCharacter(),
						FromChr1.Clone()
					};
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
			}
		}
		else {
		}
	}
	
	/// <summary>
	/// Asks the server to move chrSrc to slot pos, where 0 means the bench, and chrSrc must not be
	/// null. userObj holds the resolved source and partner, both positions, and then the entries as
	/// passed in. UpdateForming2 uses only the first four slots.
	/// </summary>
	public void RequestChangePosition (FormingCharacter chrSrc, FormingCharacter chrDes, int sourcePos, int pos)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
			object[] userObj = new System.Object[6]{
				FindCharAndPet(chrSrc),
				FindCharAndPet(chrDes),
				sourcePos,
				pos,
				chrSrc,
				chrDes
			};
			
			NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION);
			dataItemToPost.modifyField("chara_id", chrSrc.characterId.ToString());
			dataItemToPost.modifyField("reg_date", chrSrc.reg_date.ToString());
			dataItemToPost.modifyField("position", pos.ToString());
			
			// The swap partner is named only when chrSrc goes to the bench and chrDes has a
			// positive id. For moves onto the field, the server receives only the target slot.
			if(pos == 0 && chrDes != null && chrDes.isVaild){
				dataItemToPost.addField("t_chara_id", chrDes.characterId.ToString());
				dataItemToPost.addField("t_reg_date", chrDes.reg_date.ToString());
			}
			dataItemToPost.userObj = userObj;
			
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
		}
	}
	
	/// <summary>
	/// Pet version of RequestChangePosition, sending pet_id and t_pet_id fields. UpdatePetForming2
	/// applies the response.
	/// </summary>
	public void RequestPetChangePosition (FormingCharacter chrSrc, FormingCharacter chrDes, int sourcePos, int pos)
	{
		object[] userObj = new System.Object[6]{
				FindCharAndPet(chrSrc),
				FindCharAndPet(chrDes),
				sourcePos,
				pos,
				chrSrc,
				chrDes
			};
		
			NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION);
			dataItemToPost.modifyField("pet_id", chrSrc.characterId.ToString());
			dataItemToPost.modifyField("reg_date", chrSrc.reg_date.ToString());
			dataItemToPost.modifyField("position", pos.ToString());
			
			if(pos == 0 && chrDes != null && chrDes.isVaild){
				dataItemToPost.addField("t_pet_id", chrDes.characterId.ToString());
				dataItemToPost.addField("t_reg_date", chrDes.reg_date.ToString());
			}
			dataItemToPost.userObj = userObj;
			
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
	}
	
	/// <summary>
	/// Posts a pull of characters and pets, and ignores any type other than 0 or 1. c selects how
	/// UpdateRandomList treats the response: 1 for a single result and above 1 for a batch. userObj
	/// carries all five arguments, of which OnOk passes type, c and event_id on.
	/// </summary>
	public void RequestGetRandomList (int type, int c, int event_id, int step, int new_gacha_flag)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {

			if(type == 0 || type == 1)
			{
				NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_RANDOM_CHARA_AND_PET);
				dataItemToPost.modifyField("type", type.ToString());
				dataItemToPost.modifyField("c", c.ToString());
                dataItemToPost.modifyField("event_id", event_id.ToString());
                dataItemToPost.addOrSetField("step", step.ToString());
                dataItemToPost.addOrSetField("new_gacha_flag", new_gacha_flag.ToString());
				
				object[] userObj = new System.Object[5]{type, c, event_id, step, new_gacha_flag};
				
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_RANDOM_CHARA_AND_PET, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), true);
				// Empties the shared result holder. UpdateRandomList fills it again from the
				// response.
				mGeneratedCharacter.Clear();
			}
		}
		else {
		}
	}
	
	/// <summary>
	/// Resolves target to its listed instance first and posts only if one is found; locked_attr is
	/// sent as given. Here userObj is that instance itself rather than an array, which matches the
	/// cast in the RETRAIN case of OnOk.
	/// </summary>
	public void RequestRetrain(FormingCharacter target, string locked_attr)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
            FormingCharacter target2 = FindCharAndPet(target);
            if (target2 != null)
            {
                NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN);
                dataItemToPost.modifyField("chara_id", target2.characterId.ToString());
                dataItemToPost.modifyField("reg_date", target2.reg_date.ToString());
                dataItemToPost.modifyField("locked_attrs", locked_attr);
                
                dataItemToPost.userObj = target2;
                
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
            }
		}
		else {
		}
	}
	
	/// <summary>
	/// Requires a non-null entry with a positive id. The single userObj slot holds the resolved
	/// instance, which OnFireChara removes. If no listed instance matches, the slot is null and
	/// nothing is removed.
	/// </summary>
	public void RequestFire(FormingCharacter chr)
	{
		bool isRspSuccessful = false;
		
		if (isRspSuccessful == false) {
			if(chr != null && chr.characterId > 0)
			{
				NetworkUtils.NetworkArgument dataItemToPost = NvNetworkHandler.getInstance().queryNetworkArgument((uint)NetworkUtils.ENetworkCmd.eNC_MSG_FIRE_CHARA);
				dataItemToPost.modifyField("id", chr.characterId.ToString());
				dataItemToPost.modifyField("reg_date", chr.reg_date.ToString());
				
				object[] userObj = new System.Object[1]{FindCharAndPet(chr)};
				
				dataItemToPost.userObj = userObj;
				
                NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_FIRE_CHARA, dataItemToPost, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed), false);
			}
		}
	}

	/// <summary>
	/// A local move with no server call: it moves a character from slot idSrc into the empty slot
	/// idDes. The indices are 0-based, and only negative ones are filtered, so a value of 9 or more
	/// throws. Nothing moves when the source is empty, the target is occupied or both indices are
	/// equal, and the moved entry's position field is not updated.
	/// </summary>
	public void MoveFieldChara(int idSrc, int idDes)
	{
		if(idSrc != idDes && idSrc >= 0 && idDes >= 0 && mCharasOnField[idSrc] != null && mCharasOnField[idDes] == null){
			mCharasOnField[idDes] = mCharasOnField[idSrc];
			mCharasOnField[idSrc] = null;
		}
	}

	/// <summary>
	/// Rebuilds the whole local state from a full chara-list response. It clears every slot and
	/// list, refills the search buttons, characters and pets, and finally passes the owner data to
	/// mPlayer. Entry objects handed out before this call are no longer in the lists afterwards.
	/// </summary>
	private void UpdateForming (MsgCharaList msg)
	{
		this.mPlayer.max_battle_count = msg.max_battle_chara;
		
		for (int i = 0;i <  this.mCharasOnField.Length; i++) {
			mCharasOnField[i] = null;
		}
		mCharasOffField.Clear();
		mAllCharas.Clear();
		
		for (int i = 0;i <  this.mPetsOnField.Length; i++) {
			mPetsOnField[i] = null;
		}
		mPetsOffField.Clear();
		mAllPets.Clear();
        mSearchButtons.Clear();
		
		// Creates one button per hire parameter, in response order. Both the description and the
		// background image are looked up by desc_id.
		SearchButtonData[] searchBtns = msg.hire_params.ToArray();
        foreach (SearchButtonData searchBtn in searchBtns)
        {
            FormingSearchButton btn = new FormingSearchButton();
            btn.event_id = searchBtn.event_id;
            btn.step = searchBtn.step;
            btn.location = searchBtn.location;
            btn.gacha_type = searchBtn.gacha_type;
            btn.consec_num = searchBtn.consec_num;
            btn.new_gacha_flag = searchBtn.new_gacha_flag;
            btn.price = searchBtn.price;
            btn.base_price = searchBtn.base_price;
            btn.discount_rate = searchBtn.discount_rate;
            btn.description = msg.GetDictDesc(searchBtn.desc_id);
            // When no resource matches, the fallback name role_head is used, which is also the
            // fallback for portraits.
            CommonRes res = msg.GetCommRes(searchBtn.desc_id.ToString(), "0");
            if (res != null)
            {
                btn.bgimage = res.res_filename;
            }
            else
            {
                btn.bgimage = "role_head";
            }
            mSearchButtons.Add(btn);
        }
            
		foreach (NvPlayerData.NvCharaAttrData charaData in msg.chara_list) {
			FormingCharacter chara = new FormingCharacter();
			chara.charaType = 0;
			chara.name = msg.GetDictName(charaData.chara_id);
			chara.description = msg.GetDictDesc(charaData.chara_id);
			chara.characterId = charaData.chara_id;
			chara.characterLv = charaData.chara_lv;
			chara.starNum = charaData.star;
			chara.star_exp = charaData.star_exp;
			chara.star_exp_max = charaData.star_exp_max;
			chara.playerId = charaData.player_id;
			chara.school = charaData.school;
			chara.reg_date = charaData.reg_date;
			chara.position = charaData.position;
			chara.exp = charaData.exp;
			chara.pts = charaData.pts;
			chara.rank = charaData.rank;
			chara.max_exp = charaData.max_exp;
			chara.max_pts = charaData.total_max_pts;
			chara.single_max_pts = charaData.single_max_pts;
			chara.str = charaData.str;
			chara.wiz = charaData.wiz;
			chara.def = charaData.def;
			chara.dex = charaData.dex;
			chara.res = charaData.res;
			chara.hp = charaData.hp;
			chara.fire = charaData.fire;
			chara.water = charaData.water;
			chara.air = charaData.air;
			chara.earth = charaData.earth;
			chara.thunder = charaData.thunder;
			chara.t_def = charaData.training.def;
			chara.t_dex = charaData.training.dex;
			chara.t_res = charaData.training.res;
			chara.t_str = charaData.training.str;
			chara.t_wiz = charaData.training.wiz;
			// Set when either the equip or the craft list is present and non-empty; a null list
			// counts as empty.
			if((charaData.equip != null && charaData.equip.Count > 0) || (charaData.craft != null && charaData.craft.Count > 0)){
				chara.hasEquipmentsOrCrafts = true;
			}
			else{
				chara.hasEquipmentsOrCrafts = false;
			}
			
			CommonRes res = msg.GetCommRes(charaData.chara_id.ToString(), "0");
			if (res != null)
			{
				chara.protraitName = res.res_filename;
			}
			else
			{
				chara.protraitName = "role_head";
			}
			
			// A position from 1 to 9 goes into slot position - 1, and 0 or less goes to the bench.
			// A position above 9 is outside the array. When two entries share a position, only the
			// later one stays in the slot, though both stay in mAllCharas.
			if(charaData.position > 0)
			{
				this.mCharasOnField[charaData.position - 1] = chara;
			}
			else
			{
				mCharasOffField.Add(chara);
			}
			mAllCharas.Add(chara);
		}
		
		// Pets get charaType 1 and zero star values, and no training or equipment data is read for
		// them.
		foreach (NvPlayerData.NvPetAttrData petData in msg.pet_list) {
			FormingCharacter pet = new FormingCharacter();
			pet.charaType = 1;
			pet.name = msg.GetDictName(petData.pet_id);
			pet.description = msg.GetDictDesc(petData.pet_id);
			pet.characterId = petData.pet_id;
			pet.characterLv = petData.pet_lv;
			pet.starNum = 0;
			pet.star_exp = 0;
			pet.star_exp_max = 0;
			pet.playerId = petData.player_id;
			pet.school = petData.school;
			pet.reg_date = petData.reg_date;
			pet.position = petData.position;
			pet.exp = petData.exp;
			pet.pts = petData.pts;
			pet.rank = petData.rank;
			pet.max_exp = petData.max_exp;
			pet.max_pts = petData.total_max_pts;
			pet.single_max_pts = petData.single_max_pts;
			pet.str = petData.str;
			pet.wiz = petData.wiz;
			pet.def = petData.def;
			pet.dex = petData.dex;
			pet.res = petData.res;
			pet.fire = petData.fire;
			pet.water = petData.water;
			pet.air = petData.air;
			pet.earth = petData.earth;
			pet.thunder = petData.thunder;
			pet.hp = petData.hp;
			
			CommonRes res = msg.GetCommRes(petData.pet_id.ToString(), "0");
			if (res != null)
			{
				pet.protraitName = res.res_filename;
			}
			else
			{
				pet.protraitName = "role_head";
			}
			
			// Uses the same placement rule as for characters, with eight slots.
			if(petData.position > 0)
			{
				this.mPetsOnField[petData.position - 1] = pet;
			}
			else
			{
				this.mPetsOffField.Add(pet);
			}
			mAllPets.Add(pet);
		}
		mPlayer.SetBaseData(msg.owner);
	}
	
	/// <summary>
	/// Mirrors a confirmed character move locally without fetching a new list. chrSrc takes
	/// targetPos, and chrDes, if given, takes sourcePos. Example: moving chrSrc from slot 2 to slot
	/// 5, which holds X, puts X at index 1 and chrSrc at index 4.
	/// </summary>
	private void UpdateForming2 (FormingCharacter chrSrc, FormingCharacter chrDes, int sourcePos, int targetPos)
	{
		chrSrc.position = targetPos;
		
		if(chrDes != null){
			chrDes.position = sourcePos;
		}

		// Moving to the bench: the vacated field slot takes chrDes, or becomes empty when chrDes
		// is null, and chrSrc joins the bench list.
		if(targetPos == 0)
		{
			if(sourcePos > 0)
			{
				mCharasOnField[sourcePos - 1] = chrDes;
				mCharasOffField.Add(chrSrc);
			}
			if(chrDes != null){
				mCharasOffField.Remove(chrDes);
			}
		}
		else if(targetPos > 0)
		{
			// Moving from the bench onto the field: whoever held the target slot drops to the
			// bench list. Only chrDes, when it is passed, has its position field reset here.
			if(sourcePos == 0)
			{
				mCharasOffField.Remove(chrSrc);
				FormingCharacter oldCharacterInSearchingPosition = mCharasOnField[targetPos - 1];
				if(oldCharacterInSearchingPosition != null){
					mCharasOffField.Add(oldCharacterInSearchingPosition);
				}
				mCharasOnField[targetPos - 1] = chrSrc;
			}
			else{
				// Moving from field to field: the two slots swap contents, so an empty target slot
				// leaves the source slot empty.
				FormingCharacter tmpchrDes = mCharasOnField[targetPos - 1];
				mCharasOnField[sourcePos - 1] = tmpchrDes;
				mCharasOnField[targetPos - 1] = chrSrc;
			}
		}
	}
	
	/// <summary>
	/// Applies the same three cases as UpdateForming2 to the pet slots and the pet bench list.
	/// </summary>
	private void UpdatePetForming2 (FormingCharacter chrSrc, FormingCharacter chrDes, int sourcePos, int targetPos)
	{
		chrSrc.position = targetPos;
		
		if(chrDes != null){
			chrDes.position = sourcePos;
		}

		if(targetPos == 0)
		{
			if(sourcePos > 0)
			{
				mPetsOnField[sourcePos - 1] = chrDes;
				mPetsOffField.Add(chrSrc);
			}
			if(chrDes != null){
				mPetsOffField.Remove(chrDes);
			}
		}
		else if(targetPos > 0)
		{
			if(sourcePos == 0)
			{
				mPetsOffField.Remove(chrSrc);
				FormingCharacter oldCharacterInSearchingPosition = mPetsOnField[targetPos - 1];
				if(oldCharacterInSearchingPosition != null){
					mPetsOffField.Add(oldCharacterInSearchingPosition);
				}
				mPetsOnField[targetPos - 1] = chrSrc;
			}
			else{
				FormingCharacter tmpchrDes = mPetsOnField[targetPos - 1];
				mPetsOnField[sourcePos - 1] = tmpchrDes;
				mPetsOnField[targetPos - 1] = chrSrc;
			}
		}
	}
	
	/// <summary>
	/// Fills the result holder from a single-pet response and adds a clone to the pet bench and
	/// full lists. The position from the message is overwritten with 0, which matches the bench
	/// list the clone joins.
	/// </summary>
	private void UpdateRandomPet(MsgGetRandomPet msg)
	{
		this.mGeneratedCharacter.charaType = 1;
		this.mGeneratedCharacter.name = msg.GetDictName(msg.pet.pet_id);
		this.mGeneratedCharacter.characterId = msg.pet.pet_id;
		this.mGeneratedCharacter.characterLv = msg.pet.pet_lv;
		this.mGeneratedCharacter.starNum = 0;
		this.mGeneratedCharacter.star_exp = 0;
		this.mGeneratedCharacter.star_exp_max = 0;
		this.mGeneratedCharacter.description = msg.GetDictDesc(msg.pet.pet_id);
		this.mGeneratedCharacter.playerId = msg.pet.owner.player_id;
		this.mGeneratedCharacter.position = msg.pet.position;
		this.mGeneratedCharacter.reg_date = msg.pet.reg_date;
		this.mGeneratedCharacter.school = msg.pet.school;
		this.mGeneratedCharacter.position = 0;
		this.mGeneratedCharacter.hp = msg.pet.hp;
		this.mGeneratedCharacter.mp = msg.pet.mp;
		this.mGeneratedCharacter.def = msg.pet.def;
		this.mGeneratedCharacter.dex = msg.pet.dex;
		this.mGeneratedCharacter.str = msg.pet.str;
		this.mGeneratedCharacter.wiz = msg.pet.wiz;
		this.mGeneratedCharacter.res = msg.pet.res;
		this.mGeneratedCharacter.fire = msg.pet.fire;
		this.mGeneratedCharacter.water = msg.pet.water;
		this.mGeneratedCharacter.air = msg.pet.air;
		this.mGeneratedCharacter.earth = msg.pet.earth;
		this.mGeneratedCharacter.thunder = msg.pet.thunder;
		this.mGeneratedCharacter.rank = msg.pet.rank;
		this.mGeneratedCharacter.exp = msg.pet.exp;
		this.mGeneratedCharacter.pts = msg.pet.pts;
		this.mGeneratedCharacter.max_exp = msg.pet.max_exp;
		this.mGeneratedCharacter.max_pts = msg.pet.total_max_pts;
		this.mGeneratedCharacter.single_max_pts = msg.pet.single_max_pts;
		
		CommonRes petImgRes = msg.GetCommRes(msg.pet.pet_id.ToString(), "0");
		if (petImgRes != null)
		{
			this.mGeneratedCharacter.protraitName = petImgRes.res_filename;
		}
		else
		{
			this.mGeneratedCharacter.protraitName = "role_head";
		}
		this.mPlayer.SetBaseData(msg.pet.owner);
		
		// The lists receive a clone, so mGeneratedCharacter can be refilled without changing the
		// listed pet.
		FormingCharacter pet = mGeneratedCharacter.Clone();
		mPetsOffField.Add(pet);
		mAllPets.Add(pet);
	}
	
	/// <summary>
	/// Applies a pull response. When c is 1 it refreshes the matching search button and adds the
	/// single pulled character or pet. When c is above 1 it rebuilds mRandomCharas from every
	/// pulled character and pet and records any reward. For any c, the owner data is passed to
	/// mPlayer at the end.
	/// </summary>
	private void UpdateRandomList (MsgGetRandomList msg, int type, int c, int event_id)
	{
        if (c == 1)
        {
            if (msg.next_chara_hire_param != null)
            {
                FormingSearchButton btn = null;
                foreach (FormingSearchButton info in mSearchButtons)
                {
                    // The button to refresh is the one whose event_id plus consec_num equals the
                    // same sum in the new hire parameter. Example: a button with event_id 30 and
                    // consec_num 1 sums to 31, so it matches a parameter with event_id 30 and
                    // consec_num 1, and also one with event_id 29 and consec_num 2. The loop does
                    // not stop at a match, so when several buttons match, the last one is updated.
                    if (info.event_id + info.consec_num == msg.next_chara_hire_param.event_id + msg.next_chara_hire_param.consec_num)
                    {
                        btn = info;
                    }
                }
                // When no button matches, the buttons stay as they were.
                if (btn != null)
                {
                    btn.base_price = msg.next_chara_hire_param.base_price;
                    btn.event_id = msg.next_chara_hire_param.event_id;
                    btn.step = msg.next_chara_hire_param.step;
                    btn.location = msg.next_chara_hire_param.location;
                    btn.gacha_type = msg.next_chara_hire_param.gacha_type;
                    btn.consec_num = msg.next_chara_hire_param.consec_num;
                    btn.new_gacha_flag = msg.next_chara_hire_param.new_gacha_flag;
                    btn.price = msg.next_chara_hire_param.price;
                    btn.base_price = msg.next_chara_hire_param.base_price;
                    btn.discount_rate = msg.next_chara_hire_param.discount_rate;
                    btn.description = msg.GetDictDesc(msg.next_chara_hire_param.desc_id);
                    CommonRes res = msg.GetCommRes(msg.next_chara_hire_param.desc_id.ToString(), "0");
                    if (res != null)
                    {
                        btn.bgimage = res.res_filename;
                    }
                    else
                    {
                        btn.bgimage = "role_head";
                    }
                }
            }
            // A response with exactly one character takes priority, and any pets in it are not
            // added. If neither list has exactly one entry, nothing is added.
            if (msg.chara_list.Count == 1)
            {
                foreach (CharaData charaData in msg.chara_list)
                {
                    // Clearing first makes every field this response does not carry start at zero.
                    this.mGeneratedCharacter.Clear();
                    this.mGeneratedCharacter.charaType = 0;
                    this.mGeneratedCharacter.name = msg.GetDictName(charaData.chara_id);
                    this.mGeneratedCharacter.characterId = charaData.chara_id;
                    this.mGeneratedCharacter.characterLv = charaData.chara_lv;
                    this.mGeneratedCharacter.starNum = charaData.star;
                    this.mGeneratedCharacter.star_exp = charaData.star_exp;
                    this.mGeneratedCharacter.star_exp_max = charaData.star_exp_max;
                    this.mGeneratedCharacter.description = msg.GetDictDesc(charaData.chara_id);
                    this.mGeneratedCharacter.playerId = msg.owner.player_id;
                    this.mGeneratedCharacter.position = charaData.position;
                    this.mGeneratedCharacter.reg_date = charaData.reg_date;
                    this.mGeneratedCharacter.school = charaData.school;
                    this.mGeneratedCharacter.position = 0;
                    this.mGeneratedCharacter.hp = charaData.hp;
                    this.mGeneratedCharacter.mp = charaData.mp;
                    this.mGeneratedCharacter.def = charaData.def;
                    this.mGeneratedCharacter.dex = charaData.dex;
                    this.mGeneratedCharacter.str = charaData.str;
                    this.mGeneratedCharacter.wiz = charaData.wiz;
                    this.mGeneratedCharacter.res = charaData.res;
                    this.mGeneratedCharacter.fire = charaData.fire;
                    this.mGeneratedCharacter.water = charaData.water;
                    this.mGeneratedCharacter.air = charaData.air;
                    this.mGeneratedCharacter.earth = charaData.earth;
                    this.mGeneratedCharacter.thunder = charaData.thunder;
                    this.mGeneratedCharacter.rank = charaData.rank;
                    this.mGeneratedCharacter.exp = charaData.exp;
                    this.mGeneratedCharacter.pts = charaData.pts;
                    this.mGeneratedCharacter.max_exp = charaData.max_exp;
                    this.mGeneratedCharacter.max_pts = charaData.total_max_pts;
                    this.mGeneratedCharacter.single_max_pts = charaData.single_max_pts;
                    this.mGeneratedCharacter.t_str = charaData.training.str;
                    this.mGeneratedCharacter.t_def = charaData.training.def;
                    this.mGeneratedCharacter.t_dex = charaData.training.dex;
                    this.mGeneratedCharacter.t_res = charaData.training.res;
                    this.mGeneratedCharacter.t_wiz = charaData.training.wiz;
                    CommonRes charaImgRes = msg.GetCommRes(charaData.chara_id.ToString(), "0");
                    if (charaImgRes != null)
                    {
                        this.mGeneratedCharacter.protraitName = charaImgRes.res_filename;
                    }
                    else
                    {
                        this.mGeneratedCharacter.protraitName = "role_head";
                    }
                    this.mPlayer.SetBaseData(msg.owner);

                    // The lists receive a clone, while mGeneratedCharacter keeps the pulled data
                    // for anyone reading it.
                    FormingCharacter chara = mGeneratedCharacter.Clone();
                    mCharasOffField.Add(chara);
                    mAllCharas.Add(chara);
                }
            }
            else if (msg.pet_list.Count == 1)
            {
                foreach (PetData petData in msg.pet_list)
                {
                    this.mGeneratedCharacter.Clear();
                    this.mGeneratedCharacter.charaType = 1;
                    this.mGeneratedCharacter.name = msg.GetDictName(petData.pet_id);
                    this.mGeneratedCharacter.characterId = petData.pet_id;
                    this.mGeneratedCharacter.characterLv = petData.pet_lv;
                    this.mGeneratedCharacter.starNum = 0;
                    this.mGeneratedCharacter.star_exp = 0;
                    this.mGeneratedCharacter.star_exp_max = 0;
                    this.mGeneratedCharacter.description = msg.GetDictDesc(petData.pet_id);
                    this.mGeneratedCharacter.playerId = msg.owner.player_id;
                    this.mGeneratedCharacter.position = petData.position;
                    this.mGeneratedCharacter.reg_date = petData.reg_date;
                    this.mGeneratedCharacter.school = petData.school;
                    this.mGeneratedCharacter.position = 0;
                    this.mGeneratedCharacter.hp = petData.hp;
                    this.mGeneratedCharacter.mp = petData.mp;
                    this.mGeneratedCharacter.def = petData.def;
                    this.mGeneratedCharacter.dex = petData.dex;
                    this.mGeneratedCharacter.str = petData.str;
                    this.mGeneratedCharacter.wiz = petData.wiz;
                    this.mGeneratedCharacter.res = petData.res;
                    this.mGeneratedCharacter.fire = petData.fire;
                    this.mGeneratedCharacter.water = petData.water;
                    this.mGeneratedCharacter.air = petData.air;
                    this.mGeneratedCharacter.earth = petData.earth;
                    this.mGeneratedCharacter.thunder = petData.thunder;
                    this.mGeneratedCharacter.rank = petData.rank;
                    this.mGeneratedCharacter.exp = petData.exp;
                    this.mGeneratedCharacter.pts = petData.pts;
                    this.mGeneratedCharacter.max_exp = petData.max_exp;
                    this.mGeneratedCharacter.max_pts = petData.total_max_pts;
                    this.mGeneratedCharacter.single_max_pts = petData.single_max_pts;

                    CommonRes petImgRes = msg.GetCommRes(petData.pet_id.ToString(), "0");
                    if (petImgRes != null)
                    {
                        this.mGeneratedCharacter.protraitName = petImgRes.res_filename;
                    }
                    else
                    {
                        this.mGeneratedCharacter.protraitName = "role_head";
                    }
                    mPlayer.SetBaseData(msg.owner);

                    FormingCharacter pet = mGeneratedCharacter.Clone();
                    mPetsOffField.Add(pet);
                    mAllPets.Add(pet);
                }
            }
        }
        else if (c > 1)
        {
            // Batch pull: the previous batch is dropped. Each entry is built in the holder,
            // cloned, and the clone added to three lists, so mGeneratedCharacter ends up holding
            // the last entry processed.
            mRandomCharas.Clear();
            foreach (CharaData charaData in msg.chara_list)
            {
                mGeneratedCharacter.Clear();
                mGeneratedCharacter.charaType = 0;
                mGeneratedCharacter.name = msg.GetDictName(charaData.chara_id);
                mGeneratedCharacter.characterId = charaData.chara_id;
                mGeneratedCharacter.characterLv = charaData.chara_lv;
                mGeneratedCharacter.starNum = charaData.star;
                mGeneratedCharacter.star_exp = charaData.star_exp;
                mGeneratedCharacter.star_exp_max = charaData.star_exp_max;
                mGeneratedCharacter.description = msg.GetDictDesc(charaData.chara_id);
                mGeneratedCharacter.playerId = msg.owner.player_id;
                mGeneratedCharacter.position = charaData.position;
                mGeneratedCharacter.reg_date = charaData.reg_date;
                mGeneratedCharacter.school = charaData.school;
                mGeneratedCharacter.position = 0;
                mGeneratedCharacter.hp = charaData.hp;
                mGeneratedCharacter.mp = charaData.mp;
                mGeneratedCharacter.def = charaData.def;
                mGeneratedCharacter.dex = charaData.dex;
                mGeneratedCharacter.str = charaData.str;
                mGeneratedCharacter.wiz = charaData.wiz;
                mGeneratedCharacter.res = charaData.res;
                mGeneratedCharacter.fire = charaData.fire;
                mGeneratedCharacter.water = charaData.water;
                mGeneratedCharacter.air = charaData.air;
                mGeneratedCharacter.earth = charaData.earth;
                mGeneratedCharacter.thunder = charaData.thunder;
                mGeneratedCharacter.rank = charaData.rank;
                mGeneratedCharacter.exp = charaData.exp;
                mGeneratedCharacter.pts = charaData.pts;
                mGeneratedCharacter.max_exp = charaData.max_exp;
                mGeneratedCharacter.max_pts = charaData.total_max_pts;
                mGeneratedCharacter.single_max_pts = charaData.single_max_pts;
                mGeneratedCharacter.t_str = charaData.training.str;
                mGeneratedCharacter.t_def = charaData.training.def;
                mGeneratedCharacter.t_dex = charaData.training.dex;
                mGeneratedCharacter.t_res = charaData.training.res;
                mGeneratedCharacter.t_wiz = charaData.training.wiz;

                CommonRes charaImgRes = msg.GetCommRes(charaData.chara_id.ToString(), "0");
                if (charaImgRes != null)
                {
                    mGeneratedCharacter.protraitName = charaImgRes.res_filename;
                }
                else
                {
                    mGeneratedCharacter.protraitName = "role_head";
                }

                FormingCharacter chara = mGeneratedCharacter.Clone();
                mCharasOffField.Add(chara);
                mAllCharas.Add(chara);
                mRandomCharas.Add(chara);
            }

            // Pets are appended after every character, so mRandomCharas lists characters first in
            // response order; the RandomCharas property sorts them again.
            foreach (PetData petData in msg.pet_list)
            {
                mGeneratedCharacter.Clear();
                mGeneratedCharacter.charaType = 1;
                mGeneratedCharacter.name = msg.GetDictName(petData.pet_id);
                mGeneratedCharacter.characterId = petData.pet_id;
                mGeneratedCharacter.characterLv = petData.pet_lv;
                mGeneratedCharacter.starNum = 0;
                mGeneratedCharacter.star_exp = 0;
                mGeneratedCharacter.star_exp_max = 0;
                mGeneratedCharacter.description = msg.GetDictDesc(petData.pet_id);
                mGeneratedCharacter.playerId = msg.owner.player_id;
                mGeneratedCharacter.position = petData.position;
                mGeneratedCharacter.reg_date = petData.reg_date;
                mGeneratedCharacter.school = petData.school;
                mGeneratedCharacter.position = 0;
                mGeneratedCharacter.hp = petData.hp;
                mGeneratedCharacter.mp = petData.mp;
                mGeneratedCharacter.def = petData.def;
                mGeneratedCharacter.dex = petData.dex;
                mGeneratedCharacter.str = petData.str;
                mGeneratedCharacter.wiz = petData.wiz;
                mGeneratedCharacter.res = petData.res;
                mGeneratedCharacter.fire = petData.fire;
                mGeneratedCharacter.water = petData.water;
                mGeneratedCharacter.air = petData.air;
                mGeneratedCharacter.earth = petData.earth;
                mGeneratedCharacter.thunder = petData.thunder;
                mGeneratedCharacter.rank = petData.rank;
                mGeneratedCharacter.exp = petData.exp;
                mGeneratedCharacter.pts = petData.pts;
                mGeneratedCharacter.max_exp = petData.max_exp;
                mGeneratedCharacter.max_pts = petData.total_max_pts;
                mGeneratedCharacter.single_max_pts = petData.single_max_pts;
                
                CommonRes petImgRes = msg.GetCommRes(petData.pet_id.ToString(), "0");
                if (petImgRes != null)
                {
                    mGeneratedCharacter.protraitName = petImgRes.res_filename;
                }
                else
                {
                    mGeneratedCharacter.protraitName = "role_head";
                }

                FormingCharacter pet = mGeneratedCharacter.Clone();
                mPetsOffField.Add(pet);
                mAllPets.Add(pet);
                mRandomCharas.Add(pet);
            }
            // isReward becomes true when either list has entries and false when reward is null. A
            // reward whose lists are both empty leaves isReward as it was. Keys are parsed with
            // int.Parse, which throws FormatException on a key that is not numeric.
            RewardBase resutltRewards = msg.reward;
            if (resutltRewards != null)
            {
                if (resutltRewards.material_list != null && resutltRewards.material_list.Count > 0)
                {
                    isReward = true;
                    foreach (KeyValuePair<string, RewardItemBase> entry in resutltRewards.material_list)
                    {
                        mRewardItemInfo.itemName = msg.GetDictName(int.Parse(entry.Key));
                        mRewardItemInfo.iconName = msg.GetResIconName(int.Parse(entry.Key));
                        mRewardItemInfo.itemMaxNum = entry.Value.amount;
                    }
                }
                if (resutltRewards.item_list != null && resutltRewards.item_list.Count > 0)
                {
                    isReward = true;
                    foreach (KeyValuePair<string, RewardItemBase> entry in resutltRewards.item_list)
                    {
                        // Item entries are processed after materials, so when both exist,
                        // mRewardItemInfo ends with the last item entry.
                        mRewardItemInfo.itemName = msg.GetDictName(int.Parse(entry.Key));
                        mRewardItemInfo.iconName = msg.GetResIconName(int.Parse(entry.Key));
                        mRewardItemInfo.itemMaxNum = entry.Value.amount;
                    }
                }
            }
            else
            {
                isReward = false;
            }
        }
        // This runs for every c, so in the single-result case the owner data is applied a second
        // time after the call inside the loop.
        mPlayer.SetBaseData(msg.owner);
	}
	
	/// <summary>
	/// Builds a single pulled character in the holder, adds a clone to the bench and full character
	/// lists, and then clears the holder. Unlike after UpdateRandomList, mGeneratedCharacter is
	/// empty afterwards.
	/// </summary>
	private void UpdateRandomChara(MsgGetRandomChara msg)
	{
		this.mGeneratedCharacter.Clear();
		this.mGeneratedCharacter.charaType = 0;
		this.mGeneratedCharacter.name = msg.GetDictName(msg.chara.chara_id);
		this.mGeneratedCharacter.characterId = msg.chara.chara_id;
		this.mGeneratedCharacter.characterLv = msg.chara.chara_lv;
		this.mGeneratedCharacter.starNum = msg.chara.star;
		this.mGeneratedCharacter.star_exp = msg.chara.star_exp;
		this.mGeneratedCharacter.star_exp_max = msg.chara.star_exp_max;
		this.mGeneratedCharacter.description = msg.GetDictDesc(msg.chara.chara_id);
		this.mGeneratedCharacter.playerId = msg.chara.owner.player_id;
		this.mGeneratedCharacter.position = msg.chara.position;
		this.mGeneratedCharacter.reg_date = msg.chara.reg_date;
		this.mGeneratedCharacter.school = msg.chara.school;
		this.mGeneratedCharacter.position = 0;
		this.mGeneratedCharacter.hp = msg.chara.hp;
		this.mGeneratedCharacter.mp = msg.chara.mp;
		this.mGeneratedCharacter.def = msg.chara.def;
		this.mGeneratedCharacter.dex = msg.chara.dex;
		this.mGeneratedCharacter.str = msg.chara.str;
		this.mGeneratedCharacter.wiz = msg.chara.wiz;
		this.mGeneratedCharacter.res = msg.chara.res;
		this.mGeneratedCharacter.rank = msg.chara.rank;
		this.mGeneratedCharacter.exp = msg.chara.exp;
		this.mGeneratedCharacter.pts = msg.chara.pts;
		this.mGeneratedCharacter.max_exp = msg.chara.max_exp;
		this.mGeneratedCharacter.max_pts = msg.chara.total_max_pts;
		this.mGeneratedCharacter.single_max_pts = msg.chara.single_max_pts;
		this.mGeneratedCharacter.t_str = msg.chara.training.str;
		this.mGeneratedCharacter.t_def = msg.chara.training.def;
		this.mGeneratedCharacter.t_dex = msg.chara.training.dex;
		this.mGeneratedCharacter.t_res = msg.chara.training.res;
		this.mGeneratedCharacter.t_wiz = msg.chara.training.wiz;
		
		CommonRes charaImgRes = msg.GetCommRes(msg.chara.chara_id.ToString(), "0");
		if (charaImgRes != null)
		{
			this.mGeneratedCharacter.protraitName = charaImgRes.res_filename;
		}
		else
		{
			this.mGeneratedCharacter.protraitName = "role_head";
		}
		
		mPlayer.SetBaseData(msg.chara.owner);
		
		FormingCharacter chara = mGeneratedCharacter.Clone();
		mCharasOffField.Add(chara);
		mAllCharas.Add(chara);
		this.mGeneratedCharacter.Clear();
	}
	
	/// <summary>
	/// Removes the fired entry through UpdateFormingProxyData; a null entry gives an empty list and
	/// no change.
	/// </summary>
	private void OnFireChara(FormingCharacter firedChr)
	{
        List<FormingCharacter> mRemoveCharList = new List<FormingCharacter>();
		if(firedChr != null)
		mRemoveCharList.Add(firedChr);
		this.UpdateFormingProxyData(mRemoveCharList, null);
	}

	/// <summary>
	/// ToChr is the blank entry from RequestAdvance. It is filled from the response and appended to
	/// the full and bench pet lists, whatever position the response gives. Then any field slot
	/// holding either source, matched by id and reg_date, is emptied, and the sources are removed
	/// from both lists by reference.
	/// </summary>
	private void UpdatePetAfterAdvance(MsgPetAdvance msg, FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter ToChr)
	{
		ToChr.charaType = 1;
		ToChr.characterId = msg.pet.pet_id;
		ToChr.reg_date = msg.pet.reg_date;
		ToChr.characterLv = msg.pet.pet_lv;
		ToChr.starNum = 0;
		ToChr.star_exp = 0;
		ToChr.star_exp_max = 0;
		ToChr.exp = msg.pet.exp;
		ToChr.pts = msg.pet.pts;
		ToChr.position = msg.pet.position;
		ToChr.rank = msg.pet.rank;
		ToChr.school = msg.pet.school;
		ToChr.str = msg.pet.str;
		ToChr.wiz = msg.pet.wiz;
		ToChr.res = msg.pet.res;
		ToChr.def = msg.pet.def;
		ToChr.dex = msg.pet.dex;
		ToChr.hp = msg.pet.hp;
		ToChr.mp = msg.pet.mp;
		ToChr.earth = msg.pet.earth;
		ToChr.fire = msg.pet.fire;
		ToChr.water = msg.pet.water;
		ToChr.air = msg.pet.air;
		ToChr.thunder = msg.pet.thunder;
		ToChr.max_exp = msg.pet.max_exp;
		ToChr.max_pts = msg.pet.total_max_pts;
		ToChr.single_max_pts = msg.pet.single_max_pts;
		ToChr.name = msg.GetDictName(msg.pet.pet_id);
		CommonRes petImgRes = msg.GetCommRes(msg.pet.pet_id.ToString(), "0");
		if (petImgRes != null)
		{
			ToChr.protraitName = petImgRes.res_filename;
		}
		else
		{
			ToChr.protraitName = "role_head";
		}
		
		this.mPlayer.SetBaseData(msg.pet.owner);
		
		mAllPets.Add(ToChr);
		mPetsOffField.Add(ToChr);
		
		for(int i =0; i < mPetsOnField.Length; i++)
		{
			if(mPetsOnField[i] != null){
				if((mPetsOnField[i].characterId == FromChr1.characterId && mPetsOnField[i].reg_date == FromChr1.reg_date)
					|| (mPetsOnField[i].characterId == FromChr2.characterId && mPetsOnField[i].reg_date == FromChr2.reg_date))
				{
					mPetsOnField[i] = null;
				}
			}
		}
		
		// FindCharAndPet returns null for an entry that is no longer listed, and removing null
		// from these lists changes nothing.
		mPetsOffField.Remove(FindCharAndPet(FromChr1));
		mPetsOffField.Remove(FindCharAndPet(FromChr2));
		
		mAllPets.Remove(FindCharAndPet(FromChr1));
		mAllPets.Remove(FindCharAndPet(FromChr2));
	}
	
	/// <summary>
	/// ToChr is the blank entry from RequestEvolution, filled from the response. The material
	/// FromChr2 is removed, and UpdateOneChara then copies ToChr onto the listed entry with the
	/// same id and reg_date, so screens holding that entry see the new values. ToChr itself is
	/// never added to a list, so if no listed entry matches the returned id and reg_date, the lists
	/// do not receive the update.
	/// </summary>
	private void UpdateCharaAfterEvolution(MsgNinjaEvolution msg, FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter ToChr)
	{
		ToChr.charaType = 0;
		ToChr.characterId = msg.chara.chara_id;
		ToChr.reg_date = msg.chara.reg_date;
		ToChr.characterLv = msg.chara.chara_lv;
		ToChr.starNum = msg.chara.star;
		ToChr.star_exp = msg.chara.star_exp;
		ToChr.star_exp_max = msg.chara.star_exp_max;
		ToChr.exp = msg.chara.exp;
		ToChr.pts = msg.chara.pts;
		ToChr.position = msg.chara.position;
		ToChr.rank = msg.chara.rank;
		ToChr.school = msg.chara.school;
		ToChr.str = msg.chara.str;
		ToChr.wiz = msg.chara.wiz;
		ToChr.res = msg.chara.res;
		ToChr.def = msg.chara.def;
		ToChr.dex = msg.chara.dex;
		ToChr.hp = msg.chara.hp;
		ToChr.mp = msg.chara.mp;
		ToChr.earth = msg.chara.earth;
		ToChr.fire = msg.chara.fire;
		ToChr.water = msg.chara.water;
		ToChr.air = msg.chara.air;
		ToChr.thunder = msg.chara.thunder;
		ToChr.max_exp = msg.chara.max_exp;
		ToChr.max_pts = msg.chara.total_max_pts;
		ToChr.single_max_pts = msg.chara.single_max_pts;
		
		ToChr.name = msg.GetDictName(msg.chara.chara_id);
		
		CommonRes charaImgRes = msg.GetCommRes(msg.chara.chara_id.ToString(), "0");
		if (charaImgRes != null)
		{
			ToChr.protraitName = charaImgRes.res_filename;
		}
		else
		{
			ToChr.protraitName = "role_head";
		}

		List<FormingCharacter> mRemoveCharList = new List<FormingCharacter>();
		if(FromChr2 != null)
		{
			mRemoveCharList.Add(FromChr2);
		}
		this.UpdateFormingProxyData(mRemoveCharList, ToChr);
		this.UpdateOneChara(ToChr);
	}
	/// <summary>
	/// Copies Tochar onto the first listed entry with the same id and reg_date, in the pet or
	/// character list as IsPet decides. The listed object keeps its identity, and nothing happens
	/// when there is no match.
	/// </summary>
	private void UpdateOneChara(FormingCharacter Tochar)
	{
		if(!Tochar.IsPet())
		{
			for(int i = 0; i < this.mAllCharas.Count; i++)
			{
				if(this.mAllCharas[i].characterId == Tochar.characterId && this.mAllCharas[i].reg_date == Tochar.reg_date)
				{
					Tochar.CopyTo(this.mAllCharas[i]);
					break;
				}
			}
			return;
		}
		else
		{
			for(int i = 0; i < this.mAllPets.Count; i++)
			{
				if(this.mAllPets[i].characterId == Tochar.characterId && this.mAllPets[i].reg_date == Tochar.reg_date)
				{
					Tochar.CopyTo(this.mAllPets[i]);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// ToChr is the listed instance resolved by RequestLineage, so updating it in place also
	/// updates the lists and any screen holding it. The training from before this step goes into
	/// the o_ fields and the new training into the t_ fields, and then every non-null source is
	/// removed.
	/// </summary>
	private void UpdateCharaAfterLinage(MsgTraining msg, FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter FromChr3, FormingCharacter ToChr)
	{

		ToChr.characterLv = msg.t_chara.chara_lv;
		ToChr.starNum = msg.t_chara.star;
		ToChr.exp = msg.t_chara.exp;
		ToChr.pts = msg.t_chara.pts;
		ToChr.str = msg.t_chara.str;
		ToChr.wiz = msg.t_chara.wiz;
		ToChr.res = msg.t_chara.res;
		ToChr.def = msg.t_chara.def;
		ToChr.dex = msg.t_chara.dex;
		ToChr.exp = msg.t_chara.exp;
		ToChr.hp = msg.t_chara.hp;
		ToChr.mp = msg.t_chara.mp;
		ToChr.earth = msg.t_chara.earth;
		ToChr.fire = msg.t_chara.fire;
		ToChr.water = msg.t_chara.water;
		ToChr.air = msg.t_chara.air;
		ToChr.thunder = msg.t_chara.thunder;
		ToChr.max_exp = msg.t_chara.max_exp;
		ToChr.max_pts = msg.t_chara.total_max_pts;
		ToChr.single_max_pts = msg.t_chara.single_max_pts;
		
		ToChr.o_str = msg.t_chara_orig_training.str;
		ToChr.o_wiz = msg.t_chara_orig_training.wiz;
		ToChr.o_dex = msg.t_chara_orig_training.dex;
		ToChr.o_def = msg.t_chara_orig_training.def;
		ToChr.o_res = msg.t_chara_orig_training.res;
		ToChr.t_str = msg.t_chara.training.str;
		ToChr.t_def = msg.t_chara.training.def;
		ToChr.t_dex = msg.t_chara.training.dex;
		ToChr.t_res = msg.t_chara.training.res;
		ToChr.t_wiz = msg.t_chara.training.wiz;
		// Owner data from the trained character is handed to mPlayer before the sources are
		// removed.
		this.mPlayer.SetBaseData(msg.t_chara.owner);
		
		bool isPetRemove = false;
		
		List<FormingCharacter> mRemoveCharList = new List<FormingCharacter>();
		if(FromChr1 != null)
		{
			mRemoveCharList.Add(FromChr1);
		}
		if(FromChr2 != null)
		{
			mRemoveCharList.Add(FromChr2);
		}
		if(FromChr3!= null)
		{
			mRemoveCharList.Add(FromChr3);
		}
        this.UpdateFormingProxyData(mRemoveCharList, ToChr);
	}
	
	/// <summary>
	/// Pet counterpart of UpdateCharaAfterLinage. It refreshes the listed target in place from the
	/// response, zeroes its star values and removes every non-null source; no training values are
	/// recorded for pets.
	/// </summary>
	private void UpdatePetAfterStrengthen(MsgPetTraining msg, FormingCharacter FromChr1, FormingCharacter FromChr2, FormingCharacter FromChr3, FormingCharacter ToChr)
	{

		ToChr.characterLv = msg.t_pet.pet_lv;
		ToChr.starNum = 0;
		ToChr.star_exp = 0;
		ToChr.star_exp_max = 0;
		ToChr.exp = msg.t_pet.exp;
		ToChr.pts = msg.t_pet.pts;
		ToChr.str = msg.t_pet.str;
		ToChr.wiz = msg.t_pet.wiz;
		ToChr.res = msg.t_pet.res;
		ToChr.def = msg.t_pet.def;
		ToChr.dex = msg.t_pet.dex;
		ToChr.exp = msg.t_pet.exp;
		ToChr.hp = msg.t_pet.hp;
		ToChr.mp = msg.t_pet.mp;
		ToChr.earth = msg.t_pet.earth;
		ToChr.fire = msg.t_pet.fire;
		ToChr.water = msg.t_pet.water;
		ToChr.air = msg.t_pet.air;
		ToChr.thunder = msg.t_pet.thunder;
		ToChr.max_exp = msg.t_pet.max_exp;
		ToChr.max_pts = msg.t_pet.total_max_pts;
		ToChr.single_max_pts = msg.t_pet.single_max_pts;
		
		this.mPlayer.SetBaseData(msg.t_pet.owner);
		
		bool isPetRemove = false;
		
		List<FormingCharacter> mRemoveCharList = new List<FormingCharacter>();
		if(FromChr1 != null)
		{
			mRemoveCharList.Add(FromChr1);
		}
		if(FromChr2 != null)
		{
			mRemoveCharList.Add(FromChr2);
		}
		if(FromChr3!= null)
		{
			mRemoveCharList.Add(FromChr3);
		}
        this.UpdateFormingProxyData(mRemoveCharList, ToChr);
	}
	
	private void UpdateCharaAfterEvolution(FormingCharacter removechar, FormingCharacter newchar)
	{
	}
	
	/// <summary>
	/// Shifts each stat by the change in its training value and then stores the new training.
	/// Example: str 120 with t_str 20 and a new training str of 35 gives str 135 and t_str 35. The
	/// differences must be taken before the t_ fields are overwritten.
	/// </summary>
	private void UpdateCharaAfterRetrainning(FormingCharacter target, MsgRetrain msg)
	{
		if(target != null){
			target.str += msg.chara.training.str - target.t_str;
			target.wiz += msg.chara.training.wiz - target.t_wiz;
			target.def += msg.chara.training.def - target.t_def;
			target.res += msg.chara.training.res - target.t_res;
			target.dex += msg.chara.training.dex - target.t_dex;
			target.t_str = msg.chara.training.str;
			target.t_wiz = msg.chara.training.wiz;
			target.t_def = msg.chara.training.def;
			target.t_res = msg.chara.training.res;
			target.t_dex = msg.chara.training.dex;
		}
        // The owner data is applied even when target is null.
        mPlayer.SetBaseData(msg.chara.owner);
	}
	
	/// <summary>
	/// Removes the given entries from the local state, telling characters from pets by school
	/// through IsChara and IsPet. A fielded entry is cleared from its slot by id and reg_date, and
	/// a benched one is removed from the bench list by reference. Every entry is removed from its
	/// full list by reference, so the list passed in must hold instances taken from the lists
	/// themselves, as FindCharAndPet provides.
	/// </summary>
	private void UpdateFormingProxyData(List<FormingCharacter> mRemoveCharList, FormingCharacter ToChr)
	{
		//step 1 : remove
		for(int j =0; j < mRemoveCharList.Count; j++){
            FormingCharacter removeChr = mRemoveCharList[j];
			if(removeChr.IsChara()){
				if(removeChr.position > 0){
					int i = 0;
					while (i < mCharasOnField.Length) {
						if(mCharasOnField[i] != null
							&& mCharasOnField[i].characterId == removeChr.characterId
							&& mCharasOnField[i].reg_date == removeChr.reg_date){
							mCharasOnField[i] = null;
							break;
						}
					i++;
					}
				}
				else{
					this.mCharasOffField.Remove(removeChr);
				}
				this.mAllCharas.Remove(removeChr);
				// A character is never also handled as a pet.
				continue;
			}
			
	        if (removeChr.IsPet())
	        {
	            if (removeChr.position > 0)
	            {
	                int i = 0;
	                while (i < mPetsOnField.Length) {
	                    if (mPetsOnField[i] != null
	                        && mPetsOnField[i].characterId == removeChr.characterId
							&& mPetsOnField[i].reg_date == removeChr.reg_date){
	                        mPetsOnField[i] = null;
	                        break;
	                    }
	                i++;
	                }
	            }
	            else
	            {
	                this.mPetsOffField.Remove(removeChr);
	            }
	            this.mAllPets.Remove(removeChr);
	        }
		}
		if(ToChr != null){
			if(ToChr.IsChara()){
				for(int i = 0; i < mAllCharas.Count;i++){
					if(this.mAllCharas[i].characterId == ToChr.characterId && this.mAllCharas[i].reg_date == ToChr.reg_date){
						break;
					}
				}
			}
			else if(ToChr.IsPet())
			{
				for(int i = 0; i < mAllPets.Count;i++){
					if(this.mAllPets[i].characterId == ToChr.characterId && this.mAllPets[i].reg_date == ToChr.reg_date){
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Success callback for every posted command. When the message reports success, the command id
	/// picks the Update method and userObj supplies the context the request packed. When it does
	/// not, only a failed pull shows its error text. In every case NotifySuccess then forwards the
	/// message and userObj, so listeners see the state after the update.
	/// </summary>
	private void OnOk(uint msgId, System.Object obj, System.Object userObj)
	{
		MsgBase msg = obj as MsgBase;
		if(msg.isSuccess)
		{
			switch((NetworkUtils.ENetworkCmd)(int)msgId)
			{
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST:
				{
					// The lists are rebuilt before the message is cached, and both happen before
					// listeners are notified.
					this.UpdateForming(obj as MsgCharaList);
					this.mMsgCharaList = obj as MsgCharaList;
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_CHANGE_POSITION:
				{
					object[] users = userObj as object[];
					// Slots 0 and 1 hold the resolved entries and slots 2 and 3 the positions. The
					// unboxing casts require the positions to be boxed ints, which is how the
					// request stores them.
					this.UpdateForming2(users[0] as FormingCharacter, users[1] as FormingCharacter, (int)users[2], (int)users[3]);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_PET_CHANGE_POSITION:
				{
					object[] users = userObj as object[];
					this.UpdatePetForming2(users[0] as FormingCharacter, users[1] as FormingCharacter, (int)users[2], (int)users[3]);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_GET_RANDOM_CHARA_AND_PET:
				{
					object[] users = userObj as object[];
					// Only type, c and event_id are passed on; step and new_gacha_flag stay in
					// userObj for listeners.
					this.UpdateRandomList((obj as MsgGetRandomList), (int)users[0], (int)users[1], (int)users[2]);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_LINEAGE_CHARA:
				{
					object[] users = userObj as object[];
					this.UpdateCharaAfterLinage(obj as MsgTraining, users[0] as FormingCharacter, users[1] as FormingCharacter, users[2] as FormingCharacter, users[3] as FormingCharacter);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_PET_STRENGTHEN:
				{
					object[] users = userObj as object[];
					FormingCharacter tmp = users[3] as FormingCharacter;
					this.UpdatePetAfterStrengthen(obj as MsgPetTraining, users[0] as FormingCharacter, users[1] as FormingCharacter, users[2] as FormingCharacter, users[3] as FormingCharacter);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_PET_ADVANCE:
				{
					object[] users = userObj as object[];
					// Slot 2 is the blank entry that becomes the resulting pet.
					this.UpdatePetAfterAdvance(obj as MsgPetAdvance, users[0] as FormingCharacter, users[1] as FormingCharacter, users[2] as FormingCharacter);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_RETRAIN:
				{
					this.UpdateCharaAfterRetrainning(userObj as FormingCharacter, obj as MsgRetrain);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_NINJA_EVOLUTION:
				{
					object[] users = userObj as object[];
					// Slot 3, the clone of the base taken before the request, is not used here.
					this.UpdateCharaAfterEvolution(obj as MsgNinjaEvolution, users[0] as FormingCharacter, users[1] as FormingCharacter, users[2] as FormingCharacter);
				}
				break;
				case NetworkUtils.ENetworkCmd.eNC_MSG_FIRE_CHARA:
				{
					object[] users = userObj as object[];
					OnFireChara(users[0] as FormingCharacter);
				}
				break;
			}
		}
        else
        {
            if (msgId == (uint)NetworkUtils.ENetworkCmd.eNC_MSG_GET_RANDOM_CHARA_AND_PET)
            {
                // The error details come from a MsgError response; a response of any other type
                // shows nothing.
                MsgError mErr = obj as MsgError;
                if (mErr != null)
                {
                    String msgString = mErr.err.message.message;
                    String titleString = mErr.err.message.title;
                    // For this one error code the message box's callback is Refresh, which reloads
                    // the chara list when the box reports result 1. Other codes show the same box
                    // with no callback.
                    if ((mErr.err.code == 720132))
                    {
                        (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msgString, titleString, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, Refresh, false, true, null, null,false);
                    }
                    else{
                    (Singlton.getInstance("NvCommonUIManager") as NvCommonUIManager).showMessageBox(msgString, titleString, NvMessageBox.EMessageBoxStyle.eStyle_OkayOnly, null, false, true, null, null,false);
                    }
                }
            }
        }
		NotifySuccess (msgId, obj, userObj);
	}
    /// <summary>
    /// Posts a fresh chara-list request directly, without the access-code check. Its response
    /// passes through OnOk, which rebuilds the lists and replaces the cache.
    /// </summary>
    private void Refresh(int result, object userContext)
    {
        if (result == 1)
        {
            NvNetworkHandler.getInstance().postCommand((uint)NetworkUtils.ENetworkCmd.eNC_MSG_CHARA_LIST, new NetworkUtils.NetworkGenericCallback(this.OnOk), new NetworkUtils.NetworkGenericErrorCallback(this.OnFailed));
        }
    }
	
	/// <summary>
	/// Error callback: no local state changes, so the lists keep their state from before the
	/// request, and listeners receive the error through NotifyFailed.
	/// </summary>
	private void OnFailed (uint msgId, string errMessage, System.Object userObj)
	{
		NotifyFailed (msgId, errMessage, userObj);
	}
}
