/*
 * One socket of an item, as InventoryData.items_socket lists them.
 */
namespace BMNet
{
	public class SocketData
	{
		public int socket_arr;
		public int socket_index;
		public bool isfree;
	}
}
