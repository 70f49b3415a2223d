public enum SpriteSwapType
{
	Invalid		= 0,

	// Basic Head Swaps
	MouthOpen	= 1,
	MouthClose	= 2,

	// Basic Face Swaps
	EyesOpen	= 100,
	EyesPartial = 101,
	EyesClosed	= 102,

	// Arm Swaps
	Arms		= 200,

	// Leg Swaps
	Legs		= 300,

	// Tail Swaps
	Tail		= 400,
	EyeWinkOpen		= 500,
	EyeWinkPartial	= 501,
	EyeWinkClosed	= 502,
	
	MouthTalkAH	= 600,
	MouthTalkEEE= 601,
	MouthTalkFFF= 602,
	MouthTalkOH	= 603,
	MouthTalkUH	= 604,
}
