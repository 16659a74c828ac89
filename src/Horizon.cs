/*
 * Draws a scrolling horizon strip as a row of up to ten textured quads, each holding one section
 * picked at random from the current horizon's start, middle or end pieces. Each mesh rebuild
 * appends sections until their summed width covers visibleWidth. Update pops the leftmost section
 * once the scroll offset has passed it, and folds its width into _startOffsetX so the sprite's x
 * stays continuous. EndSection queues an end piece and a gap, after which the strip switches to
 * the horizon index it was given. PushSection and PopSection keep _currentSections, _totalWidth
 * and _startOffsetX in step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Horizon:FSprite
{
	/// <summary>
	/// Selects which pool AddNewSection draws from next. Start and End each yield one piece and
	/// then advance, while Middle keeps repeating until EndSection is called.
	/// </summary>
	enum SectionType
	{
		Start,
		Middle,
		End
	}
	
	class HorizonSection
	{
		public FAtlasElement element;
		public float width;
		public float height;
		/// <summary>
		/// When true and the section was drawn from the middle pool, AddNewSection pushes the
		/// 256-wide empty gap right after it.
		/// </summary>
		public bool followByEmpty;
	
		/// <summary>
		/// Width and height are the atlas element's source size times the scale. With a null name
		/// no element is looked up and both stay 0 for the caller to set.
		/// </summary>
		public HorizonSection(string elementName,float scaleX,float scaleY,bool followByEmpty = false)
		{
			if(elementName != null)
			{
				element = Futile.atlasManager.GetElementWithName(elementName);
				width = element.sourceSize.x * scaleX;
				height = element.sourceSize.y * scaleY;
			}
			else
			{
				element = null;
			}
			
			this.followByEmpty = followByEmpty;
		}
	}
	
	/// <summary>
	/// Holds the section pools for one horizon; _sectionData indexes these by horizon number.
	/// </summary>
	class HorizonSectionData
	{
		public List<HorizonSection> startSections = new List<HorizonSection>();
		public List<HorizonSection> middleSections = new List<HorizonSection>();
		public List<HorizonSection> endSections = new List<HorizonSection>();
	}
	
	private Vector2[] _vertices;
	private int _nrOfVertices;
	
	private int _maxNrOfSections;
	private SectionType _nextSectionType;
	private int _currentHorizon;
	private int _nextHorizon;
	/// <summary>
	/// _totalWidth is the sum of the widths in _currentSections. _startOffsetX is the summed width
	/// of every section popped so far, which is the scroll position where the first current section
	/// begins.
	/// </summary>
	private float _totalWidth;
	private float _visibleWidth;
	private float _startOffsetX;
	private float _offsetX;
	
	private List<HorizonSectionData> _sectionData = new List<HorizonSectionData>();
	private List<HorizonSection> _currentSections = new List<HorizonSection>();
	
	private HorizonSection _emptySection;
	
	public Horizon (int startHorizon)
	{
		_maxNrOfSections = 10;
		// The facet count fixes the quad budget at ten sections. The element passed here only
		// seeds the sprite, since each quad takes its UVs from its own section.
		this.Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName("Horizon_1_0"),_maxNrOfSections);
		_nrOfVertices = _maxNrOfSections * 4;
		_vertices = new Vector2[_nrOfVertices];
		
		_startOffsetX = 0;
		// startHorizon indexes _sectionData, so it must lie in 0..4 for the five horizons set up
		// below.
		_currentHorizon = startHorizon;
		_nextSectionType = SectionType.Start;
		
		this.SetupSectionData();
		
		_isAlphaDirty = true;
		this.UpdateLocalVertices();
	}
	
	private void SetupSectionData()
	{
		// This is a textureless gap 256 wide and 0 high, so its quad is flat and gets zero UVs.
		_emptySection = new HorizonSection(null,1.0f,1.0f,false);
		_emptySection.width = 256.0f;
		_emptySection.height = 0.0f;
		
		HorizonSectionData data;
		
		data = new HorizonSectionData();
		data.startSections.Add(new HorizonSection("Horizon_1_In",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_1_0",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_1_1",2.0f,2.0f));
		data.endSections.Add(new HorizonSection("Horizon_1_Out",2.0f,2.0f,true));
		_sectionData.Add(data);
		
		data = new HorizonSectionData();
		data.startSections.Add(new HorizonSection("Horizon_2_In",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_2_0",2.0f,2.0f));
		data.endSections.Add(new HorizonSection("Horizon_2_Out",2.0f,2.0f,true));
		_sectionData.Add(data);
		
		data = new HorizonSectionData();
		data.startSections.Add(new HorizonSection("Horizon_3_In",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_3_0",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_3_1",2.0f,2.0f));
		data.endSections.Add(new HorizonSection("Horizon_3_Out",2.0f,2.0f,true));
		_sectionData.Add(data);
		
		data = new HorizonSectionData();
		data.startSections.Add(new HorizonSection("Horizon_4_In",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_4_0",2.0f,2.0f));
		data.endSections.Add(new HorizonSection("Horizon_4_Out",2.0f,2.0f,true));
		_sectionData.Add(data);
		
		data = new HorizonSectionData();
		data.startSections.Add(new HorizonSection("Horizon_5_In",2.0f,2.0f));
		data.middleSections.Add(new HorizonSection("Horizon_5_0",2.0f,2.0f));
		data.endSections.Add(new HorizonSection("Horizon_5_Out",2.0f,2.0f,true));
		_sectionData.Add(data);
	}
	
	/// <summary>
	/// Drops the leftmost section and moves its width from _totalWidth into _startOffsetX. Indexing
	/// [0] throws on an empty list, which Update avoids by checking Count first.
	/// </summary>
	private void PopSection()
	{
		HorizonSection popSection = _currentSections[0];
		if (popSection != null)
		{
			_startOffsetX += popSection.width;
			_totalWidth -= popSection.width;
			_currentSections.RemoveAt(0);
		}
	}
	
	private void PushSection(HorizonSection newSection)
	{
		// Sections past the ten-quad budget are dropped without touching _totalWidth.
		if(_currentSections.Count < _maxNrOfSections)
		{
			_currentSections.Add(newSection);
			_totalWidth += newSection.width;
		}
	}
	
	private void AddNewSection()
	{
		HorizonSectionData data = _sectionData[_currentHorizon];
		switch (_nextSectionType)
		{
			case SectionType.Start:
			{
				int nextIndex = NMRandom.Int(data.startSections.Count);
				this.PushSection(data.startSections[nextIndex]);
				_nextSectionType = SectionType.Middle;
				break;
			}
			case SectionType.Middle:
			{	
				int nextIndex = NMRandom.Int(data.middleSections.Count);
				this.PushSection(data.middleSections[nextIndex]);
				
				if (data.middleSections[nextIndex].followByEmpty)
				{
					this.PushSection(_emptySection);
				}
				break;
			}
			case SectionType.End:
			{
				int nextIndex = NMRandom.Int(data.endSections.Count);
				this.PushSection(data.endSections[nextIndex]);
				this.PushSection(_emptySection);
				_nextSectionType = SectionType.Start;
				// The horizon switches only after the end piece and the gap are queued, so the
				// next Start piece comes from the new horizon.
				_currentHorizon = _nextHorizon;
				break;
			}
		}
	}
	
	public float visibleWidth
	{
		get { return _visibleWidth; }
		// Changing the width only flags the mesh; sections are added on the next
		// PopulateRenderLayer.
		set { _visibleWidth = value; this.Refresh(); }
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
			
			// Sections are added until they span the visible width. For example, with visibleWidth
			// 1024 and pieces 512 wide, two sections suffice.
			while(_totalWidth < visibleWidth)
			{
				this.AddNewSection();
			}
			
			float startX = 0.0f;
			for(int i=0; i<_maxNrOfSections; i+=1)
			{
				int j = i;
				int v1 = j * 4;
				int v2 = j * 4 + 1;
				int v3 = j * 4 + 2;
				int v4 = j * 4 + 3;
				// Quads are laid left to right from local x 0, with v1 top-left, v2 top-right, v3
				// bottom-right, v4 bottom-left, and the bottom at y 0. Unused slots collapse to a
				// zero-area quad at the current right end.
				if(i < _currentSections.Count)
				{
					HorizonSection section = _currentSections[i];
					_vertices[v1].x = startX;
					_vertices[v1].y = 0.0f + section.height;
					_vertices[v2].x = startX + section.width;
					_vertices[v2].y = 0.0f + section.height;
					_vertices[v3].x = startX + section.width;
					_vertices[v3].y = 0.0f;
					_vertices[v4].x = startX ;
					_vertices[v4].y = 0.0f;
					startX += section.width;
				}
				else
				{
					_vertices[v1].x = startX;
					_vertices[v1].y = 0.0f;
					_vertices[v2].x = startX;
					_vertices[v2].y = 0.0f;
					_vertices[v3].x = startX;
					_vertices[v3].y = 0.0f;
					_vertices[v4].x = startX ;
					_vertices[v4].y = 0.0f;
				}
			}
			
			// This sprite's quads start at _firstFacetIndex in the shared render layer, four
			// vertices each. The local array index is the layer index minus startIndex.
			int startIndex = this._firstFacetIndex * 4;
	        Color[] colorArray = this._renderLayer.colors;
			for(int i=0; i<_maxNrOfSections; i+=1)
			{
				int j = i;
				int v1 = startIndex + j * 4;
				int v2 = startIndex + j * 4 + 1;
				int v3 = startIndex + j * 4 + 2;
				int v4 = startIndex + j * 4 + 3;
				colorArray[v1] = Color.white;
				colorArray[v2] = Color.white;
				colorArray[v3] = Color.white;
				colorArray[v4] = Color.white;
			}

			Vector3[] vertices = this._renderLayer.vertices;
			for(int i=0; i<_maxNrOfSections; i+=1)
			{
				int j = i;
				int v1 = startIndex + j * 4;
				int v2 = startIndex + j * 4 + 1;
				int v3 = startIndex + j * 4 + 2;
				int v4 = startIndex + j * 4 + 3;
				this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v1], _vertices[v1 - startIndex], 0.0f);
				this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v2], _vertices[v2 - startIndex], 0.0f);
				this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v3], _vertices[v3 - startIndex], 0.0f);
				this._concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[v4], _vertices[v4 - startIndex], 0.0f);
			}

			Vector2[] uvArray = this._renderLayer.uvs;
			Vector2 zero = new Vector2(0.0f, 0.0f);
			for(int i=0; i<_maxNrOfSections; i+=1)
			{
				int j = i;
				int v1 = startIndex + j * 4;
				int v2 = startIndex + j * 4 + 1;
				int v3 = startIndex + j * 4 + 2;
				int v4 = startIndex + j * 4 + 3;
				// Unused slots and the empty gap get zero UVs.
				if(i < _currentSections.Count && _currentSections[i].element != null)
				{
					HorizonSection section = _currentSections[i];
					uvArray[v1] = section.element.uvTopLeft;
					uvArray[v2] = section.element.uvTopRight;
					uvArray[v3] = section.element.uvBottomRight;
					uvArray[v4] = section.element.uvBottomLeft;
				}
				else
				{
					uvArray[v1] = zero;
					uvArray[v2] = zero;
					uvArray[v3] = zero;
					uvArray[v4] = zero;
				}
			}
			
			this._renderLayer.HandleVertsChange();
		}
	}
	
	/// <summary>
	/// Takes effect at the next AddNewSection, which pushes an end piece and a gap and then
	/// switches to nextHorizon. nextHorizon must therefore index _sectionData.
	/// </summary>
	public void EndSection(int nextHorizon)
	{
		this._nextSectionType = SectionType.End;
		this._nextHorizon = nextHorizon;
	}
	
	public void Update(float time, float offsetX, float y)
	{
		// The strip's local x 0 sits at scroll position _startOffsetX, so it is drawn at the
		// screen's left edge plus that position minus the current offset.
		this.x = -Futile.screen.halfWidth + _startOffsetX - offsetX;
		this.y = y;
		
		// Example: _startOffsetX is 0, the first section is 512 wide and offsetX is 520. Since 520
		// > 512, the section is popped and _startOffsetX becomes 512. x gains 512 to reach
		// -halfWidth - 8, which matches the formula above with the new _startOffsetX. Refresh then
		// redraws the remaining sections from local 0.
		if (_currentSections.Count > 0 && offsetX - _startOffsetX > _currentSections[0].width)
		{
			this.x += _currentSections[0].width;
			this.PopSection();
			this.Refresh();
		}
	}
}
