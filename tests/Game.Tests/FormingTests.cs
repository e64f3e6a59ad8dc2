// The forming window (Scene_Forming: NvFormingSceneController, the FormingTab dialog NvUIForm and its tab pages)
// against the server stand-in, opened by the game's own openers, the user's taps sent as NGUI sends them.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test opens a forming tab through the game's own openers. It drives drags, clicks and
/// confirmations, then checks the page's labels, the requests in ServerLog and the forming proxy's
/// lists after the reply.
/// </summary>
public class FormingTests
{
	/// <summary>
	/// Tests derive variants by Replace: maturity 50 for a search of 100, pet_slot 3 to reach a
	/// locked pet slot.
	/// </summary>
	const string Owner = "\"owner\":{\"user_id\":7,\"player_id\":2014,\"lv\":32,\"gold\":30000,\"mcoin\":50,\"maturity\":500,\"chara_id\":500001,"
		+ "\"school\":1,\"chara_slot\":20,\"pet_slot\":20,\"max_chara_slot\":40,\"max_pet_slot\":40}";

	/// <summary>
	/// Every ninja gets level 10, 5 seal points, 300 hp and the same small training. extra is
	/// appended after that training, so a "training" member in it repeats the key. The retrain gold
	/// of 12 is worked from the repeated values.
	/// </summary>
	static string Chara(int id, int reg, int pos, int rank, int school, string extra = "")
	{
		return "{\"chara_id\":" + id + ",\"reg_date\":" + reg + ",\"position\":" + pos + ",\"rank\":" + rank + ",\"school\":" + school
			+ ",\"chara_lv\":10,\"exp\":50,\"max_exp\":100,\"pts\":5,\"total_max_pts\":100,\"str\":30,\"wiz\":20,\"def\":25,\"res\":15,\"dex\":18,\"hp\":300,"
			+ "\"training\":{\"str\":2,\"wiz\":1,\"def\":3,\"res\":0,\"dex\":1}" + extra + "}";
	}

	/// <summary>
	/// Every pet gets level 5, 20 exp and 100 hp; rank and school set pairing.
	/// </summary>
	static string Pet(int id, int reg, int pos, int rank, int school)
	{
		return "{\"pet_id\":" + id + ",\"reg_date\":" + reg + ",\"position\":" + pos + ",\"rank\":" + rank + ",\"school\":" + school
			+ ",\"pet_lv\":5,\"exp\":20,\"max_exp\":100,\"pts\":3,\"str\":10,\"wiz\":8,\"def\":9,\"res\":5,\"dex\":7,\"hp\":100,\"training\":{}}";
	}

	// The chara list (60001): the main chara on field 5, Hayate on field 2, Kaze and Mizu (equipped) in the bag; three pets.
	static readonly string CharaList = "{\"success\":1,\"max_battle_chara\":3,\"chara_list\":["
		+ Chara(500001, 100, 5, 2, 1) + "," + Chara(500010, 101, 2, 3, 1, ",\"star_exp\":1") + "," + Chara(500011, 102, 0, 3, 1, ",\"star_exp\":1,\"single_max_pts\":40,\"training\":{\"str\":20,\"wiz\":10,\"def\":30,\"res\":0,\"dex\":10}") + ","
		+ Chara(500012, 103, 0, 1, 2, ",\"equip\":{\"1\":{}}") + "],\"pet_list\":["
		+ Pet(550001, 201, 1, 1, 101) + "," + Pet(550001, 202, 0, 1, 101) + "," + Pet(550002, 203, 0, 2, 102) + "],"
		+ "\"hire_params\":[{\"location\":1,\"gacha_type\":0,\"consec_num\":1,\"base_price\":100,\"discount_rate\":1,\"desc_id\":900001},"
		+ "{\"location\":2,\"gacha_type\":1,\"consec_num\":10,\"base_price\":30,\"discount_rate\":1,\"desc_id\":900002}],"
		+ "\"star_up_param\":{\"gold_cost\":{\"A3\":400,\"A4\":500},\"gold_factor\":2}," + Owner + ","
		+ "\"dict\":{\"500010\":{\"name\":\"Hayate\"},\"500011\":{\"name\":\"Kaze\"},\"500012\":{\"name\":\"Mizu\"},\"550001\":{\"name\":\"Fox\"},"
		+ "\"900001\":{\"name\":\"Search\",\"description\":\"One ninja\"}},\"resource\":{\"500010\":{\"0\":{\"res_filename\":\"hayate_face\"}}}}";

	// A logged-in player in the village with the costs the village's building list (10002) gives.
	static NvPlayer InVillage()
	{
		GameWorld.Manager<AssetBundleLoader>().Init();   // as the boot does: the loader of the characters' models
		// The costs match the const_value the building list reply carries in the menu test.
		NvPlayer player = GameWorld.LogIn(2014);
		player.CostSettings = new CostConst { storage_ninja_page = 3, storage_pet_page = 2, gold_training = 1.5, gold_training_pet = 1.2, gold_retrain = 1.5 };
		// The forming controller is placed when Scene_Forming loads. One step lets the village
		// level load first.
		Application.LoadLevel("Scene - ConstructionSite");
		Engine.PlaceOnLoad("Scene_Forming", typeof(NvFormingSceneController), "FormingSceneControllerObj");
		Engine.Step();
		return player;
	}

	/// <summary>
	/// The proxy is read again on each call, so it reflects the latest reply.
	/// </summary>
	static NvFormingProxy Forming() { return NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Forming) as NvFormingProxy; }

	// frames until the condition holds; the first replies of a run may take a while
	static bool Until(System.Func<bool> done) { return GameWorld.RunUntil(done, 1500); }

	/// <summary>
	/// Null until a page of that type exists; callers poll on it.
	/// </summary>
	static T Page<T>() where T : NvUIFormTabBase { return Object.FindObjectOfType(typeof(T)) as T; }

	// The forming window opened by its opener (the construction dialog's way), switched to the tab of that message.
	static T OpenTab<T>(string tabMessage) where T : NvUIFormTabBase
	{
		InVillage();
		(Singlton.getInstance("FormingSceneSingltonControler") as FormingSceneSingltonControler).Open();
		// The recruit page is the first one shown; a tab switch before it exists would have no
		// dialog to reach.
		Assert.True(Until(() => Page<NvUIRecruitTabPage2>() != null));
		// null keeps the recruit tab.
		if (tabMessage != null) GameObject.Find("FormingTab").SendMessage(tabMessage);
		// Waits until the requested page exists and is active in the hierarchy, since the tab
		// pages are swapped by activation.
		Assert.True(Until(() => Page<T>() != null && Page<T>().gameObject.activeInHierarchy));
		return Page<T>();
	}

	[Fact]
	public void FormingWindow_OpensFromTheMainMenuSwitchesTabsAndQuitsBack()
	{
		// The building list reply carries the costs the menu loads into CostSettings.
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "getBldgList", "{\"success\":1,\"building_list\":[],\"player_notice\":[],"
			+ "\"const_value\":{\"storage_ninja_page\":3,\"storage_pet_page\":2,\"gold_training\":1.5,\"gold_training_pet\":1.2,\"gold_retrain\":1.5}}"))
		{
			InVillage();
			Engine.PlaceInScene(typeof(NvConstructionController), "Construction Controller");
			NvMainMenuSceneUIView menu = Engine.PlaceInScene(typeof(NvMainMenuSceneUIView), "MainMenuSceneView") as NvMainMenuSceneUIView;
			// Waits for the menu to finish starting, both cooldowns to end and the building list's
			// costs to arrive, so the tap is taken.
			Assert.True(Until(() => menu.isInited && !NvMainMenuSceneUIView.IsInteractCooldown && !NvStructure.IsInteractCooldown && NvPlayerManager.getInstance().CurrentPlayer.CostSettings.storage_ninja_page == 3));
			menu.transform.Find("m_btnFunctionGroup4").SendMessage("OnClick");   // the forming button
			// The recruit page is ready once the fourth bag entry has its ninja.
			Assert.True(Until(() => Page<NvUIRecruitTabPage2>() != null && Page<NvUIRecruitTabPage2>().mCharaInventory[3].HasChara));
			Assert.Equal("Scene - ConstructionSite", Application.loadedLevelName);   // added over the village, not changed to
			NvUIRecruitTabPage2 recruit = Page<NvUIRecruitTabPage2>();
			// Kaze is the third entry in the recruit bag.
			Assert.Equal("Kaze", recruit.mCharaInventory[2].mChara.name);

			GameObject form = GameObject.Find("FormingTab");
			form.SendMessage("OnFormNinja");
			// Field index 1 is position 2, where Hayate stands.
			Assert.True(Until(() => Page<NvUIFormingNinjaTabPage2>() != null && Page<NvUIFormingNinjaTabPage2>().mCharasOnField[1].HasChara));
			// Switching tabs hides the recruit page.
			Assert.False(recruit.gameObject.activeSelf);

			// The count of pieces before quitting. Any later growth shows a new building list
			// request.
			int requests = world.ServerLog.ToString().Split("_slg_getBldgList").Length;
			form.SendMessage("OnPressQuit");
			// Quitting removes the forming controller and hides the dialog.
			Assert.True(Until(() => GameObject.Find("FormingSceneControllerObj") == null && !form.activeSelf));
			// More building list requests after the quit come from the callback the menu gave the
			// window.
			Assert.True(Until(() => world.ServerLog.ToString().Split("_slg_getBldgList").Length > requests));   // the menu's callback
		}
	}

	/// <summary>
	/// Unlike the equipment tests' Drag, the press is also released and a frame stepped, so the
	/// page handles the drop before the next check.
	/// </summary>
	static void Drag(Component from, Component to)
	{
		from.SendMessage("OnDrag", Vector2.zero);
		to.SendMessage("OnDrop", from.gameObject);
		from.SendMessage("OnPress", false);
		Engine.Step();
	}

	[Fact]
	public void Formation_ListsTheTeamOnAndOffTheFieldAndChangesPositionsByDrag()
	{
		// changePosition answers every position change in this test.
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "changePosition", "{\"success\":1}"))
		{
			NvUIFormingNinjaTabPage2 page = OpenTab<NvUIFormingNinjaTabPage2>("OnFormNinja");
			Assert.True(Until(() => page.mCharasOnField[1].HasChara));
			// Field index is position minus one: the main ninja at position 5 sits in index 4.
			Assert.Equal(500001, page.mCharasOnField[4].mChara.characterId);
			Assert.Equal(new[] { "Kaze", "Mizu" }, page.mCharasInventory.Where(s => s.HasChara).Select(s => s.mChara.name));   // higher rank first
			// Two ninjas stand on the field.
			Assert.Equal("Num2", page.mNinjaCountInField.spriteName);

			Drag(page.mCharasInventory[0], page.mCharasOnField[0]);   // Kaze to the field's first place
			// A third on the field turns the counter to Num3.
			Assert.True(Until(() => page.mNinjaCountInField.spriteName == "Num3"));
			// Field index 0 is sent as position 1. "\r" is removed so the multi-line match holds
			// with either line ending.
			Assert.Contains("chara_id = 500011\n  reg_date = 102\n  position = 1", world.ServerLog.ToString().Replace("\r", ""));
			Assert.Equal("Kaze", page.mCharasOnField[0].mChara.name);

			page.mCharasOnField[0].SendMessage("OnClick");   // Kaze back to the bag
			page.mButtonOffField.SendMessage("OnClick");
			// The off-field button sends the selected ninja back to the bag.
			Assert.True(Until(() => !page.mCharasOnField[0].HasChara));
			// Leaving the field is sent as position 0.
			Assert.Contains("position = 0", world.ServerLog.ToString());
			Assert.Equal("Num2", page.mNinjaCountInField.spriteName);
		}
	}

	/// <summary>
	/// Unlike the equipment tests' helper, this only looks up the current box: no waiting and no
	/// closing.
	/// </summary>
	static NvMessageBox MessageBox() { return Object.FindObjectOfType(typeof(NvMessageBox)) as NvMessageBox; }

	[Fact]
	public void Recruit_TenAtOnceAndOne_ShowTheResultAndPutThemInTheBag()
	{
		// Two ninjas and a pet are hired, with two medicines as reward. mcoin drops from 50 to 20,
		// the 30 of the ten-search.
		string hired = "{\"success\":1,\"chara_list\":[" + Chara(500021, 301, 0, 2, 1, ",\"fire\":7,\"thunder\":4") + "," + Chara(500022, 302, 0, 4, 1) + "],\"pet_list\":["
			+ Pet(550003, 303, 0, 1, 103) + "],\"reward\":{\"item_list\":{\"200302\":{\"amount\":2}}}," + Owner.Replace("\"mcoin\":50", "\"mcoin\":20") + ","
			+ "\"dict\":{\"500021\":{\"name\":\"Tsuchi\"},\"500022\":{\"name\":\"Hi\"},\"550003\":{\"name\":\"Crow\"},\"200302\":{\"name\":\"Medicine\"}}}";
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "getRandomNinjaEx", hired))
		{
			NvUIRecruitTabPage2 page = OpenTab<NvUIRecruitTabPage2>(null);
			NvSearchButton ten = null;
			// The ten-search button comes from the hire_params entry with consec_num 10.
			Assert.True(Until(() => (ten = Object.FindObjectsOfType(typeof(NvSearchButton)).Cast<NvSearchButton>().FirstOrDefault(b => b.Consec_num == 10)) != null));
			// The label shows that entry's base_price of 30 and its ten searches.
			Assert.Equal("[000000]30/10次", ten.mButtonDetail.text);
			ten.mButton.SendMessage("OnClick");
			Assert.True(Until(() => page.mButtonContinuousOK.visible && page.mContinuousResult.mSearchCharas[0].HasChara));
			// The request carries the entry's gacha_type 1 and consec_num 10.
			Assert.Contains("type = 1\n  c = 10", world.ServerLog.ToString().Replace("\r", ""));
			Assert.Equal(new[] { "Crow", "Hi", "Tsuchi" }, page.mContinuousResult.mSearchCharas.Where(s => s.HasChara).Select(s => s.mChara.name));   // pets first, then by rank
			// The reward line pairs the item's dict name with its amount.
			Assert.Equal("Medicine+2", page.mContinuousResult.mRewardItem.text);

			page.mButtonContinuousOK.SendMessage("OnClick");
			// The hired pet goes to the pet bag, not this one.
			Assert.Equal(6, page.mCharaInventory.Count(s => s.HasChara));   // the bag: four ninjas and the two hired
			NvFormingProxy.FormingCharacter tsuchi = page.mCharaInventory.First(s => s.HasChara && s.mChara.name == "Tsuchi").mChara;
			// The elements in the hire reply are kept on the ninja.
			Assert.Equal(new[] { 7, 4 }, new[] { tsuchi.fire, tsuchi.thunder });   // the elements drawn with it
			// The mcoin label is taken from the reply's owner.
			Assert.Equal("[FFFFFF]20", page.mcoinValue.text);

			// Replaces the hire reply for the single search; the owner is unchanged.
			world.Reply("getRandomNinjaEx", "{\"success\":1,\"chara_list\":[" + Chara(500020, 304, 0, 4, 1) + "],\"pet_list\":[]," + Owner + ","
				+ "\"dict\":{\"500020\":{\"name\":\"Raiden\"}}}");
			Object.FindObjectsOfType(typeof(NvSearchButton)).Cast<NvSearchButton>().First(b => b.Consec_num == 1).mButton.SendMessage("OnClick");
			NvCardProtrait card = null;
			// A single hire shows a card and a hire button instead of the result list.
			Assert.True(Until(() => page.mButtonHire.visible && (card = Object.FindObjectOfType(typeof(NvCardProtrait)) as NvCardProtrait) != null));
			Assert.Equal("[ffa500]Raiden", card.mAvatarName.text);   // the one hired, on its card
			page.mButtonHire.SendMessage("OnClick");
			// The hired ninja's name is shown on the page.
			Assert.Equal("[ffa500]Raiden", page.mNinjaName.text);
			Assert.Contains(page.mCharaInventory, s => s.HasChara && s.mChara.name == "Raiden");
		}
	}

	[Fact]
	public void Dismiss_AfterConfirmationFiresTheNinja_ButNotOneWithEquipment()
	{
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "fire", "{\"success\":1}"))
		{
			NvUIRecruitTabPage2 page = OpenTab<NvUIRecruitTabPage2>(null);
			// Waits for the fourth bag entry, Mizu, before selecting it.
			Assert.True(Until(() => page.mCharaInventory[3].HasChara));
			page.mCharaInventory[3].SendMessage("OnClick");   // Mizu wears equipment
			page.mButtonDismiss.SendMessage("OnClick");
			Assert.True(Until(() => MessageBox() != null && MessageBox().isOpened));
			// The message names the ninja that wears equipment, and no confirmation is offered.
			Assert.Equal("Mizu身上还有装备或忍术，请先卸下", MessageBox().m_LblText.text);
			MessageBox().SendMessage("OnOkClicked");
			// The box is gone before the next selection.
			Assert.True(Until(() => MessageBox() == null));

			page.mCharaInventory[2].SendMessage("OnClick");   // Kaze
			page.mButtonDismiss.SendMessage("OnClick");
			Assert.True(Until(() => MessageBox() != null && MessageBox().isOpened));
			// A plain ninja gets a confirmation naming it instead.
			Assert.Contains("Kaze", MessageBox().m_LblText.text);
			// Nothing is sent before OK.
			Assert.DoesNotContain("_slg_fire", world.ServerLog.ToString());
			MessageBox().SendMessage("OnOkClicked");
			Assert.True(Until(() => !page.mCharaInventory[2].HasChara));
			Assert.Contains("id = 500011", world.ServerLog.ToString());
			// The dismissed ninja is gone from the proxy's list after the reply.
			Assert.DoesNotContain(Forming().AllCharas, c => c.characterId == 500011);
		}
	}

	[Fact]
	public void Evolve_TwoSameRankSameSchoolNinjas_CostsGoldAsksAndShowsTheNewValues()
	{
		// Kaze comes back at star 1 with 360 hp. Gold falls from 30000 to 29600 by the 400 shown.
		string evolved = "{\"success\":1,\"chara\":" + Chara(500011, 102, 0, 3, 1, ",\"star\":1,\"star_exp_max\":20,\"hp\":360,\"owner\":{\"player_id\":2014,\"lv\":32,\"gold\":29600}") + "}";
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "starUp", evolved))
		{
			NvUIFormingNinjaEvolutionPage page = OpenTab<NvUIFormingNinjaEvolutionPage>("OnNinjaEvolution");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			Drag(page.mCharasInventory[2], page.mLineageCharas[0]);   // Kaze evolves
			Drag(page.mCharasInventory[1], page.mLineageCharas[1]);   // Hayate, on the field, is the material
			// Both are in the evolution's two places before the cost is read.
			Assert.Equal("400", page.mLblConsumeGold.text);   // A3 x min(gold_factor 2, 1 x 1)

			page.SendMessage("ButtonBeginEvolutiontOnClick");
			Assert.True(Until(() => MessageBox() != null && MessageBox().isOpened));   // the material is on the field: sure?
			MessageBox().SendMessage("OnOkClicked");
			Assert.True(Until(() => page.mSuccessPopup.m_AttrList[0].gameObject.activeInHierarchy));
			// The material is sent as s1.
			Assert.Contains("s1_id = 500010", world.ServerLog.ToString());
			// The new hp is shown green.
			Assert.Equal("[0a5024]360", page.mSuccessPopup.m_AttrList[0].m_CurNum.text);

			page.SendMessage("OnCloseSuccess");
			// Closing the success popup adds FormSuccessScene.
			Assert.True(Until(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("FormSuccessScene")));
			// The material is gone and the evolved ninja has its new star.
			Assert.DoesNotContain(Forming().AllCharas, c => c.characterId == 500010);
			Assert.Equal(1, Forming().AllCharas.Single(c => c.characterId == 500011).starNum);
		}
	}

	[Fact]
	public void Evolve_PagesThroughTheNinjaBag()
	{
		using (new GameWorld("getCharaList", CharaList))
		{
			NvUIFormingNinjaEvolutionPage page = OpenTab<NvUIFormingNinjaEvolutionPage>("OnNinjaEvolution");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			// The page count follows storage_ninja_page 3.
			Assert.Equal("1/3", page.mPortraitPage.text);   // the ninja bag's three pages
			page.SendMessage("OnRightArrow");
			// Two right arrows go from page 1 to page 3.
			page.SendMessage("OnRightArrow");
			Assert.Equal("3/3", page.mPortraitPage.text);
		}
	}

	[Fact]
	public void Evolve_WithAnEquippedMaterial_IsRefusedNamingIt()
	{
		// Only Hayate's entry has star_exp 1 followed by "},", since Kaze's is followed by
		// single_max_pts. The equipment is therefore added to Hayate alone.
		using (GameWorld world = new GameWorld("getCharaList", CharaList.Replace("\"star_exp\":1},", "\"star_exp\":1,\"equip\":{\"1\":{}}},")))   // Hayate wears equipment
		{
			NvUIFormingNinjaEvolutionPage page = OpenTab<NvUIFormingNinjaEvolutionPage>("OnNinjaEvolution");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			Drag(page.mCharasInventory[2], page.mLineageCharas[0]);   // Kaze evolves
			Drag(page.mCharasInventory[1], page.mLineageCharas[1]);   // Hayate is the material
			page.SendMessage("ButtonBeginEvolutiontOnClick");
			Refused("Hayate身上还有装备或忍术，请先卸下");
			// The refusal stops the request.
			Assert.DoesNotContain("_slg_starUp", world.ServerLog.ToString());
		}
	}

	/// <summary>
	/// Each box must open, be answered with OK and close before the next is awaited. Boxes raised
	/// at once would be answered one by one.
	/// </summary>
	static void ConfirmAll(int boxes)
	{
		for (int i = 0; i < boxes; i++)
		{
			Assert.True(Until(() => MessageBox() != null && MessageBox().isOpened));
			MessageBox().SendMessage("OnOkClicked");
			Assert.True(Until(() => MessageBox() == null));
		}
	}

	[Fact]
	public void Lineage_FeedsANinjaAndAPet_ForGoldAndShowsTheGrowth()
	{
		// Kaze reaches level 12 with 13 points and 320 hp. The owner's gold is 30000 less the 5
		// shown.
		string trained = "{\"success\":1,\"t_chara\":" + Chara(500011, 102, 0, 3, 1, ",\"chara_lv\":12,\"pts\":13,\"hp\":320,\"owner\":{\"player_id\":2014,\"lv\":32,\"gold\":29995}")
			+ ",\"t_chara_orig_training\":{\"str\":2}}";
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "training", trained))
		{
			NvUILineageTabPage2 page = OpenTab<NvUILineageTabPage2>("OnNinjaLineage");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			Drag(page.mCharasInventory[2], page.mLineageCharas[0]);   // Kaze takes it in
			Drag(page.mCharasInventory[1], page.mLineageCharas[1]);   // Hayate (5 seal points) gives
			// The pet tab swaps the bag to pets; its third entry is a Fox.
			page.SendMessage("OnLittlePetTab");
			Drag(page.mCharasInventory[2], page.mLineageCharas[2]);   // a Fox (20 exp) gives
			Engine.Step();
			// (5 + 20) × 5^1.5 ≈ 279.5, divided by 47.5 ≈ 5.88, shown as 5, so the fraction is
			// dropped.
			Assert.Equal("5", page.mLblConsumeGold.text);   // (5 + 20) x 5^1.5 / 47.5

			page.SendMessage("HandleMButtonBeginLineageeventOnClick");
			ConfirmAll(2);   // a giver is on the field; the givers are of high rank
			Assert.True(Until(() => page.mSuccessPopup.mLblLevelTo.text == "[00ff00]12"));
			string log = world.ServerLog.ToString();
			// The ninja giver is sent as s1 and the pet giver as s2.
			Assert.Contains("s1_id = 500010", log);
			Assert.Contains("s2_id = 550001", log);
			Assert.Equal("[00ff00]13", page.mSuccessPopup.mLblPtsTo.text);
			Assert.Equal("[00ff00]320", page.mSuccessPopup.mAttrLines[0].m_ToLbl.text);
			Assert.DoesNotContain(Forming().AllCharas, c => c.characterId == 500010);
			// Three pets less the fed Fox leaves two.
			Assert.Equal(2, Forming().AllPets.Length);

			page.mSuccessCloseBtn.SendMessage("OnClick");
			Assert.True(Until(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("FormSuccessScene")));
		}
	}

	[Fact]
	public void Retrain_WithALockedAttribute_PaysMedicineAndShowsTheNewValues()
	{
		// The new training values, with 4 medicines left. Gold is 30000 less the 12 shown.
		string retrained = "{\"success\":1,\"chara\":" + Chara(500011, 102, 0, 3, 1, ",\"training\":{\"str\":25,\"wiz\":10,\"def\":22,\"res\":8,\"dex\":10},\"owner\":{\"player_id\":2014,\"lv\":32,\"gold\":29988}")
			+ ",\"retrain_materials_count\":{\"200302\":4}}";
		// Five medicines are owned before the retrain.
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "retrain", retrained,
			"getMaterialList", "{\"success\":1,\"mlist\":[{\"material_id\":200302,\"amount\":5}]}"))
		{
			NvUIRetrainingTabPage2 page = OpenTab<NvUIRetrainingTabPage2>("OnNinjaRetrain");
			NvInventoryProxy inventory = NvPlayerManager.getInstance().CurrentPlayer.GetProxy((int)NvProxy.EProxyType.ePT_Inventory) as NvInventoryProxy;
			// Also waits for the material list, so the medicine count is read from it.
			Assert.True(Until(() => page.m_CharaInventory[2].HasChara && inventory.FindMaterial(200302) != null));
			page.m_CharaInventory[2].SendMessage("OnClick");   // Kaze
			// With no attribute locked, 0 medicines are needed of the 5 owned.
			Assert.EndsWith("0/5", page.m_LblMedicine.text);
			// 70^1.5 ≈ 585.7, divided by 47.5 ≈ 12.33, shown as 12.
			Assert.EndsWith("12", page.m_LblGold.text);   // (20 + 10 + 30 + 0 + 10) ^ 1.5 / 47.5

			page.m_ButtonAttrLock.SendMessage("OnClick");
			page.m_AttributeLockView.m_AttrLock[1].SendMessage("OnClick");   // keep wisdom
			page.m_AttributeLockView.m_Confirm.SendMessage("OnClick");
			// One locked attribute needs one medicine.
			Assert.EndsWith("1/5", page.m_LblMedicine.text);
			Assert.True(page.m_RetrainAttributeView.m_Attrs[1].m_ImgLocker.visible);

			page.m_ButtonRetrain.SendMessage("OnClick");
			// The last attribute's new value is filled once the reply is shown.
			Assert.True(Until(() => page.m_RetrainAttributeView.m_Attrs[4].m_LblTo.text != ""));
			Assert.Contains("locked_attrs = wiz", world.ServerLog.ToString());
			// A higher value than before (str 20 to 25) shows green; a lower one (def 30 to 22)
			// shows red.
			Assert.Equal("[00ff00]25", page.m_RetrainAttributeView.m_Attrs[0].m_LblTo.text);
			Assert.Equal("[ff0000]22", page.m_RetrainAttributeView.m_Attrs[2].m_LblTo.text);
			// The owned count is now the reply's retrain_materials_count of 4.
			Assert.EndsWith("1/4", page.m_LblMedicine.text);
			// The proxy keeps the new training.
			Assert.Equal(25, Forming().AllCharas.Single(c => c.characterId == 500011).t_str);
		}
	}

	[Fact]
	public void PetStrengthen_FeedsAPetForGoldAndShowsItsGrowth()
	{
		// Pet 550002 rises to level 7 with 60 exp and 120 hp. Gold is 30000 less the 24 shown.
		string strengthened = "{\"success\":1,\"t_pet\":{\"pet_id\":550002,\"reg_date\":203,\"rank\":2,\"school\":102,\"pet_lv\":7,\"exp\":60,"
			+ "\"max_exp\":100,\"hp\":120,\"str\":13,\"owner\":{\"player_id\":2014,\"lv\":32,\"gold\":29976}}}";
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "petTraining", strengthened))
		{
			NvUIPetStrengthenTabPage2 page = OpenTab<NvUIPetStrengthenTabPage2>("OnPetStrengthen");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			Drag(page.mCharasInventory[1], page.mLineageCharas[0]);   // the Hawk takes it in
			Drag(page.mCharasInventory[2], page.mLineageCharas[1]);   // a Fox (20 exp) gives
			Engine.Step();
			Assert.Equal("24", page.mLblConsumeGold.text);   // 20 x 1.2

			page.mButtonBeginLineage.SendMessage("OnClick");
			Assert.True(Until(() => page.mSuccessPopup.mLblPtsTo.text == "[00ff00]60"));
			// The target pet and the fed Fox are both named with their reg_dates.
			Assert.Contains("pet_id = 550002\n  reg_date = 203\n  s1_id = 550001\n  s1_reg_date = 202", world.ServerLog.ToString().Replace("\r", ""));
			Assert.Equal("[00ff00]7", page.mSuccessPopup.mLblLevelTo.text);
			Assert.Equal("[00ff00]120", page.mSuccessPopup.mAttrLines[0].m_ToLbl.text);
			// The Fox with reg_date 202 was fed; the pets left are 201 and 203.
			Assert.Equal(new[] { 201, 203 }, Forming().AllPets.Select(p => p.reg_date).OrderBy(r => r));

			page.mSuccessCloseBtn.SendMessage("OnClick");
			Assert.True(Until(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("FormSuccessScene")));
		}
	}

	[Fact]
	public void PetAdvance_MergesTwoSamePetsIntoOneOfHigherRank()
	{
		// The merged Fox is a new pet of rank 2, reg_date 301. Gold is 30000 less the 9000 shown.
		string advanced = "{\"success\":1,\"pet\":{\"pet_id\":550001,\"reg_date\":301,\"rank\":2,\"school\":101,\"pet_lv\":1,\"hp\":180,"
			+ "\"owner\":{\"player_id\":2014,\"lv\":32,\"gold\":21000}},\"dict\":{\"550001\":{\"name\":\"Fox\"}}}";
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "petRankUp", advanced))
		{
			NvUIPetAdvanceTabPage2 page = OpenTab<NvUIPetAdvanceTabPage2>("OnPetAdvance");
			Assert.True(Until(() => page.mCharasInventory[2].HasChara));
			Drag(page.mCharasInventory[1], page.mLineageCharas[1]);   // the two Foxes
			Drag(page.mCharasInventory[2], page.mLineageCharas[2]);
			Engine.Step();
			Assert.Equal("9000", page.mLblConsumeGold.text);   // 1000 x (rank 1 + 2)^2

			page.mButtonBeginLineage.SendMessage("OnClick");
			ConfirmAll(1);   // one of them is on the field
			Assert.True(Until(() => page.mSuccessPopup.mLblName.text == "[0000ff]Fox"));
			// The two Foxes share pet id 550001.
			Assert.Contains("pet_a_id = 550001", world.ServerLog.ToString());
			Assert.Equal("[000000]生命:+[00ff00]180[-]", page.mSuccessPopup.mLblAttrs.text);
			// Both Foxes (201 and 202) are gone and the new one (301) is added.
			Assert.Equal(new[] { 203, 301 }, Forming().AllPets.Select(p => p.reg_date).OrderBy(r => r));
			// The Fox that stood on the field was merged, so no pet is left there.
			Assert.DoesNotContain(Forming().PetsOnField, p => p != null);

			page.mSuccessCloseBtn.SendMessage("OnClick");
			Assert.True(Until(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("FormSuccessScene")));
		}
	}

	[Fact]
	public void PetForming_PlacesAndRemovesPets_ShowsOne_AndUnlocksABagSlot()
	{
		// Only three pet bag slots are open.
		using (GameWorld world = new GameWorld("getCharaList", CharaList.Replace("\"pet_slot\":20", "\"pet_slot\":3"), "petChangePosition", "{\"success\":1}"))
		{
			// ChargeScene, if loaded, gets its controller placed as the game's scene holds it.
			Engine.PlaceOnLoad("ChargeScene", typeof(ChargeSceneController), "ChargeUI_Root");
			NvUIFormingPetTabPage2 page = OpenTab<NvUIFormingPetTabPage2>("OnFormPet");
			NvPetFormingSlot[] field = page.mPetPostionView.mCharasOnField;
			Assert.True(Until(() => field[0].HasChara && page.mCharasInventory[1].HasChara));
			// The attribute bonus begins with the field Fox's hp of 100.
			Assert.StartsWith("生命:+100\n", page.mPetPostionView.mLblAddAttrs.text);

			Drag(page.mCharasInventory[0], field[1]);   // the Hawk to the field's second place
			// Two pets on the field add 100 hp each.
			Assert.True(Until(() => page.mPetPostionView.mLblAddAttrs.text.StartsWith("生命:+200")));
			// Field index 1 is sent as position 2.
			Assert.Contains("pet_id = 550002\n  reg_date = 203\n  position = 2", world.ServerLog.ToString().Replace("\r", ""));

			field[0].SendMessage("OnClick");   // the Fox off the field
			page.SendMessage("OnBtnOffFormClicked");
			Assert.True(Until(() => !field[0].HasChara));
			Assert.StartsWith("生命:+100\n", page.mPetPostionView.mLblAddAttrs.text);
			// Only the pet moved onto the field is left there.
			Assert.Equal(new[] { 550002 }, Forming().PetsOnField.Where(p => p != null).Select(p => p.characterId));

			field[1].SendMessage("OnClick");
			page.SendMessage("OnBtnShowClicked");
			NvUIFormPetShow show = null;
			Assert.True(Until(() => (show = Object.FindObjectOfType(typeof(NvUIFormPetShow)) as NvUIFormPetShow) != null && show.isOpened));
			NvCardPetProtrait petCard = null;
			Assert.True(Until(() => (petCard = Object.FindObjectOfType(typeof(NvCardPetProtrait)) as NvCardPetProtrait) != null && petCard.mAvatarName.text != ""));
			// The card shows the selected pet's hp of 100.
			Assert.Equal(100, petCard.mAvatarHP.Value);   // the Hawk's card
			show.SendMessage("OnOk");
			// OK closes the show dialog.
			Assert.True(Until(() => !show.isOpened));

			page.mCharasInventory[5].SendMessage("OnClick");   // past the 3 slots the player has
			// A click past the open slots asks to extend the bag.
			Assert.True(Until(() => world.ServerLog.ToString().Contains("_slg_extendSlot")));
		}
	}

	// Another player's team as the friends list opens it (FriendFrame.ShowDetail) on Scene_Rival; its card.
	static NvRivalSceneDialog OpenRival()
	{
		// The friends controller fetches the list; the rival dialog is placed when Scene_Rival
		// loads.
		InVillage();
		Engine.PlaceOnLoad("Scene_Rival", typeof(NvRivalSceneDialog), "RivalDlg");
		Engine.PlaceInScene(typeof(FriendsSceneController), "Friends");
		FriendFrame frame = null;
		// Waits for a friend frame that holds data.
		Assert.True(Until(() => (frame = Object.FindObjectsOfType(typeof(FriendFrame)).Cast<FriendFrame>().FirstOrDefault(f => f.GetData() != null)) != null));
		frame.SendMessage("ShowDetail");   // the detail button of the friend's pop-up
		NvRivalSceneDialog dlg = null;
		// m_IsGetData marks the rival's team as received.
		Assert.True(Until(() => (dlg = Object.FindObjectOfType(typeof(NvRivalSceneDialog)) as NvRivalSceneDialog) != null && dlg.m_IsGetData));
		return dlg;
	}

	/// <summary>
	/// Only list "3" has a friend: player 3001.
	/// </summary>
	const string Friends = "{\"success\":1,\"friend_list\":{\"1\":[],\"2\":[],\"3\":[{\"player_id\":3001,\"nickname\":\"Rival\",\"lv\":20,\"school\":1}]}}";

	[Fact]
	public void RivalTeam_ShowsAnotherPlayersNinjasAndPets()
	{
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "friendListAll", Friends))
		{
			NvRivalSceneDialog dlg = OpenRival();
			// The team is asked for with the friend's player id.
			Assert.Contains("tgt_player_id = 3001", world.ServerLog.ToString());
			// The four ninjas of the chara list reply.
			Assert.Equal(4, dlg.mCharaAttrList.Count);
			NvCardProtrait card = null;
			Assert.True(Until(() => (card = Object.FindObjectOfType(typeof(NvCardProtrait)) as NvCardProtrait) != null && card.mAvatarName.text != ""));
			Assert.Equal("[0000ff]Rival", card.mAvatarName.text);   // the main ninja's card bears the owner's name
			Assert.Equal(400, card.mAvatarHP.Value);   // 300 and the 100 of the pet on the field
			Assert.Equal(2, dlg.m_RivalView.mCharaheadList.m_AllItemDict.Count);   // the heads of the ninjas on the field

			Engine.Step(70);   // the tabs answer after two seconds
			// Switches the rival dialog to its pet view.
			dlg.SendMessage("OnPet");
			NvUIPetPostionGroupView pets = dlg.m_RivalPetView.mPetPostionView;
			Assert.True(Until(() => pets.mCharasOnField[0].HasChara));
			// The Fox at position 1 is on the field's first place.
			Assert.Equal(550001, pets.mCharasOnField[0].mChara.characterId);
			Assert.StartsWith("生命:+100", pets.mLblAddAttrs.text);
			// The pet view replaces the ninja view.
			Assert.False(dlg.m_RivalView.gameObject.activeSelf);
		}
	}

	[Fact]
	public void NinjaCard_ShowsTheStats_TurnsOver_AndOpensAChatWithTheOwner()
	{
		using (GameWorld world = new GameWorld("getCharaList", CharaList, "friendListAll", Friends))
		{
			OpenRival();
			NvCardProtrait card = null;
			Assert.True(Until(() => (card = Object.FindObjectOfType(typeof(NvCardProtrait)) as NvCardProtrait) != null && card.mAvatarName.text != ""));
			// Every ninja is built at level 10.
			Assert.Equal(10, card.mAvatarLV.Value);
			Assert.Equal("2", card.mPlayerBackAttr.mPlayerSTR.text);   // trained strength, on the back
			Assert.True(card.playerChatBt.activeSelf);   // another player's ninja

			card.SendMessage("OnTurnBtn");
			// The first turn shows the back and hides the front; the second turns it back.
			Assert.True(card.mPlayerBackAttr.mCardBackOffset.activeSelf);
			Assert.False(card.mCardFrontOffset.activeSelf);
			card.SendMessage("OnTurnBtn");
			Assert.True(card.mCardFrontOffset.activeSelf);

			card.SendMessage("OnPlayerChatClicked");
			// The chat button adds the chat scene.
			Assert.True(Until(() => GameWorld.Manager<SceneManager>().IsSceneIsAdd("Scene - Chat")));
		}
	}

	// A message box with that text; answered with that button.
	static void Refused(string text, string button = "OnOkClicked")
	{
		Assert.True(Until(() => MessageBox() != null && MessageBox().isOpened));
		// Contains, not equality, so a longer message still matches.
		Assert.Contains(text, MessageBox().m_LblText.text);
		MessageBox().SendMessage(button);
		Assert.True(Until(() => MessageBox() == null));
	}

	[Fact]
	public void Checks_RefuseWithAMessageAndSendNothing()
	{
		// 50 maturity is below the search's base_price of 100.
		using (GameWorld world = new GameWorld("getCharaList", CharaList.Replace("\"maturity\":500", "\"maturity\":50"), "changePosition", "{\"success\":1}",
			"getMaterialList", "{\"success\":1,\"mlist\":[]}"))
		{
			NvUIRecruitTabPage2 recruit = OpenTab<NvUIRecruitTabPage2>(null);
			NvSearchButton one = null;
			Assert.True(Until(() => (one = Object.FindObjectsOfType(typeof(NvSearchButton)).Cast<NvSearchButton>().FirstOrDefault(b => b.Consec_num == 1)) != null));
			one.mButton.SendMessage("OnClick");
			Refused("声望不足");   // 50 maturity for a search of 100

			GameObject form = GameObject.Find("FormingTab");
			form.SendMessage("OnFormNinja");
			NvUIFormingNinjaTabPage2 field = null;
			Assert.True(Until(() => (field = Page<NvUIFormingNinjaTabPage2>()) != null && field.mCharasInventory[1].HasChara));
			// A third ninja on the field fills max_battle_chara 3.
			Drag(field.mCharasInventory[0], field.mCharasOnField[0]);
			Assert.True(Until(() => field.mNinjaCountInField.spriteName == "Num3"));
			Drag(field.mCharasInventory[0], field.mCharasOnField[2]);   // a fourth on the field: three may fight
			// The fourth drop is refused on the page.
			Assert.False(field.mCharasOnField[2].HasChara);
			// Skip(1) leaves one piece per request, so exactly one position change was sent.
			Assert.Single(world.ServerLog.ToString().Split("_slg_changePosition").Skip(1));

			form.SendMessage("OnNinjaEvolution");
			NvUIFormingNinjaEvolutionPage evolve = null;
			Assert.True(Until(() => (evolve = Page<NvUIFormingNinjaEvolutionPage>()) != null && evolve.mCharasInventory[3].HasChara));
			Drag(evolve.mCharasInventory[3], evolve.mLineageCharas[0]);   // Mizu is below SR
			Refused("升阶材料不足");
			// The refused ninja is not placed.
			Assert.False(evolve.mLineageCharas[0].HasChara);

			form.SendMessage("OnPetAdvance");
			NvUIPetAdvanceTabPage2 advance = null;
			Assert.True(Until(() => (advance = Page<NvUIPetAdvanceTabPage2>()) != null && advance.mCharasInventory[2].HasChara));
			// Pets of different ids are put together, which the advance refuses.
			Drag(advance.mCharasInventory[0], advance.mLineageCharas[1]);   // the Hawk and a Fox
			Drag(advance.mCharasInventory[1], advance.mLineageCharas[2]);
			advance.mButtonBeginLineage.SendMessage("OnClick");
			Refused("所选宠物不能用于进阶");

			form.SendMessage("OnNinjaRetrain");
			NvUIRetrainingTabPage2 retrain = null;
			Assert.True(Until(() => (retrain = Page<NvUIRetrainingTabPage2>()) != null && retrain.m_CharaInventory[2].HasChara));
			retrain.m_CharaInventory[2].SendMessage("OnClick");
			retrain.m_ButtonAttrLock.SendMessage("OnClick");
			// Locking an attribute needs a medicine, and none is owned.
			retrain.m_AttributeLockView.m_AttrLock[0].SendMessage("OnClick");
			retrain.m_AttributeLockView.m_Confirm.SendMessage("OnClick");
			retrain.m_ButtonRetrain.SendMessage("OnClick");
			Refused("洗髓丹不足", "OnCancelClicked");   // no medicine in the bag: buy some? no

			string log = world.ServerLog.ToString();
			// Each refusal above stopped its request.
			foreach (string command in new[] { "getRandomNinjaEx", "starUp", "petRankUp", "retrain" })
				Assert.DoesNotContain("_slg_" + command, log);
		}
	}
}
