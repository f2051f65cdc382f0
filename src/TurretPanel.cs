using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Turret management screen, reached everywhere through the static Instance set in Awake. It holds
/// the turret buttons, whose list index must equal the turret id, along with the lineup slots and
/// the drag state the buttons write while a turret is dragged. Select highlights one button and
/// redraws the detail area: model, title, description, cost and unlock button. OnUpgrade spends
/// coins through DataManager and redraws. CanUnlock refreshes everything and reports whether any
/// turret can be unlocked or upgraded now.
/// </summary>
public class TurretPanel : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until the first Refresh picks the first entry of the saved lineup.
	/// </summary>
	public int SelectedTurret = -1;
    private static TurretPanel instance;

    public ChapterSelect SelectionPanel;
    public Transform Bottom;

    public List<Transform> TurretTransforms;
	public List<TurretButton> TurretButtons;

	public AudioSource SwitchSound;

	public Transform SwitchEffect;
	public Text Title;
	public Text Desc;

	public Transform CostTr;
	public Text Cost;

	public Button UnlockBtn;
	public Text UnlockBtnText;

	public SelectedTurret[] SelectedTurrets;
	public Image DragObject;
	public bool IsDragging;
	public int DraggingIndex;

    public static TurretPanel Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public bool CanUnlock(out string text)
    {
        Refresh();

        for (int i = 0; i < TurretButtons.Count; i++)
        {
            if (TurretButtons[i].CanUnlockIndicator)
            {
                // Returns the label of the first button that qualifies, in list order.
                text = TurretButtons[i].level > 0 ? "可升級" : "可解鎖";
                return true;
            }
        }

        text = string.Empty;

        return false;
    }

    public void Refresh()
    {
        for (int i = 0; i < TurretButtons.Count; i++)
        {
            TurretButtons[i].Refresh();
        }

        // This assumes the saved lineup has at least one entry.
        if (SelectedTurret == -1)
        {
            List<int> selectedTurrets = DataManager.GetSelectedTurrets();

            Select(selectedTurrets[0]);
        }

        Select(SelectedTurret);

        RefreshSelection();
    }

	public void RefreshSelection()
	{
        for (int i = 0; i < SelectedTurrets.Length; i++)
        {
            SelectedTurrets[i].Refresh();
        }

        for (int i = 0; i < TurretButtons.Count; i++)
        {
            TurretButtons[i].Refresh();
        }
    }

    public void Select(int id)
    {
        // Selecting the current turret again does nothing, so no sound or effect plays.
        if (id == SelectedTurret)
        {
            return;
        }

        for (int i = 0; i < TurretButtons.Count; i++)
        {
            TurretButtons[i].Deselect();
        }

        // The id is used directly as a list index, so the buttons must be ordered by turret id.
        TurretButtons[id].Select();

        SelectedTurret = id;

        RefreshDetail();
    }

    private void RefreshDetail()
    {
        int lv = DataManager.GetTurretLevel(SelectedTurret);
        // The model is shown for an owned turret or for one whose next level is already reachable.
        bool show = lv > 0 || TurretButtons[SelectedTurret].CanUnlockIndicator;

        RefreshModel(lv, show);
        RefreshTitleAndDesc(lv);

        RefreshCost(lv);
    }

    private void RefreshCost(int level)
    {
        // At level 3 there is nothing left to buy, so both the cost and the button are hidden.
        if (level == 3)
        {
            CostTr.gameObject.SetActive(false);
            UnlockBtn.gameObject.SetActive(false);
        }
        else
        {
            CostTr.gameObject.SetActive(true);
            UnlockBtn.gameObject.SetActive(true);

            // Both the cost and the unlock chapter refer to the next level, level + 1.
            Cost.text = TurretData.GetCost((TurretType)SelectedTurret, level + 1).ToString();

            int unlockChapter = TurretData.GetUnlockChapter((TurretType)SelectedTurret, level + 1);

            if (unlockChapter <= DataManager.GetCurrentLevel())
            {
                UnlockBtn.interactable = true;
                UnlockBtnText.text = level > 0 ? "升級" : "解鎖";
            }
            else
            {
                UnlockBtn.interactable = false;
                // The button stays visible but disabled, and its label carries the chapter number
                // that unlocks it.
                UnlockBtnText.text = string.Format(level > 0 ? "{0}關升級" : "{0}關解鎖", unlockChapter);
            }
        }
    }

    private void RefreshTitleAndDesc(int level)
    {
        Title.text = string.Format(level == 0 ? "{0}" : "{0} 等級{1}", TurretData.GetName((TurretType)SelectedTurret, level == 0 ? level + 1 : level).Trim(), level);

        string desc = TurretData.GetDesc((TurretType)SelectedTurret, level == 0 ? level + 1 : level).Trim();

        // Levels 1 and 2 also append the next level's description. Level 0 shows the level 1 text,
        // and level 3 shows only its own.
        if (level > 0 && level < 3)
        {
            desc = string.Format("{0}\n下一級，{1}", desc, TurretData.GetDesc((TurretType)SelectedTurret, level + 1).Trim());
        }

        Desc.text = desc;
    }

    private void RefreshModel(int level, bool show)
    {
        for (int i = 0; i < TurretTransforms.Count; i++)
        {
            TurretTransforms[i].gameObject.SetActive(false);
        }

        // Example: id 2 at level 3 gives 2 * 3 + 2 = 8. Level 0 shows the level 1 model, unless the
        // turret cannot be unlocked yet.
        int index = SelectedTurret * 3 + (level == 0 ? 0 : level - 1);
        TurretTransforms[index].gameObject.SetActive(show);

        AudioManager.SpawnFx(SwitchSound);

        // The effect is switched off and then on, so it is enabled anew on each switch even if it
        // was already active.
        SwitchEffect.gameObject.SetActive(false);
        SwitchEffect.gameObject.SetActive(true);
    }
    
	public void Close()
	{
		gameObject.SetActive(false);

        SelectionPanel.gameObject.SetActive(true);
        Bottom.gameObject.SetActive(true);

        SelectionPanel.RefreshSelectedTurrets();

        TutorialManager.OnTurretPanelClose();
	}

	public void OnUpgrade()
	{
        int lv = DataManager.GetTurretLevel(SelectedTurret);

        if (lv == 3)
        {
            return;
        }

        int cost = TurretData.GetCost((TurretType)SelectedTurret, lv + 1);

        // With too few coins, a confirm dialog offers the shop and nothing is spent.
        if (cost > DataManager.GetCoin())
        {
            Dialog.Instance.OpenConfirm("金幣不足，是否馬上充值？", delegate (bool p_success, object p_object) {
                if (p_success)
                {
                    ShopPanel.Open();
                }
            }, null);

            return;
        }

        DataManager.TurretLevelUp(SelectedTurret);
        DataManager.AddCoin(-cost);

        // RefreshDetail is called directly here because Select skips an unchanged id, so Refresh
        // alone would not redraw the details.
        Refresh();
        RefreshDetail();
    }

	public void PlaySwitchSound()
	{
		AudioManager.SpawnFx(SwitchSound);
	}
}
