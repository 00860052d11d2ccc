/*
 * One contact's ids, nickname, e-mail and permission text, as plain fields.
 */
namespace Jallator.LoginSystem
{
	public class ContactClass
	{
		public int id;
		public int ID;
		public string nickname;
		public string email;
		public string Permission;
	}
}
