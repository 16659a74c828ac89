using UnityEngine;

/*
 * The body of the shark is elastic and wiggles
 */

public class SharkBody : FSprite {
	/// <summary>
	/// One quad split into vertical sections. Only the outer edge of the first section wiggles.
	/// </summary>
	private const int _nrOfSections = 3; // Number of sections for the body
	private const int _nrOfVertices = _nrOfSections*4; // Number of vertices, 1 section has 4
	
	private float _tailWaggle;
	
	private Vector2[] _vertices = new Vector2[_nrOfVertices];
	
	public SharkBody() {
		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName("Shark_0"), _nrOfSections);
	}
	
	public void Refresh() {
		_isMeshDirty = true;	
	}
	
	public override void PopulateRenderLayer() {
		// Skips the rebuild when the sprite has no facet on stage.
		if (_isOnStage && _firstFacetIndex != -1) {
			_isMeshDirty = false;
			
			int vertexStart = _firstFacetIndex * 4;
			
			// Each section is an equal slice of the sprite width. With 3 sections, a 90-wide
			// sprite gives 30 each.
			float sectionWidth = _localVertices[1].x-_localVertices[0].x;
			float sectionW = sectionWidth/(float)_nrOfSections;
			
			// Build the dynamic mesh
			for (int i = 0; i < _nrOfSections; ++i) {
				_vertices[i*4+0].Set(_localVertices[0].x+i*sectionW, _localVertices[0].y); // Top left
				_vertices[i*4+1].Set(_localVertices[0].x+(i+1)*sectionW, _localVertices[1].y); // Top right
				_vertices[i*4+2].Set(_localVertices[0].x+(i+1)*sectionW, _localVertices[2].y); // Bottom right
				_vertices[i*4+3].Set(_localVertices[0].x+i*sectionW, _localVertices[3].y); // Bottom left
			}
			
			// The width term runs at twice the height term's frequency. Both inputs stay within
			// ±0.5, so their sines stay within about ±0.48.
			float s = Mathf.Cos(_tailWaggle*2)*0.5f;
			float s2 = Mathf.Cos(_tailWaggle)*0.5f;
			
			float sectionW2 = _vertices[1].x-_vertices[0].x;
			float height = _vertices[1].y;
			// Width varies by up to about 9.6% and height by up to about 7.2%.
			sectionW2 -= Mathf.Sin(s)*sectionW2*0.2f;
			height -= Mathf.Sin(s2)*height*0.15f;
			
			_vertices[0].Set(_vertices[1].x-sectionW2, height);
			// The bottom uses -height, which mirrors the top around y = 0.
			_vertices[3].Set(_vertices[2].x-sectionW2, -height);
			
			
			Color[] colorArray = _renderLayer.colors;
			Vector3[] vertexArray = _renderLayer.vertices;
			Vector2[] uvArray = _renderLayer.uvs;
			
			//Build each section of the body
			float sectionUVW = (_element.uvTopRight.x-_element.uvTopLeft.x);
			// The UVs are split evenly. Only the moved edge stretches the texture.
			float sectionUVWOne = sectionUVW/(float)_nrOfSections;
			for (int i = 0; i < _nrOfSections; ++i) {
				int vertex0 = vertexStart+i*4+0; // Index of vertex 0
				int vertex1 = vertexStart+i*4+1; // Index of vertex 1
				int vertex2 = vertexStart+i*4+2; // Index of vertex 2
				int vertex3 = vertexStart+i*4+3; // Index of vertex 3
				colorArray[vertex0] = color; // Set the vertex colors to the body color
				colorArray[vertex1] = color;
				colorArray[vertex2] = color;
				colorArray[vertex3] = color;					
				// _vertices is local to this sprite, so the layer offset is subtracted.
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertexArray[vertex0], _vertices[vertex0-vertexStart], 0f); // Apply transformation matrix
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertexArray[vertex1], _vertices[vertex1-vertexStart], 0f);
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertexArray[vertex2], _vertices[vertex2-vertexStart], 0f);
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertexArray[vertex3], _vertices[vertex3-vertexStart], 0f);			
				
				// Calculate UV based on the dynamic mesh
				float uvX0 = _element.uvTopLeft.x+i*sectionUVWOne;
				float uvX1 = _element.uvTopLeft.x+(i+1)*sectionUVWOne;
				uvArray[vertex0].x = uvX0;
				uvArray[vertex0].y = element.uvTopLeft.y;
				uvArray[vertex1].x = uvX1;
				uvArray[vertex1].y = _element.uvTopRight.y;
				uvArray[vertex2].x = uvX1;
				uvArray[vertex2].y = _element.uvBottomRight.y;
				uvArray[vertex3].x = uvX0;
				uvArray[vertex3].y = _element.uvBottomLeft.y;
			}
			
			// The wiggling edge is darkened by a factor from about 0.003 to 0.147 as the height
			// term swings.
			colorArray[vertexStart] = Color.Lerp(colorArray[vertexStart+3], Color.black, ((Mathf.Sin(s2)+0.5f)*0.15f));
			colorArray[vertexStart+3] = colorArray[vertexStart];
			
			_renderLayer.HandleVertsChange();			
		}
	}
	
	public void Update(float time) {
		// The phase advances 5 radians per second, and the mesh is rebuilt every frame.
		_tailWaggle += time*5;
		Refresh();
	}
}
