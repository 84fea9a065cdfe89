/*
 * Byte timer ids with explicit values; 4, 5, 8 and 9 have no names.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum DevTimerId : byte
	{
		Scan = 1,
		Send = 2,
		Poll = 3,
		Acc = 6,
		Temp = 7,
		Alg = 10,
		Mark = 11,
		Diff = 12, 
		Med = 13, 
		Ads = 14, 
		S8 = 15, 
	} ;
}
