/// <summary>
/// Draws a full-width background and keeps spawning light rays and rising bubbles from two pools.
/// Each Update scrolls the background, randomly adds a ray while fewer than 7 are live, sometimes
/// adds a row of bubbles below the screen, updates the rays, and returns bubbles to their pool once
/// they are obsolete or rise above 1.1 times half the screen height. AddBubbleOn spawns a single
/// bubble at a given point and ignores points outside the screen's width.
/// </summary>
public class WaterBackground: FContainer {
	private Plant _background;
	
	private ObjectPool<BubbleSmall> _bubbles = new ObjectPool<BubbleSmall>( () => new BubbleSmall("Water_Bubble") );
	private ActorPool _rays = new ActorPool( () => new Ray("Water_Ray") );

	public WaterBackground() {
		_background = new Plant( "Background_Shop", ActorTypes.Plant_Background, 7 );
		_background.shader = FShader.Solid;
		// Scaled to the screen width plus 0.05 so no edge shows.
		_background.scale = Futile.screen.width / _background.width + .05f;
		_background.anchorY = 0;
		// With anchorY 0 the image's bottom sits on the screen's bottom edge.
		_background.y = -Futile.screen.halfHeight;
		AddChild( _background );
		
		ListenForUpdate( Update );
	}

	public void AddBubbleOn( float x, float y ) {
		if( x < -Futile.screen.halfWidth || x > Futile.screen.halfWidth ) return;
		
		var bubble = _bubbles.GetObject();
		bubble.Reset();
		bubble.doWobble = true;
		// Places the water line one bubble height above the top of the screen.
		bubble.waterLineY = Futile.screen.halfHeight + bubble.height;
		bubble.fieldX = x;
		bubble.fieldY = y;
		bubble.baseX = bubble.fieldX;
		bubble.speed = NMRandom.Range( 50, 100 );
		bubble.scale = NMRandom.Range( .1f, .2f );
		bubble.life = 60;
		AddChild( bubble );
		
	}

	public void Update() {
		_background.Update( FishMain.time * .15f, 0, 0);
		
		// create rays
		if( NMRandom.Int( 10 ) < 1 && _rays.objects.Count < 7 ) {
			var ray = _rays.GetObject() as Ray;
			ray.fadeIn = true;
			ray.fadeWithDepth = false;
			ray.fieldX = NMRandom.Range( -Futile.screen.halfWidth, Futile.screen.halfWidth );
			ray.fieldY = Futile.screen.halfHeight * 1.3f;
			AddChild( ray );
		}
		
		// create bubbles
		if( NMRandom.Int( 100 ) < 1 ) {
			int count = 1;
			// Roughly 30 percent of spawn events make a row with a random larger count instead of
			// a single bubble.
			if( NMRandom.Int( 100 ) < 30 ) count = 1 + NMRandom.Int( 3 ) + NMRandom.Int( 3 );
			float fieldX = NMRandom.Range( -Futile.screen.halfWidth, Futile.screen.halfWidth );
			float fieldY = NMRandom.Range( -Futile.screen.height, -Futile.screen.halfHeight );
			float spacing = 50;
			
			// create a row of bubbles
			for( int i=0; i<count; i++ ) {
				var bubble = _bubbles.GetObject();
				bubble.Reset();
				bubble.doWobble = true;
				bubble.waterLineY = Futile.screen.halfHeight + bubble.height;
				bubble.fieldX = fieldX + NMRandom.Range( -1, 1 ) * spacing;
				bubble.fieldY = fieldY + i * spacing * NMRandom.Range( .9f, 1.1f ); 
				bubble.baseX = bubble.fieldX;
				bubble.speed = NMRandom.Range( 50, 100 );
				bubble.scale = NMRandom.Range( .05f, .15f );
				bubble.life = 60;
				AddChild( bubble );
			}
			
		}
		
		
		_rays.Update( FishMain.time, 0, 0 );
		
		// Iterates from the end so the loop stays valid if PutObject removes the bubble from
		// objects.
		for( int i=_bubbles.objects.Count-1; i>=0; i-- ) {
			var bubble = _bubbles.objects[i];
			bubble.Update( FishMain.time, 0, 0 );
			if( bubble.obsolete || bubble.y > Futile.screen.halfHeight * 1.1f ) {
				_bubbles.PutObject( bubble );
			}
		}
		
	}
	
	public float height {
		get { return _background.height; }
	}
}
