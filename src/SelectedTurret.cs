using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// A loadout slot on the turret screen; a turret dragged from the list and dropped here joins the
/// loadout at Index.
/// </summary>
public class SelectedTurret : MonoBehaviour, IDropHandler
{
	public int Index;
	public Image Icon;
	public Text Level;

	public void Refresh() {
		List<int> ids = DataManager.GetSelectedTurrets();
		bool filled = Index < ids.Count;
		Icon.enabled = filled;
		Level.gameObject.SetActive(filled);
		if (filled) {
			int level = DataManager.GetTurretLevel(ids[Index]);
			Icon.sprite = TurretManager.GetSprite(ids[Index], level);
			Level.text = level.ToString();
		}
	}

	public void OnDrop(PointerEventData eventData) {
		if (!TurretPanel.Instance.IsDragging)
			return;
		List<int> ids = DataManager.GetSelectedTurrets();
		DataManager.PutInLoadout(ids, TurretPanel.Instance.DraggingIndex, Index);
		DataManager.SetSelectedTurrets(ids);
		TurretPanel.Instance.RefreshSelection();
		TutorialManager.OnTurretDropped();
	}
}
