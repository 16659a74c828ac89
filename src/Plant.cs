/*
 * A swaying plant drawn as a strip of quads stacked from bottom to top, one per section, over a
 * single atlas element. Update advances the sway phase and marks the mesh dirty when there is more
 * than one section and the plant is visible. PopulateRenderLayer then rebuilds the bent local
 * vertices, transforms them into the render layer and slices the element's UVs into matching
 * bands. The speed field scales the camera offset in the off-screen test, and IsInRect checks only
 * one vertical bound.
 */
using UnityEngine;

public class Plant : Actor
{
	private int _nrOfSections;
	private int _nrOfVertices;
	private Vector2[] _vertices;
	
	private float _amplitude = 2.5f;
	private float _progress;

	public float speed;
	
	public Plant(string elementName, ActorTypes type, int nrOfSections = 5) : base(elementName, type)
	{
		_nrOfSections = nrOfSections;
		// Four vertices per section quad, laid out in the same order the render layer uses.
		_nrOfVertices = _nrOfSections * 4;
		_vertices = new Vector2[_nrOfVertices];
		
		visibilityBehaviour = ActorVisibilityBehaviour.SetInVisible;

		Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _nrOfSections);
	}
	
	override public void Refresh()
	{
		_isMeshDirty = true;
	}
		
	override public void PopulateRenderLayer()
	{
		if(_isOnStage && _firstFacetIndex != -1)
		{		
			_isMeshDirty = false;
			
			int index0 = _firstFacetIndex * 4;
					
			UpdateLocalVertices();
			
			// Full quad height, from bottom-left vertex 3 up to top-left vertex 0. With 5 sections
			// and a height of 100, each band is 20 tall, and section 2 spans from 40 to 60 above
			// the bottom.
			float delta = _localVertices[0].y - _localVertices[3].y;
			float sectionDelta = delta / _nrOfSections;
			
			for(int i = 0; i < _nrOfSections; i++)
			{
				// The top edge of section i uses offset i+1 and the bottom edge uses offset i.
				// Each band's bottom therefore matches the top of the band below, and the strip
				// bends without gaps.
				float offset1 = Mathf.Cos(_progress + i) * _amplitude;
				float offset2 = Mathf.Cos(_progress + (i + 1)) * _amplitude;
				if(i == 0)
				{
					// Pins the bottom edge of the lowest section so the plant stays rooted while
					// the rest sways.
					offset1 = 0;
				}
				
				_vertices[i * 4].Set(_localVertices[0].x + offset2, _localVertices[3].y + (i + 1) * sectionDelta);
				_vertices[i * 4 + 1].Set(_localVertices[1].x + offset2, _localVertices[3].y + (i + 1) * sectionDelta);
				_vertices[i * 4 + 2].Set(_localVertices[2].x + offset1, _localVertices[3].y + i * sectionDelta);
				_vertices[i * 4 + 3].Set(_localVertices[3].x + offset1, _localVertices[3].y + i * sectionDelta);				
			}
			
			Color[] colors = _renderLayer.colors;
			Vector3[] vertices = _renderLayer.vertices;
			Vector2[] uvs = _renderLayer.uvs;
			
			
			float uvDeltaY = _element.uvTopLeft.y - _element.uvBottomLeft.y;
			float uvDeltaYStep = uvDeltaY / _nrOfSections;
			
			_color.a = alpha;
			
			for(int i = 0; i < _nrOfSections; i++)
			{				
				int a = index0 + i * 4;
				int b = index0 + i * 4 + 1;
				int c = index0 + i * 4 + 2;
				int d = index0 + i * 4 + 3;
				
				colors[a] = color;
				colors[b] = color;
				colors[c] = color;
				colors[d] = color;
				
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[a],_vertices[a - index0], 0);
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[b],_vertices[b - index0], 0);
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[c],_vertices[c - index0], 0);
				_concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[d],_vertices[d - index0], 0);			
					
				// The UV bands split the element's height the same way as the vertex bands, so
				// each section shows its own slice of the texture.
				float uvOffset1 = _element.uvBottomLeft.y + (i) * uvDeltaYStep;
				float uvOffset2 = _element.uvBottomLeft.y + (i + 1) * uvDeltaYStep;
				
				uvs[a] = new Vector2(element.uvTopLeft.x,uvOffset2);
				uvs[b] = new Vector2(element.uvTopRight.x,uvOffset2);
				uvs[c] = new Vector2(element.uvBottomRight.x,uvOffset1);
				uvs[d] = new Vector2(element.uvBottomLeft.x,uvOffset1);						
			}
			
			_renderLayer.HandleVertsChange();
		}		
	}	

	public override bool IsInRect(float left, float right, float top, float bottom)
	{
		if(container != null)
		{
			// Counts as in view while container.y + y + height lies above bottom. The left, right
			// and top bounds are ignored, and a plant with no container is never in view.
			return container.y + y + height > bottom;
		}
		return false;
	}

	public override void Update(float time, float offsetX, float offsetY)
	{
		_progress += time * 5;

		if(_nrOfSections > 1 && isVisible)
		{
			Refresh();
		}

		// The off-screen test scales the camera offset by speed, so plants with different speeds
		// leave the screen at different rates.
		if(x - offsetX * speed + width * scale < -Futile.screen.halfWidth)
		{
			_obsolete = true;
		}
	}
}
