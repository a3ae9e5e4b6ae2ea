/// <summary>
/// Gem slot holding one socketed item; null SocketedGem means empty.
/// </summary>
public class ItemGemSocket
{
	public InventoryItem SocketedGem = null;
	
	private ItemGemSocket()
	{
	}
	
	public static ItemGemSocket Create()
	{
		return new ItemGemSocket();
	}
}
