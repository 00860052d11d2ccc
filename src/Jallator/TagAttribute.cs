using UnityEngine;
namespace Jallator
{
	/// <summary>
	///   The tag attribute for drawing a tag selector in the inspector.
	/// </summary>
	public class TagAttribute : PropertyAttribute
	{
		/// <summary>
		/// Marker only; the inspector drawer supplies the tag selector.
		/// </summary>
		public TagAttribute()
		{
		}
	}
}
