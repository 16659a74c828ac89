/*
 * Draws a challenge's badge with a ring whose fill follows the challenge's completion fraction.
 * Update eases the fill each playing frame. When the challenge first reports completed, Update
 * snaps the ring full and plays a one-time scale bump, and the challenge's messageDone flag keeps
 * that from repeating.
 */
using UnityEngine;

// A challenge's icon in a ring that fills with its progress, and its stars
public class ChallengeBadge : FSpacer
{
	private Challenge _challenge;

	private FContainer _body;
	private FSprite _progressEmpty;
	private FWipeSprite _progressFull;
	private FSprite _done;

	private float _progress;
	private float _bumpProgress = 1;

	public ChallengeBadge(Challenge challenge, bool inGame) : base(FSpacerType.Vertical)
	{
		_challenge = challenge;

		_body = new FContainer();

		_progressEmpty = new FSprite("Challenge_Badge_Progress_Empty");
		_body.AddChild(_progressEmpty);

		_progressFull = new FWipeSprite("Challenge_Badge_Progress_Full");
		_body.AddChild(_progressFull);

		// The order matters for drawing: the empty ring, the full ring over it, the icon, then the
		// tick on top.
		_body.AddChild(new FSprite(_challenge.badgeElement));

		_done = new FSprite("Challenge_Badge_Done");
		_body.AddChild(_done);

		AddChild(_body);

		// Outside a game the ring starts empty so the marker can fill it.
		progress = inGame ? _challenge.GetCompletionFraction() : 0;
	}

	public void AddStars()
	{
		FSpacer stars = new FSpacer(FSpacerType.Horizontal);
		for (int i = 0; i < _challenge.difficulty; i++)
		{
			stars.AddChild(new FSprite("Challenge_Star"));
		}
		stars.scale = 0.5f;
		stars.y = -_progressEmpty.height * 0.5f;
		AddStaticChild(stars);
	}

	// Each playing frame
	public void Update(float time)
	{
		progress = NMMath.Merge(_progress, Mathf.Clamp01(_challenge.GetCompletionFraction()), time);

		if (_challenge.completed && !_challenge.messageDone)
		{
			// Setting messageDone makes this branch run only once per activation of the challenge.
			_challenge.messageDone = true;
			progress = 1;
			_bumpProgress = 0;
		}

		if (_bumpProgress < 1)
		{
			// The bump lasts 0.5 s, and because _bumpProgress starts at 1 there is no bump until
			// completion.
			_bumpProgress = Mathf.Min(_bumpProgress + time * 2, 1);
			_body.scale = NMMath.Lerp(1, 1.5f, NMMath.C_curve(_bumpProgress));
		}
	}

	// The ring's fill, 0..1; full shows the tick
	public float progress
	{
		get { return _progress; }
		set
		{
			_progress = value;
			_progressFull.wipeLeftAmount = _progress;
			_done.isVisible = _progress >= 1;
		}
	}
}
