/*
 * On the first GetVital call, loads turret stats from the TurretData csv and caches one
 * TurretVital per data row. Each header cell is matched by reflection to the TurretVital field of
 * that name. The getters look entries up by turret id and level. ReadCsv also serves SkillData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class TurretData
{
	static List<TurretVital> vitals;

	public static TurretVital GetVital(TurretType t, int level)
	{
		if (vitals == null) {
			vitals = new List<TurretVital>();
			string[][] rows = ReadCsv("TurretData");
			for (int r = 1; r < rows.Length; r++) {
				TurretVital v = new TurretVital();
				// A row may end early or leave fields empty; those fields keep 0.
				for (int c = 0; c < rows[r].Length; c++) {
					// A header cell that names no field gives null here, and SetValue then throws
					// for any non-empty cell under it.
					FieldInfo f = typeof(TurretVital).GetField(rows[0][c]);
					if (rows[r][c] != "")
						f.SetValue(v, Convert.ChangeType(rows[r][c], f.FieldType, CultureInfo.InvariantCulture));
				}
				vitals.Add(v);
			}
		}
		// Gives null when no row has that id and level, so the getters below throw for such a
		// pair.
		return vitals.Find(v => v.Id == (int)t && v.Level == level);
	}

	public static int GetCost(TurretType t, int level) { return GetVital(t, level).Cost; }

	public static int GetUnlockChapter(TurretType t, int level) { return GetVital(t, level).UnlockChapter; }

	public static string GetName(TurretType t, int level) { return GetVital(t, level).Name; }

	public static string GetDesc(TurretType t, int level) { return GetVital(t, level).Desc; }

	/// <summary>
	/// The rows of a csv under Resources, split at commas, the header first.
	/// </summary>
	public static string[][] ReadCsv(string name)
	{
		// Splitting on both CR and LF and dropping empty entries accepts either line ending and
		// skips blank lines. A comma inside a cell always splits it.
		string[] lines = Resources.Load<TextAsset>(name).text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		return Array.ConvertAll(lines, line => line.Split(','));
	}
}
