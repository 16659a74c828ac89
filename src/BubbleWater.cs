/*
 * Draws the water inside a bubble as a custom mesh of 12 vertical quads spanning a circle of the
 * given radius. The top of each quad follows the shared WavesBubbles samples, read at an offset
 * picked once per instance, so bubbles don't wave in step. The bottom of each quad follows the
 * lower arc of the circle. Update only marks the mesh dirty, and PopulateRenderLayer rebuilds the
 * vertices, colours and UVs when Futile renders.
 */
using UnityEngine;

public class BubbleWater : FSprite
{
	private const int _nrOfSections = 12;
	/// <summary>
	/// Four corners per section, 12 sections.
	/// </summary>
	private const int _nrOfVertices = 48;
	
	Vector2[] _vertices = new Vector2[_nrOfVertices];
	
	float _radius;
	
	float _waterHeight;
	
	int _waveOffset;
	
	public bool visible;
	
	public BubbleWater(float radius)
	{
		color = Color.blue;
		Init (FFacetType.Quad,Futile.atlasManager.GetElementWithName("Bubble_Water"),_nrOfSections);
		
		// Starts at the texture's height until it is set from outside.
		_waterHeight = element.sourceRect.height;
		
		_radius = radius;
		
		_waveOffset = NMRandom.Range(15,40);
		
		visible = true;
	}
	
	public void Refresh()
	{
		_isMeshDirty = true;
	}
	
	public override void PopulateRenderLayer()
	{
		if (_isOnStage && _firstFacetIndex != -1) 
		{
			_isMeshDirty = false;
			
			int elementIndex = _firstFacetIndex*4;
			
			float waterY, waterYNext;
			
			float top = _radius*2;
			// The mesh spans the full diameter; for example, radius 30 gives sections 6 units
			// wide.
			float sectionWidth = top/(float)_nrOfSections;
			
			float r2 = _radius * _radius;
			
			for(int i = 0; i < _nrOfSections; i++)
			{
				waterY = WavesBubbles.instance.points[WavesBubbles.instance.currentIdx + _waveOffset + i];
				waterYNext = WavesBubbles.instance.points[WavesBubbles.instance.currentIdx + _waveOffset + i + 1];
				
				float x0 = -_radius + i * sectionWidth;
				// The surface sits waterHeight above the circle's bottom, shifted by the wave
				// sample scaled by waterHeight.
				float y0 = -_radius + _waterHeight + _waterHeight*waterY;
				
				float x1 = x0 + sectionWidth;
				float y1 = -_radius + _waterHeight + _waterHeight*waterYNext;
				
				float x2 = x1;
				// Bottom corners lie on the lower half of the circle x² + y² = r².
				float y2 = -Mathf.Sqrt(r2 - x2*x2);
				
				float x3 = x0;
				float y3 = -Mathf.Sqrt(r2 - x3*x3);
				
				if(i == 0)
				{
					// The end sections move their outer edge onto the circle at surface height, so
					// the water follows the round outline.
					x0 = -Mathf.Sqrt(r2 - y0*y0);
					x3 = x0;
				}
				if(i == _nrOfSections-1)
				{
					x1 = Mathf.Sqrt(r2 - y1*y1);
					x2 = x1;
				}
				
				// The bottom is kept no higher than the surface, so a quad never flips when the
				// wave dips below the arc.
				y2 = Mathf.Min(y1,y2);
				y3 = Mathf.Min(y0,y3);
				
				_vertices[i*4].Set(x0,y0);
				_vertices[i*4 + 1].Set(x1,y1);
				_vertices[i*4 + 2].Set(x2,y2);
				_vertices[i*4 + 3].Set(x3,y3);
				
			}
			
			Color[] meshColors = _renderLayer.colors;
			Vector3[] vertices = _renderLayer.vertices;
			Vector2[] uvs = _renderLayer.uvs;
			
			float uvWidth = _element.uvTopRight.x - _element.uvTopLeft.x;
			float uvSection = uvWidth/_nrOfSections;
			
			for (int i = 0; i < _nrOfSections; ++i) 
			{
				

               int vi = elementIndex + i*4;
               int vi1 = elementIndex + i*4 + 1;
               int vi2 = elementIndex + i*4 + 2;
               int vi3 = elementIndex + i*4 + 3;
				
				
				meshColors[vi] = color;
                meshColors[vi1] = color;
                meshColors[vi2] = color;
                meshColors[vi3] = color;
				
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[vi], _vertices[vi - elementIndex]);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[vi1], _vertices[vi1 - elementIndex]);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[vi2], _vertices[vi2 - elementIndex]);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[vi3], _vertices[vi3 - elementIndex]);
				
				// Each quad takes its own one-twelfth slice of the texture width.
				float uvAX = _element.uvTopLeft.x + i*uvSection;
				float uvBX = _element.uvTopLeft.x + (i+1)*uvSection;
				
				uvs[vi].x = uvAX; 
               uvs[vi].y =  element.uvTopLeft.y;
					
               uvs[vi1].x = uvBX;
               uvs[vi1].y = _element.uvTopRight.y;
				
               uvs[vi2].x = uvBX;
               uvs[vi2].y = _element.uvBottomRight.y;
				
               uvs[vi3].x = uvAX;
               uvs[vi3].y = _element.uvBottomLeft.y;
					
			}
			
			_renderLayer.HandleVertsChange();
		}
	}
	
	public void Update(float time)
	{
		Refresh ();
	}
	
	public float waterHeight
	{
		get{return _waterHeight;}
		set{_waterHeight = value;}
	}
}
