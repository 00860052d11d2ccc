/*
 * Plain record pairing two player IDs with three integer block settings.
 */
namespace Jallator.LoginSystem
{
	public class PlayerRelationships
	{
		public int ID;
		public int Player1;
		public int Player2;
		public int BlockOnGreet;
		public int BlockFromHostedRooms;
		public int BlockFromOwnedRooms;
	}
}
