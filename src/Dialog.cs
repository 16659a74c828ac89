/*
 * A modal panel over a screen-wide darkening. It builds a header, wrapped text and any added
 * content, lays out the held button rows when Show is called, and animates open and closed with Go
 * tweens. A button release closes it with that button's data, and Close() closes it with the
 * cancel data. It then raises DialogClosed and leaves removing the dialog to the listener. It
 * claims every touch that reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dialog : FContainer, FSingleTouchableInterface
{
	public delegate void DialogEventHandler(Dialog dialog);
	public event DialogEventHandler DialogClosed;

	private const float OPEN_TIME = 0.3f;
	private const float CLOSE_TIME = 0.2f;

	protected DialogStates _state = DialogStates.Opening;
	protected DialogAnimations _animation;
	protected string _dialogId;
	protected object _lastPressedButtonData;
	protected object _cancelData = "Cancel";

	protected FSprite _darken;
	protected FContainer _panel;
	protected FSliceSprite _background;
	protected FishSpacer _content;
	protected List<FSpacer> _buttonRows = new List<FSpacer>();

	public Dialog(string header, string text)
	{
		// The id defaults to the runtime class name, so subclasses get their own id.
		_dialogId = GetType().Name;

		_darken = new FSprite(Futile.whiteElement);
		_darken.width = Futile.screen.width;
		_darken.height = Futile.screen.height;
		_darken.color = Defines.DIALOG_DARKEN_COLOR;
		_darken.alpha = 0.75f;
		AddChild(_darken);

		_panel = new FContainer();
		AddChild(_panel);

		_background = new FSliceSprite("Dialog_Background", Defines.DIALOG_DEFAULT_WIDTH, Defines.DIALOG_DEFAULT_WIDTH, 16, 16, 16, 16);
		_panel.AddChild(_background);

		_content = new FishSpacer(FSpacerType.Vertical, false);
		_content.spacing = Defines.GUI_SPACING;
		_panel.AddChild(_content);

		// An empty header or text adds no label.
		if (header.Length > 0)
		{
			FLabel label = new FLabel("Font", header);
			label.color = Defines.HEADER_TEXT_COLOR;
			_content.AddChild(label);
		}
		if (text.Length > 0)
		{
			FLabelWrap label = new FLabelWrap("Font_Small", text, Defines.DIALOG_DEFAULT_WIDTH);
			label.color = Defines.TEXT_COLOR;
			_content.AddChild(label);
		}

		EnableSingleTouch();
	}

	// Content goes below the header and the text, in the order added; the button rows come last
	public void AddContent(FNode node)
	{
		_content.AddChild(node);
	}

	public void AddButtonRow()
	{
		FSpacer row = new FSpacer(FSpacerType.Horizontal, false);
		row.spacing = Defines.BUTTON_SPACING;
		// A new row becomes the target for the AddButton calls that follow.
		_buttonRows.Add(row);
	}

	// A press on the button closes the dialog with the data
	public FButton AddButton(FButton button, object data)
	{
		// Buttons added before any row get one made for them.
		if (_buttonRows.Count == 0) AddButtonRow();

		button.data = data;
		button.SignalRelease += HandleButtonRelease;
		_buttonRows[_buttonRows.Count - 1].AddChild(button);
		return button;
	}

	// Lays the panel out and starts opening; the dialog need not be on a stage yet
	public void Show(DialogAnimations animation)
	{
		_animation = animation;

		// Each call adds the held rows to the content.
		foreach (FSpacer row in _buttonRows) _content.AddChild(row);
		// The background is at least DIALOG_DEFAULT_WIDTH wide and exactly as tall as the content.
		_background.width = Mathf.Max(_content.width, Defines.DIALOG_DEFAULT_WIDTH);
		_background.height = _content.height;

		_state = DialogStates.Opening;
		// None and Instant skip the tweens and make the dialog idle at once.
		if (_animation == DialogAnimations.None || _animation == DialogAnimations.Instant)
		{
			_state = DialogStates.Idle;
			return;
		}

		_panel.scale = 0;
		Go.to(_panel, OPEN_TIME, new TweenConfig().floatProp("scale", 1).setEaseType(EaseType.BackOut).onComplete(HandleOpened));
		if (_animation == DialogAnimations.GrowShrinkAlpha)
		{
			alpha = 0;
			Go.to(this, OPEN_TIME, new TweenConfig().floatProp("alpha", 1));
		}
	}

	public void Close()
	{
		Close(_cancelData);
	}

	protected void Close(object data)
	{
		// A second close while closing is ignored, so the first button's data is kept.
		if (_state == DialogStates.Closing) return;

		_state = DialogStates.Closing;
		_lastPressedButtonData = data;
		// The data is set first so that HandleClosing can read it.
		HandleClosing();

		if (_animation == DialogAnimations.None || _animation == DialogAnimations.Instant)
		{
			// With no close animation, DialogClosed fires synchronously inside Close.
			HandleClosed(null);
			return;
		}

		Go.to(_panel, CLOSE_TIME, new TweenConfig().floatProp("scale", 0).setEaseType(EaseType.BackIn).onComplete(HandleClosed));
		if (_animation == DialogAnimations.GrowShrinkAlpha)
		{
			Go.to(this, CLOSE_TIME, new TweenConfig().floatProp("alpha", 0));
		}
	}

	// Runs once, as the dialog starts closing, with lastPressedButtonData set
	protected virtual void HandleClosing()
	{
	}

	private void HandleOpened(AbstractTween tween)
	{
		// Only Opening moves to Idle, so a close started during the open tween keeps its Closing
		// state.
		if (_state == DialogStates.Opening) _state = DialogStates.Idle;
	}

	private void HandleClosed(AbstractTween tween)
	{
		foreach (FSpacer row in _buttonRows)
		{
			// Every row child is cast to FButton, so rows must hold only buttons.
			for (int i = 0; i < row.GetChildCount(); i++)
			{
				((FButton)row.GetChildAt(i)).SignalRelease -= HandleButtonRelease;
			}
		}

		// The dialog doesn't remove itself; the listener does, as Bank's HandleDialogClosed does.
		if (DialogClosed != null) DialogClosed(this);
	}

	private void HandleButtonRelease(FButton button)
	{
		Close(button.data);
	}

	// The darkening covers the whole screen, wherever the container puts the dialog
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// These are the screen corners in this node's space, and their midpoint and span give the
		// darkening's centre and size.
		Vector2 bottomLeft = GlobalToLocal(new Vector2(-Futile.screen.halfWidth, -Futile.screen.halfHeight));
		Vector2 topRight = GlobalToLocal(new Vector2(Futile.screen.halfWidth, Futile.screen.halfHeight));
		_darken.x = (bottomLeft.x + topRight.x) * 0.5f;
		_darken.y = (bottomLeft.y + topRight.y) * 0.5f;
		_darken.width = Mathf.Abs(topRight.x - bottomLeft.x);
		_darken.height = Mathf.Abs(topRight.y - bottomLeft.y);
	}

	// Every touch that no button of the dialog takes stops here
	public bool HandleSingleTouchBegan(FTouch touch)
	{
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch)
	{
	}

	public void HandleSingleTouchEnded(FTouch touch)
	{
	}

	public void HandleSingleTouchCanceled(FTouch touch)
	{
	}

	public string dialogId
	{
		get { return _dialogId; }
		set { _dialogId = value; }
	}

	public object lastPressedButtonData
	{
		get { return _lastPressedButtonData; }
	}
}
