/// <summary>
/// Footprint sizes with gapped values; None, One and Single_Block alias existing entries.
/// </summary>
public enum Footprint
{
	Invalid = -1,
	
	_1x1 = 0,	//0
	_1x2, 		//1
	_1x3, 		//2
	
	_2x2 = 4, 	//4
	
	_3x3 = 8, 	//8
	_4x3 = 11, 	//11
	_4x4 = 12, 	//12
	_5x4 = 18, 	//18

	None = Invalid,
	One = _1x1,
	Single_Block = _1x1
}
