/// <summary>
/// A bottom-anchored record bar stretched across the water depth, the sky and three space heights;
/// its IsInRect always returns true, so it is never culled.
/// </summary>
public class ScoreMarker : ActorContainer
{
	private FilledSprite _background;
	
	public ScoreMarker() : base(ActorTypes.ScoreMarker)
	{
		float height = -Defines.WATER_DEPTH + Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 3;
		_background = new FilledSprite("Record", Futile.atlasManager.GetElementWithName("Record").sourceSize.x, height, 1, 1);
		_background.anchorY = 0;
		AddChild(_background);
	}
	
	public override bool IsInRect(float left, float right, float top, float bottom)
	{
		return true;
	}
}
