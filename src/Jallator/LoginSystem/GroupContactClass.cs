/*
 * One group membership: its own id, the member's id and the permission.
 */
namespace Jallator.LoginSystem
{
	public class GroupContactClass
	{
		public int GroupContactID;
		public int MemberID;
		public string Permission;
	}
}
