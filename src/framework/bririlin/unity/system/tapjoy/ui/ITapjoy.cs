namespace bririlin.unity.system.tapjoy.ui
{
	// Marks the game's Tapjoy (offerwall and movie ads) component.
	public interface ITapjoy
	{
	}
}
