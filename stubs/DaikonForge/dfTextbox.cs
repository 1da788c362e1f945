// Stand-in for Daikon Forge's dfTextbox (GUI plug-in): an editable text; a click focuses it, a text change raises TextChanged and OnSubmit raises TextSubmitted. Nothing is drawn.
using UnityEngine;

public class dfTextbox : dfControl
{
	[SerializeField] protected string text = "";
	[SerializeField] protected dfFontBase font;

	public event PropertyChangedEventHandler<string> TextChanged;
	public event PropertyChangedEventHandler<string> TextSubmitted;
	public event PropertyChangedEventHandler<string> TextCancelled;

	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value == text)
				return;
			text = value;
			if (TextChanged != null)
				TextChanged(this, text);
		}
	}

	public dfFontBase Font
	{
		get { return font; }
		set { font = value; }
	}

	// The person confirms the text typed (the Enter key).
	public void OnSubmit()
	{
		if (TextSubmitted != null)
			TextSubmitted(this, text);
	}

	public override void OnClick(dfMouseEventArgs args)
	{
		Focus();
		base.OnClick(args);
	}
}
