// Slides the old page off and the new one on, vertically
public class TransitionSlide : Transition
{
	/// <summary>
	/// Update moves each page between its start and end Y, so these four values must be set before
	/// the first Update.
	/// </summary>
	protected float _fromPageStartY;
	protected float _fromPageEndY;
	protected float _toPageStartY;
	protected float _toPageEndY;

	//---------------------------------------------------------------------------
	public TransitionSlide(Page fromPage, Page toPage) : base(fromPage, toPage)
	{
	}

	//---------------------------------------------------------------------------
	public override void Update(float time)
	{
		_totalTime += time;
		// Progress advances by 2 per second, so the slide lasts half a second; C_curve shapes the
		// motion between the lerp ends.
		_progress = UnityEngine.Mathf.Min(_progress + 2f * time, 1);

		float curve = NMMath.C_curve(_progress);
		_fromPage.y = UnityEngine.Mathf.Lerp(_fromPageStartY, _fromPageEndY, curve);
		_toPage.y = UnityEngine.Mathf.Lerp(_toPageStartY, _toPageEndY, curve);

		if (_progress >= 1)
		{
			_fromPage.Destroy();
			_fromPage.RemoveFromContainer();
			_toPage.Begin();
			_done = true;
		}
	}
}
