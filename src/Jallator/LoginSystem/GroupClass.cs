/*
 * A group's id, its name and the owning account's id.
 */
namespace Jallator.LoginSystem
{
	public class GroupClass
	{
		public int GroupID;
		public string GroupName;
		public int OwnerID;
	}
}
