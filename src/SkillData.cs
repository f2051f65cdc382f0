/*
 * Looks up skill stats by id and level in the SkillData csv, which is loaded through
 * TurretData.ReadCsv on first use and kept in rows. Each getter reads one named column from the
 * row whose first two cells equal the id and level. Numbers are parsed with the invariant culture
 * and truncated for int getters, so 12.7 gives 12.
 */
using System;
using System.Globalization;

public static class SkillData
{
	static string[][] rows;

	public static int GetBaseCostById(int id, int level) { return (int)Number(id, level, "BaseCost"); }

	public static int GetCostGrowthById(int id, int level) { return (int)Number(id, level, "CostGrowth"); }

	public static float GetSkillCdById(int id, int level) { return Number(id, level, "Cd"); }

	public static int GetUpgradeCostById(int id, int level) { return (int)Number(id, level, "UpgradeCost"); }

	public static string GetName(int id, int level) { return Get(id, level, "Name"); }

	public static string GetDesc(int id, int level) { return Get(id, level, "Desc"); }

	public static float GetDamageById(int id, int level) { return Number(id, level, "Damage"); }

	public static float GetDurationById(int id, int level) { return Number(id, level, "Duration"); }

	static float Number(int id, int level, string column)
	{
		return float.Parse(Get(id, level, column), CultureInfo.InvariantCulture);
	}

	static string Get(int id, int level, string column)
	{
		if (rows == null)
			rows = TurretData.ReadCsv("SkillData");
		string[] row = Array.Find(rows, r => r[0] == id.ToString() && r[1] == level.ToString());
		// The header row gives the column's position. If no row has the id and level, row is null
		// and indexing it throws.
		return row[Array.IndexOf(rows[0], column)];
	}
}
