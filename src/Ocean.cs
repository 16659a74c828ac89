/*
 * Renders a water surface as a grid of tiled quads whose bottom edges are narrowed by bottomScale,
 * and places short-lived shimmer sprites on it. Ocean splits its width and height into whole tiles
 * plus a cropped last column and row. It shades rows from colorBottom to colorTop and shifts the
 * grid by the wrapped scroll offset. Shimmer fades in and out over its lifetime and, on each
 * update, asks its Ocean to turn the normalized oceanX and oceanY into a position, so the ocean
 * field must be set before the first Update.
 */
using UnityEngine;
using System;

public class Shimmer:Actor
{
	public Ocean ocean;
	private float _oceanX;
	private float _oceanY;
	private float _progress;
	private float _speed;
	
	public Shimmer ():base("Shimmer",ActorTypes.Shimmer)
	{
		this.Reset();
	}
	
	/// <summary>
	/// Lifetime is 1/_speed time units, so with speeds from 1 to 2 it lasts between 0.5 and 1.
	/// Alpha stays 0 until the first Update.
	/// </summary>
	public override void Reset ()
	{
		_progress = 0.0f;
		_speed = NMRandom.Range(1.0f,2.0f);
		alpha = 0.0f;
		
		base.Reset ();
	}
	
	public override void Update (float time, float offsetX , float offsetY)
	{
		_progress += time * _speed;
		// Alpha peaks at 0.65 times the curve value, and the actor is flagged obsolete once
		// progress reaches 1.
		alpha = NMMath.C_curve(_progress)*0.65f;
		if(_progress >= 1.0f)
		{
			this.obsolete = true;
		}
		
		this.x = ocean.CalcX(oceanX,oceanY);
		this.y = ocean.CalcY(oceanY);
	}
	
	public float oceanX
	{
		get { return _oceanX; }
		set { _oceanX = value; }
	}
	
	/// <summary>
	/// Scale is tied to depth: assigning oceanY sets it to a Lerp from 2.0 to 0.5 keyed on oceanY.
	/// </summary>
	public float oceanY
	{
		get { return _oceanY; }
		set { _oceanY = value; this.scale = NMMath.Lerp(2.0f,0.5f,_oceanY); }
	}
}

public class Ocean:FSprite
{
	Vector2[] _gridVertices;
	int _nrOfVertices;
	/// <summary>
	/// These sizes are in local units, before the node's scale is applied.
	/// </summary>
	float _totalWidth;
	float _totalHeight;
	float _tileWidth;
	float _tileHeight;
	int _tilesX;
	int _tilesY;
	float _offset;
	/// <summary>
	/// _wrappedOffset is the offset after NMMath.Wrap against _tileWidth, and it is the shift
	/// actually applied to the grid.
	/// </summary>
	float _wrappedOffset;
	Color _colorTop = Color.white;
	Color _colorBottom = Color.white;
	float _bottomScale = 1.0f;
	
	public Ocean(string elementName, float width,float height, float tileScaleX = 1.0f, float tileScaleY =1.0f)
	{
		_totalWidth = width;
		_totalHeight = height;
		FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName);
		_tileWidth = element.sourceSize.x*tileScaleX;
		_tileHeight = element.sourceSize.y*tileScaleY;
		// Example: a width of 1000 with 256-wide tiles gives 4 columns, the last only 1000 - 3*256
		// = 232 wide. Init reserves one quad per tile.
		_tilesX = Mathf.CeilToInt(_totalWidth/_tileWidth);
		_tilesY = Mathf.CeilToInt(_totalHeight/_tileHeight);
		int nrOfTiles = _tilesX * _tilesY;
		this.Init(FFacetType.Quad,Futile.atlasManager.GetElementWithName(elementName),nrOfTiles);
		
		_nrOfVertices = _tilesX * _tilesY * 4;
		_gridVertices = new Vector2[_nrOfVertices];

		_isAlphaDirty = true;
		this.UpdateLocalVertices();
	}
	
	public void Refresh()
	{
		_isMeshDirty = true;
	}
	
	public override void PopulateRenderLayer()
	{
		if(_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;
			
			// Top edges use full tile widths starting from startX. Bottom edges use widths
			// multiplied by _bottomScale starting from bottomStartX, so with bottomScale below 1
			// every tile narrows toward its bottom edge.
			float startX = (-_anchorX*_totalWidth)+_wrappedOffset;
			float startY = -_anchorY*_totalHeight;
			float tileWidth = _tileWidth;
			float tileHeight = _tileHeight*_scaleY;
			float bottomStartX = (-_anchorX*_totalWidth*_bottomScale)+_wrappedOffset*_bottomScale;
			float bottomTileWidth = _tileWidth*_bottomScale;
			for(int i=0; i<_tilesY; i+=1)
			{
				// The last row and column take only the remainder, so the grid spans exactly
				// _totalWidth by _totalHeight.
				tileHeight = i<_tilesY-1 ? _tileHeight : _totalHeight-(_tilesY-1)*_tileHeight;
				for(int j=0; j<_tilesX; j+=1)
				{
					tileWidth = j<_tilesX-1 ? _tileWidth : _totalWidth-(_tilesX-1)*_tileWidth;
					int index = i*_tilesX + j;
					int v1 = index * 4;
					int v2 = index * 4 + 1;
					int v3 = index * 4 + 2;
					int v4 = index * 4 + 3;
					_gridVertices[v1].x = startX + _tileWidth*j;
					_gridVertices[v1].y = startY + _tileHeight*(i)+tileHeight;
					_gridVertices[v2].x = startX + _tileWidth*j+tileWidth;
					_gridVertices[v2].y = startY + _tileHeight*(i)+tileHeight;
					_gridVertices[v3].x = bottomStartX + bottomTileWidth*j+tileWidth*_bottomScale;
					_gridVertices[v3].y = startY + _tileHeight*(i);
					_gridVertices[v4].x = bottomStartX + bottomTileWidth*j;
					_gridVertices[v4].y = startY + _tileHeight*(i);
				}
			}
			
			int startIndex = this._firstFacetIndex * 4;
	        Color[] colorArray = this._renderLayer.colors;
			for(int i=0; i<_tilesY; i+=1)
			{
				for(int j=0; j<_tilesX; j+=1)
				{
					int index = i*_tilesX + j;
					int v1 = startIndex + index * 4;
					int v2 = startIndex + index * 4 + 1;
					int v3 = startIndex + index * 4 + 2;
					int v4 = startIndex + index * 4 + 3;
					// Row i blends from i/_tilesY at its bottom to (i+1)/_tilesY at its top. With
					// 4 rows, row 0 runs 0 to 0.25 and row 3 runs 0.75 to 1.
					float top = ((float)(i+1))/(float)_tilesY;
					float bottom = ((float)(i))/(float)_tilesY;
					colorArray[v1] = Color.Lerp(_colorBottom,_colorTop,top);
					colorArray[v2] = Color.Lerp(_colorBottom,_colorTop,top);
					colorArray[v3] = Color.Lerp(_colorBottom,_colorTop,bottom);
					colorArray[v4] = Color.Lerp(_colorBottom,_colorTop,bottom);
				}
			}

			Vector3[] vertices = this._renderLayer.vertices;
			for(int i=0; i<_tilesY; i+=1)
			{
				for(int j=0; j<_tilesX; j+=1)
				{
					int index = i*_tilesX + j;
					int v1 = startIndex + index * 4;
					int v2 = startIndex + index * 4 + 1;
					int v3 = startIndex + index * 4 + 2;
					int v4 = startIndex + index * 4 + 3;
					this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v1], _gridVertices[v1 - startIndex], 0.0f);
					this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v2], _gridVertices[v2 - startIndex], 0.0f);
					this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v3], _gridVertices[v3 - startIndex], 0.0f);
					this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v4], _gridVertices[v4 - startIndex], 0.0f);
				}
			}
			
			// Gives the fraction of a tile that the last column and row cover, for example 232/256
			// ≈ 0.91. Their UVs are cropped by this fraction instead of squashing the texture.
			float restTilesX = ((_totalWidth - (_tilesX-1)*_tileWidth)/_tileWidth);
			float restTilesY = ((_totalHeight - (_tilesY-1)*_tileHeight)/_tileHeight);

			Vector2[] uvArray = this._renderLayer.uvs;
			float uvWidth = _element.uvTopRight.x - _element.uvTopLeft.x;
			float uvHeight = _element.uvTopLeft.y - _element.uvBottomLeft.y;
			for(int i=0; i<_tilesY; i+=1)
			{
				float tileUVHeight = i<_tilesY-1 ? 1.0f: restTilesY;
				
				for(int j=0; j<_tilesX; j+=1)
				{
					float tileUVWidth = j<_tilesX-1 ? 1.0f : restTilesX;
					
					int index = i*_tilesX + j;
					int v1 = startIndex + index * 4;
					int v2 = startIndex + index * 4 + 1;
					int v3 = startIndex + index * 4 + 2;
					int v4 = startIndex + index * 4 + 3;
				
					uvArray[v1].x = _element.uvBottomLeft.x;
					uvArray[v1].y = _element.uvBottomLeft.y+uvHeight*tileUVHeight;
					uvArray[v2].x = _element.uvBottomLeft.x+uvWidth*tileUVWidth;
					uvArray[v2].y = _element.uvBottomLeft.y+uvHeight*tileUVHeight;
					uvArray[v3].x = _element.uvBottomLeft.x+uvWidth*tileUVWidth;
					uvArray[v3].y = _element.uvBottomLeft.y;
					uvArray[v4].x = _element.uvBottomLeft.x;
					uvArray[v4].y = _element.uvBottomLeft.y;
				}
			}

			this._renderLayer.HandleVertsChange();
		}
	}
	
	/// <summary>
	/// Maps normalized oceanX at depth oceanY to local x. The width runs from the bottom-scaled
	/// width at oceanY 0 to the full width at 1, and the wrapped offset is scaled the same way so
	/// points drift with the water. Example: width 1000, bottomScale 0.5, anchorX 0.5, offset 0,
	/// oceanY 0 and oceanX 0.5 give width 500, start -250 and a result of 0.
	/// </summary>
	public float CalcX(float oceanX,float oceanY)
	{
		float oceanBackWidth = _totalWidth*_bottomScale;
		float scale = NMMath.Lerp(bottomScale,1.0f,oceanY);
		float oceanWidth = NMMath.Lerp(oceanBackWidth,_totalWidth,oceanY);
		float start = (-_anchorX*oceanWidth)+_wrappedOffset*(scale);
		return start + oceanWidth*oceanX;
	}
	
	/// <summary>
	/// Uses the node's y and the scaled height, so oceanY 1 lies totalHeight above y.
	/// </summary>
	public float CalcY(float oceanY)
	{
		return y + totalHeight*oceanY;
	}
	
	public float offset
	{
		get { return _offset; }
		// Setting offset flags the mesh, so the new shift shows on the next rebuild.
		set { _offset = value; _wrappedOffset = NMMath.Wrap(_offset,_tileWidth); Refresh(); }
	}
	
	public float wrappedOffset
	{
		get { return _wrappedOffset; }
	}
	
	public float bottomScale
	{
		get { return _bottomScale; }
		// No Refresh happens here, so the mesh shows a new bottomScale only at a rebuild triggered
		// elsewhere, while CalcX uses it at once.
		set { _bottomScale = value; }
	}
	
	public float totalWidth
	{
		// Scaled by the node's scaleX, unlike the private _totalWidth that builds the mesh.
		get { return _totalWidth*_scaleX; }
	}
	
	public float totalHeight
	{
		get { return _totalHeight*_scaleY; }
	}
	
	public float tileWidth
	{
		get { return _tileWidth; }
	}
	
	public float tileHeight
	{
		get { return _tileHeight; }
	}
	
	public int tilesX
	{
		get { return _tilesX; }
	}
	
	public virtual Color colorTop
	{
		get { return _colorTop; }
		set { _colorTop = value; Refresh(); }
	}
	
	public virtual Color colorBottom
	{
		get { return _colorBottom; }
		set { _colorBottom = value;  Refresh(); }
	}
}
