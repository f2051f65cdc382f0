using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A turret slot in the battle HUD. Reset fills slot Index from the tutorial lineup or the saved
/// lineup, and SetById draws it; slot 0 also makes its turret the active one. A click switches to
/// this slot's turret unless play is off, a cooldown is running, the slot is empty or its turret is
/// already current. Cd starts Cding, which drains CdMask over the switch cooldown and blocks clicks
/// until it ends.
/// </summary>
public class TurretIcon : MonoBehaviour, IPointerClickHandler
{
	public int Index;
	public Image Icon;
	public Image Frame;
	public Image CdMask;
    public Text Level;

    private int id = -1;
    private int level = -1;
    private bool cding;

    public void OnPointerClick(PointerEventData eventData)
	{
		if (!GameManager.IsGamePlaying())
		{
			return;
		}

		if (cding)
		{
			return;
		}

		if (id == -1 || level <= 0)
		{
			return;
		}

		if (TurretManager.GetCurrentTurretId() == id)
		{
			return;
		}

		TurretManager.SwitchTurret(id, level, true);

		FightPanel.CdTurretSwitch();
		FightPanel.DeselectAllTurrets();

		Select();
	}

    public void Reset()
    {
        cding = false;
        StopCoroutine("Cding");

        // Slot 3 is always hidden here and never gets a turret.
        if (Index == 3)
        {
            gameObject.SetActive(false);
            return;
        }

        List<int> ids = DataManager.GetFirstPlay() ? TutorialManager.GetSelectedTurrets() : DataManager.GetSelectedTurrets();

        // -1 marks an empty slot. It stays empty when the lineup has fewer than Index + 1 entries;
        // two turrets leave slot 2 empty.
        id = level = -1;

        if (ids.Count > Index)
        {
            id = ids[Index];
            level = DataManager.GetFirstPlay() ? TutorialManager.GetTurretLevel() : DataManager.GetTurretLevel(id);
        }

        SetById(id, level);
    }

    public void SetById(int idd, int lv)
    {
        id = idd;
        level = lv;

        Level.gameObject.SetActive(id != -1 && level > 0);
        Level.text = level.ToString();

        Icon.enabled = id != -1 && level > 0;
        // A filled slot gets the selected frame in slot 0 and the normal frame elsewhere. An empty
        // slot or a level 0 slot gets the disabled frame.
        Frame.sprite = (id != -1 && level > 0) ? Index == 0 ? TurretManager.Instance.SelectedSprite : TurretManager.Instance.NormalSprite : TurretManager.Instance.DisableSprite;

        if (id != -1 && level > 0)
        {
            Icon.sprite = TurretManager.GetSprite(id, level);
        }

        CdMask.fillAmount = 0;

        if (Index == 0)
        {
            TurretManager.SwitchTurret(id, level, false);
        }
    }

    public void Cd()
    {
        // Unity does not start coroutines on inactive objects, so hidden slots skip the cooldown.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine("Cding");
    }

    public void Deselect()
    {
        Frame.sprite = (id != -1 && level > 0) ? TurretManager.Instance.NormalSprite : TurretManager.Instance.DisableSprite;
    }

    public void Select()
    {
        Frame.sprite = TurretManager.Instance.SelectedSprite;
    }

    private IEnumerator Cding()
	{
		cding = true;

        float cd = TurretManager.Instance.SwitchCd;
		float remainCd = cd;

		CdMask.fillAmount = 1;

		while (remainCd > 0)
		{
			remainCd -= Time.deltaTime;

			// This is the fraction of the cooldown left, for example 0.5 after half of SwitchCd.
			// The last value is at or below zero.
			float amount = remainCd / cd;

			CdMask.fillAmount = amount;

			yield return null;
		}

		cding = false;
	}
}
