using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// A loadout slot on the skill screen; a skill dragged from the list and dropped here joins the
/// loadout at Index.
/// </summary>
public class SelectedSkill : MonoBehaviour, IDropHandler
{
	public int Index;
	public Image Icon;
	public Text Level;

	public void Refresh() {
		List<int> ids = DataManager.GetSelectedSkills();
		bool filled = Index < ids.Count;
		Icon.enabled = filled;
		Level.gameObject.SetActive(filled);
		if (filled) {
			Icon.sprite = SkillManager.GetSprite(ids[Index]);
			Level.text = DataManager.GetSkillLevel(ids[Index]).ToString();
		}
	}

	public void OnDrop(PointerEventData eventData) {
		if (!SkillPanel.Instance.IsDragging)
			return;
		List<int> ids = DataManager.GetSelectedSkills();
		DataManager.PutInLoadout(ids, SkillPanel.Instance.DraggingIndex, Index);
		DataManager.SetSelectedSkills(ids);
		SkillPanel.Instance.RefreshSelection();
	}
}
