using UnityEngine;
namespace Jallator
{
	/// <summary>
	///   A attribute for drawing a header line in the inspector.
	/// </summary>
	public class HeaderLineAttribute : PropertyAttribute
	{
		/// <summary>
		/// Label text shown by the inspector drawer for this attribute.
		/// </summary>
		public readonly string header;

		/// <summary>
		///   Initialization of the header.
		/// </summary>
		/// <param name="header"></param>
		public HeaderLineAttribute(string header)
		{
			this.header = header;
		}
	}
}
