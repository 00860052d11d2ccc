using UnityEngine;

namespace Jallator.UIWidgets
{
	/// <summary>
	/// Base of every window: shown and hidden through the CanvasGroup on the same object.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class UIWidget : MonoBehaviour
	{
		CanvasGroup group;

		protected CanvasGroup canvasGroup {
			get {
				if (group == null) {
					group = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
				}
				return group;
			}
		}

		void Awake()
		{
			group = canvasGroup;
		}

		void Start()
		{
			OnStart();
		}

		protected virtual void OnStart()
		{
		}

		public virtual void Show()
		{
			canvasGroup.alpha = 1;
		}

		public virtual void Close()
		{
			canvasGroup.alpha = 0;
		}

		public virtual void Focus()
		{
			transform.SetAsLastSibling();
		}
	}
}
