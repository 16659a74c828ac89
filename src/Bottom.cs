/*
 * Procedural hilly ground drawn as one sprite mesh. Heights for a strip of sections come from
 * seeded noise, are eased between section boundaries, and are stored as evenly spaced points.
 * PopulateRenderLayer turns each pair of neighbouring points into a quad from the baseline up to
 * their heights and repeats the element's texture once per section. Shift moves the strip on by
 * one section and rebuilds the points. The height and angle queries interpolate the same points,
 * so they follow the drawn ground.
 */
using UnityEngine;

public class Bottom : FSprite
{
    private int _nrOfSections;
    private int _sectionStartIdx;
    private float _sectionWidth;
    private float _bottomWidth;
    private int _pointsPerSection;
    private int _nrOfPoints;
    /// <summary>
    /// Heights above the mesh baseline, _pointsPerSection per section; point k lies at k times
    /// (_bottomWidth / _nrOfPoints) from the strip's left end.
    /// </summary>
    private float[] _points;
    private float _defaultHillHeight;
    private Vector2[] _bottomVertices;
    private int _nrOfVertices;
    /// <summary>
    /// Random offset into the noise, so two Bottom instances produce different terrain.
    /// </summary>
    private int _seed;
    private float _additionalHeight;

    public Bottom(string elementName, int nrOfSections) : base(elementName)
    {
        _nrOfSections = nrOfSections;
        // Each section spans the element's source width; the source height sets the hill
        // amplitude.
        _sectionWidth = element.sourceSize.x;
        _defaultHillHeight = element.sourceSize.y;

        _additionalHeight = 0f;

        _bottomWidth = _nrOfSections * _sectionWidth;
        _sectionStartIdx = 0;
        _seed = NMRandom.Int(10000);

        _pointsPerSection = 5;
        // With e.g. 4 sections this gives 20 points and therefore 19 quads.
        _nrOfPoints = _pointsPerSection * _nrOfSections;
        _points = new float[_nrOfPoints];
        UpdatePoints();

        // One quad facet for each pair of neighbouring points; the last point has no right
        // neighbour, hence _nrOfPoints - 1.
        Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _nrOfPoints - 1);
        _isAlphaDirty = true;

        // Prepare the connections of the vertices
        UpdateLocalVertices();
        // Four local vertices per quad, matching the four render-layer vertices of each facet.
        _nrOfVertices = (_nrOfPoints - 1) * 4;
        _bottomVertices = new Vector2[_nrOfVertices];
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

            // This sprite's first vertex in the shared render layer, at 4 vertices per quad facet.
            int index = _firstFacetIndex * 4;

            // Set vertex positions (local)
            float segmentWidth = _bottomWidth / _nrOfPoints;
            // Point spacing divides the width by the point count, so the last point lies one
            // spacing short of _bottomWidth; e.g. width 400 with 20 points gives spacing 20 and
            // the last point at 380. The anchor shifts the strip left, so anchorX 0.5 centers it.
            float x = -_anchorX * _bottomWidth;
            float top = 0f;
            for (int i = 0; i < _nrOfPoints - 1; i++)
            {
                float h1 = _points[i];
                float h2 = _points[i + 1];
                int index1 = i * 4;
                int index2 = i * 4 + 1;
                int index3 = i * 4 + 2;
                int index4 = i * 4 + 3;

                // Vertices go top-left, top-right, bottom-right, bottom-left; bottoms sit on the
                // baseline y = 0 and tops are raised by the two point heights.
                float bottom = top;
                float x1 = x + i * segmentWidth;
                float x2 = x + (i + 1) * segmentWidth;
                float top1 = top + h1;
                float top2 = top + h2;

                _bottomVertices[index1].x = x1;
                _bottomVertices[index1].y = top1;

                _bottomVertices[index2].x = x2;
                _bottomVertices[index2].y = top2;

                _bottomVertices[index3].x = x2;
                _bottomVertices[index3].y = bottom;

                _bottomVertices[index4].x = x1;
                _bottomVertices[index4].y = bottom;
            }

            // Set color of the vertices and convert to world coordinates
            Color[] colors = _renderLayer.colors;
            Vector3[] vertices = _renderLayer.vertices;
            for (int i = 0; i < _nrOfPoints - 1; i++)
            {
                int r1 = index + i * 4;
                int r2 = index + i * 4 + 1;
                int r3 = index + i * 4 + 2;
                int r4 = index + i * 4 + 3;

                colors[r1] = color;
                colors[r2] = color;
                colors[r3] = color;
                colors[r4] = color;

                // _bottomVertices starts at 0 while the render layer is offset by index, hence r -
                // index.
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[r1], _bottomVertices[r1 - index], 0f);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[r2], _bottomVertices[r2 - index], 0f);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[r3], _bottomVertices[r3 - index], 0f);
                _concatenatedMatrix.ApplyVector3FromLocalVector2(ref vertices[r4], _bottomVertices[r4 - index], 0f);
            }

            // Set uvs
            float uvWidth = _element.uvTopRight.x - _element.uvTopLeft.x;
            // Each section's texture is split into _pointsPerSection columns, so a section's quads
            // together show it once; e.g. uvWidth 0.5 gives columns 0.1 wide.
            float uvOffset = uvWidth / _pointsPerSection;
            Vector2[] uvs = _renderLayer.uvs;
            for (int s = 0; s < _nrOfSections; s++)
            {
                // The last section has one quad fewer, matching the _nrOfPoints - 1 quads in
                // total.
                int pointsToUse = s == _nrOfSections - 1 ? _pointsPerSection - 1 : _pointsPerSection;
                for (int p = 0; p < pointsToUse; p++)
                {
                    int idx = s * _pointsPerSection + p;
                    int u1 = index + idx * 4;
                    int u2 = index + idx * 4 + 1;
                    int u3 = index + idx * 4 + 2;
                    int u4 = index + idx * 4 + 3;

                    float uvLeft = _element.uvTopLeft.x + p * uvOffset;
                    float uvRight = _element.uvTopLeft.x + (p + 1) * uvOffset;

                    uvs[u1].x = uvLeft;
                    uvs[u1].y = element.uvTopLeft.y;

                    uvs[u2].x = uvRight;
                    uvs[u2].y = _element.uvTopRight.y;

                    uvs[u3].x = uvRight;
                    uvs[u3].y = _element.uvBottomRight.y;

                    uvs[u4].x = uvLeft;
                    uvs[u4].y = _element.uvBottomLeft.y;
                }
            }

            // Tells the render layer the vertex data changed, so the new positions, colors and uvs
            // get uploaded.
            _renderLayer.HandleVertsChange();
        }
    }

    private float calcHillHeight(int hillNr)
    {
        // Amplitude ramps linearly from 10% of the element height at hill 0 to the full height at
        // hill 50 and stays there; e.g. hill 25 gives 55%.
        float hillGain = Mathf.Lerp(_defaultHillHeight * 0.1f, _defaultHillHeight, Mathf.Clamp01(hillNr / 50f));
        // The absolute value keeps the noise term non-negative, and the sum below triples it on
        // top of _additionalHeight.
        float n = Mathf.Abs(NMMath.noise(hillNr + _seed) * hillGain);
        return _additionalHeight + n + n + n;
    }

    private void UpdatePoints()
    {
        // Within a section, heights ease from this hill to the next; since p stays below
        // _pointsPerSection, the end height is left to the next section's first point, so the
        // sections join without a step.
        float pointWidth = 1f / _pointsPerSection;
        for (int s = 0; s < _nrOfSections; s++)
        {
            int sectionNr = _sectionStartIdx + s;
            float h1 = calcHillHeight(sectionNr);
            float h2 = calcHillHeight(sectionNr + 1);
            for (int p = 0; p < _pointsPerSection; p++)
            {
                float pt = NMMath.EaseInOutSine(p * pointWidth);
                _points[s * _pointsPerSection + p] = Mathf.Lerp(h1, h2, pt);
            }
        }
    }

    /// <summary>
    /// Moves the noise window on by one hill number and recomputes every point; Refresh marks the
    /// mesh dirty so the next render rebuilds it.
    /// </summary>
    public void Shift()
    {
        _sectionStartIdx++;
        UpdatePoints();
        Refresh();
    }

    /// <summary>
    /// x is measured from the strip's left end without the anchor offset; outside the covered
    /// points the result is 0. E.g. spacing 20 and x 50 give i 2 and t 0.5, halfway between points
    /// 2 and 3. Mathf.Lerp clamps t, so a small negative x that truncates to i 0 returns point 0's
    /// height.
    /// </summary>
    public float GetBottomHeightOnPos(float x)
    {
        float segmentWidth = _bottomWidth / _nrOfPoints;
        int i = (int)(x / segmentWidth);
        if (i < 0 || i >= _nrOfPoints - 1)
        {
            return 0f;
        }

        float xl = i * segmentWidth;
        float hl = _points[i];
        float xr = xl + segmentWidth;
        float hr = _points[i + 1];
        float t = (x - xl) / (xr - xl);
        return Mathf.Lerp(hl, hr, t);
    }

    /// <summary>
    /// Finds the segment under x the same way as the height query and returns 0 outside the points;
    /// the segment vector's x is left minus right.
    /// </summary>
    public float getBottomAngleOnPos(float x)
    {
        float segmentWidth = _bottomWidth / _nrOfPoints;
        int i = (int)(x / segmentWidth);
        if (i < 0 || i >= _nrOfPoints - 1)
        {
            return 0f;
        }

        float xl = i * segmentWidth;
        float hl = _points[i];
        float xr = xl + segmentWidth;
        float hr = _points[i + 1];
        Vector2 segment = new Vector2(xl - xr, hr - hl);
        return NMMath.RadiansToDegrees(NMMath.CalcAngleFromVector(segment));
    }

    /// <summary>
    /// Draws a polyline through every point, offset by the sprite position but not by the anchor
    /// that the mesh uses.
    /// </summary>
    public void DrawDebug(FDrawingSprite draw)
    {
        float segmentWidth = _bottomWidth / _nrOfPoints;
        draw.MoveTo(x, y + _points[0]);
        for (int i = 0; i < _nrOfPoints; i++)
        {
            draw.LineTo(x + i * segmentWidth, y + _points[i]);
        }
    }

    public float sectionWidth
    {
        get
        {
            return _sectionWidth;
        }
    }

    /// <summary>
    /// Element height plus extra height plus three element heights; the factor 3 matches the
    /// tripled noise term in calcHillHeight.
    /// </summary>
    public float bottomHeight
    {
        get
        {
            return _defaultHillHeight + _additionalHeight + _defaultHillHeight * 3f;
        }
    }

    /// <summary>
    /// Raises every hill by the same amount, but only once the points are recomputed by the next
    /// Shift.
    /// </summary>
    public float additionalHeight
    {
        get
        {
            return _additionalHeight;
        }
        set
        {
            _additionalHeight = value;
        }
    }
}
