/// <summary>
/// Turret ids: the value is the id used by TurretData, DataManager and the lists indexed by id.
/// </summary>
public enum TurretType
{
	Machinegun, Cannon, Crossbow, Crystal, FireTurret, Gatling, Gauss, Hammer, Laser, Mortar, Plasma, Rocket1
}
