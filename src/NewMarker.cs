using UnityEngine;

// A "new" tag that pulses; its owner calls Update every frame
public class NewMarker : FContainer
{
	private FSprite _tag;
	private float _pulse;

	public NewMarker()
	{
		_tag = new FSprite("New_Marker");
		AddChild(_tag);
	}

	public void Update(float time)
	{
		_pulse += time * 5;
		_tag.scale = 1 + Mathf.Sin(_pulse) * 0.1f;
	}
}
