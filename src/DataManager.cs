using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's save in PlayerPrefs, written out on every change. Loadouts are stored as
/// comma-separated ids.
/// </summary>
public static class DataManager
{
	public static int GetCoin() { return PlayerPrefs.GetInt("Coin", 1000); }

	public static void AddCoin(int coin) { SetInt("Coin", GetCoin() + coin); }

	public static int GetCurrentLevel() { return PlayerPrefs.GetInt("CurrentLevel", 1); }

	public static void SetCurrentLevel(int level) { SetInt("CurrentLevel", level); }

	public static bool GetFirstPlay() { return PlayerPrefs.GetInt("FirstPlay", 1) == 1; }

	public static void SetFirstPlay(bool firstPlay) { SetInt("FirstPlay", firstPlay ? 1 : 0); }

	// Machinegun and Crystal are owned from the start.
	public static int GetTurretLevel(int id) { return PlayerPrefs.GetInt("Turret" + id, id == 0 || id == 3 ? 1 : 0); }

	public static void TurretLevelUp(int id) { SetInt("Turret" + id, GetTurretLevel(id) + 1); }

	public static int GetSkillLevel(int id) { return PlayerPrefs.GetInt("Skill" + id, id == 0 ? 1 : 0); }

	public static void SkillLevelUp(int id) { SetInt("Skill" + id, GetSkillLevel(id) + 1); }

	public static List<int> GetSelectedTurrets() { return GetList("SelectedTurrets"); }

	public static void SetSelectedTurrets(List<int> ids) { SetString("SelectedTurrets", string.Join(",", ids)); }

	public static List<int> GetSelectedSkills() { return GetList("SelectedSkills"); }

	public static void SetSelectedSkills(List<int> ids) { SetString("SelectedSkills", string.Join(",", ids)); }

	/// <summary>
	/// Puts id into the loadout at slot. An id already in it swaps places with the one at slot; a slot
	/// past the end appends (moving the id there if it was in).
	/// </summary>
	public static void PutInLoadout(List<int> ids, int id, int slot)
	{
		if (slot >= ids.Count) {
			ids.Remove(id);
			ids.Add(id);
			return;
		}
		int old = ids.IndexOf(id);
		if (old >= 0)
			ids[old] = ids[slot];
		ids[slot] = id;
	}

	static List<int> GetList(string key)
	{
		return new List<int>(Array.ConvertAll(PlayerPrefs.GetString(key, "0").Split(','), int.Parse));
	}

	static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
