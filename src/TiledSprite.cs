using UnityEngine;

/// <summary>
/// A sprite drawn tilesX times side by side (and tilesY times above each other), starting at its anchor.
/// width and height are those of one tile.
/// </summary>
public class TiledSprite : FSprite
{
	private int _tilesX;
	private int _tilesY;
	private Vector2[] _gridVertices;

	public TiledSprite(string elementName, int tilesX, int tilesY)
	{
		_tilesX = tilesX;
		_tilesY = tilesY;
		_gridVertices = new Vector2[_tilesX * _tilesY * 4];
		this.Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _tilesX * _tilesY);

		_isAlphaDirty = true;
		this.UpdateLocalVertices();
	}

	public override void PopulateRenderLayer()
	{
		if(_isOnStage && _firstFacetIndex != -1)
		{
			_isMeshDirty = false;

			float tileWidth = _element.sourceSize.x;
			float tileHeight = _element.sourceSize.y;
			float startX = -_anchorX * tileWidth;
			float startY = -_anchorY * tileHeight;
			int startIndex = this._firstFacetIndex * 4;
			Color[] colorArray = this._renderLayer.colors;
			Vector3[] vertices = this._renderLayer.vertices;
			Vector2[] uvArray = this._renderLayer.uvs;

			for(int i=0; i<_tilesY; i+=1)
			{
				for(int j=0; j<_tilesX; j+=1)
				{
					int v = (i*_tilesX + j) * 4;
					float left = startX + tileWidth*j;
					float bottom = startY + tileHeight*i;
					_gridVertices[v].Set(left, bottom + tileHeight);
					_gridVertices[v+1].Set(left + tileWidth, bottom + tileHeight);
					_gridVertices[v+2].Set(left + tileWidth, bottom);
					_gridVertices[v+3].Set(left, bottom);

					uvArray[startIndex+v] = _element.uvTopLeft;
					uvArray[startIndex+v+1] = _element.uvTopRight;
					uvArray[startIndex+v+2] = _element.uvBottomRight;
					uvArray[startIndex+v+3] = _element.uvBottomLeft;

					for(int k=0; k<4; k+=1)
					{
						colorArray[startIndex+v+k] = _color;
						this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[startIndex+v+k], _gridVertices[v+k], 0.0f);
					}
				}
			}

			this._renderLayer.HandleVertsChange();
		}
	}

	public int tilesX
	{
		get { return _tilesX; }
	}
}
