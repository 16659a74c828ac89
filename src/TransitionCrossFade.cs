/// <summary>
/// Fades a full-screen coloured overlay in, swaps the pages behind it, then fades it out again. The
/// fade-out state takes a third of a second, then destroys and removes the old page and requests
/// garbage collection. The delay state lasts half a second, adding and starting the new page at its
/// midpoint. The fade-in state takes a third of a second, then calls Begin and sets done. An
/// optional loading label follows the overlay's alpha.
/// </summary>
public class TransitionCrossFade : Transition
{
	private enum TranstionCrossFadeStates
	{
		fadeOut,
		Delay,
		fadeIn,
		Done
	}
	
	private FSprite _overlay;
	private FSpacer _loadingText;
	
	private TranstionCrossFadeStates _state;
	
	public TransitionCrossFade(Page fromPage, Page toPage, UnityEngine.Color color, bool showLoadingText) : base(fromPage, toPage) 
	{
		_overlay = new FSprite(Futile.whiteElement);
		_overlay.color = color;
		_overlay.alpha = 0;
		_overlay.width = Futile.screen.width;
		_overlay.height = Futile.screen.height;
		AddChild(_overlay);

		if(showLoadingText)
		{
			_loadingText = new FSpacer(FSpacerType.Horizontal, false);
			
			FSprite progressIndicator = new FSprite("Progress_Indicator");
			_loadingText.AddChild(progressIndicator);
			
			FLabel loadingLabel = new FLabel("Font", TextManager.GetInstance().GetText("LOADING"));
			_loadingText.AddChild(loadingLabel);
			
			_loadingText.UpdatePositions();
			
			// Places the label in the bottom-right corner, inset from the screen edges by twice
			// the GUI spacing.
			_loadingText.x = Futile.screen.halfWidth - _loadingText.width * 0.5f - Defines.GUI_SPACING * 2;
			
			_loadingText.y = -Futile.screen.halfHeight + _loadingText.height * 0.5f + Defines.GUI_SPACING * 2;
			
			_loadingText.alpha = 0;
			AddChild(_loadingText);
		}
		
		_state = TranstionCrossFadeStates.fadeOut;
	}
	
	/* override */ public override void Update(float time) 
	{
		_totalTime += time;

		switch(_state)
		{
		case TranstionCrossFadeStates.fadeOut:
			_progress += 3f * time;
			_overlay.alpha = UnityEngine.Mathf.Lerp(0, 1, _progress);

			if (_progress >= 1)
			{
				// Progress is reset at every state change, so each state measures its own span
				// from 0.
				_progress = 0;
				_state = TranstionCrossFadeStates.Delay;
				
				if (_fromPage != null)
				{
					_fromPage.Destroy();
					_fromPage.RemoveFromContainer();
					_fromPage = null;
					
					Futile.instance.ForceGarbageCollectionNextUpdate();
				}
			}
			break;

		case TranstionCrossFadeStates.Delay:
			float tmpProgress = _progress;

			_progress += 2f * time;
			// Comparing the old and new progress fires the add-and-start exactly once, for example
			// when progress goes from 0.45 to 0.52.
			if (tmpProgress < 0.5f && _progress >= 0.5f)
			{
				FishMain.stagePages.AddChild(_toPage);
				_toPage.Start();
			}

			if (_progress >= 1)
			{
				_progress = 0;
				_state = TranstionCrossFadeStates.fadeIn;
			}
			break;

		case TranstionCrossFadeStates.fadeIn:
			_progress += 3f * time;
			// Mirrors the fade-out, taking the overlay from fully opaque back to clear.
			_overlay.alpha = UnityEngine.Mathf.Lerp(1, 0, _progress);
			
			if (_progress >= 1)
			{
				_progress = 0;
				_state = TranstionCrossFadeStates.Done;
				_toPage.Begin();
				_done = true;
			}
			break;
		}

		if(_loadingText != null)
		{
			// The Done state has no case, so later calls only add time and keep the label matched
			// to the cleared overlay.
			_loadingText.alpha = _overlay.alpha;
		}
	}
}
