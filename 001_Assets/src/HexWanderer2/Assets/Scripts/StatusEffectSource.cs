public enum StatusEffectSource
{
	Invalid = -1,
	Basic = 0,
	Damage,
	
	// other specific types below this line...
	MinotaurCharge,
	Slime,
	Web,
	SpiderLeap,
	Spiderling,
	Ice,
	MinotaurCrack,
	YetiIceBlock,
	Ink,
	VolcanoBoulder,
	VolcanoFallingBlock,
	
	NumSources
}
