/// <summary>
/// Base for page transitions. It holds the page being left and the page being entered, and
/// accumulates elapsed time. By default its own alpha fades in as progress rises by one per second
/// of passed time. This base Update never sets _done, which is left to subclasses.
/// </summary>
public class Transition : FContainer
{
	protected float _progress;
	protected bool _done;
	protected Page _fromPage;
	protected Page _toPage;
	protected float _totalTime;
	
	//---------------------------------------------------------------------------
	public Transition(Page fromPage, Page toPage)
	{
		_fromPage = fromPage;
		_toPage = toPage;

	}
	
	//---------------------------------------------------------------------------
	public virtual void Update(float time) 
	{
		_totalTime += time;
		
		_progress += 1f * time;
		alpha = UnityEngine.Mathf.Lerp(0, 1, NMMath.C_curve(_progress));
	}
	
	//---------------------------------------------------------------------------
	public float progress
	{
		get { return _progress; }
		// Lets callers reset or jump the transition's progress directly.
		set { _progress = value; }
	}

	//---------------------------------------------------------------------------
	public Page pageFrom
	{
		get { return _fromPage; }
	}

	//---------------------------------------------------------------------------
	public bool done
	{
		get { return _done;  }
	}

	//---------------------------------------------------------------------------
	public float totalTime
	{
		get { return _totalTime; }
	}
}
