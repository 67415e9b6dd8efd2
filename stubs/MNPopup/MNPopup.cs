// Stand-in for the native dialog plug-in's MNPopup. Show keeps the popup as the device would show
// it; the host reads what is shown and presses one of its buttons.
using System;
using System.Collections.Generic;
using System.Linq;

public class MNPopup
{
	/// <summary>The popups on screen, oldest first.</summary>
	public static readonly List<MNPopup> shown = new List<MNPopup>();

	public readonly string title;
	public readonly string message;
	readonly List<(string title, Action action)> actions = new List<(string, Action)>();

	public MNPopup(string title, string message)
	{
		this.title = title;
		this.message = message;
	}

	public static MNPopup Last => shown.LastOrDefault();

	public void AddAction(string title, Action action) => actions.Add((title, action));

	public void Show() => shown.Add(this);

	/// <summary>Host side: taps the button with this title, which closes the popup.</summary>
	public void Press(string actionTitle)
	{
		shown.Remove(this);
		actions.First(a => a.title == actionTitle).action();
	}

	public override string ToString() => $"[{title}] {message} ({string.Join(" | ", actions.Select(a => a.title))})";
}
