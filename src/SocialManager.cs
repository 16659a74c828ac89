/*
 * Base class for sharing: Share and Update are empty hooks for subclasses. The protected helpers
 * create a sharing progress indicator on FishMain.stageBank, fade it in, and fade it out and
 * remove it. The instance getter lazily creates a plain SocialManager, which reports social
 * features as unavailable.
 */
using UnityEngine;


public class SocialManager
{
	protected const string _screenshotName = "smallfry.png";
	private static SocialManager _instance;

	protected bool _areSocialFeaturesAvailable;
	protected SocialManagerStates _state;
	protected float _progress;
	protected string _text;
	protected string _url;
	protected SharingProgressIndicator _progressIndicator = null;

	public SocialManager()
	{
		_areSocialFeaturesAvailable = false;
	}

	public virtual void Share( string text )
	{
		// To be overridden
	}

	public virtual void Update( float time )
	{
		// To be overridden
	}

	protected void CreateProgressIndicator()
	{
		_progressIndicator = new SharingProgressIndicator();

		FishMain.stageBank.AddChild(_progressIndicator);
	}

	protected void ShowProgressIndicator()
	{
		// Fades alpha to 1 over 0.3 seconds, so CreateProgressIndicator must have run first.
		Go.to( _progressIndicator, 0.3f, new TweenConfig().floatProp( "alpha", 1f ) );
	}

	protected void HideProgressIndicator()
	{
		Go.to( _progressIndicator, 0.3f, new TweenConfig().floatProp( "alpha", 0f ).removeWhenComplete());

		// The field is cleared right away while the tween still holds the indicator. Showing it
		// again therefore needs a new CreateProgressIndicator call first.
		_progressIndicator = null;
	}

	#region Getters and Setters

	public bool areSocialFeaturesAvailable
	{
		get { return _areSocialFeaturesAvailable; }
	}

	public SocialManagerStates state
	{
		get { return _state; }
	}

	public static SocialManager instance
	{
		get
		{
			if (_instance==null)
			{
				_instance = new SocialManager();
			}
			return _instance;
		}
	}

	#endregion
}
