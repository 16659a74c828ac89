/*
 * Shows queued messages one at a time in a bar that slides down from above the top of the screen,
 * stays for each message's duration and slides back. AddMessageToQueue only stores a message.
 * Update, which the owner must call every frame, opens the next message once the bar is free, then
 * moves the bar and clears it when its time is up. Destroy empties the queue and detaches the
 * shared instance, so the next access to instance creates a new bar.
 */
using System.Collections.Generic;
using UnityEngine;

// Messages that slide in at the top of the screen one after another
public class MessageBar : FContainer
{
	private static MessageBar _instance;

	private const float SLIDE_TIME = 0.3f;
	/// <summary>
	/// Height of the bar; it also sets the hidden offset above the screen and the size of the badge
	/// slot.
	/// </summary>
	private const float HEIGHT = 50;

	private class Message
	{
		public string header;
		public string text;
		public string badgeElement;
		public float badgeScale;
		public float duration;
	}

	private Queue<Message> _queue = new Queue<Message>();
	private Message _message;
	private float _time;
	private FContainer _bar;

	public MessageBar()
	{
		_bar = new FContainer();
		// Starts fully above the top edge, so nothing shows until a message opens.
		_bar.y = Futile.screen.halfHeight + HEIGHT;
		AddChild(_bar);
	}

	public void AddMessageToQueue(string header, string text, string badgeElement, float badgeScale, float duration)
	{
		Message message = new Message();
		message.header = header;
		message.text = text;
		message.badgeElement = badgeElement;
		message.badgeScale = badgeScale;
		message.duration = duration;
		_queue.Enqueue(message);
	}

	public bool IsMessageOpen()
	{
		return _message != null;
	}

	// The messages still waiting, the open one not counted
	public int GetQueueLength()
	{
		return _queue.Count;
	}

	public void Update(float time)
	{
		if (_message == null)
		{
			// Opening a message takes the whole frame; it starts animating on the next Update.
			if (_queue.Count > 0) OpenMessage(_queue.Dequeue());
			return;
		}

		_time += time;
		// The total time is one slide in, the stay, and one slide out; a duration of 2 gives 2.6
		// seconds.
		float totalTime = SLIDE_TIME * 2 + _message.duration;
		// Progress rises over the first SLIDE_TIME, holds at 1, and falls over the last
		// SLIDE_TIME; with a 2.6 second total it is 0.5 at 0.15 s, 1 at 1 s and 0.5 at 2.45 s.
		float progress = Mathf.Clamp01(Mathf.Min(_time, totalTime - _time) / SLIDE_TIME);
		_bar.y = Mathf.Lerp(Futile.screen.halfHeight + HEIGHT, Futile.screen.halfHeight - HEIGHT * 0.5f - Defines.GUI_SPACING, progress);

		// Clearing the children and _message frees the bar, so the next queued message opens on
		// the following frame.
		if (_time >= totalTime)
		{
			_bar.RemoveAllChildren();
			_message = null;
		}
	}

	private void OpenMessage(Message message)
	{
		_message = message;
		_time = 0;

		FSliceSprite background = new FSliceSprite("Message_Bar_Background", 400, HEIGHT, 16, 16, 16, 16);
		_bar.AddChild(background);

		FSprite badge = new FSprite(message.badgeElement);
		badge.scale = message.badgeScale * 0.6f;
		// Centers the badge in a HEIGHT-wide square at the left end of the 400-wide background.
		badge.x = -background.width * 0.5f + HEIGHT * 0.5f;
		_bar.AddChild(badge);

		FLabel header = new FLabel("Font_Small", message.header);
		header.color = Defines.HEADER_TEXT_COLOR;
		header.anchorX = 0;
		// Header and text are left-anchored at the same x, just right of the badge slot, above and
		// below the bar's middle.
		header.x = badge.x + HEIGHT * 0.5f + Defines.GUI_SPACING;
		header.y = 10;
		_bar.AddChild(header);

		FLabel text = new FLabel("Font_Small", message.text);
		text.color = Defines.TEXT_COLOR;
		text.anchorX = 0;
		text.x = header.x;
		text.y = -10;
		_bar.AddChild(text);
	}

	// On a reload: the next MessageBar.instance is a new one, which LoadingPage puts on the stage
	public void Destroy()
	{
		// Messages still queued are dropped and never shown.
		_queue.Clear();
		RemoveFromContainer();
		_instance = null;
	}

	public static MessageBar instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MessageBar();
			}
			return _instance;
		}
	}
}
