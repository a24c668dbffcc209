// The game's cube types. Colour cubes are 1 to 7; special pieces have ids from 700.
public static class GameWorld
{
	public enum CubeType
	{
		CUBE_NONE = 0,
		CUBE_1 = 1,
		CUBE_2 = 2,
		CUBE_3 = 3,
		CUBE_4 = 4,
		CUBE_5 = 5,
		CUBE_6 = 6,
		CUBE_7 = 7, // pumpkin
		CUBE_700_DIAMOND = 700,
		CUBE_701_ENEMY = 701,
		CUBE_702_PIGGY = 702,
		CUBE_703_EGG = 703,
		CUBE_704_BUG = 704,
		CUBE_705_MUSHROOM = 705,
		CUBE_706_CANDY_BOX = 706,
		CUBE_707_CANDY_POT = 707,
		CUBE_708_HONEY_POT = 708,
		CUBE_709_CLOUD_WALL = 709,
		CUBE_710_FLOWER = 710,
		CUBE_711_FOAM = 711,
		CUBE_712_FOAM_FIX = 712,
		CUBE_713_HAT = 713,
		CUBE_714_PAN = 714,
		CUBE_715_WINDMILL = 715,
		CUBE_716_EGGY_POT = 716,
		CUBE_717_BALL_SPOT = 717,
		// Gather ids of covers and of what candy and honey pieces give.
		CUBE_718_MUSK = 718,
		CUBE_719_SPREAD_ICE = 719,
		CUBE_720_CANDY = 720,
		CUBE_721_HONEY = 721,
		CUBE_745 = 745, // ball
		CUBE_751_UFO = 751,
		CUBE_752_UFO_2 = 752,
		CUBE_763_EGG_WALL_EGG_SHELL = 763,
		CUBE_765_BOWLING_BULE = 765,
		CUBE_773_BEAR = 773,
		CUBE_789_WASHER = 789,
		BACKGROUND_POINT_FRAME_MUD = 790,
	}
}
