/*
 * Drives one skill slot on the battle HUD. Reset or SetById fills the slot from the player's
 * selected skills, and pointer events cast the skill. Skills 0, 1 and 3 fire on a click; all
 * others are dragged, showing an indicator that follows the ground each drag frame and casts on
 * release. Every cast passes through EnoughCoin, which charges a rising per-use price, and then
 * the Cding coroutine blocks reuse while the cooldown mask empties. Slot Index 3 is special: it is
 * never charged and is hidden by Reset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SkillIcon : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

	/// <summary>
	/// Position in the selected-skill list. Slot 3 is the one Reset hides and EnoughCoin never
	/// charges.
	/// </summary>
	public int Index;

	public Image Icon;

	public Image Frame;

	public Image CdMask;

	public int id = -1;

	public int level = -1;

	public Transform CostTr;

	public Text Cost;

	public Text Level;

	public Transform Click;

	public Transform Drag;

	/// <summary>
	/// True while the Cding coroutine runs; every input handler returns early on it.
	/// </summary>
	bool cding = false;

	Transform indicator;

	/// <summary>
	/// Casts made so far this round; the price of the next cast is derived from it.
	/// </summary>
	int useTime = 0;

	int baseCost;

	int costGrowth;

	public void OnPointerClick(PointerEventData eventData) {
		if (!GameManager.IsGamePlaying ()) {
			return;
		}
		if (cding) {
			return;
		}
		if (id == -1 || level <= 0) {
			return;
		}
		if (!IsClickTrigger (id)) {
			return;
		}
		if (!EnoughCoin ()) {
			return;
		}

		// Click skills are cast at the origin with no targets. Cooldown starts only after
		// EnoughCoin succeeded, and it is started by name so Reset can stop it by name.
		SkillManager.StartSkill (id, level, Vector3.zero, Quaternion.identity, null);
		StartCoroutine ("Cding");
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (!GameManager.IsGamePlaying ()) {
			return;
		}
		if (cding) {
			return;
		}
		if (id == -1 || level <= 0) {
			return;
		}
		if (!IsDragTrigger (id)) {
			return;
		}
		indicator = SkillManager.GetSkillIndicator (id);
		if (indicator == null) {
			return;
		}

		// 如果已經有一個城牆存在，不能繼續拖拽城牆技能
		if (id == 5 && GameManager.GetWall() != null) {
			FightPanel.ShowHint("同時隻能存在一堵城牆");
			return;
		}

		indicator.gameObject.SetActive (true);
		// Clamped at once, so the indicator starts inside the area SkillManager allows for this
		// skill.
		indicator.position = SkillManager.ClampIndicatorPos (id, indicator.position);
		// Set only after every guard passes; ResetDragging clears it after the drag ends.
		SkillManager.Instance.IsDragging = true;
    }

	public void OnDrag(PointerEventData eventData) {
		if (!GameManager.IsGamePlaying ()) {
			return;
		}
		if (cding) {
			return;
		}
		if (id == -1 || level <= 0) {
			return;
		}
		if (!IsDragTrigger (id)) {
			return;
		}
		if (indicator == null) {
			return;
		}

		// 如果已经有一个城墙存在，不能继续拖拽城墙技能
		if (id == 5 && GameManager.GetWall() != null) {
			return;
		}
		
		// Over a UI element the indicator is hidden. Otherwise it moves to the clamped point where
		// the ray hits the Ground layer within 100 units, and it keeps its last position when the
		// ray misses.
		if (EventSystem.current.IsPointerOverGameObject()) {
			indicator.gameObject.SetActive (false);
		} else {
			indicator.gameObject.SetActive (true);
			
			Ray ray = Camera.main.ScreenPointToRay (eventData.position);
			RaycastHit hitInfo;
			if (Physics.Raycast (ray, out hitInfo, 100, LayerMask.GetMask ("Ground"))) {
				indicator.position = SkillManager.ClampIndicatorPos (id, hitInfo.point);
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		// Started before the guards, so IsDragging is cleared even when the drag is abandoned
		// early.
		StartCoroutine(ResetDragging());
		if (!GameManager.IsGamePlaying ()) {
			return;
		}
		if (cding) {
			return;
		}
		if (id == -1 || level <= 0) {
			return;
		}
		if (!IsDragTrigger (id)) {
			return;
		}
		if (indicator == null) {
			return;
		}

		// 如果已经有一个城墙存在，不能继续拖拽城墙技能，盾牌技能自动弹回
		if (id == 5 && GameManager.GetWall() != null) {
			return;
		}

		indicator.gameObject.SetActive (false);
		// Releasing over UI cancels the cast, with no charge and no cooldown.
		if (!EventSystem.current.IsPointerOverGameObject()) {
			// The wall (id 5) is placed at the indicator without needing targets. Other drag
			// skills need at least one enemy under the indicator, and coins are charged only after
			// that check, so a miss costs nothing.
			if (id == 5) {
				if (!EnoughCoin ()) {
					return;
				}
				SkillManager.StartSkill (id, level, indicator.position, Quaternion.identity, null);
			} else {
				IndicatorOverlap io = indicator.GetComponent <IndicatorOverlap>();
				var enemies = io.GetHitEnemies();
				if (enemies == null || enemies.Count == 0) {
					return;
				}
				if (!EnoughCoin ()) {
					return;
				}
				SkillManager.StartSkill (id, level, indicator.position, Quaternion.identity, enemies);
			}
			
			StartCoroutine ("Cding");
		}
    }

	/// <summary>
	/// Example with baseCost 100 and costGrowth 50: the first cast is free and sets useTime to 1,
	/// the second costs 100 and the third costs 150. When coins are short, the fight is paused, a
	/// dialog offers to open the shop, and nothing is charged.
	/// </summary>
	bool EnoughCoin() {
		if (Index == 3) {
			return true;
		}
        
		if (useTime == 0) {
			UseTimeIncrease ();
			return true;
		}

		// 真实消耗
		int cost = baseCost + (useTime - 1) * costGrowth;
		if (cost > DataManager.GetCoin ()) {
			FightPanel.Instance.OnPauseBtnClick();
			Dialog.Instance.OpenConfirm ("金幣不足，是否馬上充值？", (b, o) => {
				if (b) {
					ShopPanel.Open();
				}
			});
			return false;
		} else {
			DataManager.AddCoin (-cost);
			UseTimeIncrease ();
			return true;
		}
	}

	void UseTimeIncrease() {
		if (Index == 3) {
			return;
		}

		// Shows the price of the next cast using the incremented count, so after the first free
		// cast the label shows baseCost.
		useTime++;
		int cost = baseCost + (useTime - 1) * costGrowth;
		Cost.text = cost.ToString ();
	}

	IEnumerator ResetDragging() {
		// Waits one frame, so code that checks IsDragging later in this frame still sees true.
		yield return null;
		SkillManager.Instance.IsDragging = false;
	}

	/// <summary>
	/// Prepares the slot for a new round by clearing the use count and any running cooldown.
	/// </summary>
	public void Reset() {
		useTime = 0;
		cding = false;
		StopCoroutine ("Cding");

		if (Index == 3) {
			gameObject.SetActive (false);
			return;
		}

		// 初始化技能信息
		List<int> skills = DataManager.GetFirstPlay() ? TutorialManager.GetSelectedSkills () : DataManager.GetSelectedSkills ();
		id = level = -1;
		if (skills.Count > Index) {
			id = skills [Index];
			level = DataManager.GetFirstPlay() ? TutorialManager.GetSkillLevel() : DataManager.GetSkillLevel (id);
		}
		SetById (id, level);
	}

	public void SetById(int idd, int lv) {
		// 初始化技能信息
		id = idd;
		level = lv;
		// An id of -1 or a level of 0 leaves the slot disabled: no icon, no cost and the disabled
		// frame. IsDragTrigger is also true for -1, which is why Drag checks the id as well.
		Icon.enabled = (id != -1 && level > 0);
		Frame.sprite = id != -1 && level > 0 ? SkillManager.Instance.SkillFrameSprite 
                                            : SkillManager.Instance.DisableSprite;
		Click.gameObject.SetActive (id != -1 && IsClickTrigger (id));
		Drag.gameObject.SetActive (id != -1 && IsDragTrigger (id));
		Level.text = level.ToString ();
		Level.gameObject.SetActive (id != -1 && level > 0);
		if (id != -1 && level > 0) {
			CostTr.gameObject.SetActive (true);
			Icon.sprite = SkillManager.GetSprite (id);
			baseCost = SkillData.GetBaseCostById (id, level);
			costGrowth = SkillData.GetCostGrowthById (id, level);
			// Before the first cast the label reads free for normal slots and trial for slot 3,
			// matching the free first use in EnoughCoin.
			Cost.text = (Index != 3) ? "免費" : "體驗";
		} else {
			CostTr.gameObject.SetActive (false);
		}
		CdMask.fillAmount = 0;
	}

	IEnumerator Cding() {
		cding = true;
		float cd = SkillData.GetSkillCdById (id, level);
		float remainCd = cd;
		CdMask.fillAmount = 1;
		while (remainCd > 0) {
			remainCd -= Time.deltaTime;
			// fillAmount falls from 1 to 0 as the cooldown passes; for example, a 4-second
			// cooldown after 1 second leaves 0.75.
			float amount = remainCd / cd;
			CdMask.fillAmount = amount;
			yield return null;
		}
		cding = false;
	}

	public static bool IsClickTrigger(int id) {
		return id == 0 || id == 1 || id == 3;
	}

	public static bool IsDragTrigger(int id) {
		// Every id that is not a click skill counts as a drag skill, including -1.
		return !IsClickTrigger (id);
	}
}
