/// <summary>
/// サポートキャラクター
/// </summary>
public enum SupportCharacter
{
	/// <summary>
	/// None is value zero, the default, so an unset field means no support character; new
	/// characters must be appended.
	/// </summary>
	None,
	Kou,
	Sae,
	Gacchan,
	Kei,
	Shion,
	Shishyo,
	Moka,
}
