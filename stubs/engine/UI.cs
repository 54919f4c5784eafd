// Stand-in for the engine's UI (UnityEngine.UI) and events (UnityEngine.Events): what the scripts and the start use.
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		UnityAction<T0> listeners;

		public void AddListener(UnityAction<T0> call)
		{
			listeners += call;
		}

		public void Invoke(T0 arg0)
		{
			listeners?.Invoke(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Toggle : Behaviour
	{
		/// <summary>
		/// Setting isOn fires no event, unlike Unity's Toggle, which raises onValueChanged.
		/// </summary>
		public bool isOn { get; set; }
	}

	public class Image : Behaviour
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
		public Color color { get; set; } = new Color(1, 1, 1);
	}

	public class Text : Behaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public class Button : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class InputField : Behaviour
	{
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public string text { get; set; } = string.Empty;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
	}
}
