/*
 * A numbered section marker: a tall, bottom-anchored background strip plus a buoy and its anchor
 * with a label, each in its own container. Update places the marker at fieldX and fieldY minus the
 * camera offsets. It then moves the buoy to waterHeight and tilts it by waterAngle. The anchor and
 * label follow the buoy's position but not its tilt. Callers set waterHeight and waterAngle before
 * Update.
 */
using UnityEngine;

public class SectionMarker : FContainer
{
	private float _fieldX;
	private float _fieldY;
	
	private FilledSprite _background;
	
	private FContainer _bouyContainer;
	private FContainer _anchorContainer;
	private FSprite _bouy;
	private FSprite _bouy_anchor;
	private FLabel _label;
	
	private float _bouyX;
	private float _bouyY;

	private float _wobble;

	public float waterHeight;
	public float waterAngle;

	public bool hit;

	public SectionMarker(int sectionNr, float waterHeight)
	{
		this.waterHeight = waterHeight;

		float height = -Defines.WATER_DEPTH + Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 3;
		_background = new FilledSprite("Section", Futile.atlasManager.GetElementWithName("Section").sourceSize.x, height, 1, 1);
		AddChild(_background);
		
		AddChild(_bouyContainer = new FContainer());
		AddChild(_anchorContainer = new FContainer());
		
		_bouyContainer.AddChild(_bouy = new FSprite("Bouy_0"));		
		_anchorContainer.AddChild(_bouy_anchor = new FSprite("Bouy_1"));
		
		_bouyX = 0;
		_bouyY = 0.35f;
		// Overwritten by waterHeight on the first Update.
		_bouyContainer.y = _bouyY;
		
		// The label text is the section number followed by a space.
		_label = new FLabel("Font_Bouy", string.Empty + sectionNr + " ");
		_label.color = NMMath.GetColorFromHex(0xC7C7C7);
		_anchorContainer.AddChild(_label);

		_background.anchorY = 0;
		_bouy.anchorY = 0.1f;
		_bouy_anchor.anchorY = 1;
		
		_label.anchorX = 0.5f;
		_label.x = 0;
		_label.y = -_bouy_anchor.height * 0.8f;
	}

	public void Update(float offsetX, float offsetY)
	{
		_wobble += FishMain.time * 3;
		
		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		_bouyContainer.rotation = waterAngle;
		_bouyContainer.x = _bouyX;
		_bouyContainer.y = waterHeight;
		
		// The anchor copies only the buoy's position, so it hangs straight while the buoy tilts.
		_anchorContainer.x = _bouyContainer.x;
		_anchorContainer.y = _bouyContainer.y;
		
		// Tints the anchor 30 percent toward the water colour on every frame.
		_bouy_anchor.color = Color.Lerp(Color.white, Defines.WATER_COLOR, 0.3f);
	}
	
	public float fieldX 
	{ 
		get { return _fieldX; }
		set { _fieldX = value; }
	}
	public float fieldY 
	{ 
		get { return _fieldY; }
		set { _fieldY = value; }
	}
	
	public float width { get { return _bouy.width;} }
}
