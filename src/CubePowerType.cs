// The powers as CheckCubePower scores them.
public enum CubePowerType
{
	CUBE_POWER_TYPE_NONE = 0,
	CUBE_POWER_TYPE_BOMB_ROW = 1,
	CUBE_POWER_TYPE_BOMB_COLUM = 2,
	CUBE_POWER_TYPE_BOMB_3X3 = 3,
}
