/*
 * One turret entry in the turret selection grid. Refresh reads the saved level from DataManager
 * and sets the lock, level text, sprite, upgrade badge and in-lineup label. Select and Deselect
 * swap the frame overlays, and isSelected lets Refresh reapply a highlight it would otherwise
 * clear. Dragging an owned turret drives the shared drag image and flags on TurretPanel.Instance,
 * which must exist before any drag starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TurretButton : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public int Id;
	public Image Turret;

	public Transform Normal;
	public Transform Selected;
	public Transform SelectedLabel;

    public Text Level;

    public Transform Lock;
	public Transform LockSelect;
    public Transform CanUnlock;
    public bool CanUnlockIndicator;

    public int level;
    private int unlockLevel;

    private bool isSelected;

    public void Refresh()
    {
        level = DataManager.GetTurretLevel(Id);

        RefreshCanUnlock();

        Lock.gameObject.SetActive(level < 1);
        Level.text = level.ToString();
        
        Level.gameObject.SetActive(level > 0);
		Turret.gameObject.SetActive(true);
		Normal.gameObject.SetActive(level > 0);
		
		Selected.gameObject.SetActive(false);
		LockSelect.gameObject.SetActive(false);

		// Level 0 means not owned yet, so the level 1 sprite is shown as a preview. Any other
		// level shows its own sprite; level 2 gives the level 2 sprite.
		Turret.sprite = TurretManager.GetSprite(Id, level == 0 ? level + 1 : level);

		SelectedLabel.gameObject.SetActive(DataManager.GetSelectedTurrets().Contains(Id));

        // Refresh hides Selected and LockSelect just above, so a selected button must run Select
        // again to keep its highlight.
        if (isSelected)
        {
            Select();
        }
	}

    private void RefreshCanUnlock()
    {
        CanUnlockIndicator = false;

        // Level 3 counts as the top level, with nothing further to unlock. Otherwise the chapter
        // required for the next level is compared with the current level; level 1 asks for the
        // chapter of level 2.
        if (level == 3)
        {
            CanUnlockIndicator = false;
        }
        else
        {
            unlockLevel = TurretData.GetUnlockChapter((TurretType)Id, level + 1);

            if (unlockLevel <= DataManager.GetCurrentLevel())
            {
                CanUnlockIndicator = true;
            }
        }

        CanUnlock.gameObject.SetActive(CanUnlockIndicator);
        // One label is used for an owned turret and the other for a locked one.
        CanUnlock.Find("Text").GetComponent<Text>().text = level > 0 ? "可升級" : "可解鎖";
    }

    public void OnPointerClick(PointerEventData eventData)
	{
		TurretPanel.Instance.Select(Id);
	}

	public void Deselect()
	{
		Selected.gameObject.SetActive(false);
		LockSelect.gameObject.SetActive(false);
		Turret.gameObject.SetActive(true);

        Normal.gameObject.SetActive(level > 0);
        Lock.gameObject.SetActive(level < 1);

        isSelected = false;
	}

	public void Select()
	{
        Lock.gameObject.SetActive(level < 1);
        Turret.gameObject.SetActive(true);

        Normal.gameObject.SetActive(false);
        Selected.gameObject.SetActive(level > 0);
        LockSelect.gameObject.SetActive(level < 1);

        isSelected = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Locked turrets cannot be dragged. The same guard in OnDrag and OnEndDrag leaves the
        // shared drag state on TurretPanel untouched.
        if (level < 1)
        {
            return;
        }

        TurretPanel.Instance.DragObject.sprite = TurretManager.GetSprite(Id, level);

		TurretPanel.Instance.DragObject.gameObject.SetActive(true);
		TurretPanel.Instance.IsDragging = true;
		TurretPanel.Instance.DraggingIndex = Id;

		SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData data)
    {
        if (level < 1)
        {
            return;
        }

        SetDraggedPosition(data);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (level < 1)
        {
            return;
        }

		TurretPanel.Instance.DragObject.gameObject.SetActive(false);
		TurretPanel.Instance.IsDragging = false;
		TurretPanel.Instance.DraggingIndex = -1;
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        RectTransform rt = TurretPanel.Instance.DragObject.GetComponent<RectTransform>();

        Vector3 globalMousePos;
        // Converts the pointer's screen position to a world point on the drag image's rect plane.
        // If the conversion fails, the image keeps its last position.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(TurretPanel.Instance.DragObject.rectTransform, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
        }
    }
}
