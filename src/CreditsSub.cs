/*
 * Draws one credits entry as a small submarine: a scaled hull sprite, a rotor behind it and a
 * vertical stack of one to three text lines. The constructor lays everything out once and
 * registers Update, which then animates the rotor every frame and makes the whole sub bob and
 * tilt. Destroy removes that registration. Callers set baseY to place the sub vertically, because
 * Update overwrites y on every frame.
 */
using System;
using UnityEngine;

public class CreditsSub : FSpacer
{
	public float baseY;
	private FSprite _rotorBlades;
	private FSprite _rotorBase;
	private FSprite _background;
	private FSpacer _labelSpacer;
	private FLabel _labelTitle;
	private FLabel _labelName;
	private FLabel _labelUrl;
	private float _subScale = 0.815f;
	/// <summary>
	/// Added to every phase in Update, so instances with different values bob and flicker out of
	/// step with each other.
	/// </summary>
	private float _rotationOffset = NMRandom.Float(1000f);
	
	public float rotorSpeed = 10f;
	
	public CreditsSub(string title, string name, string url) : base(FSpacerType.Horizontal, false)
	{
		this._autoUpdate = false;
		this._background = new FSprite("Sub");
		this._background.scale = this._subScale;
		// The size is read from the hull after it is scaled, so the spacer lays this sub out at
		// 0.815 of the sprite's size.
		this.width = this._background.width;
		this.height = this._background.height;
		this._rotorBlades = new FSprite("Sub_Rotor_1");
		this._rotorBlades.scale = this._subScale;
		// Anchored at its right edge and placed 5 units inside the hull's left end, so the rotor
		// sticks out past that end.
		this._rotorBlades.anchorX = 1f;
		this._rotorBlades.x = -this._background.width * 0.5f + 5f;
		this._rotorBlades.y = -this._background.height * 0.17f;
		this._rotorBase = new FSprite("Sub_Rotor_0");
		this._rotorBase.scale = this._subScale;
		this._rotorBase.anchorX = 1f;
		this._rotorBase.x = -this._background.width * 0.5f + 5f;
		this._rotorBase.y = -this._background.height * 0.17f;
		// The rotor sprites are added before the hull, so the hull is drawn over their right
		// edges.
		this.AddChild(this._rotorBlades);
		this.AddChild(this._rotorBase);
		this.AddChild(this._background);
		this._labelSpacer = new FSpacer(FSpacerType.Vertical, false);
		this._labelSpacer.spacing = -Defines.GUI_SPACING;
		this._labelSpacer.x = 6f;
		this._labelSpacer.y = -this._background.height * 0.18f;
		// The title and URL lines are optional and are skipped when null or empty. The name line
		// is always added.
		if (title != null && !title.Equals(string.Empty))
		{
			this._labelTitle = new FLabel("Font_Small", title);
			this._labelTitle.color = NMMath.GetColorFromHex(6366222u);
			this._labelSpacer.AddChild(this._labelTitle);
		}
		this._labelName = new FLabel("Font", name);
		this._labelName.color = NMMath.GetColorFromHex(8269330u);
		this._labelSpacer.AddChild(this._labelName);
		if (url != null && !url.Equals(string.Empty))
		{
			this._labelUrl = new FLabel("Font_Small", url);
			this._labelUrl.scale = 0.75f;
			this._labelUrl.color = NMMath.GetColorFromHex(6366222u);
			this._labelSpacer.AddChild(this._labelUrl);
		}
		// Positions are computed only after every label is in the spacer.
		this._labelSpacer.UpdatePositions();
		this.AddChild(this._labelSpacer);
		this.ListenForUpdate(new Futile.FutileUpdateDelegate(this.Update));
	}
	
	public void Destroy()
	{
		this.RemoveListenForUpdate();
	}
	
	public void Update()
	{
		// scaleY swings between -0.815 and 0.815 and passes through zero, so the blades seem to
		// turn. With rotorSpeed 10, one cycle takes about 0.63 s of real time, which
		// Time.timeScale does not affect.
		this._rotorBlades.scaleY = Mathf.Sin(this._rotationOffset + Time.realtimeSinceStartup * this.rotorSpeed) * this._subScale;
		// Bobs ±10 units and tilts ±5. Both have a period of about 12.6 s, from 2π / 0.5.
		this.y = this.baseY + Mathf.Cos(this._rotationOffset + Time.realtimeSinceStartup * 0.5f) * 10f;
		this.rotation = Mathf.Sin(this._rotationOffset + Time.realtimeSinceStartup * 0.5f) * 5f;
	}
	
	public float rotorX
	{
		get
		{
			// The base is anchored at its right edge, so x minus half its width is its horizontal
			// center.
			return this._rotorBase.x - this._rotorBase.width * 0.5f;
		}
	}
	
	public float rotorY
	{
		get
		{
			return this._rotorBase.y;
		}
	}
}
