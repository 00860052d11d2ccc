// Stands in for Unity's UI, events and scene manager: plain state holders whose events fire as Unity's do.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { EngineLoop.LoadScene(sceneBuildIndex.ToString()); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged { get; } = new ToggleEvent();
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		string typed = "";
		public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; } = new SubmitEvent();
		public Text textComponent { get; set; }
		public string text
		{
			get { return typed; }
			set { string v = value ?? ""; if (typed == v) return; typed = v; if (textComponent != null) textComponent.text = v; onValueChanged.Invoke(v); }
		}
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }
		public class OptionData
		{
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}

		int selected;
		Text caption;
		List<OptionData> optionList = new List<OptionData>();
		public DropdownEvent onValueChanged { get; } = new DropdownEvent();
		/// <summary>
		/// No clamping in this stub: a value past the options shows an empty caption, while Unity
		/// clamps it into the options' range.
		/// </summary>
		public int value { get { return selected; } set { if (selected == value) return; selected = value; RefreshShownValue(); onValueChanged.Invoke(value); } }
		public List<OptionData> options { get { return optionList; } set { optionList = value; RefreshShownValue(); } }

		/// <summary>The caption shows the chosen option's text.</summary>
		public void RefreshShownValue() { captionText.text = selected < optionList.Count ? optionList[selected].text : ""; }

		public Text captionText
		{
			get
			{
				// A missing caption is built on first use as a child named Label, unlike Unity,
				// where captionText stays null until assigned.
				if (caption == null) { var label = new GameObject("Label"); label.transform.SetParent(transform, false); caption = label.AddComponent<Text>(); }
				return caption;
			}
		}
	}

	public class Scrollbar : Selectable
	{
		public float value { get; set; }
	}

	public class ScrollRect : UIBehaviour { }
}
