/*
 * One skill entry in the skill screen's list. Refresh reads the stored level and the loadout from
 * DataManager and redraws the entry. A click asks SkillPanel to select this Id. A drag moves
 * SkillPanel's shared DragObject icon under the pointer, and begin and end publish IsDragging and
 * DraggingIndex (here the skill Id) on SkillPanel for a slot to read on drop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One entry in the skill list, as TurretButton is for turrets. Level 0 means locked: it can be
/// selected but never dragged.
/// </summary>
public class SkillButton : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public int Id;
	public Image Skill;
	public Transform Normal, Selected, SelectedLabel, Lock, LockSelect;
	public Text Level;
	/// <summary>
	/// Cached by Refresh, and read by ShowSelected and the drag handlers, so Refresh must run first
	/// for them to see the real lock state.
	/// </summary>
	public int level;

	bool isSelected;

	public void Refresh() {
		level = DataManager.GetSkillLevel(Id);
		Level.text = level.ToString();
		Level.gameObject.SetActive(level > 0);
		Skill.sprite = SkillManager.GetSprite(Id);
		// SelectedLabel marks a skill already in the loadout, apart from the list highlight kept
		// in isSelected.
		SelectedLabel.gameObject.SetActive(DataManager.GetSelectedSkills().Contains(Id));
		ShowSelected(isSelected);
	}

	public void Select() {
		ShowSelected(true);
	}

	public void Deselect() {
		ShowSelected(false);
	}

	void ShowSelected(bool selected) {
		isSelected = selected;
		// Exactly one of Normal, Selected and Lock is on: Normal or Selected when unlocked, Lock
		// when locked. LockSelect only overlays Lock.
		Normal.gameObject.SetActive(level > 0 && !selected);
		Selected.gameObject.SetActive(level > 0 && selected);
		Lock.gameObject.SetActive(level < 1);
		LockSelect.gameObject.SetActive(level < 1 && selected);
	}

	public void OnPointerClick(PointerEventData eventData) {
		SkillPanel.Instance.Select(Id);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (level < 1)
			return;
		SkillPanel.Instance.DragObject.sprite = SkillManager.GetSprite(Id);
		SkillPanel.Instance.DragObject.gameObject.SetActive(true);
		SkillPanel.Instance.IsDragging = true;
		SkillPanel.Instance.DraggingIndex = Id;
		OnDrag(eventData);
	}

	public void OnDrag(PointerEventData data) {
		if (level < 1)
			return;
		Image drag = SkillPanel.Instance.DragObject;
		Vector3 pos;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(drag.rectTransform, data.position, data.pressEventCamera, out pos))
			drag.rectTransform.position = pos;
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (level < 1)
			return;
		SkillPanel.Instance.DragObject.gameObject.SetActive(false);
		SkillPanel.Instance.IsDragging = false;
		SkillPanel.Instance.DraggingIndex = -1;
	}
}
