/*
 * Runs one endless side-scrolling run: it builds the layered scenery on the five FishMain stages,
 * spawns pooled actors ahead of the camera, moves the camera after the fry, resolves collisions
 * and reports outcomes through its events. Update is the per-frame driver. It turns touch state
 * into a tap, updates the fry and shark, derives camera offset and zoom, advances sections, and
 * calls CreateActorsUpToDistance to fill the world to 1.3 visible widths past the camera. It then
 * runs power-ups, the UFO, collisions, trails and the actor lists, and finally repositions the
 * parallax layers and copies its own transform onto every stage. Spawned actors come from
 * ObjectPools and are tracked in _activeActors or _activeContainerActors, and the two UpdateActive
 * methods hand them back once they are obsolete. Per-type visibility flags are cleared each frame,
 * set again by those updates, and read by checkVisibility, which attaches or detaches whole
 * containers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Also acts as its own touch target: HandleAddedToStage registers it with the touch manager unless
/// boosts are being selected. The touch callbacks at the end of the class only record state, and
/// Update acts on that state on the next frame.
/// </summary>
public class Field : FContainer, FSingleTouchableInterface {
	
	/// <summary>
	/// Handler signatures for the events below; the typed ones pass the actor that caused the event
	/// so subscribers can read its value or type.
	/// </summary>
	public delegate void FieldEventHandler();
	public delegate void CoinCollectedEventHandler(Coin coin);
	public delegate void PowerUpEventHandler(PowerUp powerUp);
	public delegate void OctopusEventHandler(Octopus octopus);
	public delegate void BottleEventHandler(Bottle bottle);
	
	/// <summary>
	/// Every raise is guarded by a null check. For FryHit and JellyfishHit, side effects such as
	/// screen shake, the difficulty drop and the jellyfish reaction sit inside that guard, so they
	/// only happen when a handler is attached.
	/// </summary>
	public event CoinCollectedEventHandler CoinCollected;
	public event PowerUpEventHandler PowerUpCollected;
	public event OctopusEventHandler OctopusHit;
	public event BottleEventHandler BottleCollected;
	public event FieldEventHandler FryHit;
	public event FieldEventHandler JellyfishHit;
	public event FieldEventHandler GameOver;
	public event FieldEventHandler NextSection;
	public event FieldEventHandler WaterBubbleHit;
	public event FieldEventHandler SwitchHyperSpace;

	private FContainer _waterContainer;
	private FilledSprite _water;

	private FContainer _spaceContainer;
	private TiledSprite _space;
	private FContainer _hyperSpaceContainer;
	private TiledSprite _hyperSpace;

	private FContainer _skyContainer;
	private FilledSprite _sky;
	private Horizon _horizon;

	private FContainer _oceanContainer;
	private Ocean _ocean;
	
	private FContainer _cloudsBackgroundSolidContainer; 
	private TiledSprite _cloudsBackgroundMiddle;
	
	private FContainer _starsBase;
	private FContainer _starsContainer;
	
	private FContainer _speckBase;
	private FContainer _speckContainer;

	private FContainer _wavesContainer;
	private FContainer _shimmerContainer;
	private FContainer _splashContainer;
	private Waves _waves;
	
	private FContainer _cloudsBackgroundBase;
	private TiledSprite _cloudsBackgroundTop;
	private TiledSprite _cloudsBackgroundBottom;
	
	private FContainer _plantsBackgroundBase;
	private FContainer _plantsBackgroundContainer;

	private FContainer _bottomBackgroundBase;
	private Bottom _bottomBackground;
	
	private FContainer _bottomBase;
	private Bottom _bottom;

	private FContainer _particleContainer;	
	
	private FContainer _asteroidsBase;
	private FContainer _asteroidsContainer;
	
	private FContainer _backgroundContainer;
	
	private FContainer _smallBubbleBase;
	private FContainer _smallBubbleContainer;
	
	private FContainer _coinsBase;
	private FContainer _coinsContainer;
	
	private FContainer _trailContainer;
	
	private FContainer _enemyContainer;
	private FContainer _fishBase;
	private FContainer _fishContainer;
	
	private FContainer _swordFishBase;
	private FContainer _swordFishContainer;
	
	private FContainer _turtleBase;
	private FContainer _turtleContainer;
	
	private FContainer _jellyfishBase;
	private FContainer _jellyfishContainer;
	
	private FContainer _octopusBase;
	private FContainer _octopusContainer;
	
	private FContainer _fryAndSharkContainer;
	
	private FContainer _bubbleContainer;

	private FContainer _speedLineBase;
	private FContainer _speedLineContainer;
	private FContainer _speedLineHyperBase;
	private FContainer _speedLineHyperContainer;
	
	private FContainer _bouyContainer;
	
	private FContainer _rayContainer;

	private FContainer _plantsForegroundBase;
	private FContainer _plantsForegroundContainer;
	
	private FContainer _cloudsForegroundBase;
	private TiledSprite _cloudsForeground;
	
	/// <summary>
	/// Pools hand out recycled actors through GetObject and take them back through PutObject.
	/// UpdateActiveActors and UpdateActiveContainerActors pick the pool to return an obsolete actor
	/// to from its ActorTypes value, so each pooled type needs a matching case there.
	/// </summary>
	private ObjectPool<Shimmer> _shimmers = new ObjectPool<Shimmer>( () => new Shimmer() );

	/// <summary>
	/// Exclusive upper bound for the random coin-group layout chosen per section in UpdateSection.
	/// CreateCoins handles values 1, 2 and 3 explicitly, and 0 falls to its default (flower) case.
	/// </summary>
	private int _nrOfCoinGroupTypes = 4;

	/// <summary>
	/// Holds the marker just passed so it stays drawn and wave-synced until it scrolls off the left
	/// edge, where UpdateSection removes it.
	/// </summary>
	private SectionMarker _previousSectionMarker;
	private SectionMarker _sectionMarker;
	private int _section;
	/// <summary>
	/// Fraction of the current section still ahead of the fry: 1 at the section start, 0 at its
	/// end, negative once crossed. In section 2 with the fry at 2.25 section lengths, UpdateSection
	/// gives (3 - 2.25) = 0.75. Spawn rules compare against this value, so "late in a section"
	/// means a small number.
	/// </summary>
	private float _sectionProgress;
	
	/// <summary>
	/// Index 0..3 of the coin-group layout used for the whole current section. UpdateSection always
	/// picks a value different from the previous one.
	/// </summary>
	private int _coinGroupTypeInCurrentSection;
	/// <summary>
	/// Real-time timestamp of the last coin pickup. Pickups less than 0.2 s apart grow
	/// _coinTouchCombo, which raises the pickup sound pitch.
	/// </summary>
	private float _lastCoinTouchTime;
	private int _coinTouchCombo;
	
	/// <summary>
	/// The current daily-challenge bottle. It is null when none is pending, and AddNextBottle
	/// replaces it each time the old one becomes obsolete.
	/// </summary>
	private Bottle _bottle;
	
	/// <summary>
	/// Lanes 0..4 used in hyperspace. Coin strings go into _currentCoinLane and the next lane is
	/// always rerolled to differ from it; asteroids avoid both lanes, so at least three of the five
	/// lanes stay open for them.
	/// </summary>
	private int _currentCoinLane = 2;
	private int _nextCoinLane = 2;
	
	/// <summary>
	/// Floor shadows for the fry and shark, repositioned under them every frame. Their alpha fades
	/// with height above the floor.
	/// </summary>
	private FSprite _shadowFish;
	private FSprite _shadowShark;
	
	private ObjectPool<Splash> _splashes = new ObjectPool<Splash>( () => new Splash() );
	
	private ObjectPool<ScoreMarker> _scoreMarkers = new ObjectPool<ScoreMarker>( () => new ScoreMarker() );
	
	private ObjectPool<Bubble> _bubbles = new ObjectPool<Bubble>( () => new Bubble() );

	private ObjectPool<Fish> _fish = new ObjectPool<Fish>( () => new Fish() );
	
	/// <summary>
	/// Permutation of fish type ids. The constructor sets it to identity and UpdateSection shuffles
	/// it each section. AddFish draws from its first entry (sections 0-2), its first two (3-5), or
	/// all of it, so early sections show one or two random kinds per section.
	/// </summary>
	private int[] _fishIndexes = new int[Fish.NR_OF_FISH];
	
	private ParticleSystems _particleSystem;
	
	private ObjectPool<Octopus> _octopi = new ObjectPool<Octopus>( () => new Octopus() );
	private ObjectPool<Jellyfish> _jellyfish = new ObjectPool<Jellyfish>( () => new Jellyfish() );
	private ObjectPool<Turtle> _turtles = new ObjectPool<Turtle>( () => new Turtle() );
	private ObjectPool<Swordfish> _swordfish = new ObjectPool<Swordfish>( () => new Swordfish() );
	/// <summary>
	/// X of the last swordfish. CreateSwordfish requires at least four obstacle spacings beyond it
	/// before spawning the next one.
	/// </summary>
	private float _lastSwordfishX = -1000f;
	/// <summary>
	/// A single reused crab rather than a pool. AddCrab refuses to place it while it is still in
	/// _activeContainerActors, and on obsolete it is only dropped from that list.
	/// </summary>
	private Crab _crab = new Crab();
	private ObjectPool<BoostBuoy> _boostBuoys  = new ObjectPool<BoostBuoy>( () => new BoostBuoy() );
	
	private ObjectPool<Coin> _coins = new ObjectPool<Coin>( () => new Coin() );
	private ObjectPool<CoinGroup> _coinGroups = new ObjectPool<CoinGroup>( () => new CoinGroup() );
	
	private ObjectPool<Cloud> _clouds = new ObjectPool<Cloud>( () => new Cloud() );
	
	private Fry _fry;
	private FSprite _sharkBack;
	private Shark _shark;
	
	private ObjectPool<BubbleSmall> _smallBubbles = new ObjectPool<BubbleSmall>( () => new BubbleSmall("Bubble_Small") );
	private ObjectPool<Speck> _specks = new ObjectPool<Speck>( () => new Speck() );
	/// <summary>
	/// Each trail is created lazily by UpdateTrails when its condition starts and nulled once its
	/// fade-out finishes, so null means "no trail currently shown".
	/// </summary>
	private Trail _trailNormal, _trailTurbo, _trailNitro, _trailPowerUp, _trailPowerUpSpace;
	
	private ObjectPool<Dust> _dust = new ObjectPool<Dust>( () => new Dust() );
	
	/// <summary>
	/// Countdown between splashes while the fry is splashing; AddSplashFish rerolls it to
	/// 0.025-0.075 s after each splash.
	/// </summary>
	private float _nextSplashIn;

	/// <summary>
	/// Set when a turtle spawns so the very next obstacle slot skips the turtle roll; two turtles
	/// never occupy adjacent slots.
	/// </summary>
	private bool _skipTurtle = false;
	/// <summary>
	/// X of the last coin placed. Coin-group methods push it further ahead, and spawners only start
	/// a new group once the slot x passes it, so groups do not overlap.
	/// </summary>
	private float _furthestCoinX;
	/// <summary>
	/// Alternates the direction of vertical coin strings between consecutive groups: one rising
	/// from low, the next descending from high.
	/// </summary>
	private bool _verticalFlip = false;
	
	/// <summary>
	/// Created in the constructor rather than inline because the plant section count depends on the
	/// quality setting read there.
	/// </summary>
	private ObjectPool<Plant> _plantsBackground;
	private ObjectPool<Plant> _plantsForeground;
	/// <summary>
	/// Right edge of the last background plant, in the background container's scaled coordinates.
	/// AddBackgroundPlant skips any plant whose scaled x would start before it, so background
	/// plants never overlap.
	/// </summary>
	private float _furthestBackgroundPlantX;
	
	private ObjectPool<Asteroid> _asteroids = new ObjectPool<Asteroid>( () => new Asteroid() );
	
	/// <summary>
	/// Percent threshold below which AddRandomBubble skips the frame, so larger means fewer ambient
	/// bubbles. It is 97 on High, 99 on Medium and 100 otherwise.
	/// </summary>
	private int _smallBubbleChance;
	
	private Ufo _ufo;
	
	private PowerUp _powerUp;
	/// <summary>
	/// Counts down only while the fry swims. When it drops below zero and the previous power-up is
	/// gone, HandlePowerUp spawns one and leaves the timer negative until that power-up ends and
	/// resets it.
	/// </summary>
	private float _powerUpTimer;
	
	/// <summary>
	/// Space counterpart of _powerUp. It counts down only while the fry floats, and its timer
	/// resets to POWER_UP_SPACE_SPAWN_TIME plus the section number.
	/// </summary>
	private PowerUp _powerUpSpace;
	private float _powerUpSpaceTimer;

	/// <summary>
	/// Per-section percent chances with 20 entries, indexed through srSection. Sections 20 and up
	/// fold into 10..19 via (section % 10) + 10, so section 23 reads entry 13.
	/// CreateActorsUpToDistance multiplies each entry by _difficultyFactor.
	/// </summary>
	private int[] turtleChance = new int[] { 0,0,4,0,0,10,0,0,16,0,0,10,0,0,25,0,0,10,0,0 };
	private int[] squidChance = new int[] { 0,0,0,6,0,0,12,0,0,18,0,10,20,10,0,10,0,0,20,0 };
	private int[] jellyChance = new int[] { 0,0,0,0,8,0,0,14,0,0,20,0,0,10,0,10,20,10,0,20 };
	private int[] swordChance = new int[] { 0,3,4,5,6,6,6,7,8,9,10,10,10,10,10,10,10,10,10,10 };
	
	/// <summary>
	/// Two pools of the same type; the constructor argument differs. UpdateActiveActors routes a
	/// finished line back by its height: 1 or less goes here, anything taller goes to
	/// _speedLinesHyper.
	/// </summary>
	private ObjectPool<SpeedLine> _speedLines = new ObjectPool<SpeedLine>( () => new SpeedLine(1.0f) );
	private ObjectPool<SpeedLine> _speedLinesHyper = new ObjectPool<SpeedLine>( () => new SpeedLine(2.5f) );

	/// <summary>
	/// Non-pooled stars, plants, coins and effects live in _activeActors; enemies, bubbles,
	/// asteroids and markers live in _activeContainerActors. Both lists are walked backwards so
	/// entries can be removed mid-loop.
	/// </summary>
	private List<Actor> _activeActors = new List<Actor>();
	private List<ActorContainer> _activeContainerActors = new List<ActorContainer>();
	
	private float _nextRayIn;
	private ObjectPool<Ray> _rays = new ObjectPool<Ray>( () => new Ray("Ray") );
	
	/// <summary>
	/// Camera position in field coordinates. Every drawn object uses screen = field - offset, so
	/// changing these scrolls the whole world.
	/// </summary>
	private float _offsetX;
	private float _offsetY;
	
	/// <summary>
	/// Visible area in stage-local units, recomputed each frame from screen size divided by the
	/// current scale. Left and right are -0.25 and 0.75 of the width because the stages sit a
	/// quarter screen to the left (see _originX).
	/// </summary>
	private float _visibleWidth;
	private float _visibleHeight;
	private float _visibleTop;
	private float _visibleBottom;
	private float _visibleLeft;
	private float _visibleRight;
	
	/// <summary>
	/// Screen-local dead-zone bounds. The camera only moves when the tracked target goes right of
	/// _scrollX, above _scrollTopY or below _scrollBottomY, and each bound eases toward its Dest
	/// value.
	/// </summary>
	private float _scrollX;
	private float _scrollXDest;
	private float _scrollTopY;
	private float _scrollTopYDest;
	private float _scrollBottomY;
	private float _scrollBottomYDest;

	/// <summary>
	/// Resting stage position. Screen shake jitters around it and then snaps back.
	/// </summary>
	private float _originX;
	private float _originY;
	/// <summary>
	/// Seconds of shake left. Collisions and the shark set it, and Update decrements it by the
	/// frame time.
	/// </summary>
	private float _shakeTime;

	/// <summary>
	/// Set by the touch callbacks and read by Update. _touchStart and _touchTime mark where and
	/// when the current swipe measurement began.
	/// </summary>
	private bool _isBeingTouched;
	private bool _wasDiveButtonDown = false;
	private Vector2 _touchStart;
	private double _touchTime;
	private float _lastTouchTime;
	/// <summary>
	/// Seconds since the last touch, updated each frame. Above 5 it allows extra deep fish, and
	/// above 8 it lifts the minimum height of air bubbles in CreateActorsUpToDistance.
	/// </summary>
	private float _lastTouchDelta;
	
	/// <summary>
	/// Target zoom derived from fry speed; the actual scale eases toward it.
	/// </summary>
	private float _scaleDest;

	/// <summary>
	/// X of the last obstacle slot processed. CreateActorsUpToDistance resumes one OBSTACLE_SPACING
	/// after it, so each slot is filled exactly once.
	/// </summary>
	private float _obstaclesCreatedUpTo;
	
	/// <summary>
	/// Temporary easing after a hit or an escape. It drops to a Defines factor and climbs back at
	/// 0.15 per second, clamped at 1, in Update.
	/// </summary>
	private float _difficultyFactorEscape = 1;
	/// <summary>
	/// Novice easing based on the player's distance record and the current run distance; it equals
	/// 1 for experienced players or far into a run.
	/// </summary>
	private float _difficultyFactorNovice;
	private float _difficultyFactor;
	
	/// <summary>
	/// Countdown to the next swim bubble. Its interval shrinks from 0.1 to 0.03 s as speedFrac
	/// grows.
	/// </summary>
	private float _bubbleSpawnTime;
	
	/// <summary>
	/// Half the waves sprite height. The fry crossing this y triggers entry or exit splashes, and
	/// bubbles below it count as water bubbles.
	/// </summary>
	private float _waterLineY;	
	
	/// <summary>
	/// Eased each frame toward a target that depends on where the fry is, then sent to the
	/// SoundPlayer.
	/// </summary>
	private float _musicVolume = 0.01f;
	
	/// <summary>
	/// Five top/bottom colour pairs indexed by section % 5. UpdateSection blends from one pair into
	/// the next over the last tenth of each section.
	/// </summary>
	static private uint[] waterColorsTop = new uint[] { 10280139, 11981411, 12888729, 2731199, 13905965 };
	static private uint[] waterColorsBottom = new uint[] { 1061672, 1975817, 2366746, 1060397, 3014912 };
	
	/// <summary>
	/// Horizon variant per colour slot, indexed the same way as the water colours.
	/// </summary>
	static private int[] horizonSections = new int[] { 0, 1, 2, 3, 4 };
	
	static private int nrOfWaterColors = 5;
	
	/// <summary>
	/// True on the pre-run boost screen. Spawning, power-ups, the UFO and touch registration are
	/// suppressed, and Update runs a simplified camera.
	/// </summary>
	private bool _selectingBoosts;
	
	/// <summary>
	/// Start of a coin bonus stretch, 0.3 section into a section chosen by NMRandom.Range(3,10).
	/// For a pick of 5 the stretch spans 5.3 to 5.7 section lengths, since _coinBonusLength is 0.4
	/// sections.
	/// </summary>
	private float _coinBonusLocation;
	private float _coinBonusLength;

	/// <summary>
	/// Set to false before the actor updates each frame and set to true by any visible member, then
	/// read by checkVisibility to attach or detach the matching container.
	/// </summary>
	private bool _coinsVisible;
	private bool _swordfishVisible;
	private bool _turtleVisible;
	private bool _jellyfishVisible;
	private bool _octopusVisible;
	private bool _plantsForegroundVisible;
	private bool _plantsBackgroundVisible;

	private FieldStates _state;
	
	/// <summary>
	/// Challenges looked up once per run; each may be null, and every use checks for that first.
	/// </summary>
	private Challenge _fishChallenge;
	private Challenge _asteroidChallenge;
	private Challenge _escapeChallenge;

	/// <summary>
	/// Screen height over the hyperspace sprite height, the zoom at which hyperspace fills the
	/// screen. It also shrinks the fry lane spacing and scales hyperspace asteroids.
	/// </summary>
	private float _hyperSpaceScale;
	
	/// <summary>
	/// Counts obstacle slots between forced gaps in air-bubble spawning; CreateActorsUpToDistance
	/// documents the cycle.
	/// </summary>
	private int _airBubbleSkipCounter;
	
	public Field()
	{
		// Runs first because most values below are read from Defines.
		Defines.Setup();
		
		FAtlasElement element = Futile.atlasManager.GetElementWithName("Sky");
		
		_skyContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_skyContainer);
		
		// Ten source-widths wide so wrapping the x position by one source width in Update never
		// exposes an edge.
		_sky = new FilledSprite("Sky", element.sourceSize.x * 10f, element.sourceSize.y, 1, 1);
		_sky.scaleY = 2.277f;
		_sky.shader = FishMain.backgroundShader;
		_sky.name = "sky";
		_sky.anchorX = 0;
		_sky.anchorY = 0;
		
		_horizon = new Horizon(horizonSections[0]);
		_horizon.shader = FishMain.backgroundShader;
		
		_spaceContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_spaceContainer);
		
		_space = new TiledSprite("Space", 8, 1);
		_space.shader = FishMain.backgroundShader;
		_space.anchorX = 0;
		_space.anchorY = 0;
		
		_hyperSpaceContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_hyperSpaceContainer);
		
		_hyperSpace = new TiledSprite("Hyper_Space", 2, 1);
		_hyperSpace.scaleX = 6f;
		_hyperSpace.shader = FishMain.backgroundShader;
		_hyperSpace.anchorX = 0;
		_hyperSpace.anchorY = 0.5f;
		_hyperSpaceContainer.AddChild(_hyperSpace);
		
		// Uses height, which scaleX does not affect, so the earlier scaleX = 6 leaves this ratio
		// unchanged.
		_hyperSpaceScale = Futile.screen.height / _hyperSpace.height;

		_waterContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_waterContainer);

		_water = new FilledSprite("Water", Futile.atlasManager.GetElementWithName("Water").sourceSize.x * 5f, -Defines.WATER_DEPTH, 1, 1);
		_water.shader = FishMain.backgroundShader;
		_water.anchorX = 0;
		_water.anchorY = 1;
		_water.colorTop = NMMath.GetColorFromHex(waterColorsTop[0]);
		_water.colorBottom = NMMath.GetColorFromHex(waterColorsBottom[0]);

		_oceanContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_oceanContainer);
		
		// Six source-widths wide with two tiles. Update scrolls it through offset and
		// wrappedOffset rather than by moving x.
		_ocean = new Ocean("Ocean", Futile.atlasManager.GetElementWithName("Ocean").sourceSize.x * 6, Futile.atlasManager.GetElementWithName("Ocean").sourceSize.y * 2.0f, 2, 2);
		_ocean.shader = FishMain.backgroundShader;
		_ocean.anchorX = 0.5f;
		_ocean.anchorY = 0;
		_ocean.bottomScale = 1 / Defines.SKY_SPEED;
		_ocean.colorTop = NMMath.GetColorFromHex(waterColorsTop[0]);
		_ocean.colorBottom = NMMath.GetColorFromHex(waterColorsTop[0]);

		_cloudsBackgroundSolidContainer = new FContainer();
		FishMain.stageBackgroundSolid.AddChild(_cloudsBackgroundSolidContainer);
		
		_cloudsBackgroundMiddle = new TiledSprite("Clouds_Background_Middle", 5, 1);
		_cloudsBackgroundMiddle.shader = FishMain.backgroundShader;
		_cloudsBackgroundMiddle.anchorX = 0;
		_cloudsBackgroundMiddle.anchorY = 0.5f;
		_cloudsBackgroundMiddle.scaleY = 1.5f;

		_starsBase = new FContainer();
		FishMain.stageBackground.AddChild(_starsBase);
		
		_starsContainer = new FContainer();

		// Eighteen stars spread over the whole tiled space width and the space band above the
		// clouds. They stay in _activeActors for the run, and only their container is attached or
		// detached by checkVisibility.
		for(int i=0; i<18;i++)
		{
			Star star = new Star(_space.width * _space.tilesX, Defines.SKY_HEIGHT +  _cloudsBackgroundMiddle.height, Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT);
			_starsContainer.AddChild(star);
			_activeActors.Add(star);
		}

		_speckBase = new FContainer();
		FishMain.stageBackground.AddChild(_speckBase);
		
		_speckContainer = new FContainer();

		_wavesContainer = new FContainer();
		FishMain.stageBackground.AddChild(_wavesContainer);
		
		_shimmerContainer = new FContainer();
		
		_splashContainer = new FContainer();
		_wavesContainer.AddChild(_splashContainer);
		
		// Finer wave segments on High quality; lower settings halve the segment count per wave.
		int segmentLength = Settings.instance.qualityLevel == QualityLevel.High ? 80 : 40;
		_waves = new Waves("Waves", Futile.atlasManager.GetElementWithName("Water").sourceSize.x, 5, segmentLength);
		_waves.waveColor = NMMath.GetColorFromHex(waterColorsTop[0]);
		
		_cloudsBackgroundBase = new FContainer();
		FishMain.stageBackground.AddChild(_cloudsBackgroundBase);
		
		_cloudsBackgroundTop = new TiledSprite("Clouds_Background_Top", 5, 1);
		_cloudsBackgroundTop.anchorX = 0;
		_cloudsBackgroundTop.anchorY = 0;
		_cloudsBackgroundTop.scaleY = 1.5f;
		
		_cloudsBackgroundBottom = new TiledSprite("Clouds_Background_Bottom", 5, 1);
		_cloudsBackgroundBottom.anchorX = 0;
		_cloudsBackgroundBottom.anchorY = 1;
		_cloudsBackgroundBottom.scaleY = 1.5f;
		
		_plantsBackgroundBase = new FContainer();
		FishMain.stageBackground.AddChild(_plantsBackgroundBase);
		
		_plantsBackgroundContainer = new FContainer();
	
		_bottomBackgroundBase = new FContainer();
		FishMain.stageBackground.AddChild(_bottomBackgroundBase);
		
		_bottomBackground = new Bottom("Bottom_Background",6);
		_bottomBackground.anchorX = 0;
		_bottomBackground.anchorY = 0;
		_bottomBackground.additionalHeight = _bottomBackground.sectionWidth * 0.2f;
		
		_bottomBase = new FContainer();
		FishMain.stageBackground.AddChild(_bottomBase);
		
		_bottom = new Bottom("Bottom",7);
		_bottom.anchorX = 0;
		_bottom.anchorY = 0;
		_bottom.additionalHeight = _bottomBackground.sectionWidth * 0.05f;
		
		// Read from the waves sprite so the splash threshold matches the drawn surface.
		_waterLineY = _waves.element.sourceSize.y * 0.5f;
		
		_particleContainer = new FContainer();
		FishMain.stageParticles.AddChild(_particleContainer);
		
		_asteroidsBase = new FContainer();
		FishMain.stageGame.AddChild(_asteroidsBase);
		
		_asteroidsContainer = new FContainer();
		
		_backgroundContainer = new FContainer();
		FishMain.stageGame.AddChild(_backgroundContainer);
		
		_smallBubbleBase = new FContainer();
		_backgroundContainer.AddChild(_smallBubbleBase);
		_smallBubbleContainer = new FContainer();
		
		_coinsBase = new FContainer();
		_backgroundContainer.AddChild(_coinsBase);
		_coinsContainer = new FContainer();
		
		_trailContainer = new FContainer();
		FishMain.stageGame.AddChild(_trailContainer);
		
		_enemyContainer = new FContainer();
		FishMain.stageGame.AddChild(_enemyContainer);
				
		_fishBase = new FContainer();
		_enemyContainer.AddChild(_fishBase);
		_fishContainer = new FContainer();

		_swordFishBase = new FContainer();
        _enemyContainer.AddChild(_swordFishBase);
        _swordFishContainer = new FContainer();
		
		_turtleBase = new FContainer();
		_enemyContainer.AddChild(_turtleBase);
		_turtleContainer = new FContainer();
		
		_jellyfishBase = new FContainer();
		_enemyContainer.AddChild(_jellyfishBase);
		_jellyfishContainer = new FContainer();
		
		_octopusBase = new FContainer();
		_enemyContainer.AddChild(_octopusBase);
		_octopusContainer = new FContainer();
		
		_fryAndSharkContainer = new FContainer();
		FishMain.stageGame.AddChild(_fryAndSharkContainer);
		
		_bubbleContainer = new FContainer();
		FishMain.stageGame.AddChild(_bubbleContainer);
		
		_speedLineBase = new FContainer();
		FishMain.stageGame.AddChild(_speedLineBase);
		_speedLineContainer = new FContainer();
		
		_speedLineHyperBase = new FContainer();
		FishMain.stageGame.AddChild(_speedLineHyperBase);
		_speedLineHyperContainer = new FContainer();
		_speedLineHyperBase.AddChild(_speedLineHyperContainer);
		
		_sharkBack = new FSprite("Shark_Back");
		_sharkBack.alpha = 0;
		_fryAndSharkContainer.AddChild(_sharkBack);
		
		_fry = new Fry(Settings.instance.fishTheme, Settings.instance.fishItem, Settings.instance.fishHat);
		_fry.fieldX = -Futile.screen.halfWidth - (_fry.width * 0.5f);
		_fry.fieldY = Defines.WATER_DEPTH * 0.5f;
		_fry.maxDepth = Defines.WATER_DEPTH;
		// Lane spacing is 0.16276042 of the screen height, then divided by _hyperSpaceScale
		// (screen height / hyperspace height). The screen height cancels out, leaving lanes
		// proportional to the hyperspace sprite, and the hyperspace zoom in Update scales them
		// back up on screen.
		_fry.laneSpacing = 0.16276042f * Futile.screen.height;
		_fry.laneSpacing *= 1f / _hyperSpaceScale;
		_fryAndSharkContainer.AddChild(_fry);
		
		_shark = new Shark();
		// The shark reads the fry through this reference; Destroy clears it again.
		_shark.fry = fry;
		_fryAndSharkContainer.AddChild(_shark);
		_shark.Spit += HandleSharkSpit;
		
		_bouyContainer = new FContainer();
		FishMain.stageForeground.AddChild(_bouyContainer = new FContainer());

		_rayContainer = new FContainer();

		_plantsForegroundBase = new FContainer();
		FishMain.stageForeground.AddChild(_plantsForegroundBase);

		_plantsForegroundContainer = new FContainer();
		_plantsForegroundContainer.shouldSortByZ = true;
	
		_cloudsForegroundBase = new FContainer();
		FishMain.stageForeground.AddChild(_cloudsForegroundBase);
		
		_cloudsForeground = new TiledSprite("Clouds_Foreground", 5, 1);
		_cloudsForeground.anchorX = 0;
		_cloudsForeground.anchorY = 0.5f;
		_cloudsForeground.scaleY = 1.5f;
		
		// Shifts every stage a quarter screen left, which is why _visibleLeft and _visibleRight
		// are asymmetric.
		_originX = this.x = -Futile.screen.halfWidth * 0.5f;
		_originY = this.y;
		
		_shadowFish = new FSprite("Shadow");
		_shadowFish.color = NMMath.GetColorFromHex(0x322a24);
		_shadowFish.alpha = 0;
		_backgroundContainer.AddChild(_shadowFish);
		
		_shadowShark = new FSprite("Shadow");
		_shadowShark.scaleX = 2;
		_shadowShark.color = NMMath.GetColorFromHex(0x322a24);
		_shadowShark.alpha = 0;
		_backgroundContainer.AddChild(_shadowShark);
		
		_section = 0;
		// First buoy at the end of section 0. UpdateSection replaces it with the next one each
		// time a section is crossed.
		_sectionMarker = new SectionMarker(_section + 1, -Defines.WATER_DEPTH);
		_sectionMarker.fieldX = (_section + 1) * Defines.SECTION_SIZE;
		_sectionMarker.fieldY = Defines.WATER_DEPTH;	
		_sectionMarker.Update(_offsetX, _offsetY);
		_bouyContainer.AddChild(_sectionMarker);
		
		// Fewer plant sections on lower quality settings: 5, 3 or 1.
		int nrOfPlantSections = 5;
		
		if(Settings.instance.qualityLevel == QualityLevel.Medium)
		{
			nrOfPlantSections = 3;
		}
		else if(Settings.instance.qualityLevel == QualityLevel.Low)
		{
			nrOfPlantSections = 1;
		}
		
		_plantsBackground = new ObjectPool<Plant>( () => new Plant("Plant_0", ActorTypes.Plant_Background, nrOfPlantSections) );
		_plantsForeground = new ObjectPool<Plant>( () => new Plant("Plant_0", ActorTypes.Plant_Foreground, nrOfPlantSections) );

		_particleSystem = new ParticleSystems(120, 8);
		
		_powerUp = new PowerUp();
		
		// Later tutorial steps get the first power-up after 15 s of swimming instead of 30.
		if(Stats.instance.currentTutorialStep >= 3)
		{
			_powerUpTimer = 15f;
		}
		else
		{
			_powerUpTimer = 30f;
		}
		
		_powerUpSpace = new PowerUp();
		_powerUpSpaceTimer = 5f;
		
		_ufo = new Ufo();
		
		// ufoTimer lives in Stats, so it carries across runs. A player who has never reached
		// hyperspace gets the first UFO after 7.5 s of floating, and an exhausted timer restarts
		// at 30.
		if(Stats.instance.hyperspaceVisitsTotal == 0)
		{
			Stats.instance.ufoTimer = 7.5f;
		}
		
		if(Stats.instance.ufoTimer <= 0)
		{
			Stats.instance.ufoTimer = 30f;
		}
		
		_scrollX = _scrollXDest = Defines.FISH_SCROLL_X;
		
		_scrollTopYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_TOP_MARGIN_WATER * Futile.screen.height;
		_scrollTopY = _scrollTopYDest;
		
		_scrollBottomYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_BOTTOM_MARGIN_WATER * Futile.screen.height;
		_scrollBottomY = _scrollBottomYDest;
		
		this.scale = _scaleDest = Defines.FIELD_MAX_SCALE;
		_lastTouchTime = Time.realtimeSinceStartup;
		_lastTouchDelta = 0;
		
		// Pre-populates from one sky width to two. _sectionProgress is still 0 here, so
		// CreateCoins skips these slots and no coins appear in the first stretch.
		_obstaclesCreatedUpTo = _sky.width;
		CreateActorsUpToDistance(_obstaclesCreatedUpTo + _sky.width);
		
		// Skip thresholds for AddRandomBubble; higher means rarer, and Low's 100 skips every draw
		// below 100.
		switch (Settings.instance.qualityLevel) 
		{
			case QualityLevel.Medium:
				_smallBubbleChance = 99;
				break;
			case QualityLevel.High:
				_smallBubbleChance = 97;
				break;
			default:
				_smallBubbleChance = 100;
				break;
		}
		
		// Bonus stretch placed at a random section between 3 and 10, 0.3 of the way in.
		_coinBonusLocation = Defines.SECTION_SIZE * 0.3f + Defines.SECTION_SIZE * NMRandom.Range(3,10);
		_coinBonusLength = Defines.SECTION_SIZE * 0.4f;
		
		_state = FieldStates.Playing;
		
		// Asteroids2 is the fallback when no Asteroids1 challenge is in progress; both feed the
		// same avoided-asteroid counting.
		_fishChallenge = Challenges.instance.GetInProgressChallenge("Fish1");
		_asteroidChallenge = Challenges.instance.GetInProgressChallenge("Asteroids1");
		
		if(_asteroidChallenge == null)
		{
			_asteroidChallenge = Challenges.instance.GetInProgressChallenge("Asteroids2");
		}
		
		_escapeChallenge = Challenges.instance.GetInProgressChallenge("Escape1");
		
		// Identity order before the first shuffle, so section 0 always uses fish type 0.
		for(int i=0; i<_fishIndexes.Length; i++)
		{
			_fishIndexes[i] = i;
		}
		
		SoundPlayer.instance.SetMusicVolume(_musicVolume);
	}
	
	/// <summary>
	/// Clears all five shared stages entirely, not just this field's layers, then detaches the
	/// shark's fry reference and spit handler and stops ambient sounds.
	/// </summary>
	public void Destroy()
	{
		FishMain.stageBackgroundSolid.RemoveAllChildren();
		FishMain.stageBackground.RemoveAllChildren();
		FishMain.stageParticles.RemoveAllChildren();
		FishMain.stageGame.RemoveAllChildren();
		FishMain.stageForeground.RemoveAllChildren();
		
		_shark.fry = null;
		_shark.Spit -= HandleSharkSpit;
		
		SoundPlayer.instance.StopAmbientLoops();
	}
	
	public void ToggleFishTheme()
	{
		// Cycles to the next theme while keeping the current item and hat.
		FishTheme theme = FishThemes.instance.GetNextTheme(_fry.themeName);
		
		_fry.SwitchToTheme(theme.name, fry.itemName, fry.hatName);
	}
	
	public void ToggleFishItem()
	{
		FishItem item = FishItems.instance.GetNextItem(_fry.itemName);
		
		_fry.SwitchToTheme(_fry.themeName, item.name, _fry.hatName);
	}
	
	public void ToggleFishHat()
	{
		FishHat hat = FishHats.instance.GetNextHat(_fry.hatName);
		
		_fry.SwitchToTheme(_fry.themeName, _fry.itemName, hat.name);
	}
	
	/// <summary>
	/// Touch registration is skipped during boost selection. HandleRemovedFromStage checks the same
	/// flag, so the target is unregistered only if the flag is false at removal time.
	/// </summary>
	public override void HandleAddedToStage()
	{
		if(!_selectingBoosts)
		{
			Futile.touchManager.AddSingleTouchTarget(this);
		}
		
		base.HandleAddedToStage();
	}
	
	public void HandleSharkSpit(Shark shark)
	{
		
	}
	
	public override void HandleRemovedFromStage()
	{
		if(!_selectingBoosts)
		{
			Futile.touchManager.RemoveSingleTouchTarget(this);
		}
		
		base.HandleRemovedFromStage();
	}
	
	/// <summary>
	/// Pattern shared by the enemy adders: take a pooled object and parent it to its type container
	/// only the first time, since reused ones are still attached. Then set its position and update
	/// it with zero time so its screen position is right before the first draw, and track it in
	/// _activeContainerActors.
	/// </summary>
	private Octopus AddOctopus(float x, float y)
	{
		Octopus octopus = _octopi.GetObject();
		
		if(octopus.container == null)
		{
			_octopusContainer.AddChild(octopus);
		}
		
		octopus.fieldX = x;
		octopus.fieldY = y;
		// baseY is set alongside fieldY because the octopus moves relative to it.
		octopus.baseY = y;

		octopus.Update(0f, offsetX, offsetY);
		
		_activeContainerActors.Add(octopus);
		
		return octopus;
	}
	
	private Jellyfish AddJellyfish(float x, float y)
	{
		Jellyfish jellyfish = _jellyfish.GetObject();
		
		if(jellyfish.container == null)
		{
			_jellyfishContainer.AddChild(jellyfish);
		}
		// Jellyfish, turtles and swordfish keep a fry reference so their own updates can react to
		// its position.
		jellyfish.fry = _fry;
		
		jellyfish.fieldX = x;
		jellyfish.fieldY = y;
		
		jellyfish.Update(0f, offsetX, offsetY);
		
		_activeContainerActors.Add(jellyfish);
		
		return jellyfish;
	}
	
	private Turtle AddTurtle(float x, float y)
	{
		Turtle turtle = _turtles.GetObject();
		
		if(turtle.container == null)
		{
			_turtleContainer.AddChild(turtle);
		}
		turtle.fieldX = x;
		turtle.fieldY = y;
		turtle.fry = _fry;
		
		turtle.Update(0f, offsetX, offsetY);
		
		_activeContainerActors.Add(turtle);
		
		return turtle;
	}
	
	private Swordfish AddSwordfish(float x, float y)
	{
		Swordfish swordfish = _swordfish.GetObject();
		
		if(swordfish.container == null)
		{
			_swordFishContainer.AddChild(swordfish);
		}
		swordfish.fieldX = x;
		swordfish.fieldY = y;
		swordfish.fry = _fry;
	
		swordfish.Update(0f, offsetX, offsetY);
		
		_activeContainerActors.Add(swordfish);
		
		// Volume comes from the fry's distance to the spawn point, so the warning is quieter for
		// far-off swordfish.
		SoundPlayer.instance.PlaySound("Swordfish_Warning", 1, SoundPlayer.instance.CalcVolume(_fry, x, y));
		
		return swordfish;
	}
	
	/// <summary>
	/// Returns null while the single crab is still active. The x is offset by bubbleX so its bubble
	/// vent, not its origin, lands on the slot x.
	/// </summary>
	private Crab AddCrab(float x, float y, float rotation)
	{
		if(_activeContainerActors.Contains(_crab))
		{
			return null;
		}
		
		// The caller adds and then removes the crab from this layer around its bubble spawns;
		// LocalToOther needs it in the hierarchy.
		_crab.layer = _plantsForegroundContainer;
		
		_crab.x = x - _crab.bubbleX;
		_crab.y = y;
		_crab.rotation = rotation;
		
		_activeContainerActors.Add(_crab);
		
		return _crab;
	}
	
	/// <summary>
	/// Finds the coin nearest to actor a, by squared distance, among coins whose horizontal extent
	/// overlaps a's. Starting the best distance at WATER_DEPTH squared ignores coins farther than
	/// one water depth away. Returns null when none qualify.
	/// </summary>
	private Coin findClosestVerticalCoin(ActorContainer a)
	{
		Coin closestCoin = null;
		float closestDist = Defines.WATER_DEPTH * Defines.WATER_DEPTH;
	
		int nrOfCoins = _coins.objects.Count;

		for(int i=0; i<nrOfCoins; i++)
		{
			Coin c = _coins.objects[i];
			
			if(c.fieldX + c.width * 0.5f > a.fieldX - a.width * 0.5f &&
			   c.fieldX - c.width * 0.5f < a.fieldX + a.width * 0.5f)
			{
				float dist = NMMath.calcSquaredDistance(c.fieldX, c.fieldY, a.fieldX, a.fieldY);
				
				if(dist < closestDist)
				{
					closestCoin = c;
					closestDist = dist;
				}
			}
		}
		
		return closestCoin;
	}
	
	/// <summary>
	/// Score markers sit on the buoy layer at the water surface and are recycled like the container
	/// actors.
	/// </summary>
	public void AddScoreMarker(float fieldX)
	{
		ScoreMarker scoreMarker = _scoreMarkers.GetObject();
		scoreMarker.Reset();
		
		scoreMarker.fieldX = fieldX;
		scoreMarker.fieldY = Defines.WATER_DEPTH;
		scoreMarker.layer = _bouyContainer;
		scoreMarker.Update(0f, offsetX, offsetY);

		_activeContainerActors.Add(scoreMarker);
	}
	
	/// <summary>
	/// Picks a fish type and optionally keeps a vertical gap from the nearest overlapping coin. A
	/// coin within two fish heights pushes the fish to exactly two heights above or below it. With
	/// height 20, a coin at -100 and a fish at -110: distance 10 &lt; 40 and the fish is below, so
	/// it moves to -140.
	/// </summary>
	private Fish AddFish(float x, float y, bool checkForCoins = false)
	{
		Fish fish = _fish.GetObject();
		fish.Reset();
		if(fish.container == null)
		{
			_fishContainer.AddChild(fish);
		}
		
		fish.fieldX = x;
		fish.fieldY = y;
		
		// Inside the bonus stretch every fish is type 2, regardless of the shuffled indexes.
		if(InBonus(x))
		{
			fish.SetType(2);
		}
		else
		{
			switch(_section)
			{
				case 0:
				case 1:
				case 2:
					fish.SetType(_fishIndexes[0]);
					break;
				case 3:
				case 4:
				case 5:
					// Sections 3-5 choose between the first two shuffled types.
					fish.SetType(_fishIndexes[NMRandom.Int(2)]);
					break;
				default:
					fish.SetType(_fishIndexes[NMRandom.Int(_fishIndexes.Length)]);
					break;
			}
		}
		
		if(checkForCoins)
		{
			Coin c = findClosestVerticalCoin(fish);
			
			if(c != null)
			{
				float dist = Mathf.Abs(c.fieldY - fish.fieldY);
				
				if(fish.fieldY > c.fieldY)
				{
					if(dist < fish.height * 2)
					{
						fish.fieldY = c.fieldY + fish.height * 2;
					}
				}
				else
				{
					if(dist < fish.height * 2)
					{
						fish.fieldY = c.fieldY - fish.height * 2;
					}
				}
			}
		}
		
		// Set after the coin adjustment so the fish's motion centres on the moved position.
		fish.baseY = fish.fieldY;
		
		fish.Update(0f, offsetX, offsetY);
	
		_activeContainerActors.Add(fish);
	
		return fish;
	}
	
	/// <summary>
	/// Always starts as an empty bubble. The coin gap is asymmetric: a bubble above a coin needs
	/// half a bubble height of clearance, a bubble below needs three heights.
	/// </summary>
	private Bubble AddBubble(float x, float y, bool checkForCoins = false)
	{
		Bubble bubble = _bubbles.GetObject();
		bubble.Reset();
		bubble.MakeEmpty();
		bubble.waterLineY = _waterLineY;
		bubble.layer = _bubbleContainer;
		
		bubble.fieldX = x;
		bubble.fieldY = y;
		
		if(checkForCoins)
		{
			Coin c = findClosestVerticalCoin(bubble);
			
			if(c != null)
			{
				float dist = Mathf.Abs(c.fieldY - bubble.fieldY);
				
				if(bubble.fieldY > c.fieldY)
				{
					if(dist < bubble.height * 0.5f)
					{
						bubble.fieldY = c.fieldY + bubble.height * 0.5f;
					}
				}
				else
				{
					if(dist < bubble.height * 3)
					{
						bubble.fieldY = c.fieldY - bubble.height * 3;
					}
				}
			}
		}
		
		bubble.Update(0f, offsetX, offsetY);
	
		_activeContainerActors.Add(bubble);
	
		return bubble;
	}
	
	/// <summary>
	/// Converts the crab's vent point into plant-container coordinates. Adding WATER_DEPTH turns
	/// that into a field y, because the container sits at WATER_DEPTH in field terms. progress
	/// pre-advances the bubble by progress × 1.5 × BUBBLE_SPEED_MAX, as if it had been released
	/// earlier.
	/// </summary>
	private void AddBubbleFromCrab(Crab crab, float progress = 0)
	{
		Vector2 pos = new Vector2(crab.bubbleX, crab.bubbleY);
		
		pos = crab.LocalToOther(pos, _plantsForegroundContainer);

		Bubble bubble = AddBubble(pos.x,Defines.WATER_DEPTH + pos.y + (progress * (Defines.BUBBLE_SPEED_MAX*1.5f)), false);
		bubble.CheckVisibility(_visibleLeft,_visibleRight,_visibleTop,_visibleBottom);
		bubble.ResetWobble();
		bubble.speed = Defines.BUBBLE_SPEED_MAX * 1.5f;
	}
	
	
	/// <summary>
	/// Base speed eases from 200 toward -100 as spaceTime approaches 25 s, plus ±20 jitter;
	/// spaceTime 12.5 gives about 50 ± 20. Hyperspace callers overwrite speed afterwards.
	/// </summary>
	private Asteroid AddAsteroid(float x, float y, string elementName)
	{
		Asteroid asteroid = _asteroids.GetObject();
		asteroid.SetElement(elementName);
		asteroid.layer = _asteroidsContainer;
		
		asteroid.fieldX = x;
		asteroid.fieldY = y;
		
		float speedFactor = NMMath.Lerp(200, -100, _fry.spaceTime / 25);
		
		asteroid.speed = speedFactor + NMRandom.Range(-20,20);
		
		asteroid.Update(0f, _offsetX, _offsetY);
		
		_activeContainerActors.Add(asteroid);
		
		return asteroid;
	}
	
	/// <summary>
	/// Manages one boost emitter and five trails with the same lifecycle. A trail is created when
	/// its condition starts and it is null, gets a new point and update every frame, starts fading
	/// once when the condition ends (only from the Default state), and is removed and nulled at
	/// Obsolete so a later condition can create a new one.
	/// </summary>
	private void UpdateTrails()
	{
		// The emitter exists only while the fry is in the Boost state; it is killed on the first
		// frame after leaving it.
		if(_fry.boostEmitter == null && _fry.state == FishStates.Boost && _fry.doBoostTrail)
		{
			_fry.boostEmitter = _particleSystem.AddParticleEmitter("Boost", _particleContainer);
			Effects.InitEmitter_Fish_Boost(_fry.boostEmitter, new Vector2(_fry.fieldX, _fry.fieldY));
		}
		
		if(_fry.boostEmitter != null && _fry.state != FishStates.Boost)
		{
			_particleSystem.KillEmitter(_fry.boostEmitter);
			_fry.boostEmitter = null;
		}
		
		if(_trailNormal == null)
		{
			if(Stats.instance.bubbleHopsStreak > 0 && !_fry.isTurboActive)
			{
				_trailNormal = new Trail("Trail", 8, new Vector2(_fry.fieldX, _fry.fieldY), 1);
				_trailNormal.color = NMMath.GetColorFromHex(_fry.trailColor);
				_trailNormal.fadeOutPoints = 4;
				_trailNormal.trailWidth = _trailNormal.element.sourceSize.y;
				// Alpha scales with the bubble-hop streak: each hop adds 0.25, so four hops give
				// full opacity.
				_trailNormal.alpha = Stats.instance.bubbleHopsStreak * 0.25f;
				_trailContainer.AddChild(_trailNormal);
			}
		}
		else
		{
			// Points use hopY so the trail follows the drawn hop rather than the logical position.
			_trailNormal.AddPoint(_fry.fieldX, _fry.fieldY + _fry.hopY);
			_trailNormal.Update(_offsetX, _offsetY);
			
			if(Stats.instance.bubbleHopsStreak <= 0 || _fry.isTurboActive)
			{
				if(_trailNormal.state == TrailStates.TrailState_Default)
				{
					_trailNormal.StartRemove();
				}
			}
			
			// While not fading, alpha tracks the live streak; baseAlpha keeps the fade-out
			// starting from the current value.
			if(_trailNormal.state == TrailStates.TrailState_Default)
			{
				_trailNormal.alpha = Stats.instance.bubbleHopsStreak * 0.25f;
				_trailNormal.baseAlpha = _trailNormal.alpha;
			}

			if(_trailNormal.state == TrailStates.TrailState_Obsolete)
			{
				_trailNormal.RemoveFromContainer();
				_trailNormal = null;
			}
		}
		
		if(_trailTurbo == null)
		{
			if(_fry.isTurboActive)
			{
				_trailTurbo = new Trail("Turbo", 16, new Vector2(_fry.fieldX, _fry.fieldY), 1);
				_trailTurbo.color = NMMath.GetColorFromHex(_fry.trailColor);
				_trailTurbo.fadeOutPoints = 8;
				_trailTurbo.trailWidth = _trailTurbo.element.sourceSize.y;
				_trailContainer.AddChild(_trailTurbo);
			}
		}
		else
		{
			_trailTurbo.AddPoint(_fry.fieldX, _fry.fieldY + _fry.hopY);
			_trailTurbo.Update(_offsetX, _offsetY);
			
			if(!_fry.isTurboActive)
			{
				if(_trailTurbo.state == TrailStates.TrailState_Default)
				{
					_trailTurbo.StartRemove();
				}
			}

			if(_trailTurbo.state == TrailStates.TrailState_Obsolete)
			{
				_trailTurbo.RemoveFromContainer();
				_trailTurbo = null;
			}
		}
		
		if(_trailNitro == null)
		{
			if(_fry.isNitroActive)
			{
				_trailNitro = new Trail("Nitro", 16, new Vector2(_fry.fieldX, _fry.fieldY), 1);
				_trailNitro.fadeOutPoints = 8;
				_trailNitro.trailWidth = _trailNitro.element.sourceSize.y;
				_trailNitro.expandSpeed = 100;
				_trailContainer.AddChild(_trailNitro);
			}
		}
		else
		{
			_trailNitro.AddPoint(_fry.fieldX, _fry.fieldY + _fry.hopY);
			_trailNitro.Update(_offsetX, _offsetY);
			
			if(!_fry.isNitroActive)
			{
				if(_trailNitro.state == TrailStates.TrailState_Default)
				{
					_trailNitro.StartRemove();
				}
			}

			if(_trailNitro.state == TrailStates.TrailState_Obsolete)
			{
				_trailNitro.RemoveFromContainer();
				_trailNitro = null;
			}
		}
		
		if(_trailPowerUp == null)
		{
			if(!_powerUp.obsolete)
			{
				// Power-up trails follow the power-up itself, not the fry. They fade when it is
				// collected or expires.
				_trailPowerUp = new Trail("Trail", 10, new Vector2(_powerUp.fieldX, _powerUp.fieldY), 0.1f);
				_trailPowerUp.fadeOutPoints = 5;
				_trailPowerUp.trailWidth = _trailPowerUp.element.sourceSize.y * 2;
				_trailContainer.AddChild(_trailPowerUp);
			}
		}
		else
		{
			_trailPowerUp.AddPoint(_powerUp.fieldX, _powerUp.fieldY);
			_trailPowerUp.Update(_offsetX, _offsetY);
			
			if(_powerUp.obsolete || _powerUp.state == PowerUpStates.Collecting)
			{
				if(_trailPowerUp.state == TrailStates.TrailState_Default)
				{
					_trailPowerUp.StartRemove();
				}
			}
			
			if(_trailPowerUp.state == TrailStates.TrailState_Obsolete)
			{
				_trailPowerUp.RemoveFromContainer();
				_trailPowerUp = null;
			}
		}
		
		if(_trailPowerUpSpace == null)
		{
			if(!_powerUpSpace.obsolete)
			{
				_trailPowerUpSpace = new Trail("Trail", 10, new Vector2(_powerUpSpace.fieldX, _powerUpSpace.fieldY), 0.1f);
				_trailPowerUpSpace.fadeOutPoints = 5;
				_trailPowerUpSpace.trailWidth = _trailPowerUpSpace.element.sourceSize.y * 2;
				_trailContainer.AddChild(_trailPowerUpSpace);
			}
		}
		else
		{
			_trailPowerUpSpace.AddPoint(_powerUpSpace.fieldX, _powerUpSpace.fieldY);
			_trailPowerUpSpace.Update(_offsetX, _offsetY);
			
			if(_powerUpSpace.obsolete || _powerUpSpace.state == PowerUpStates.Collecting)
			{
				if(_trailPowerUpSpace.state == TrailStates.TrailState_Default)
				{
					_trailPowerUpSpace.StartRemove();
				}
			}
			
			if(_trailPowerUpSpace.state == TrailStates.TrailState_Obsolete)
			{
				_trailPowerUpSpace.RemoveFromContainer();
				_trailPowerUpSpace = null;
			}
		}
	}
	
	/// <summary>
	/// Background plants are placed in a container that scrolls at BACKGROUND_SPEED, so slot x is
	/// scaled by that speed. Candidates starting before the previous plant's right edge are
	/// dropped.
	/// </summary>
	private void AddBackgroundPlant(float x, float height)
	{
		if(x * Defines.BACKGROUND_SPEED < _furthestBackgroundPlantX)
		{
			return;
		}
		
		Plant plant = _plantsBackground.GetObject();
		
		plant.anchorX = 0.5f;
		plant.anchorY = 0;
		plant.scale = NMRandom.Range(1.5f, 2.25f);
		plant.color = Color.white;
		plant.rotation = 0;
		plant.alpha = 1;
		plant.speed = Defines.BACKGROUND_SPEED;
	
		plant.x = x * Defines.BACKGROUND_SPEED;
		
		// Random horizontal mirroring on about half the plants.
		plant.scaleX *= NMRandom.Int(100) < 50 ? 1 : -1;
		
		if(plant.container == null)
		{
			_plantsBackgroundContainer.AddChild(plant);
		}
		
		switch(NMRandom.Int(3))
		{
			case 0:
				plant.SetElementByName("Plant_Background_0");
				plant.y = height - 40;
			break;		
			case 1:
				plant.SetElementByName("Plant_Background_1");
				plant.y = height - 40;
			break;		
			case 2:
				plant.SetElementByName("Plant_Background_2");
				plant.y = height - 40;
			break;		
		}
		
		plant.UpdateLocalVertices();
		
		_furthestBackgroundPlantX = plant.x + plant.width;
		
		_activeActors.Add(plant);
	}
	
	/// <summary>
	/// The variant comes from noise seeded by gamesPlayed, challengesCompleted or coinsSpend plus
	/// the section, truncated from ×9 to 0..8. For a given player and section only those three
	/// variants occur, and the next game or section changes the set.
	/// </summary>
	private void AddPlant(float x, float height, float rotation)
	{
		Plant plant = _plantsForeground.GetObject();
		
		plant.x = x + NMRandom.Range(-Defines.OBSTACLE_SPACING * 0.2f, Defines.OBSTACLE_SPACING * 0.2f);
		plant.anchorX = 0.5f;
		plant.anchorY = 0;
		plant.scale = 1;
		plant.color = Color.white;
		plant.rotation = 0;
		plant.alpha = 1;
		plant.speed = 1;
		
		if(plant.container == null)
		{
			_plantsForegroundContainer.AddChild(plant);
		}
		
		int val0 = (int)(NMMath.noiseAbs((int)(Stats.instance.gamesPlayed + _section)) * 9f);
		int val1 = (int)(NMMath.noiseAbs((int)(Stats.instance.challengesCompleted + _section)) * 9f);
		int val2 = (int)(NMMath.noiseAbs((int)(Stats.instance.coinsSpend + _section)) * 9f);
		int val = NMRandom.Neg() < -0.333f ? val0 : NMRandom.Neg() < 0 ? val1 : val2;
		
		switch(val)
		{
			case 0:
				plant.SetElementByName("Plant_0");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.25f;
				plant.scale = 0.8f;
			break;
			case 1:
				plant.SetElementByName("Plant_1");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0;
				plant.rotation = rotation;
			break;
			case 2:
				plant.SetElementByName("Plant_6");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.2f;
				plant.rotation = rotation;
				plant.scale = NMRandom.Range(0.8f,1);
			break;
			case 3:
				plant.SetElementByName("Plant_7");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.25f;
			break;
			case 4:
				plant.SetElementByName("Plant_10");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.25f;
				plant.scale = NMRandom.Range(1,1.2f);
			break;
			case 5:
				plant.SetElementByName("Plant_11");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.25f;
				plant.rotation = rotation;
			break;
			case 6:
				plant.SetElementByName("Plant_12");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.25f;
				plant.rotation = rotation;
			break;
			case 7:
				plant.SetElementByName("Plant_13");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0;
				plant.scale = 1;
			break;
			case 8:
				plant.SetElementByName("Plant_14");
				plant.y = height - NMRandom.Range(10,35);
				plant.anchorY = 0.066f;
				plant.scale = NMRandom.Range(0.8f,1);
			break;
		}
		// The container is sorted by Z, so plants lower on the floor (smaller y) get a higher
		// sortZ and draw in front.
		plant.sortZ = -plant.y;
		plant.UpdateLocalVertices();
		
		_activeActors.Add(plant);
	}
	
	/// <summary>
	/// Same scheme as AddPlant but with two noise seeds scaled by 6 for variants 0..5, wider x
	/// jitter and deeper sinking into the floor.
	/// </summary>
	private void AddPlantForeground(float x, float height, float rotation)
	{
		Plant plant = _plantsForeground.GetObject();
		
		plant.x = x + NMRandom.Range(-Defines.OBSTACLE_SPACING * 0.35f, Defines.OBSTACLE_SPACING * 0.35f);
		plant.anchorX = 0.5f;
		plant.anchorY = 0;
		plant.scale = 1;
		plant.color = Color.white;
		plant.rotation = 0;
		plant.alpha = 1;
		plant.speed = 1;
		
		if(plant.container == null)
		{
			_plantsForegroundContainer.AddChild(plant);
		}
		
		int val0 = (int)(NMMath.noiseAbs((int)(Stats.instance.gamesPlayed + _section)) * 6f);
		int val1 = (int)(NMMath.noiseAbs((int)(Stats.instance.challengesCompleted + _section)) * 6f);
		int val = NMRandom.Neg() < 0 ? val0 : val1;
		
		switch(val)
		{
			case 0:
				plant.SetElementByName("Plant_3");
				plant.y = height - NMRandom.Range(35,70);
				plant.anchorY = 0.25f;
				plant.scale = NMRandom.Range(1,1.5f);
			break;
			case 1:
				plant.SetElementByName("Plant_4");
				plant.y = height - NMRandom.Range(35,70);
				plant.anchorY = 0.25f;
				plant.scale = NMRandom.Range(0.8f,1.2f);
			break;
			case 2:
				plant.SetElementByName("Plant_5");
				plant.y = height - NMRandom.Range(35,70);
				plant.anchorY = 0.25f;
				plant.scale = NMRandom.Range(1,1.4f);
			break;
			case 3:
				plant.SetElementByName("Plant_8");
				plant.y = height - NMRandom.Range(35,70);
				plant.anchorY = 0.25f;
				plant.scale = NMRandom.Range(1,1.5f);
			break;
			case 4:
				plant.SetElementByName("Plant_9");
				plant.y = height - NMRandom.Range(35,80);
				plant.anchorY = 0.3f;
				plant.scale = NMRandom.Range(0.8f,1.2f);
			break;
			case 5:
				plant.SetElementByName("Plant_2");
				plant.y = height - NMRandom.Range(35,80);
				plant.anchorY = 0.3f;
				plant.scale = NMRandom.Range(0.8f,1.2f);
			break;
		}
		plant.sortZ = -plant.y;
		plant.UpdateLocalVertices();
		
		_activeActors.Add(plant);
	}
	
	private void AddSmallBubble(float x, float y, float dirX, float dirY, bool doWobble = true)
	{
		BubbleSmall bubble = _smallBubbles.GetObject();
		
		if(bubble.container == null)
		{
			_smallBubbleContainer.AddChild(bubble);
		}
		
		bubble.fieldX = x;
		bubble.fieldY = y;
		
		// dir is copied, edited and assigned back because Vector2 is a struct.
		Vector2 d = bubble.dir;
		d.x = dirX;
		d.y = dirY;
		
		bubble.dir = d;
		bubble.baseX = bubble.fieldX;
		bubble.doWobble = doWobble;
		
		bubble.scale = NMRandom.Range(0.5f, 1);
		bubble.life = NMRandom.Range(1f, 2f);
		
		bubble.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(bubble);
	}
	
	/// <summary>
	/// Emits only while the fry is at or below y 0 and visible. The timer is forced to zero during
	/// the first 0.3 s of water time, so bubbles start right at entry. Update calls this a second
	/// time in that window, so two bubbles per frame appear just after diving in.
	/// </summary>
	private void AddSwimBubble(Fry fish)
	{
		if(fish.fieldY > 0 || fish.alpha <= 0)
		{
			return;
		}
		
		if(_fry.waterTime < 0.3f)
		{
			_bubbleSpawnTime = 0;
		}
		_bubbleSpawnTime -= FishMain.time;
		if(_bubbleSpawnTime > 0)
		{
			return;
		}
		// Interval shrinks from 0.1 s to 0.03 s as speedFrac goes from 0 to 1.
		_bubbleSpawnTime = Mathf.Lerp(0.1f, 0.03f, _fry.speedFrac);
		
		float a = NMMath.DegreesToRadians(fish.rotation);
		
		AddSmallBubble(fish.fieldX + NMRandom.Range(-fish.width * 0.35f, -fish.width * 0.25f), fish.fieldY + NMRandom.Range(-fish.width * 0.2f, fish.width*0.2f), Mathf.Cos(a) * _fry.width, Mathf.Sin(a) * _fry.width);
	}
	
	/// <summary>
	/// Spawns ambient bubbles in a random spot one water width ahead. One draw in ten makes a
	/// column of 1 plus two Int(3) rolls, stacked about a tenth of the water height apart.
	/// </summary>
	private void AddRandomBubble(float distance)
	{
		if(NMRandom.Int(100) < _smallBubbleChance)
		{
			return;
		}
		
		int nrBubbles = 1;
		
		if(NMRandom.Int(100) < 10)
		{
			nrBubbles = 1 + NMRandom.Int(3) + NMRandom.Int(3);
		}
		
		float x = distance + NMRandom.Float(_water.width);
		float y = NMRandom.Range(Defines.WATER_DEPTH, 0);
		float yOffset = _water.height * 0.1f;
		
		for(int i=0; i<nrBubbles; i++)
		{
			BubbleSmall bubble = _smallBubbles.GetObject();
			
			if(bubble.container == null)
			{
				_smallBubbleContainer.AddChild(bubble);
			}
			
			bubble.fieldX = x + NMRandom.Range(-1f, 1f) * yOffset;
			bubble.fieldY = y + i * yOffset * NMRandom.Range(0.9f, 1.1f);
			bubble.dir = Vector2.zero;
			bubble.baseX = bubble.fieldX;
			bubble.doWobble = true;
			bubble.scale = NMRandom.Range(0.2f,0.4f);
			bubble.life = NMRandom.Range(3f, 6f);
			bubble.Update(0f, _offsetX, _offsetY);
		
			_activeActors.Add(bubble);
		}
	}
	
	private void AddRandomSpecks(float distance)
	{
		// High quality only, and only when the roll reaches 92 or more.
		if(Settings.instance.qualityLevel != QualityLevel.High || NMRandom.Int(100) < 92)
		{
			return;
		}
		
		Speck speck = _specks.GetObject();
		
		if(speck.stage == null)
		{
			_speckContainer.AddChild(speck);
		}
		
		speck.fieldX = distance + NMRandom.Float(_sky.width);
		speck.fieldY = NMRandom.Range(Defines.SKY_HEIGHT * 0.08f, Defines.SKY_HEIGHT);
		speck.baseY = speck.fieldY;
		speck.scale = NMRandom.Range(1,1.5f);
		speck.color = _water.colorBottom;
		speck.alpha = 0.2f;
		speck.Update(0f, offsetX,offsetY);
		
		_activeActors.Add(speck);
	}
	
	private void AddRandomSpeedLine(float x)
	{
		if(Settings.instance.qualityLevel != QualityLevel.High || NMRandom.Int(100) < 95)
		{
			return;
		}
		
		SpeedLine line = _speedLines.GetObject();
		
		if(line.stage == null)
		{
			_speedLineContainer.AddChild(line);
		}
		
		line.fieldX = x + NMRandom.Float(_visibleWidth);
		line.fieldY = NMRandom.Range(Defines.SKY_HEIGHT * 1.1f, Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT);
		line.speedX = NMRandom.Range(SpeedLine.MAX_SPEED, SpeedLine.MIN_SPEED);
		line.Update(0, _offsetX, _offsetY);
		line.SnapWidth();
		
		_activeActors.Add(line);
	}
	
	private void AddRandomHyperSpeedLine(float x)
	{
		// Hyperspace lines appear only while the fry is boarding or inside the UFO, on High
		// quality, with a roll of 90 or more.
		if(Settings.instance.qualityLevel != QualityLevel.High || (_fry.state != FishStates.Boarding_Ufo && _fry.state != FishStates.In_Ufo) || NMRandom.Int(100) < 90)
		{
			return;
		}
		
		SpeedLine line = _speedLinesHyper.GetObject();
		
		if(line.stage == null)
		{
			_speedLineHyperContainer.AddChild(line);
		}
		
		line.fieldX = x + NMRandom.Float(_visibleWidth);
		// Spread over the hyperspace sprite's height, centred on HYPER_SPACE_POS.
		line.fieldY = NMRandom.Range(Defines.HYPER_SPACE_POS - _hyperSpace.height * 0.5f, Defines.HYPER_SPACE_POS + _hyperSpace.height * 0.5f);
		line.speedX = NMRandom.Range(SpeedLine.MAX_SPEED * 3, SpeedLine.MIN_SPEED * 3);
		line.alpha = NMRandom.Range(0.2f,0.4f);
		line.widthMultiplier = 2;
		line.Update(0, _offsetX, _offsetY);
		line.SnapWidth();
		
		_activeActors.Add(line);
	}
	
	/// <summary>
	/// Called every frame on non-Low quality. Position is in normalised ocean coordinates (0..1
	/// across, 0.5-0.9 up) rather than field coordinates.
	/// </summary>
	private void AddRandomShimmer()
	{
		Shimmer shimmer = _shimmers.GetObject();
		
		shimmer.layer = _shimmerContainer;
		shimmer.ocean = _ocean;
		shimmer.oceanX = NMRandom.Float(1);
		shimmer.oceanY = NMRandom.Range(0.5f, 0.9f);
		shimmer.Update(0f, 0, 0);
		
		_activeActors.Add(shimmer);
	}
	
	/// <summary>
	/// When the ocean texture wraps by one tile, each shimmer moves back by 1/tilesX of the ocean
	/// width so it stays on the same patch of water.
	/// </summary>
	private void ShiftShimmers()
	{
		for(int i=0; i<_shimmers.objects.Count; i++)
		{
			Shimmer shimmer = _shimmers.objects[i];			
			shimmer.oceanX -= 1f/_ocean.tilesX;
		}
	}
	
	private void AddDust(Fry fish)
	{
		// Skips rolls below 40.
		if(NMRandom.Int(100) < 40)
		{
			return;
		}
		
		Dust dust = _dust.GetObject();
		
		dust.layer = _particleContainer;
		dust.size = NMRandom.Range(1.5f, 2.5f);
		dust.fieldX = fish.fieldX + NMRandom.Range(-fish.width * 0.5f, fish.width * 0.5f);
		dust.fieldY = fish.fieldY - fish.height * 0.1f;
		dust.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(dust);
	}
	
	private void AddBubblePop(Vector2 pos, float size)
	{
		ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Bubble_Small", _particleContainer);
		Effects.InitEmitter_Bubble_Burst(emitter, pos, size);
	}
	
	/// <summary>
	/// Drives both power-ups. A timer counts down only in the matching fry state, spawns a power-up
	/// two visible widths ahead once it goes negative and the previous one is gone, and is reset
	/// only when that power-up becomes obsolete. Update runs the power-up and removes it from its
	/// container when it ends.
	/// </summary>
	private void HandlePowerUp()
	{
		if(_selectingBoosts)
		{
			return;
		}
		
		if(_powerUpTimer > 0 && _fry.state == FishStates.Swiming)
		{
			_powerUpTimer -= FishMain.time;
			if(_powerUpTimer < 0)
			{
				if(_powerUp.obsolete)
				{
					PowerUpTypes t = PowerUpTypes.Magnet;
					// Thirteen outcomes: three each for Magnet, Boost, Shield and Coins, one for
					// Pearl.
					int v = NMRandom.Int(13);
					
					switch(v)
					{
						case 0: case 1: case 2:
							t = PowerUpTypes.Magnet;
							break;
						case 3: case 4: case 5:
							t = PowerUpTypes.Boost;
							break;
						case 6: case 7: case 8:
							t = PowerUpTypes.Shield;
							break;
						case 9: case 10: case 11:
							t = PowerUpTypes.Coins;
							break;
						case 12:
							t = PowerUpTypes.Pearl;
							break;
					}
					
					if(t == PowerUpTypes.Pearl && Stats.instance.currentTutorialStep < 4)
					{
						t = PowerUpTypes.Coins;
					}
					
					// Forces a pearl while the escape challenge is open and the player has never
					// used an escape and has never earned pearls, so the challenge stays
					// reachable.
					if(_escapeChallenge != null && !_escapeChallenge.completed && Stats.instance.escapesUsedTotal <= 0
						&& Stats.instance.pearlsTotal <= 0)
					{
						t = PowerUpTypes.Pearl;
					}
				
					_powerUp.Reset(_offsetX + _visibleWidth * 2, Defines.WATER_DEPTH * 0.5f, t);
					_fryAndSharkContainer.AddChild(_powerUp);
				}
			}
		}
		
		if(!_powerUp.obsolete)
		{
			_powerUp.Update(FishMain.time, _fry, _offsetX, _offsetY);
			if(_powerUp.obsolete)
			{
				_powerUp.RemoveFromContainer();
				// Next delay is the base time, plus or minus the variance scaled by Neg, plus one
				// second per section.
				_powerUpTimer = Defines.POWER_UP_SPAWN_TIME + (Defines.POWER_UP_SPAWN_TIME_VARIANCE * NMRandom.Neg()) + _section;
			}
		}
		
		if(_powerUpSpaceTimer > 0 && _fry.state == FishStates.Floating)
		{
			_powerUpSpaceTimer -= FishMain.time;
			if(_powerUpSpaceTimer < 0)
			{
				if(_powerUpSpace.obsolete)
				{
					int pearlChance = 40;
					
					// Players already holding pearls get a 15% pearl chance instead of 40%.
					if(Stats.instance.pearlsBalance > 0)
					{
						pearlChance = 15;
					}
					
					PowerUpTypes t = NMRandom.Int(100) < pearlChance ? PowerUpTypes.Pearl : PowerUpTypes.Coins;
					
					if(t == PowerUpTypes.Pearl && Stats.instance.currentTutorialStep < 4)
					{
						t = PowerUpTypes.Coins;
					}
					
					_powerUpSpace.Reset(_offsetX + _visibleWidth * 2, Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 0.5f, t);
					_fryAndSharkContainer.AddChild(_powerUpSpace);
				}
			}
		}
		
		if(!_powerUpSpace.obsolete)
		{
			_powerUpSpace.Update(FishMain.time, _fry, _offsetX, _offsetY);
			if(_powerUpSpace.obsolete)
			{
				_powerUpSpace.RemoveFromContainer();
				_powerUpSpaceTimer = Defines.POWER_UP_SPACE_SPAWN_TIME + _section;
			}
		}
	}
	
	/// <summary>
	/// Runs the UFO. Its spawn timer is stored in Stats and counts down only while the fry floats
	/// with more than 2.5 s of space time. The UFO spawns within the space band, inset 1.5
	/// amplitudes from each edge, so its bobbing stays inside it.
	/// </summary>
	public void HandleUfo()
	{
		if(_selectingBoosts)
		{
			return;
		}
		
		if(!_ufo.obsolete)
		{
			_ufo.Update(FishMain.time, _offsetX, _offsetY);
			if(_ufo.obsolete)
			{
				_ufo.RemoveFromContainer();
				// A UFO that leaves unboarded retries after 5 s; boarding in HandleCollisions sets
				// 30 s instead.
				Stats.instance.ufoTimer = 5f;
			}
		}
		
		if(Stats.instance.ufoTimer > 0 && _fry.state == FishStates.Floating && _fry.spaceTime > 2.5f)
		{
			Stats.instance.ufoTimer -= FishMain.time;
			if(Stats.instance.ufoTimer < 0)
			{
				if(_ufo.obsolete)
				{
					_ufo.Reset();
					_ufo.baseY = NMRandom.Range(Defines.SKY_HEIGHT + _ufo.amplitude * 1.5f, Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT - _ufo.amplitude * 1.5f);
					_ufo.fry = fry;
					_ufo.Update(0f, _offsetX, _offsetY);
					_fryAndSharkContainer.AddChild(_ufo);
				}
			}
		}
	}
	
	/// <summary>
	/// Updates every plain actor and checks its visibility, sets the per-type flags read by
	/// checkVisibility, and returns obsolete actors to their pools. The loop runs backwards so
	/// Remove does not skip entries.
	/// </summary>
	private void UpdateActiveActors(float time)
	{
		for(int i= _activeActors.Count-1; i>=0; i--)
		{
			Actor a = _activeActors[i];
			
			a.Update(time, _offsetX, _offsetY);
			a.CheckVisibility(_visibleLeft, _visibleRight, _visibleTop, _visibleBottom);

			switch(a.type)
			{
				case ActorTypes.Coin:
					if(a.isVisible)
					{
						_coinsVisible = true;
					}
					break;
				case ActorTypes.Plant_Background:
					// Background plants are tinted 5% of the way from the bottom water colour
					// toward the top colour, so they follow the section's palette.
					a.color = Color.Lerp(_water.colorBottom, _water.colorTop, 0.05f);
					
					if(a.isVisible)
					{
						_plantsBackgroundVisible = true;
					}
					break;
				case ActorTypes.Plant_Foreground:
					a.color = Color.Lerp(Color.white, _water.colorBottom, 0);
					
					if(a.isVisible)
					{
						_plantsForegroundVisible = true;
					}
					break;
				case ActorTypes.SpeedLine:
					SpeedLine s = a as SpeedLine;
					// Line thickness follows the fry's speed mode: 1 for nitro, 0.66 for turbo,
					// 0.33 otherwise.
					if(_fry.isNitroActive)
					{
						s.widthMultiplier = 1;
					}
					else if(_fry.isTurboActive)
					{
						s.widthMultiplier = 0.66f;
					}
					else
					{
						s.widthMultiplier = 0.33f;
					}
					break;
			}
		
			if(a.obsolete)
			{
				switch(a.type)
				{
					case ActorTypes.CoinGroup:
						_coinGroups.PutObject(a as CoinGroup);
						break;
					case ActorTypes.Coin:
						_coins.PutObject(a as Coin);
						break;
					case ActorTypes.Bubble_Small:
						_smallBubbles.PutObject(a as BubbleSmall);
						break;
					case ActorTypes.Speck:
						_specks.PutObject(a as Speck);
						break;
					case ActorTypes.SpeedLine:
						SpeedLine s = a as SpeedLine;
						
						// Height tells which pool a line came from; normal lines are at most 1
						// high.
						if(s.height <= 1)
						{
							_speedLines.PutObject(s);
						}
						else
						{
							_speedLinesHyper.PutObject(s);
						}
						break;
					case ActorTypes.Plant_Background:
						_plantsBackground.PutObject(a as Plant);
						break;
					case ActorTypes.Plant_Foreground:
						_plantsForeground.PutObject(a as Plant);
						break;
					case ActorTypes.Cloud:
						_clouds.PutObject(a as Cloud);
						break;
					case ActorTypes.Dust:
						_dust.PutObject(a as Dust);
						break;
					case ActorTypes.Splash:
						Splash splash = a as Splash;
						// Larger splashes push the surface down when they finish. Force is 0 to
						// -0.15 by scale, so scale 0.5 pushes -0.075 at the splash's wave-local x.
						if(splash.scale > 0.25f)
						{
							float x = splash.x - _water.x + splash.width * 0.5f;
							float force = Mathf.Lerp(0,-0.15f, splash.scale);
							_waves.Push(x,force);
						}
						_splashes.PutObject(splash);
						break;
					case ActorTypes.Shimmer:
						_shimmers.PutObject(a as Shimmer);
						break;
					default:
						Debug.Log ("WARNING: Unknown actor!");
						break;
				}
				// Reset runs before Remove so the pooled object is clean before its next
				// GetObject.
				a.Reset();
				_activeActors.Remove(a);
			}
		}
	}
	
	/// <summary>
	/// Same backward walk for container actors, plus per-type extras. Octopi and swordfish emit
	/// small bubbles, turtles ride half the local wave height, swordfish get the right screen edge,
	/// and a waiting crab releases a bubble.
	/// </summary>
	private void UpdateActiveContainerActors(float time)
	{
		for(int i= _activeContainerActors.Count-1; i>=0; i--)
		{
			ActorContainer a = _activeContainerActors[i];
			
			a.Update(time, _offsetX, _offsetY);
			a.CheckVisibility(_visibleLeft, _visibleRight, _visibleTop, _visibleBottom);

			switch(a.type)
			{
				case ActorTypes.Octopus:
					Octopus o = a as Octopus;
					if(o.isVisible)
					{
						_octopusVisible = true;
					}
					// 25% chance per frame of a bubble during the first 80% of the octopus's Up
					// state.
					if(o.state == OctopusStates.Up && o.stateProgress < 0.8f && NMRandom.Int(100) < 25)
					{
						AddSmallBubble(o.fieldX + NMRandom.Range(-15f,15f),o.fieldY + NMRandom.Range(-10f,10f),0,-100);
					}
					break;
				case ActorTypes.Turtle:
					Turtle t = a as Turtle;
					if(t.isVisible)
					{
						_turtleVisible = true;
					}
					t.waveY = _waves.GetWaveHeight(t.x - _water.x + t.width * 0.5f) * 0.5f;
					break;
				case ActorTypes.Swordfish:
					Swordfish s = a as Swordfish;
					s.screenX = _visibleRight;
					if(s.isVisible)
					{
						_swordfishVisible = true;
					}
					if(s.state != SwordfishStates.Warning && NMRandom.Int(100) < 25)
					{
						AddSmallBubble(s.fieldX,s.fieldY,100,0);
					}
					break;
				case ActorTypes.Jellyfish:
					if(a.isVisible)
					{
						_jellyfishVisible = true;
					}
					break;
				case ActorTypes.Crab:
					if(_crab.state == CrabStates.Waiting)
					{
						AddBubbleFromCrab(_crab,0);
						_crab.ReleaseBubble();
					}
					if(_crab.isVisible)
					{
						_plantsForegroundVisible = true;
					}
					break;
				case ActorTypes.Fish:
					if(Settings.instance.qualityLevel == QualityLevel.High && NMRandom.Int(100) < 3)
					{
						Fish f = a as Fish;
						AddSmallBubble(f.fieldX + NMRandom.Range(-5,5),f.fieldY + NMRandom.Range(-5,5),250,0, false);
					}
					break;
			}
		
			if(a.obsolete)
			{
				switch(a.type)
				{
					case ActorTypes.Asteroid:
						_asteroids.PutObject(a as Asteroid);
						break;
					case ActorTypes.Bubble:
						_bubbles.PutObject(a as Bubble);
						break;
					case ActorTypes.Octopus:
						_octopi.PutObject(a as Octopus);
						break;
					case ActorTypes.Jellyfish:
						_jellyfish.PutObject(a as Jellyfish);
						break;
					case ActorTypes.Turtle:
						_turtles.PutObject(a as Turtle);
						break;
					case ActorTypes.Swordfish:
						_swordfish.PutObject(a as Swordfish);
						break;
					case ActorTypes.Fish:
						_fish.PutObject(a as Fish);
						break;
					// The crab is not pooled; it only leaves the active list so AddCrab can place
					// it again.
					case ActorTypes.Crab:
						
						break;
					case ActorTypes.ScoreMarker:
						_scoreMarkers.PutObject(a as ScoreMarker);
						break;
					default:
						Debug.Log ("WARNING: Unknown actor!");
						break;
				}
				
				_activeContainerActors.Remove(a);
				a.Reset();
			}
		}
	}
	
	/// <summary>
	/// True if a circle around the fry overlaps any enabled shape of the actor: up to two offset
	/// circles and one rectangle. The fry radius is half its width, or the scaled bubble radius
	/// while floating. The Actor overload below repeats this for non-container actors.
	/// </summary>
	private bool FishCollidesWith(ActorContainer actor)
	{
		float r = _fry.width * 0.5f;
		
		if(_fry.state == FishStates.Floating)
		{
			r = _fry.bubble.width * _fry.bubble.scale * 0.5f;
		}
		
		if(actor.useCollisionCircle1)
		{
			if(NMMath.CirclesIntersect(_fry.fieldX, _fry.fieldY, r,
				actor.fieldX + actor.collisionCircle1.x, actor.fieldY + actor.collisionCircle1.y, actor.collisionRadius1))
			{
				return true;
			}
		}
		
		if(actor.useCollisionCircle2)
		{
			if(NMMath.CirclesIntersect(_fry.fieldX, _fry.fieldY, r,
				actor.fieldX + actor.collisionCircle2.x, actor.fieldY + actor.collisionCircle2.y, actor.collisionRadius2))
			{
				return true;
			}
		}
		
		if(actor.useCollisionRect)
		{
			Rect cr = actor.collisionRect;
			
			if(NMMath.RectAndCircleIntersect(actor.fieldX + cr.xMin, actor.fieldX + cr.xMax, actor.fieldY + cr.yMin, actor.fieldY + cr.yMax,
				_fry.fieldX, _fry.fieldY, r))
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool FishCollidesWith(Actor actor)
	{
		float r = _fry.width * 0.5f;
		
		if(_fry.state == FishStates.Floating)
		{
			r = _fry.bubble.width * _fry.bubble.scale * 0.5f;
		}
		
		if(actor.useCollisionCircle1)
		{
			if(NMMath.CirclesIntersect(_fry.fieldX, _fry.fieldY, r,
				actor.fieldX + actor.collisionCircle1.x, actor.fieldY + actor.collisionCircle1.y, actor.collisionRadius1))
			{
				return true;
			}
		}
		
		if(actor.useCollisionCircle2)
		{
			if(NMMath.CirclesIntersect(_fry.fieldX, _fry.fieldY, r,
				actor.fieldX + actor.collisionCircle2.x, actor.fieldY + actor.collisionCircle2.y, actor.collisionRadius2))
			{
				return true;
			}
		}
		
		if(actor.useCollisionRect)
		{
			Rect cr = actor.collisionRect;
			
			if(NMMath.RectAndCircleIntersect(actor.fieldX + cr.xMin, actor.fieldX + cr.xMax, actor.fieldY + cr.yMin, actor.fieldY + cr.yMax,
				_fry.fieldX, _fry.fieldY, r))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Resolves all fry contacts in a fixed order: bottle, section buoy, bubbles, enemies, coins
	/// (including magnet pull), asteroids by fry state, both power-ups and the UFO. It is skipped
	/// entirely after game over.
	/// </summary>
	private void HandleCollisions()
	{
		float r = _fry.width;
		
		if(_fry.state == FishStates.Floating)
		{
			r = _fry.bubble.width * _fry.bubble.scale;
		}
		
		float radius = r * 0.5f;
		
		if(_bottle != null && _bottle.isVisible && !_bottle.touched)
		{
			float bx = _bottle.fieldX;
			// Bottles and buoys keep fieldY = WATER_DEPTH, so adding -WATER_DEPTH yields 0, the
			// water surface, as their hit point.
			float by = _bottle.fieldY + -Defines.WATER_DEPTH;
			
			float bottleFishDist = NMMath.calcSquaredDistance(bx, by, _fry.fieldX, _fry.fieldY);
			// Bottle reach is the fry radius plus the whole bottle height, compared squared.
			float bottleCombinedR = Mathf.Pow(radius + _bottle.height, 2f);
			
			if(bottleFishDist < bottleCombinedR)
			{
				_bottle.touched = true;
			}
		}
		
		if(_sectionMarker != null && !_sectionMarker.hit)
		{
			float sx = _sectionMarker.fieldX;
			float sy = _sectionMarker.fieldY + -Defines.WATER_DEPTH;
			
			float markerFishDist = NMMath.calcSquaredDistance(sx, sy, _fry.fieldX, _fry.fieldY);
			// The buoy counts as touched within the fry radius plus 70% of its width. It is
			// flagged so it is only counted once.
			float markerCombinedR = Mathf.Pow(radius + _sectionMarker.width * 0.7f, 2f);
			
			if(markerFishDist < markerCombinedR)
			{
				_sectionMarker.hit = true;
				SoundPlayer.instance.PlaySound("Bouy_Hit");
				
				Stats.instance.bouysTouchedGame++;
				Stats.instance.bouysTouchedTotal++;
			}
		}		
		
		for(int i=0; i<_bubbles.objects.Count;i++)
		{
			Bubble o = _bubbles.objects[i];
			
			if(o.isVisible)
			{
				// Bubbles fully below the water line (their top under _waterLineY) are water
				// bubbles and hurt the fry; others are air bubbles handled by the fry.
				if(o.fieldY < _waterLineY - o.height * 0.5f)
				{
					if(FishCollidesWith(o))
					{
						AddBurstBubbles(o);
						
						if(FryHit != null && !_fry.boosting && !_fry.isInvincible)
						{
							_difficultyFactorEscape = Defines.DIFFICULTY_FACTOR_HIT;
							FryHit();
						}

						_fry.CollideWithWaterBubble();
						o.obsolete = true;
						AddBubblePop(new Vector2(o.fieldX, o.fieldY), o.width * 0.5f);
						
						if(WaterBubbleHit != null && !_fry.boosting)
						{
							WaterBubbleHit();
						}
					}
				}
				else
				{
					if(FishCollidesWith(o))
					{
						// When the fry does not use the air bubble, it bursts with a splash
						// instead; either way it is consumed.
						if(!_fry.CollideWithAirBubble(o))
						{
							AddSplashBubble(o);
							AddBubblePop(new Vector2(o.fieldX, o.fieldY), o.width * 0.5f);
						}
						
						o.obsolete = true;
					}
				}
			}
		}
		
		for(int i=_activeContainerActors.Count-1; i>=0;i--)
		{
			ActorContainer a = _activeContainerActors[i];
			switch(a.type)
			{
				case ActorTypes.Octopus:
					Octopus o = a as Octopus;
					
					// Each octopus triggers once; touched blocks repeats while the fry stays
					// overlapped.
					if(o.isVisible && o.touched == false)
					{
						if(FishCollidesWith(o))
						{
							o.Touch();
							if(OctopusHit != null && !_fry.boosting)
							{
								SoundPlayer.instance.PlaySound("Squid_Scared");
								SoundPlayer.instance.PlaySound("Voice_Fry_Ink");
								OctopusHit(o);
							}
						}
					}
					break;
				case ActorTypes.Turtle:
					Turtle t = a as Turtle;
					
					if(t.isVisible && t.state == TurtleStates.Normal)
					{
						if(FishCollidesWith(t))
						{
							// Only when the fry's reaction reports a real hit does the screen
							// shake and the turtle react.
							if(_fry.CollideWithTurtle(t))
							{
								_shakeTime = Defines.SHAKE_TIME_ON_HIT;
								
								t.Hit(_fry.fieldX, _fry.fieldY);
								t.Touch();
							}
						}
					}
					break;
				case ActorTypes.Jellyfish:
					Jellyfish j = a as Jellyfish;
					if(j.isVisible && j.touched == false)
					{
						if(FishCollidesWith(j))
						{
							j.Touch();
							if(JellyfishHit != null && !_fry.boosting && !_fry.isInvincible)
							{
								_shakeTime = Defines.SHAKE_TIME_ON_HIT;
								
								_fry.CollideWithJellyfish();
								SoundPlayer.instance.PlaySound("Jellyfish_Hit");
								JellyfishHit();
							}
						}
					}
					break;
				case ActorTypes.Swordfish:
					Swordfish s = a as Swordfish;
					
					if(s.isVisible && s.state == SwordfishStates.Normal)
					{
						if(FishCollidesWith(s))
						{
							if(FryHit != null && !_fry.boosting && !_fry.isInvincible)
							{
								_shakeTime = Defines.SHAKE_TIME_ON_HIT;
								_difficultyFactorEscape = Defines.DIFFICULTY_FACTOR_HIT;
								FryHit();
							}
							
							_fry.CollideWithSwordFish();
							s.Touch();
						}
					}
					break;
				case ActorTypes.Fish:
					Fish f = a as Fish;
					if(FishCollidesWith(f))
					{
						if(!f.touched)
						{
							// Damage and FryHit are skipped while boosting or invincible, but the
							// fish is still marked touched and the fry still reacts.
							if(!_fry.boosting && !_fry.isInvincible)
							{
								_fry.Hit(f.fieldX, f.fieldY);
								
								if(FryHit != null)
								{
									_shakeTime = Defines.SHAKE_TIME_ON_HIT;
									_difficultyFactorEscape = Defines.DIFFICULTY_FACTOR_HIT;
									FryHit();
								}
							}
							
							if(!_fry.boosting)
							{
								Stats.instance.fishAvoidedStreak = 0;
							}
							
							_fry.CollideWithFish();
							f.Touch();
						}
					}
					else
					{
						// Counts a fish as avoided once the fry's left edge passes the fish's
						// right edge, only if the fish was seen on screen and the fish challenge
						// is running. passed stops double counting.
						if(!f.passed && _fishChallenge != null && _fishChallenge.active && _fishChallenge.inProgress && !_fishChallenge.completed
							&& _fry.fieldX - _fry.width * 0.5f > f.fieldX + f.width * 0.5f && f.hasBeenVisible)
						{
							Stats.instance.fishAvoidedStreak++;
							f.passed = true;
							f.Shine();
						}
					}
					break;
			}
		}
		
		for(int i=0; i<_coins.objects.Count;i++)
		{
			Coin o = _coins.objects[i];
			
			if(o.isVisible)
			{
				if(FishCollidesWith(o))
				{
					if(CoinCollected != null)
					{
						CoinCollected(o);
					}
					
					o.obsolete = true;
					
					if(Settings.instance.qualityLevel == QualityLevel.Medium || Settings.instance.qualityLevel == QualityLevel.High)
					{
						ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Coin_Sparkle", _particleContainer);
						emitter.shader = FShader.Additive;
						Effects.InitEmitter_Coin_Collect_Sparkle_Blast(emitter, new Vector2(o.fieldX, o.fieldY), o.width * 2);
						
						emitter = _particleSystem.AddParticleEmitter("Halo", _particleContainer);
						emitter.shader = FShader.Additive;
						Effects.initEmitter_Coin_Collect_Halo_Blast(emitter, new Vector2(o.fieldX ,o.fieldY), 1.5f);
					}
					
					// The coin moves far off to the left at once so no later check this frame or
					// next can collect it again before its obsolete flag is processed.
					o.baseX = -100;
					o.fieldX = -100;
					o.x = -100;
					
					if(o.coinGroup != null)
					{
						o.coinGroup.CollectCoin();
						
						// The last coin of a group completes the group and updates the per-game,
						// record and total counters. The laugh plays only without a magnet.
						if(o.coinGroup.coinCount <= 0)
						{
							if(_fry.magnaticTime <= 0)
							{
								SoundPlayer.instance.PlaySound("Voice_Fry_Laugh");
							}
							
							Stats.instance.coinGroupsCollectedGame++;
							
							if(Stats.instance.coinGroupsCollectedGame > Stats.instance.coinGroupsCollectedRecord)
							{
								Stats.instance.coinGroupsCollectedRecord = Stats.instance.coinGroupsCollectedGame;
							}
							
							Stats.instance.coinGroupsCollectedTotal++;
						}
						o.coinGroup = null;
					}
					
					if(Time.realtimeSinceStartup - _lastCoinTouchTime < 0.2f)
					{
						_coinTouchCombo++;
					}
					else
					{
						_coinTouchCombo = 0;
					}
					
					// Pitch rises 1/12 of 0.05 per combo step on a linear ease, so a combo of 6
					// plays at 1.025.
					SoundPlayer.instance.PlaySound("Coin_Touch",(1f + NMMath.Lerp_clamp_ease(0,0.05f,_coinTouchCombo/12f,EaseMethods.easeMethodLinear)), 1f);
					
					_lastCoinTouchTime = Time.realtimeSinceStartup;
				}
				else
				{
					if(_fry.magnaticTime > 0 && o.state == CoinStates.CoinState_Normal)
					{
						float dist = NMMath.calcSquaredDistance(o.fieldX, o.fieldY, _fry.fieldX, _fry.fieldY);
						// With a magnet, a normal coin within fry radius plus MAGNET_SIZE switches
						// to attracting. HandleCoins then refreshes its target every frame.
						if(dist < Mathf.Pow(radius + Defines.MAGNET_SIZE,2f))
						{
							o.state = CoinStates.CoinState_Attracting;
							o.destX = _fry.fieldX;
							o.destY = _fry.fieldY;
						}
					}
				}
			}
		}
		
		// Asteroid rules depend on state. Floating, any contact pops the bubble. In the UFO, only
		// asteroids in the hyperspace band count, and a hit leaves hyperspace. Flying above the
		// sky, a hit damages unless invincible.
		if(_fry.state == FishStates.Floating)
		{
			for(int i=0; i<_asteroids.objects.Count;i++)
			{
				Asteroid a = _asteroids.objects[i];
				
				float dist = NMMath.calcSquaredDistance(a.fieldX, a.fieldY, _fry.fieldX, _fry.fieldY);
				float d = Mathf.Pow(radius + a.width * 0.45f, 2f);
				
				if(dist < d)
				{
					Bubble b = _fry.bubble;
					
					if(b != null)
					{
						AddBubblePop(new Vector2(_fry.fieldX, _fry.fieldY), b.width * 0.5f);
					}
					
					a.touched = true;
					_fry.CollideWithAsteroid(a);
				}
				else
				{
					// Avoided asteroids are counted only while an asteroid challenge is running,
					// and once per asteroid through passed.
					if(!a.passed && !a.touched && _asteroidChallenge != null && _asteroidChallenge.active && _asteroidChallenge.inProgress && !_asteroidChallenge.completed
						&& _fry.fieldX - radius * 0.5f > a.fieldX + a.width * 0.5f)
					{
						Stats.instance.asteroidsAvoidedTotal++;
						Stats.instance.asteroidsAvoidedStreak++;
						a.passed = true;
						a.Shine();
					}
				}
			}
		}
		else if(_fry.state == FishStates.In_Ufo)
		{
			for(int i=0; i<_asteroids.objects.Count;i++)
			{
				Asteroid a = _asteroids.objects[i];
				
				if(a.fieldY > Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT)
				{
					float dist = NMMath.calcSquaredDistance(a.fieldX, a.fieldY, _fry.fieldX, _fry.fieldY);
					float d = Mathf.Pow(radius + a.width * 0.45f, 2f);
					
					if(!a.touched && dist < d)
					{
						a.touched = true;
						_fry.CollideWithAsteroid(a);
						
						if(SwitchHyperSpace != null)
						{
							SoundPlayer.instance.PlaySound("Hyper_Space_Leave");
							SwitchHyperSpace();
						}
					}
				}
			}
		}
		else if(_fry.state == FishStates.Flying && _fry.fieldY > Defines.SKY_HEIGHT)
		{
			for(int i=0; i<_asteroids.objects.Count;i++)
			{
				Asteroid a = _asteroids.objects[i];
				
				if(a.touched == false && FishCollidesWith(a))
				{
					a.touched = true;
					
					if(!_fry.isInvincible)
					{
						_shakeTime = Defines.SHAKE_TIME_ON_HIT;
						_fry.CollideWithAsteroid(a);
						_fry.Hit(a.fieldX, a.fieldY);
						
						if(FryHit != null)
						{
							_difficultyFactorEscape = Defines.DIFFICULTY_FACTOR_HIT;
							FryHit();
						}
					}
				}
			}
		}
		
		if(!_powerUp.obsolete && !_powerUp.collected)
		{
			float dist = NMMath.calcSquaredDistance(_powerUp.fieldX, _powerUp.fieldY, _fry.fieldX, _fry.fieldY);
			float d = Mathf.Pow(radius + _powerUp.width * 0.5f, 2f);
				
			// Comparing against d × 1.1 in squared terms widens the pickup radius by about 4.9%
			// (the square root of 1.1).
			if(dist < d * 1.1f)
			{
				_fry.CollideWithPowerUp(_powerUp.type);
				_powerUp.Collect();
				
				SoundPlayer.instance.PlaySound("Powerup");
				
				if(PowerUpCollected != null)
				{
					PowerUpCollected(_powerUp);
				}
			}
		}
		
		if(!_powerUpSpace.obsolete && !_powerUpSpace.collected)
		{
			float dist = NMMath.calcSquaredDistance(_powerUpSpace.fieldX, _powerUpSpace.fieldY, _fry.fieldX, _fry.fieldY);
			float d = Mathf.Pow(radius + _powerUpSpace.width * 0.5f, 2f);
				
			if(dist < d * 1.1f)
			{
				_fry.CollideWithPowerUp(_powerUpSpace.type);
				_powerUpSpace.Collect();
				
				SoundPlayer.instance.PlaySound("Powerup");
				
				if(PowerUpCollected != null)
				{
					PowerUpCollected(_powerUpSpace);
				}
			}
		}
		
		// Boarding consumes the UFO at once and sets the next UFO 30 s away.
		if(!_ufo.obsolete && !_ufo.touched && FishCollidesWith(_ufo))
		{
			_fry.CollideWithUfo(_ufo);
			
			_ufo.touched = true;
			_ufo.RemoveFromContainer();
			_ufo.obsolete = true;
			Stats.instance.ufoTimer = 30;
		}
	}
	
	/// <summary>
	/// Keeps attracting coins homing on the fry's current position, since it moves every frame.
	/// </summary>
	private void HandleCoins(float time)
	{
		for(int i=0; i< _coins.objects.Count; i++)
		{
			Coin c = _coins.objects[i];
			if(c.isVisible && c.state == CoinStates.CoinState_Attracting)
			{
				c.destX = _fry.fieldX;
				c.destY = _fry.fieldY;
			}
		}
	}
	
	/// <summary>
	/// Scatters six small bubbles outward from a popped bubble. Each direction is the offset from
	/// the centre, normalised and scaled to the bubble width, so faster fragments come from bigger
	/// bubbles.
	/// </summary>
	private void AddBurstBubbles(Bubble target)
	{
		for(int i=0; i<6; i++)
		{
			BubbleSmall bubble = _smallBubbles.GetObject();
			
			if(bubble.container == null)
			{
				_smallBubbleContainer.AddChild(bubble);
			}
			
			bubble.fieldX = target.fieldX + NMRandom.Range(-target.width * 0.25f, target.width * 0.25f);
			bubble.fieldY = target.fieldY + NMRandom.Range(-target.width * 0.25f, target.width * 0.25f);
			bubble.dir = new Vector2(bubble.fieldX - target.fieldX, bubble.fieldY - target.fieldY);
			bubble.dir = bubble.dir.normalized;
			bubble.dir *= target.width;
			bubble.baseX = bubble.fieldX;
			bubble.doWobble = false;
			bubble.scale = NMRandom.Range(0.8f,1.5f);
			bubble.life = NMRandom.Range(2f, 5f);
			bubble.Update(0f, _offsetX, _offsetY);
		
			_activeActors.Add(bubble);
		}
	}
	
	/// <summary>
	/// Buoys bob with the local wave height and angle, taken at their x relative to the water
	/// sprite. They return to the pool once their x passes the left screen edge.
	/// </summary>
	private void UpdateBoostBuoys()
	{
		for(int i= _boostBuoys.objects.Count-1; i>=0; i--)
		{
			BoostBuoy b = _boostBuoys.objects[i];
			
			b.waterHeight = _waves.GetWaveHeight(b.x - _water.x);
			b.waterAngle = _waves.GetWaveAngle(b.x - _water.x);
			
			b.Update(_offsetX,_offsetY);
			
			if(b.x < -Futile.screen.halfWidth)
			{
				_boostBuoys.PutObject(b);
				b.RemoveFromContainer();
			}
		}
	}
	
	private void UpdateRays()
	{
		for(int i= _rays.objects.Count-1; i>=0; i--)
		{
			Ray r = _rays.objects[i];
			r.Update(0f, offsetX, offsetY);
			
			// Rays show only with the water layer and are hidden once faded below 0.02 alpha.
			r.isVisible = _water.isVisible;
			
			if(r.alpha <= 0.02f || r.obsolete)
			{
				r.isVisible = false;
			}
			
			if(r.obsolete)
			{
				_rays.PutObject(r);
			}
		}
	}
	
	/// <summary>
	/// High quality only. On the boost screen rays fade in anywhere on screen every 0.1-1 s; in
	/// play they enter 1.3 widths ahead every 0.05-0.5 s.
	/// </summary>
	private void AddRay()
	{
		if(Settings.instance.qualityLevel != QualityLevel.High)
		{
			return;
		}
		_nextRayIn -= FishMain.time;
		if(_nextRayIn <= 0)
		{
			Ray ray = _rays.GetObject();
			ray.Reset();
			
			if(_selectingBoosts)
			{
				ray.fieldX = NMRandom.Range(_offsetX, _offsetX + _visibleWidth);
				ray.fadeIn = true;
			}
			else
			{
				ray.fieldX = _offsetX + _visibleWidth * 1.3f;
			}
			
			ray.fieldY = 0;
			ray.Update(0f, _offsetX, _offsetY);
			if(ray.stage == null)
			{
				_rayContainer.AddChild(ray);
			}
			
			_nextRayIn = _selectingBoosts ? NMRandom.Range(0.1f,1) : NMRandom.Range(0.05f,0.5f);
		}
	}

	/// <summary>
	/// Emits splashes while the fry has splash time left, one every 0.025-0.075 s. Size grows with
	/// the remaining fraction: at half of maxSplashTime, scales range 0.375-0.75.
	/// </summary>
	private void AddSplashFish(Fry fish)
	{
		if(fish.splashTime < 0)
		{
			return;
		}
		
		_nextSplashIn -= FishMain.time;
		
		if(_nextSplashIn > 0)
		{
			return;
		}
		
		Splash splash  = _splashes.GetObject();
		float t = _fry.splashTime / _fry.maxSplashTime;
		float minScale = Mathf.Lerp(0.25f, 0.50f, Mathf.Clamp01(t));
		float maxScale = Mathf.Lerp(0.5f, 1, Mathf.Clamp01(t));
		
		splash.layer = _splashContainer;
		splash.fieldX = fish.fieldX + NMRandom.Range(-fish.width * 0.25f, fish.width * 0.25f);
		splash.fieldY = fish.fieldY + NMRandom.Range(-fish.width * 0.25f, fish.width * 0.25f);
		// Direction is scaled to almost nothing, so these splashes barely drift.
		splash.dirX = -fish.dir.x * 0.000001f;
		splash.dirY = -fish.dir.y * 0.000001f;
		splash.scale = NMRandom.Range(minScale,maxScale);
		splash.scaleX = splash.scale * NMRandom.Range(0.7f, 1.3f);
		splash.scaleY = splash.scale * NMRandom.Range(0.7f, 1.3f);
		
		splash.color = _water.colorTop;
		splash.rotation = NMRandom.Float(360f);
		splash.waterY = _waterLineY;
		splash.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(splash);

		_nextSplashIn = NMRandom.Range(0.025f,0.075f);
	}
	
	/// <summary>
	/// Splash burst where the fry crosses the surface. Forces below 0.4 make none; otherwise the
	/// count is lerp(0,10,force) truncated, so 0.65 gives 6. Spread angles lean forward of straight
	/// down by -0.15π to +0.25π, and speed scales with force.
	/// </summary>
	private void AddSplashWater(float x, float force)
	{
		if(force < 0.4f)
		{
			return;
		}
		
		int nrOfSplashes = (int)Mathf.Lerp(0,(Defines.MYTHICAL_MODE ? 10 : 10),Mathf.Clamp01(force));
		float minScale = Mathf.Lerp(0.1f, 0.30f, Mathf.Clamp01(force));
		float maxScale = Mathf.Lerp(0.40f, 0.60f, Mathf.Clamp01(force));
		float baseRotation = -Mathf.PI * 0.5f;
		float speed = force * 100 * Defines.BASE_SIZE;
		
		for(int i=0; i<nrOfSplashes; i++)
		{
			Splash splash  = _splashes.GetObject();
			
			splash.scale = NMRandom.Range(minScale,maxScale);
			splash.scaleX = splash.scale * NMRandom.Range(0.7f,1.3f);
			splash.scaleY = splash.scale * NMRandom.Range(0.7f,1.3f);
			
			float angle = baseRotation +  NMRandom.Range((Mathf.PI * -1.2f)/ 8f, (Mathf.PI * 2f)/ 8f);
			float speedMod = speed * NMRandom.Range(0.2f, 1f - splash.scale * 0.5f);
			
			splash.dirX = Mathf.Cos(angle) * speedMod;
			splash.dirY = Mathf.Sin(angle) * speedMod;
			splash.layer = _splashContainer;
			splash.fieldX = x + Mathf.Cos(angle) * _fry.width * 0.25f;
			splash.fieldY = 0;
			splash.color = _water.colorTop;
			splash.rotation = NMRandom.Float(360f);
			splash.waterY = _waterLineY;
			
			splash.Update(0f, offsetX, offsetY);
			
			_activeActors.Add(splash);
		}
		
		ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Bubble_Small", _fryAndSharkContainer);
		Effects.InitEmitter_Fish_Splash(emitter, new Vector2(_fry.fieldX, _fry.fieldY), 10);
	}
	
	/// <summary>
	/// Burst on an air bubble the fry did not use, thrown upward within ±3π/8 of vertical from just
	/// above the bubble centre.
	/// </summary>
	private void AddSplashBubble(Bubble bubble)
	{
		int nrOfSplashes = NMRandom.Range(5,9);
		float minScale = 0.25f;
		float maxScale = 0.5f;
		float baseRotation = Mathf.PI * 0.5f;
		float speed = 20 * Defines.BASE_SIZE;
		
		for(int i=0; i<nrOfSplashes; i++)
		{
			Splash splash  = _splashes.GetObject();
			
			splash.scale = NMRandom.Range(minScale,maxScale);
			splash.scaleX = splash.scale * NMRandom.Range(0.7f,1.3f);
			splash.scaleY = splash.scale * NMRandom.Range(0.7f,1.3f);
			
			float angle = baseRotation +  NMRandom.Range((Mathf.PI * -3f)/ 8f, (Mathf.PI * 3f)/ 8f);
			float speedMod = speed * NMRandom.Range(0.2f, 1f - splash.scale * 0.5f);
			
			splash.dirX = Mathf.Cos(angle) * speedMod;
			splash.dirY = Mathf.Sin(angle) * speedMod;
			splash.layer = _splashContainer;
			splash.fieldX = bubble.fieldX + Mathf.Cos(angle) * bubble.width * 0.25f;
			splash.fieldY = bubble.fieldY + bubble.height * 0.1f;
			splash.color = _water.colorTop;
			splash.rotation = NMRandom.Float(360f);
			splash.waterY = _waterLineY;
			
			splash.Update(0f, offsetX, offsetY);
			
			_activeActors.Add(splash);
		}
	}
	
	private void AddCloud(float x, float y)
	{
		Cloud cloud = _clouds.GetObject();

		cloud.layer = _fryAndSharkContainer;
		cloud.alpha = 0.75f;
		cloud.fieldX = x;
		cloud.fieldY = y;
		cloud.speed = NMRandom.Range(50f, 100f);
		// A random sign mirrors about half the clouds; scaleY takes the magnitude so they never
		// flip vertically.
		cloud.scaleX = NMRandom.Range(0.8f ,1f) * (NMRandom.Int(100) < 50 ? -1 : 1);
		cloud.scaleY = Mathf.Abs(cloud.scaleX);
		cloud.anchorX = 0;
		
		switch(NMRandom.Int(3))
		{
			case 0:
				cloud.SetElementByName("Cloud_0");
			break;		
			case 1:
				cloud.SetElementByName("Cloud_1");
			break;		
			case 2:
				cloud.SetElementByName("Cloud_2");
			break;		
		}
		
		cloud.UpdateLocalVertices();
		cloud.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(cloud);
	}
	
	/// <summary>
	/// Places one coin and registers it with its group so the group knows when all coins are
	/// collected. From the double and triple start sections a coin may be worth 2 (33%), then 3
	/// (25%), with the second roll overriding. _furthestCoinX becomes this coin's x.
	/// </summary>
	private Coin AddCoin(
		CoinGroup coinGroup, 
		float x, float y, 
		float amplitudeX, float amplitudeY, 
		float offset, float rotationSpeed, 
		float baseSpeed)
	{
		Coin coin = _coins.GetObject();
		
		if(coin.container == null)
		{
			_coinsContainer.AddChild(coin);
		}
		
		coin.fieldX = x;
		coin.fieldY = y;
		coin.baseX = x;
		coin.baseY = y;
		coin.amplitudeX = amplitudeX;
		coin.amplitudeY = amplitudeY;
		coin.rotationOffset = offset;
		coin.rotationSpeed = rotationSpeed;
		coin.coinGroup = coinGroup;
		coin.baseSpeed = baseSpeed;

		coinGroup.AddCoin();

		if(_section >= Defines.DOUBLE_COIN_START_SECTION && NMRandom.Int(100) < 33)
		{
			coin.coinValue = 2;
		}
		
		if(_section >= Defines.TRIPLE_COIN_START_SECTION && NMRandom.Int(100) < 25)
		{
			coin.coinValue = 3;
		}
		
		coin.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coin);
		_furthestCoinX = x;
		return coin;
	}
	
	/// <summary>
	/// Lays a row-major grid shape (index j × width + i) centred on x, y with 25 units between
	/// coins. Cells with a value above 0 get a coin, and phase (i+j)/size ripples the bob
	/// diagonally across the shape.
	/// </summary>
	private void AddCoinGroupShape(float x, float y, int[] shape, int shapeWidth, int shapeHeight)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		
		
		int coinSpacing = 25;
		
		int shapeSize = shapeWidth * shapeHeight;
		
		float baseX = x - ((shapeWidth * coinSpacing) * 0.5f);
		float baseY = y - ((shapeHeight * coinSpacing) * 0.5f);
		
		
		for(int i=0; i<shapeWidth; i++)
		{
			for(int j=0; j<shapeHeight; j++)
			{
				int idx = j*shapeWidth+i;
				if(shape[idx] > 0)
				{
					AddCoin(coinGroup, baseX + i*coinSpacing, baseY + j*coinSpacing, 2, 5, (i+j) * (1f/shapeSize), 0.5f, 0);
				}
			}
		}
		
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// A centre coin plus five orbiting at radius 25, with phases 0 to 0.8 in 0.2 steps.
	/// </summary>
	private void AddCoinGroupFlower(float x, float y)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		AddCoin(coinGroup, x, y, 0,0 , 0, 0.5f, 0);
		float spacing = 0.2f;
		float spread = 25;
		AddCoin(coinGroup, x, y, spread, spread, spacing * 0, 0.5f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 1, 0.5f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 2, 0.5f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 3, 0.5f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 4, 0.5f, 0);
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// A centre coin, five inner coins at radius 25 and five outer at 45, the outer phases shifted
	/// by 0.1 to sit between the inner ones.
	/// </summary>
	private void AddCoinGroupStar(float x, float y)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		AddCoin(coinGroup, x, y, 0,0, 0,0.5f,0);
		
		float spacing = 0.2f;
		float spread = 25;
		AddCoin(coinGroup, x, y, spread,spread, spacing * 0, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread,spread, spacing * 1, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread,spread, spacing * 2, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 3, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 4, 0.25f, 0);
		
		spread *= 1.8f;
		AddCoin(coinGroup, x, y, spread,spread, spacing * 0.5f, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread,spread, spacing * 1.5f, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread,spread, spacing * 2.5f, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 3.5f, 0.25f, 0);
		AddCoin(coinGroup, x, y, spread, spread, spacing * 4.5f, 0.25f, 0);
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// Three coins spread over the water column above depth. For depth -310, spacing is 100 and the
	/// coins sit near -260, -160 and -60, each jittered by ±40 vertically and ±0.4 spacing
	/// horizontally.
	/// </summary>
	private void AddCoinGroupSpeck(float x, float depth)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = depth;
		coinGroup.layer = _backgroundContainer;
		float spacing = -depth / 3.1f;
		
		for(int i=0; i<3; i++)
		{
			AddCoin(coinGroup, x + NMRandom.Range(-Defines.OBSTACLE_SPACING * 0.4f, Defines.OBSTACLE_SPACING * 0.4f),
				depth + spacing * 0.5f + (spacing * i) + NMRandom.Range(-spacing * 0.4f, spacing * 0.4f), NMRandom.Float(5), NMRandom.Float(5), NMRandom.Float(5), 0.5f, 0);	
		}
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// Twelve coins 30 apart in a line with a travelling bob phase. After the loop _furthestCoinX
	/// is the last coin (x + 330), and one spacing more keeps the next group clear.
	/// </summary>
	private void AddCoinGroupString(float x, float y, float amplitude, float baseSpeed = 0)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		int nrOfCoins = 12;
		int s = 30;
		
		for(int i=0; i<nrOfCoins; i++)
		{
			 float cx = x + i * s;
			AddCoin(coinGroup, cx, y, 0, amplitude, i * (1f/nrOfCoins), 0.5f, baseSpeed);
		}
		
		_furthestCoinX += s;
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// Eleven coins stepping 30 right and 30 up or down each, forming a diagonal.
	/// </summary>
	private void AddCoinGroupStringVertical(float x, float y, bool up)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		int nrOfCoins = 11;
		int s = 30;
		float cy = y;
		for(int i=0; i<nrOfCoins; i++)
		{
			 float cx = x + i * s;
			AddCoin(coinGroup, cx, cy, 0, 12, i * (1f/nrOfCoins), 0.5f, 0);
			
			if(up)
			{
				cy += s;
			}
			else
			{
				cy -= s;
			}
		}
		
		_furthestCoinX += s;
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// Seven pairs of coins 30 apart, 12 above and 12 below the centre line.
	/// </summary>
	private void AddCoinGroupDoubleString(float x, float y)
	{
		CoinGroup coinGroup = _coinGroups.GetObject();
		coinGroup.coinCount = 0;
		coinGroup.fieldX = x + 50f;
		coinGroup.fieldY = y;
		coinGroup.layer = _backgroundContainer;
		int nrOfCoins = 7;
		int s = 30;
		for(int i=0; i<nrOfCoins; i++)
		{
			 float cx = x + i * s;
			AddCoin(coinGroup, cx, y + s * 0.4f, 0, 6, i * (1f/nrOfCoins), 0.5f, 0);
			AddCoin(coinGroup, cx, y - s * 0.4f, 0, 6, i * (1f/nrOfCoins), 0.5f, 0);
		}
		
		_furthestCoinX += s;
		coinGroup.Update(0f, _offsetX, _offsetY);
		
		_activeActors.Add(coinGroup);
	}
	
	/// <summary>
	/// Both ends exclusive, so a slot exactly at the bonus start is not inside it.
	/// </summary>
	private bool InBonus(float xx)
	{
		return xx > _coinBonusLocation && xx < _coinBonusLocation + _coinBonusLength;
	}
	
	/// <summary>
	/// The bonus stretch widened by 0.1 section on each side. CreateCoins uses it to keep normal
	/// coin groups out of the margins.
	/// </summary>
	private bool CloseToBonus(float xx)
	{
		float offset = Defines.SECTION_SIZE * 0.1f;
		
		return xx > _coinBonusLocation - offset && xx < _coinBonusLocation + _coinBonusLength + offset;
	}
	
	/// <summary>
	/// Coins appear only in the middle 80% of a section (progress between 0.1 and 0.9), and the
	/// last 30% of section 0 is empty during the first tutorial step. Slots in the bonus stretch
	/// always get a three-coin column; otherwise the section's layout is rolled at 10% once the
	/// slot passes _furthestCoinX.
	/// </summary>
	private void CreateCoins(float xx, float depth)
	{
		if(_sectionProgress < 0.1f || _sectionProgress > 0.9f)
		{
			return;
		}
		
		if(_section == 0 && _sectionProgress > 0.7f && Stats.instance.currentTutorialStep <= 0)
		{
			return;
		}
		
		if(InBonus(xx))
		{
			AddCoinGroupSpeck(xx + Defines.OBSTACLE_SPACING * 0.5f, depth);
			return;
		}
		else if(CloseToBonus(xx))
		{
			return;
		}
		
		// Groups are placed between one spacing above the floor and one spacing below the surface.
		float highY = depth + Defines.OBSTACLE_SPACING;
		
		float lowY = -Defines.OBSTACLE_SPACING;
		
		switch(_coinGroupTypeInCurrentSection)
		{
			case 1:
				if(_furthestCoinX < xx + Defines.OBSTACLE_SPACING * 0.5f && NMRandom.Int(100) < 10)
				{
					if(_verticalFlip)
					{
						AddCoinGroupStringVertical(xx + Defines.OBSTACLE_SPACING * 0.5f, highY, _verticalFlip);
					}
					else
					{
						AddCoinGroupStringVertical(xx + Defines.OBSTACLE_SPACING * 0.5f, NMRandom.Range(-Defines.OBSTACLE_SPACING * 0.5f, -Defines.OBSTACLE_SPACING),_verticalFlip);
					}
		
					_verticalFlip = !_verticalFlip;
					_furthestCoinX += Defines.OBSTACLE_SPACING * 2;
				}
			break;
			case 2:
				if(_furthestCoinX < xx + Defines.OBSTACLE_SPACING * 0.5f && NMRandom.Int(100) < 10)
				{
					AddCoinGroupString(xx + Defines.OBSTACLE_SPACING * 0.5f, NMRandom.Range(highY, lowY), 12, 0);
					_furthestCoinX += Defines.OBSTACLE_SPACING;
				}
			break;
			case 3:
				if(_furthestCoinX < xx + Defines.OBSTACLE_SPACING * 0.5f && NMRandom.Int(100) < 10)
				{
					AddCoinGroupDoubleString(xx + Defines.OBSTACLE_SPACING * 0.5f, NMRandom.Range(highY, lowY));
					_furthestCoinX += Defines.OBSTACLE_SPACING;
				}
			break;
			default:
				if(_furthestCoinX < xx + Defines.OBSTACLE_SPACING * 0.5f && NMRandom.Int(100) < 10)
				{
					AddCoinGroupFlower(xx + Defines.OBSTACLE_SPACING * 0.5f, NMRandom.Range(highY, lowY));
				}
			break;
		}
	}
	
	/// <summary>
	/// Rolls a swordfish spawn from swordChance, halved in the second half of a section (progress
	/// under 0.5). It needs four spacings since the last one, fewer than three swordfish in the
	/// pool's list, no power-up on screen, and a fry that is neither boosting nor eaten.
	/// </summary>
	private void CreateSwordfish(float xx)
	{
		int section = _section;
		section = section >= 20 ? (section % 10)+10 : section;
		
		int can = swordChance[section];
		
		if(_sectionProgress < 0.5f)
		{
			can = (int)(can * 0.5f);
		}
		
		if(xx >= _lastSwordfishX + Defines.OBSTACLE_SPACING * 4 && _swordfish.objects.Count < 3 && _powerUp.obsolete && NMRandom.Int(100) < can * _difficultyFactorEscape && !_fry.boosting && _fry.state != FishStates.Eaten)
		{
			// Spawns at the fry's depth, but never shallower than two spacings below the surface.
			float y = Mathf.Min(_fry.fieldY, -Defines.OBSTACLE_SPACING * 2);
			
			AddSwordfish(xx,y);
			_lastSwordfishX = xx;
		}
	}
	
	/// <summary>
	/// Fills obstacle slots one OBSTACLE_SPACING apart from the last processed slot up to distance.
	/// Each slot rolls scenery, a crab, coins, fish, bubbles, octopus, jellyfish, turtle, swordfish
	/// and asteroids. After game over only plants are added, and during boost selection nothing is.
	/// </summary>
	private void CreateActorsUpToDistance(float distance)
	{
		if(_selectingBoosts)
		{
			return;
		}
		
		float distanceMeters = distance / Defines.METER;
		
		// Novice easing: a distance record at or below the START measure gives full
		// DIFFICULTY_FACTOR_NOVICE_MAX, and at or beyond END gives 1. Within a run the factor then
		// eases to 1 as the run distance reaches DIFFICULTY_FACTOR_NOVICE_ENDS_AT_DISTANCE metres.
		float difficultyNoviceModifier = Mathf.Clamp01((Stats.instance.distanceRecord - Defines.DIFFICULTY_FACTOR_NOVICE_MEASURE_DISTANCE_START) / (Defines.DIFFICULTY_FACTOR_NOVICE_MEASURE_DISTANCE_END - Defines.DIFFICULTY_FACTOR_NOVICE_MEASURE_DISTANCE_START));
		float difficultyFactorNoviceMax = Mathf.Lerp(Defines.DIFFICULTY_FACTOR_NOVICE_MAX, 1, difficultyNoviceModifier);
		float t = Mathf.Clamp01(distanceMeters / Defines.DIFFICULTY_FACTOR_NOVICE_ENDS_AT_DISTANCE);
		_difficultyFactorNovice = Mathf.Lerp(difficultyFactorNoviceMax, 1.0f, t);
		
		_difficultyFactor = _difficultyFactorEscape * _difficultyFactorNovice;
		
		// Slots are whole numbers because the loop counter is an int; _obstaclesCreatedUpTo is
		// truncated the same way.
		int xx = (int)_obstaclesCreatedUpTo + (int)Defines.OBSTACLE_SPACING;
		
		for(int x = xx; x < distance; x+=(int)Defines.OBSTACLE_SPACING)
		{
			bool hasOyster = InBonus(x);
			
			int nSection = _section;
			// nSection caps fish scaling at section 12, while srSection folds 20+ back into 10..19
			// for the chance tables.
			nSection = nSection > 12 ? 12 : nSection;
			
			int srSection = _section;
			srSection = srSection >= 20 ? (srSection % 10) + 10 : srSection;
			
			float wx = x - _offsetX - _bottom.x;
			// Floor height at this slot, from the bottom strip's profile at the slot's
			// screen-local x.
			float bottomY = Defines.WATER_DEPTH + _bottom.GetBottomHeightOnPos(wx);
			
			bool plants = true;
			bool rays = true;
			
			if(Stats.instance.currentTutorialStep == 0 && _section <= 0)
			{
				if(_sectionProgress > 0.4f)
				{
					plants = false;
				}
				
				if(_sectionProgress > 0.6f)
				{
					rays = false;
				}
			}
			
			if(Stats.instance.currentTutorialStep == 1 && _section <= 0 && _sectionProgress > 0.7f)
			{
				rays = false;
			}
			
			// No fish spawn in the first 50 m of a run.
			if(Stats.instance.distanceGame < 50)
			{
				rays = false;
			}
			
			bool crab = false;
			
			if(_section > 0)
			{
				// Crab chance in percent is (int)(section × 0.25 + waterTime × 0.075); section 8
				// with 40 s in water gives 5. It is blocked in the bonus stretch or while
				// difficulty is eased below 0.8.
				if(NMRandom.Int(100) < (int)(_section * 0.25f + _fry.waterTime * 0.075f) && !hasOyster)
				{
					if(_difficultyFactor >= 0.8f)
						crab = true;
				}
			}
			
			if(Settings.instance.qualityLevel != QualityLevel.Low && NMRandom.Int(100) < 50)
			{
				float wwx = x - _offsetX - _bottomBackground.x;
				float backgroundHeight = _bottomBackground.GetBottomHeightOnPos(wwx);
				AddBackgroundPlant(x, backgroundHeight);
			}
			
			float localBottomY = bottomY - Defines.WATER_DEPTH;
			
			float rotation = 180 + _bottom.getBottomAngleOnPos(wx);
			
			// A crab slot gets no floor plants so the crab is not hidden.
			if(!crab && NMRandom.Int(100) < 35)
			{
				AddPlant(x, localBottomY, rotation);
			}
			
			if(!crab && NMRandom.Int(100) < 75)
			{
				AddPlantForeground(x, localBottomY, rotation);
			}
			
			// Game over keeps scenery flowing but skips every obstacle and coin.
			if(_state == FieldStates.Game_Over)
			{
				// no rocks or bubbles
				
				_obstaclesCreatedUpTo = x;
				continue;
			}
			
			if(crab)
			{
				float crabY = bottomY - Defines.WATER_DEPTH;
				float crabRotation = 180 + _bottom.getBottomAngleOnPos(wx);

				Crab c = AddCrab(x, crabY-25, crabRotation);
				
				if(c != null)
				{
					// The crab is parented only long enough to place its pre-risen bubbles, from
					// section 5 and again from section 10, and is then detached.
					c.layer.AddChild(c);
					if(_section > 4)
					{
						AddBubbleFromCrab(_crab,0.4f);
					}
					if(_section > 9)
					{
						AddBubbleFromCrab(_crab,1.65f);
					}
					_crab.ReleaseBubble();
					c.RemoveFromContainer();
				}
			}
			
			// In the UFO, coin strings follow a lane. Their base speed eases from 280 to 0 over 30
			// s of UFO time, and a different next lane is chosen right away so asteroids can avoid
			// both.
			if(_fry.state == FishStates.In_Ufo)
			{
				if(_furthestCoinX < x && NMRandom.Int(100) < 10)
				{
					_currentCoinLane = _nextCoinLane;
					float y = _fry.CalcLaneY(_currentCoinLane);
					
					AddCoinGroupString(x, y, 6, Mathf.Lerp(280,0,_fry.ufoTime/30f));
					_furthestCoinX += Defines.OBSTACLE_SPACING;
					
					while(_nextCoinLane == _currentCoinLane)
					{
						_nextCoinLane = NMRandom.Int(5);
					}
				}
			}
			else
			{
				CreateCoins(x,bottomY);
			}
			
			
			// Fish chance scales with section: section 0 spans 8 to 16, section 12 and up 50 to
			// 100. It climbs from the low value at a section's start to the high value at its end,
			// with a floor of 7, then is multiplied by _difficultyFactor. Section 2 at mid-section
			// gives int(22.5) = 22.
			float highSS = 9 + (nSection + 1) * 7;
			float lowSS = highSS * 0.5f;
			
			float sectionChance = (int)NMMath.Lerp(lowSS,highSS,1f - _sectionProgress);
			sectionChance = Math.Max(7,sectionChance);
			
			float lastFishY = Defines.WATER_DEPTH; // init with value that wont't be under water
			bool spawnedFish = false;
			
			if(!crab && rays && NMRandom.Int(100) < sectionChance * _difficultyFactor)
			{
				
					float yes = -Defines.OBSTACLE_SPACING * 0.5f;
					
					// After more than 2 s without swimming, the shallowest fish depth slides from
					// the surface down to 55% of the floor depth over the next 3 s.
					if(_fry.noSwimTime > 2)
					{
						yes = Mathf.Lerp(0, bottomY * 0.55f, Mathf.Clamp01((_fry.noSwimTime-2)/3));
					}
					
					float y = NMRandom.Range(bottomY + Defines.OBSTACLE_SPACING, yes);
					
					// While on autopilot, a fish rolled within 1.5 spacings of the fry is rerolled
					// to the far side of it.
					if(_fry.autoPilotTime > 0 && Mathf.Abs(_fry.fieldY - y) < Defines.OBSTACLE_SPACING * 1.5f)
					{
						if(y < _fry.fieldY)
						{
							y = NMRandom.Range(bottomY, _fry.fieldY - Defines.OBSTACLE_SPACING * 1.5f);
						}
						else
						{
							y = NMRandom.Range(_fry.fieldY,yes);
						}
					}
					
					Fish fish = AddFish(x, y, !InBonus(x));
					
					lastFishY = fish.fieldY;
					spawnedFish = true;
					
			}
			
			// Extra deep fish for players who have not touched in over 5 s. It needs deep enough
			// water, no shallow fish this slot, no autopilot, and no escape easing.
			if(rays && _lastTouchDelta > 5 && _fry.noSwimTime < 5 && bottomY < -_water.height && NMRandom.Int(100) < 50 && lastFishY < -_water.height * 0.5f && _fry.autoPilotTime <= 0 && _difficultyFactorEscape >= 1)
			{
				AddFish(x, NMRandom.Range(-Defines.OBSTACLE_SPACING * 4, -Defines.OBSTACLE_SPACING),false);
			}

			// Every Nth slot is a forced gap with no air bubble, where N = max(12 - section, 3).
			// Section 0 offers 11 of 12 slots, and from section 9 on, 2 of 3.
			_airBubbleSkipCounter--;
			
			if(_airBubbleSkipCounter > 0)
			{
				float min = 0;
				if(_lastTouchDelta > 8)
				{
					// After 8 s without a touch, the lowest bubble height rises 50 units per extra
					// second, capped at half the sky height; 10 s idle gives 100.
					min = (_lastTouchDelta - 8) * 50f;
					min = Mathf.Clamp(min, 0, Defines.SKY_HEIGHT * 0.5f);
				}
				
				float baseChance = 80 - _section * 0.5f;
				float normalMax = Defines.SKY_HEIGHT * 0.5f;
				float spaceMax = Defines.SKY_HEIGHT - Defines.OBSTACLE_SPACING;
				float max = spaceMax;
				
				// Near space or spinning downward, bubbles stay three spacings lower and are a
				// third as likely. In the air the ceiling rises toward the space edge over 2 s and
				// the floor rises over 4 s; back in water the ceiling settles toward half the sky
				// height over 2 s.
				if(_fry.spaceTime > 0 || (_fry.isSpinning && _fry.spinDirection < 0))
				{
					max -= Defines.OBSTACLE_SPACING * 3;
					
					baseChance *= 0.33f;
				}
				else if(_fry.airTime > 0)
				{
					max = Mathf.Lerp(normalMax, spaceMax, Mathf.Clamp01(_fry.airTime / 2));
					min = Mathf.Lerp(min, min + Defines.OBSTACLE_SPACING * 3, Mathf.Clamp01(_fry.airTime / 4));
				}
				else if(_fry.waterTime > 0)
				{
					max = Mathf.Lerp(spaceMax, normalMax, Mathf.Clamp01(_fry.waterTime / 2));
				}
				
				if(InBonus(x))
				{
					baseChance *= 0.25f;
				}
				
				if(Stats.instance.currentTutorialStep == 2 && Stats.instance.nitrosTotal <= 0)
				{
					baseChance += 20;
				}

				if( plants && NMRandom.Int(100) < baseChance)
				{
					AddBubble(x, NMRandom.Range(min, max));
				}
			}
			else
			{
				_airBubbleSkipCounter = 12 - _section;
				_airBubbleSkipCounter = Math.Max(_airBubbleSkipCounter, 3);
			}


			// Space bubble chance eases from 25% down to 10% over the first 2 s in space. It gets
			// +12 early in a run without nitro and +13 for players who have never used nitro.
			float s = Mathf.Lerp(25, 10, _fry.spaceTime / 2);
			
			if(Stats.instance.nitrosGame <= 0 && _section < 4)
			{
				s += 12;
			}
			
			if(Stats.instance.nitrosTotal <= 0)
			{
				s += 13;
			}
			
			if(NMRandom.Int(100) < s)
			{
				float minY = Defines.SKY_HEIGHT;
				float maxY = minY + Defines.SPACE_HEIGHT;
				
				// Outside space, bubbles stay in the lowest 40% of the space band; in space they
				// start two spacings above its bottom edge.
				if(_fry.spaceTime <= 0){
					maxY = minY + Defines.SPACE_HEIGHT * 0.4f;
				}
				else {
					minY += Defines.OBSTACLE_SPACING * 2;	
				}
			
				AddBubble(x, NMRandom.Range(minY, maxY));
			}

			// Octopus and jellyfish never share a slot with a fish, and jellyfish stay out of the
			// bonus stretch.
			if(!spawnedFish && NMRandom.Int(100) < squidChance[srSection] * _difficultyFactor)
			{
				AddOctopus(x, NMRandom.Range(bottomY + Defines.OBSTACLE_SPACING, -Defines.OCTOPUS_AMPLITUDE));
			}
			
			if(!spawnedFish && !hasOyster && NMRandom.Int(100) < jellyChance[srSection] * _difficultyFactor)
			{
				AddJellyfish(x, NMRandom.Range(bottomY + Defines.OBSTACLE_SPACING * 2, -Defines.OBSTACLE_SPACING));
			}
			
			if(_skipTurtle)
			{
				_skipTurtle = false;
			}
			else if(NMRandom.Int(100) < turtleChance[srSection] * _difficultyFactor && _fry.state != FishStates.Eaten)
			{
				_skipTurtle = true;
				// Turtles spawn at y 0, on the surface.
				AddTurtle(x, 0);
			}

			if(!hasOyster)
			{
				CreateSwordfish(x);
			}
			if(_fry.state == FishStates.In_Ufo)
			{
				float p = Mathf.Lerp(10, 60, _fry.ufoTime / 40f);
				
				// Asteroids always come once more than 2 s into the UFO with at most one on
				// screen; otherwise the chance grows from 10% to 60% over 40 s.
				if(_fry.ufoTime > 2 && _asteroids.objects.Count <= 1)
				{
					p = 100;
				}
				
				if(NMRandom.Int(100) < p)
				{
					int l= NMRandom.Int(5);
					
					// Excludes both coin lanes, so asteroids never block the current or next coin
					// string.
					while(l == _currentCoinLane || l == _nextCoinLane)
					{
						l = NMRandom.Int(5);
					}

					float y = _fry.CalcLaneY(l);
					Asteroid a = AddAsteroid(x, y,"Asteroid_Hyper_Space");
					a.scale = _hyperSpaceScale;
					a.speed = Mathf.Lerp(280,100,_fry.ufoTime / 50f);
					// Advances the loop counter itself, so the next slot starts a quarter spacing
					// later and _obstaclesCreatedUpTo records the advanced x.
					x += (int)(Defines.OBSTACLE_SPACING * 0.25f);
				}
			}
			else
			{
				// Normal asteroid chance grows from 3% to 45% over 45 s in space and is forced to
				// 100 after 3 s with none present. It is zero late in section 0 and while
				// boosting.
				float p = Mathf.Lerp(3, 45, _fry.spaceTime / 45);
				
				if(_fry.spaceTime > 3 && _asteroids.objects.Count <= 0)
				{
					p = 100;
				}
				
				if(_section == 0 && _sectionProgress > 0.8f)
				{
					p = 0;
				}
				
				if(_fry.boosting)
				{
					p = 0;
				}
				
				if(NMRandom.Int(100) < p)
				{
					float minY = Defines.SKY_HEIGHT + Defines.OBSTACLE_SPACING;
					
					if(_fry.spaceTime <= 0)
					{
						minY += Defines.OBSTACLE_SPACING;
					}
					
					float maxY = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT;
					AddAsteroid(x, NMRandom.Range(minY, maxY),"Asteroid");
				}
			}
			
			_obstaclesCreatedUpTo = x;
		}
	}
	
	/// <summary>
	/// The screen tests below compare stage-local y values (sprite positions, not field
	/// coordinates) against the visible band computed in Update.
	/// </summary>
	private bool belowScreen(float y)
	{
		return y < _visibleBottom;
	}
	
	private bool aboveScreen(float y)
	{
		return y > _visibleTop;
	}
	
	private bool onScreen(float y)
	{
		return y > _visibleBottom && y < _visibleTop;
	}
	
	private bool onScreen(float y, float height)
	{
		return (y + height * 0.5f) >= _visibleBottom && (y - height * 0.5f) <= _visibleTop;
	}

	/// <summary>
	/// Attaches or detaches each layer and its companion containers whenever its visibility
	/// changes, keyed on whether the layer already has a stage. Background layers use their own
	/// positions; per-type containers use the flags set during this frame's actor updates.
	/// </summary>
	private void checkVisibility()
	{
		// The normal space backdrop is hidden inside the UFO, where the hyperspace sprite replaces
		// it.
		if(_fry.state == FishStates.In_Ufo)
		{
			_space.isVisible = false;
		}
		else {
			_space.isVisible = onScreen(_space.y) || belowScreen(_space.y);
		}
			
		if(_space.isVisible)
		{
			if(_space.stage == null)
			{
				_spaceContainer.AddChild(_space);
				_starsBase.AddChild(_starsContainer);
				_speedLineBase.AddChild(_speedLineContainer);
			}
		}
		else
		{
			if(_space.stage != null)
			{
				_space.RemoveFromContainer();
				_starsContainer.RemoveFromContainer();
				_speedLineContainer.RemoveFromContainer();
			}
		}

		_hyperSpace.isVisible = _fry.state == FishStates.In_Ufo;
		
		if(_space.isVisible || _hyperSpace.isVisible)
		{
			if(_asteroidsContainer.stage == null)
			{
				_asteroidsBase.AddChild(_asteroidsContainer);
			}
		}
		else
		{
			if(_asteroidsContainer.stage != null)
			{
				_asteroidsContainer.RemoveFromContainer();
			}
		}
		
		float skyY = _sky.y;
		float skyTopY = _sky.y + _sky.height;
		// Sky is shown if either edge is on screen or it spans the whole view.
		bool skyVisible = onScreen(skyY) || onScreen(skyTopY) || (belowScreen(skyY) && aboveScreen(skyTopY));
	
		_sky.isVisible = skyVisible;
		
		if(_sky.isVisible)
		{
			if(_sky.stage == null)
			{
				_skyContainer.AddChild(_sky);
				_skyContainer.AddChild(_horizon);
				_speckBase.AddChild(_speckContainer);
			}
		}
		else
		{
			if(_sky.stage != null)
			{
				_sky.RemoveFromContainer();
				_horizon.RemoveFromContainer();
				_speckContainer.RemoveFromContainer();
			}
		}
		
		bool oceanVisible = onScreen(_sky.y) || onScreen(_water.y);
		
		_ocean.isVisible = oceanVisible;
		
		if(_ocean.isVisible)
		{
			if(_ocean.stage == null)
			{
				_oceanContainer.AddChild(_ocean);
				_wavesContainer.AddChild(_shimmerContainer);
				_wavesContainer.AddChild(_waves);
			}
		}
		else
		{
			if(_ocean.stage != null)
			{
				_ocean.RemoveFromContainer();
				_shimmerContainer.RemoveFromContainer();
				_waves.RemoveFromContainer();
			}
		}
		
		// Water stays shown when its top is above the view, that is, when the camera is fully
		// underwater.
		_water.isVisible = onScreen(_water.y) || aboveScreen(_water.y);
		
		if(_water.isVisible)
		{
			if(_water.stage == null)
			{
				_waterContainer.AddChild(_water);
				_bouyContainer.AddChild(_rayContainer);
				_smallBubbleBase.AddChild(_smallBubbleContainer);
				_fishBase.AddChild(_fishContainer);
			}
		}
		else
		{
			if(_water.stage != null)
			{
				_water.RemoveFromContainer();
				_rayContainer.RemoveFromContainer();
				_smallBubbleContainer.RemoveFromContainer();
				_fishContainer.RemoveFromContainer();
			}
		}	
		_bottomBackground.isVisible = onScreen(_bottomBackground.y + _bottomBackground.bottomHeight);

		if(_bottomBackground.isVisible)
		{
			if(_bottomBackground.stage == null)
			{
				_bottomBackgroundBase.AddChild(_bottomBackground);
			}
		}
		else
		{
			if(_bottomBackground.stage != null)
			{
				_bottomBackground.RemoveFromContainer();
			}
		}
		
		_bottom.isVisible = onScreen(_bottom.y + _bottom.bottomHeight);
		
		if(_bottom.isVisible)
		{
			if(_bottom.stage == null)
			{
				_bottomBase.AddChild(_bottom);
			}
		}
		else
		{
			if(_bottom.stage != null)
			{
				_bottom.RemoveFromContainer();
			}
		}
		
		if(_coinsVisible)
		{
			if(_coinsContainer.stage == null)
			{
				_coinsBase.AddChild(_coinsContainer);
			}
		}
		else
		{
			if(_coinsContainer.stage != null)
			{
				_coinsContainer.RemoveFromContainer();
			}
		}
		
		if(_octopusVisible)
		{
			if(_octopusContainer.stage == null)
			{
				_octopusBase.AddChild(_octopusContainer);
			}
		}
		else
		{
			if(_octopusContainer.stage != null)
			{
				_octopusContainer.RemoveFromContainer();
			}
		}

		if(_jellyfishVisible)
		{
			if(_jellyfishContainer.stage == null)
			{
				_jellyfishBase.AddChild(_jellyfishContainer);
			}
		}
		else
		{
			if(_jellyfishContainer != null && _jellyfishContainer.stage != null)
			{
				_jellyfishContainer.RemoveFromContainer();
			}
		}
		
		if(_turtleVisible)
		{
			if(_turtleContainer.stage == null)
			{
				_turtleBase.AddChild(_turtleContainer);
			}
		}
		else
		{
			if(_turtleContainer.stage != null)
			{
				_turtleContainer.RemoveFromContainer();
			}
		}
		
		if(_swordfishVisible)
		{
			if(_swordFishContainer.stage == null)
			{
				_swordFishBase.AddChild(_swordFishContainer);
			}
		}
		else
		{
			if(_swordFishContainer.stage != null)
			{
				_swordFishContainer.RemoveFromContainer();
			}
		}
		
		if(_plantsBackgroundVisible)
		{
			if(_plantsBackgroundContainer.stage == null)
			{
				_plantsBackgroundBase.AddChild(_plantsBackgroundContainer);
			}
		}
		else
		{
			if(_plantsBackgroundContainer.stage != null)
			{
				_plantsBackgroundContainer.RemoveFromContainer();
			}
		}
		
		if(_plantsForegroundVisible)
		{
			if(_plantsForegroundContainer.stage == null)
			{
				_plantsForegroundBase.AddChild(_plantsForegroundContainer);
			}
		}
		else
		{
			if(_plantsForegroundContainer.stage != null)
			{
				_plantsForegroundContainer.RemoveFromContainer();
			}
		}

		// All cloud layers toggle together, keyed on the foreground cloud sprite's stage; that
		// sprite is never attached on Low quality.
		bool cloudsVisible = onScreen(_cloudsBackgroundBottom.y - _cloudsBackgroundBottom.height) 
							|| onScreen(_cloudsBackgroundTop.y + _cloudsBackgroundTop.height);
		
		if(cloudsVisible)
		{
			if(_cloudsForeground.stage == null)
			{
				_cloudsBackgroundSolidContainer.AddChild(_cloudsBackgroundMiddle);
				_cloudsBackgroundBase.AddChild(_cloudsBackgroundTop);
				_cloudsBackgroundBase.AddChild(_cloudsBackgroundBottom);
				
				if(Settings.instance.qualityLevel != QualityLevel.Low)
				{
					_cloudsForegroundBase.AddChild(_cloudsForeground);
				}
			}
		}
		else
		{
			if(_cloudsForeground.stage != null)
			{
				_cloudsBackgroundMiddle.RemoveFromContainer();
				_cloudsBackgroundTop.RemoveFromContainer();
				_cloudsBackgroundBottom.RemoveFromContainer();
				_cloudsForeground.RemoveFromContainer();
			}
		}	
	}
	
	/// <summary>
	/// Moves every plant in container by sectionWidth; every child is expected to be a Plant.
	/// </summary>
	private void ShiftPlantContainer(FContainer container, float sectionWidth)
	{
		for(int i=0; i<container.GetChildCount(); i++)
		{
			Plant plant = container.GetChildAt(i) as Plant;
			plant.x += sectionWidth;
		}
	}
	
	/// <summary>
	/// Asks the daily challenge for the next bottle past the current camera x and floats it at the
	/// surface at its distance in metres.
	/// </summary>
	private void AddNextBottle()
	{
		DailyChallengeBottleData data = DailyChallenge.instance.GetNextBottle(_offsetX);
		
		if(data != null)
		{
			_bottle = new Bottle(data.idx);
			_bottle.fieldX = data.distance * Defines.METER;
			_bottle.fieldY = Defines.WATER_DEPTH;
			_bottle.Update(_offsetX, _offsetY);
			_bouyContainer.AddChild(_bottle);
			
			Debug.Log("Added bottle ("+data.idx+") at "+data.distance+"m");
		}
	}
	
	public void StartDailyChallenge()
	{
		AddNextBottle();
	}
	
	/// <summary>
	/// The bottle rides the waves. It counts as collected once touched and the fry has passed it,
	/// raising BottleCollected once by hiding it. When obsolete it is replaced by the next bottle.
	/// </summary>
	private void UpdateBottle()
	{
		if(_bottle != null)
		{
			_bottle.waterHeight = -Defines.WATER_DEPTH + _waves.GetWaveHeight(_bottle.x - _water.x);
			_bottle.waterAngle = _waves.GetWaveAngle(_bottle.x - _water.x);
			
			_bottle.Update(_offsetX, _offsetY);
			
			if(_bottle.touched && _bottle.isVisible && _fry.fieldX > _bottle.fieldX)
			{
				_bottle.isVisible = false;
				
				if(BottleCollected != null)
				{
					BottleCollected(_bottle);
				}
				
				SoundPlayer.instance.PlaySound("Voice_Fry_Laugh");
				SoundPlayer.instance.PlaySound("Level_Reward_Sparkle");
			}
			
			if(_bottle.obsolete)
			{
				_bottle.RemoveFromContainer();
				_bottle = null;
				
				AddNextBottle();
			}
		}
	}
	
	/// <summary>
	/// Recomputes section progress, blends the water palette near section ends, publishes the
	/// colours globally, and handles crossing into the next section. A crossing leaves the negative
	/// progress in place until the next call, so spawning later this frame still sees it.
	/// </summary>
	private void UpdateSection()
	{
		float _oldProgress = _sectionProgress;
		
		_sectionProgress = (((_section + 1) * Defines.SECTION_SIZE) - _fry.fieldX) / Defines.SECTION_SIZE;
		
		int colorIndex = section % nrOfWaterColors;
		
		if(_sectionProgress < 0.1f)
		{
			int nextIndex = (section + 1) % nrOfWaterColors;
			
			// Blend weight runs 0 to 1 over the last tenth of a section; progress 0.05 mixes
			// halfway to the next colour pair.
			float t = 1 - _sectionProgress * 10;
			
			_water.colorTop = NMMath.MixColors(waterColorsTop[colorIndex], waterColorsTop[nextIndex], t);
			_water.colorBottom = NMMath.MixColors(waterColorsBottom[colorIndex], waterColorsBottom[nextIndex], t);
			
			_ocean.colorTop = _water.colorTop;
			_ocean.colorBottom = _water.colorTop;
		}
		
		Defines.WATER_COLOR = _water.colorTop;
		Defines.WATER_COLOR_BOTTOM = _water.colorBottom;
		
		_waves.waveColor = _water.colorTop;
		
		if(_sectionProgress < 0)
		{
			SoundPlayer.instance.PlaySound("Bouy_Pass");
			_previousSectionMarker = _sectionMarker;
			
			_section++;
			_sectionMarker = new SectionMarker(_section + 1, -Defines.WATER_DEPTH);
			_sectionMarker.fieldX = (_section + 1) * Defines.SECTION_SIZE;
			_sectionMarker.fieldY = Defines.WATER_DEPTH;	
			_sectionMarker.Update(_offsetX, _offsetY);
			_bouyContainer.AddChild(_sectionMarker);
			
			int currentCType = _coinGroupTypeInCurrentSection;
			
			// Rerolls until the layout differs from the previous section's.
			while(currentCType == _coinGroupTypeInCurrentSection)
			{
				_coinGroupTypeInCurrentSection = NMRandom.Int(_nrOfCoinGroupTypes);
			}
			
			// Fisher-Yates shuffle of the fish type order for the new section.
			for(int i=_fishIndexes.Length; i>1; i--)
			{
				int pick = NMRandom.Int(i);
				
				int val = _fishIndexes[pick];
				_fishIndexes[pick] = _fishIndexes[i-1];
				_fishIndexes[i-1] = val;
			}
			
			if(NextSection != null)
			{
				NextSection();
			}
		}
		
		if(_previousSectionMarker != null)
		{
			if(_previousSectionMarker.x + _previousSectionMarker.width < -Futile.screen.halfWidth)
			{
				_previousSectionMarker.RemoveFromContainer();
				_previousSectionMarker = null;
			}
		}
		
		// Fires once, when progress crosses 0.4 downward, to switch the horizon toward the next
		// section's variant.
		if(_oldProgress > 0.4f && _sectionProgress <= 0.4f)
		{
			_horizon.EndSection(horizonSections[(_section + 1) % nrOfWaterColors]);
		}
	}
	
	/// <summary>
	/// Only resumes from game over. Lowering the escape factor gives a calmer stretch, recovering
	/// as described in Update.
	/// </summary>
	public void EscapeUsed()
	{
		if(_state == FieldStates.Game_Over)
		{
			_difficultyFactorEscape = Defines.DIFFICULTY_FACTOR_ESCAPE;
			_state = FieldStates.Playing;
		}
	}
	
	public BoostBuoy AddBoostBuoy(string boostId, float x)
	{
		BoostBuoy buoy = _boostBuoys.GetObject();
		
		buoy.fieldX = x;
		// Buoys sit at a fixed field y of 7; UpdateBoostBuoys adds wave motion.
		buoy.fieldY = 7.0f;
		buoy.SetType(boostId);
		_fryAndSharkContainer.AddChild(buoy);
		
		return buoy;
	}
	
	/// <summary>
	/// Runs one zero-time Update so layout and camera are set for the boost screen before the next
	/// frame.
	/// </summary>
	public void StartBoostSelect()
	{
		_selectingBoosts = true;
		Update(0f);
	}
	
	/// <summary>
	/// Leaves boost selection. The fry either continues 400 units back from its idle loop or
	/// re-enters from off the left edge, then every active boost is counted in Stats. space_start
	/// and head_start each also add to the count passed to CheckRocket and start their effect on
	/// the fry.
	/// </summary>
	public void EndBoostSelect(bool didBoostScreen)
	{
		_selectingBoosts = false;
		
		if(didBoostScreen)
		{
			_fry.fieldX -= 400;
			_fry.StartSwimming(1.5f);
		}
		else
		{
			_fry.fieldX = -Futile.screen.halfWidth - _fry.width * 0.5f;
			_fry.StartSwimming(0f);
		}
		
		uint spaceStart = 0;
		
		if(Settings.instance.activeBoosts.Contains("extra_coins"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.extraCoinsBoostsUsedTotal++;
			
			Stats.instance.boostsUsedTotal++;
		}
		
		if(Settings.instance.activeBoosts.Contains("shark_time"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.sharkTimeBoostsUsedTotal++;
			
			Stats.instance.boostsUsedTotal++;
		}
		
		if(Settings.instance.activeBoosts.Contains("space_start"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.spaceStartBoostsUsedTotal++;
			
			Stats.instance.boostsUsedTotal++;
			
			spaceStart++;
			
			_fry.StartInSpace();
		}
		
		if(Settings.instance.activeBoosts.Contains("head_start"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.headStartBoostsUsedTotal++;
			Stats.instance.boostsUsedTotal++;
			
			spaceStart++;
			
			_fry.BoostTo(Defines.HEAD_START_DISTANCE, true);
		}

		if(Settings.instance.activeBoosts.Contains("turbo_power_ups"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.turboPowerUpsBoostsUsedTotal++;
			
			Stats.instance.boostsUsedTotal++;
		}
		
		if(Settings.instance.activeBoosts.Contains("shark_distance"))
		{
			Stats.instance.boostsUsedGame++;
			Stats.instance.sharkDistanceBoostsUsedTotal++;
			
			Stats.instance.boostsUsedTotal++;
		}
		
		Stats.instance.Save();
		
		LocalAchievements.instance.CheckRocket(spaceStart);
	}
	
	public void Update(float time) 
	{	
		
		bool isTouching = false;
		
		// Touch time is recorded only in play, so boost-screen taps do not shorten
		// _lastTouchDelta.
		if(_isBeingTouched || isTouching)
		{
			if(!_selectingBoosts)
			{
				_lastTouchTime = Time.realtimeSinceStartup;
			}
		}
		
		_lastTouchDelta = Time.realtimeSinceStartup - _lastTouchTime;

		// Zoom is at maximum up to half of FISH_MAX_SPEED and reaches minimum at full speed; three
		// quarters of max speed lands halfway.
		_scaleDest = Mathf.Lerp(Defines.FIELD_MAX_SCALE, Defines.FIELD_MIN_SCALE, 
			Mathf.Clamp01((_fry.speed - Defines.FISH_MAX_SPEED * 0.5f) / (Defines.FISH_MAX_SPEED * 0.5f)));

		if(_selectingBoosts)
		{
			scale = 1.1f;
			
			if(NMRandom.Int(300) <= 1)
			{
				_waves.Push(0, 0.1f);
			}
			
			if(NMRandom.Int(300) <= 1)
			{
				_waves.Push(_waves.wavesWidth - 250, 1f);
			}
		}
		else
		{
			scale = NMMath.Merge(scale, _scaleDest, 0.35f * time);
		}
		
		float inverseScale = 1.0f / scale;
		_visibleWidth = Futile.screen.width * inverseScale;
		_visibleHeight = Futile.screen.height * inverseScale;
		
		_visibleTop = _visibleHeight * 0.5f;
		_visibleBottom = _visibleHeight * -0.5f;
		_visibleLeft = _visibleWidth * -0.25f;
		_visibleRight = _visibleWidth * 0.75f;

		float oldFGFishY = _fry.fieldY;
		
		// _fry.touched holds the previous frame's touch, so Tap fires once per press rather than
		// every held frame.
		if(!_fry.touched)
		{
			if(_isBeingTouched || isTouching)
			{
				if(!_selectingBoosts)
				{
					_fry.Tap();
					
					if(_fry.state == FishStates.Floating)
					{
						ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Bubble_Small", _particleContainer);
						Effects.InitEmitter_Fish_Splash(emitter, new Vector2(_fry.fieldX, _fry.fieldY - _fry.height * 0.5f), 5);
					}
				}
			}
		}	
		
		_fry.touched = (_isBeingTouched || isTouching) && !_selectingBoosts;
		
		_fry.Update(_offsetX, _offsetY);
		
		// Detects the frame the fry finishes boarding, so the hyperspace visit is counted and
		// announced once.
		if(_fry.previousState == FishStates.Boarding_Ufo && _fry.state == FishStates.In_Ufo)
		{
			if(SwitchHyperSpace != null)
			{
				Stats.instance.hyperspaceVisitsTotal++;
				
				SoundPlayer.instance.PlaySound("Hyper_Space_Enter");
				
				SwitchHyperSpace();
			}
		}
		
		if(!_selectingBoosts)
		{
			// Shark visibility is sampled before and after its update to catch the frame it enters
			// view. The voice uses 65% of its width, the panic reaction 50%.
			bool sbVisibleOld = _shark.x + _shark.width * 0.65f > _visibleLeft;
			bool aiVisibleOld = _shark.x + _shark.width * 0.5f > _visibleLeft;
			
			_shark.Update(_offsetX, _offsetY);
			if(!sbVisibleOld && !_fry.isNitroActive && !_fry.isTurboActive 
					&& _fry.state == FishStates.Swiming && _shark.x + _shark.width * 0.65f > _visibleLeft)
			{
				SoundPlayer.instance.PlaySound("Voice_Shark_Appear");
			}
			if(!aiVisibleOld && !_fry.isNitroActive && !_fry.isTurboActive 
					&& _fry.state == FishStates.Swiming && _shark.x + _shark.width * 0.5f > _visibleLeft
					&& _fry.panicTime <= 0
					&& _shark.state != SharkStates.Knocked_Out)
			{
				_fry.panicTime = 1.5f;
				
				SoundPlayer.instance.PlaySound("Voice_Fry_Scary");
				
				Stats.instance.sharkScaresGame++;
				Stats.instance.sharkScaresTotal++;
			}
		}

		if(_selectingBoosts)
		{
			if(_fry.speed > Defines.FISH_MIN_SPEED)
			{
				_fry.speed = Defines.FISH_MIN_SPEED;
			}
			
			// On the boost screen the fry wraps to the left once it swims past the visible width.
			if(_fry.fieldX > _visibleWidth)
			{
				_fry.fieldX = -_visibleWidth;
			}
			
			_offsetY = 50f;
		}
		else
		{
			float touch_x = _fry.x;
			float touch_y = _fry.y;
			
			// The camera follows the shark instead of the fry while the fry is eaten or they
			// fight.
			if(_fry.state == FishStates.Eaten || _shark.state == SharkStates.Fighting)
			{
				touch_x = _shark.x;
				touch_y = _shark.y;
			}
			
			if(_fry.state == FishStates.Eaten)
			{
				_scrollXDest = Futile.screen.halfWidth * Defines.FISH_SCROLL_X_EATEN;
			}
			else
			{
				_scrollXDest = Defines.FISH_SCROLL_X;
			}
			
			_scrollX = NMMath.Merge(_scrollX, _scrollXDest,  50f * time);
			
			// Horizontal scrolling only moves forward. If the target is 20 units past _scrollX,
			// the offset grows by 20, putting it back on the line.
			if(touch_x > _scrollX)
			{
				_offsetX -= _scrollX - touch_x;
			}

			if(_fry.waterTime > 0 || _fry.state == FishStates.Eaten)
			{
				_scrollTopYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_TOP_MARGIN_WATER * Futile.screen.height;
				_scrollBottomYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_BOTTOM_MARGIN_WATER * Futile.screen.height;
			}
			else if(_fry.spaceTime > 0)
			{
				_scrollTopYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_TOP_MARGIN_SPACE * Futile.screen.height;
				_scrollBottomYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_BOTTOM_MARGIN_SPACE * Futile.screen.height;
			}
			else
			{
				_scrollTopYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_TOP_MARGIN_AIR * Futile.screen.height;
				_scrollBottomYDest = -Futile.screen.halfHeight + Defines.FISH_SCROLL_Y_BOTTOM_MARGIN_AIR * Futile.screen.height;
			}	
			
			_scrollTopY = NMMath.Merge(_scrollTopY, _scrollTopYDest,  50f * time);
			_scrollBottomY = NMMath.Merge(_scrollBottomY, _scrollBottomYDest,  50f * time);
				
			if(touch_y > _scrollTopY)
			{
				_offsetY -= _scrollTopY - touch_y;
			}

			// Clamps the camera so its top edge never goes above the top of the space band.
			float skyOffset = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT - _visibleHeight * 0.5f;
		
			if(_offsetY > skyOffset)
			{
				_offsetY = skyOffset;
			}
	
			if(touch_y < _scrollBottomY)
			{
				float backY = _offsetY - (_scrollBottomY - touch_y);
				
				// Downward catch-up is eased while the target is left of the scroll line and
				// immediate otherwise.
				if(touch_x < _scrollX)
				{
					_offsetY = NMMath.Merge(_offsetY, backY, Mathf.Abs(backY - _offsetY) * 3 * time);
				}
				else
				{
					_offsetY = backY;
				}
			}
			
			// Clamps the camera so its bottom edge never goes below the sea floor at WATER_DEPTH.
			float bottomOffset = _visibleHeight * 0.5f + Defines.WATER_DEPTH;
			
			if(_offsetY < bottomOffset)
			{
				_offsetY = bottomOffset;
			}
			
			// Inside the UFO the camera locks onto the hyperspace band at the zoom that fills the
			// screen.
			if(_fry.state == FishStates.In_Ufo)
			{
				_offsetY = Defines.HYPER_SPACE_POS;
				_scaleDest = Futile.screen.height / _hyperSpace.height;
				scale = _scaleDest;
			}
		}
	
		_fry.x = _fry.fieldX - _offsetX;
		_fry.y = _fry.fieldY - _offsetY;
		
		_shark.x = _shark.fieldX - _offsetX;
		_shark.y = _shark.fieldY - _offsetY;
		
		_sharkBack.x = _shark.x;
		_sharkBack.y = _shark.y;
		_sharkBack.rotation = _shark.rotation;
		_sharkBack.alpha = _shark.bite > 0 ? 1 : 0;
		
		// Buoys ride the wave height and angle at their screen x relative to the water sprite.
		_sectionMarker.waterHeight = -Defines.WATER_DEPTH + _waves.GetWaveHeight(_sectionMarker.x - _water.x);
		_sectionMarker.waterAngle = _waves.GetWaveAngle(_sectionMarker.x - _water.x);
		
		_sectionMarker.Update(_offsetX, _offsetY);
		
		if(_previousSectionMarker != null)
		{
			_previousSectionMarker.waterHeight = -Defines.WATER_DEPTH + _waves.GetWaveHeight(_previousSectionMarker.x - _water.x);
			_previousSectionMarker.waterAngle = _waves.GetWaveAngle(_previousSectionMarker.x - _water.x);
			
			_previousSectionMarker.Update(_offsetX, _offsetY);
		}
		
		// Bottle and section update before spawning so new slots use the current section's tables.
		UpdateBottle();
		UpdateSection();
		
		if(_difficultyFactorEscape < 1)
		{
			// Uses the global frame time, recovering 0.15 per second; from 0.4 back to 1 takes 4
			// s.
			_difficultyFactorEscape += FishMain.time * 0.15f;
			_difficultyFactorEscape = Mathf.Clamp01(_difficultyFactorEscape);
		}

		// Keeps the world filled 1.3 visible widths ahead of the camera's left edge.
		CreateActorsUpToDistance(_offsetX + _visibleWidth * 1.3f);
		
		AddSwimBubble(_fry);
		AddSplashFish(_fry);
		
		if(_fry.waterTime < 0.3f)
		{
			AddSwimBubble(_fry);
		}
		
		if(_fry.bottomTime > 0)
		{
			AddDust(_fry);
		}
		
		if(_selectingBoosts)
		{
			AddRandomBubble(0);
		}
		else
		{
			AddRandomBubble(_offsetX + _visibleWidth);
		}
		
		AddRandomSpecks(_offsetX + _visibleWidth);
		
		AddRandomSpeedLine(_offsetX + _visibleWidth);
		AddRandomHyperSpeedLine(_offsetX + _visibleWidth);
		
		if(Settings.instance.qualityLevel != QualityLevel.Low)
		{
			AddRandomShimmer();
		}
		
		AddRay();
		
		HandlePowerUp();
		HandleUfo();
		
		// Collisions stop after game over but movement and effects continue.
		if(_state != FieldStates.Game_Over)
		{
			HandleCollisions();	
		}
		
		HandleCoins(time);
		
		WavesBubbles.instance.Update(time);
		
		_particleSystem.Update(time, _offsetX, _offsetY);
		
		UpdateTrails();
		
		// Cleared before the actor updates so only actors visible this frame re-enable their
		// containers in checkVisibility.
		_swordfishVisible = false;
		_jellyfishVisible = false;
		_turtleVisible = false;
		_octopusVisible = false;
		_coinsVisible = false;
		_plantsBackgroundVisible = false;
		_plantsForegroundVisible = false;
		
		UpdateActiveActors(time);
		UpdateActiveContainerActors(time);
		UpdateRays();
		UpdateBoostBuoys();
		
		SoundPlayer.instance.SetAmbientVolumes(_fry, time);
		
		if(_fry.fieldY > 0 || _selectingBoosts)
		{
			if(_fry.spaceTime > 0 || _fry.ufoTime > 0)
			{
				if(NMRandom.Int(300) < 1)
				{
					SoundPlayer.instance.PlaySound("Space_Beeping");
				}
			}
			else
			{
				if(NMRandom.Int(150) < 1)
				{
					SoundPlayer.instance.PlaySound("Seagull");
				}
			}
		}
		
		// Music eases toward 0.2 slowly in space, 1 quickly in the air and 0.8 underwater.
		if(_fry.fieldY > 0)
		{
			if(_fry.fieldY > Defines.SKY_HEIGHT)
			{
				_musicVolume = NMMath.Merge(_musicVolume, 0.2f, time * 0.1f);
			}
			else
			{
				_musicVolume = NMMath.Merge(_musicVolume, 1, time * 2f);
			}
		}
		else
		{
			_musicVolume = NMMath.Merge(_musicVolume, 0.8f, time);
		}
		
		SoundPlayer.instance.SetMusicVolume(_musicVolume);
		
		// GameOver fires once, on the first frame the fry is eaten; EscapeUsed is the only way
		// back to Playing.
		if(_fry.state == FishStates.Eaten && _state != FieldStates.Game_Over)
		{
			_state = FieldStates.Game_Over;
			
			if(GameOver != null)
			{
				GameOver();
			}
		}

		float oldOffsetX = _water.x;
		
		// Wraps the water sprite by one source width, staying within one tile of -1 to -2 widths.
		// When x jumps up, a tile boundary was crossed and the waves shift by one width to stay
		// aligned.
		_water.x = -_water.element.sourceSize.x - _offsetX % _water.element.sourceSize.x;
		_water.y = -_offsetY;
		 
		float oldOceanOffsetX = _ocean.wrappedOffset;
		
		_ocean.offset = -_offsetX * Defines.SKY_SPEED; 
		_ocean.y = -_offsetY;

		// A larger wrapped offset means the ocean texture wrapped this frame, so shimmers are
		// shifted back.
		if(_ocean.wrappedOffset > oldOceanOffsetX)
		{
			ShiftShimmers();
		}
		
		// Ocean height eases from 0.25 to 1 as offsetY goes from -150 to 150; an offset of 0 gives
		// 0.625.
		float t = Mathf.Clamp(_offsetY + 150, 0, 300) / 300;
		_ocean.scaleY = NMMath.Lerp(0.25f, 1.0f, t);
		
		_horizon.visibleWidth = _visibleWidth * 2f;
		_horizon.Update(FishMain.time, _offsetX * Defines.SKY_SPEED, _ocean.y + _ocean.totalHeight);
		// Parallax layers scroll at their own speed factors, wrapped by one source width. In the
		// hyperspace line, operator order evaluates ((offsetX × speed) % width) × 2.
		_sky.x = -(_sky.element.sourceSize.x * 2f) - _offsetX * Defines.SKY_SPEED % _sky.element.sourceSize.x;
		_sky.y = -_offsetY + _ocean.totalHeight;
		 
		 _space.x = -(_space.element.sourceSize.x * 1.75f) - _offsetX * Defines.SPACE_SPEED % _space.element.sourceSize.x;
		_space.y = Defines.SKY_HEIGHT - _offsetY;
		
		_hyperSpace.x = -(_hyperSpace.element.sourceSize.x * 2f) - _offsetX * Defines.HYPER_SPACE_SPEED % _hyperSpace.element.sourceSize.x * 2f;
		_hyperSpace.y = Defines.HYPER_SPACE_POS - _offsetY;
		
		_cloudsBackgroundMiddle.x = -(_cloudsBackgroundMiddle.element.sourceSize.x * 0.75f) - (_offsetX * 0.95f) % _cloudsBackgroundMiddle.element.sourceSize.x;
		_cloudsBackgroundMiddle.y = _space.y;
		
		_cloudsBackgroundTop.x = _cloudsBackgroundMiddle.x;
		_cloudsBackgroundTop.y = (_cloudsBackgroundMiddle.y) + (_cloudsBackgroundMiddle.height * 0.5f);
		
		_cloudsBackgroundBottom.x = _cloudsBackgroundMiddle.x;
		_cloudsBackgroundBottom.y = (_cloudsBackgroundMiddle.y) - (_cloudsBackgroundMiddle.height * 0.5f);
	
		_cloudsForeground.x = -(_cloudsBackgroundTop.element.sourceSize.x * 0.75f) - _offsetX * 0.9f % _cloudsBackgroundTop.element.sourceSize.x;
		_cloudsForeground.y = _space.y;
		_cloudsForeground.alpha = 0.75f;
		
		float oldContX = _bottomBackground.x;
		
		_bottomBackground.x = -_bottomBackground.sectionWidth - _offsetX * Defines.BACKGROUND_SPEED % _bottomBackground.sectionWidth;
		_bottomBackground.y = -(_offsetY * Defines.BACKGROUND_SPEED) + Defines.WATER_DEPTH - Defines.WATER_DEPTH * 0.15f;
		
		// Same wrap check as the water: an upward jump means the bottom strip advanced a section.
		if(_bottomBackground.x > oldContX)
		{
			_bottomBackground.Shift();
		}
		
		float oldX = _bottom.x;
		
		_bottom.x = -_bottom.sectionWidth - _offsetX % _bottom.sectionWidth;
		_bottom.y = _water.y + Defines.WATER_DEPTH;
		
		if(_bottom.x > oldX)
		{
			_bottom.Shift();
		}
		
		
		
		// Plant containers move with their bottom layers at the same speeds so plants stay rooted.
		_plantsBackgroundContainer.x = -_offsetX * Defines.BACKGROUND_SPEED;
		_plantsBackgroundContainer.y = _bottomBackground.y;
		
		_plantsForegroundContainer.x = -_offsetX;
		_plantsForegroundContainer.y = _bottom.y;
		
		// The fry shadow sits on the floor under it and follows the slope. It fades out over five
		// fry heights of gap, so 2.5 heights above the floor gives alpha 0.5, and the floor height
		// also sets how deep the fry may go.
		float bottomLocalX = _fry.x - _bottom.x;
		float bottomHeight = _bottom.GetBottomHeightOnPos(bottomLocalX);
		_shadowFish.x = _fry.x;
		_shadowFish.y = _bottom.y - _shadowFish.height * 0.3f + bottomHeight;
		_shadowFish.rotation = _bottom.getBottomAngleOnPos(bottomLocalX);
		
		float dist = Mathf.Abs(_fry.y - _shadowFish.y);
		_shadowFish.alpha = Mathf.Lerp(1, 0, Mathf.Clamp01(dist/(_fry.height * 5)));
		_fry.maxDepth = Defines.WATER_DEPTH + bottomHeight;
		
		
		// temp shark shadow bottom fix on bottom
		float sharkBottomLocalX = _shark.x - _bottom.x;
		// Same floor lookup for the shark, whose fade also uses the fry's height as its scale.
		bottomHeight = _bottom.GetBottomHeightOnPos(sharkBottomLocalX);
		_shark.maxDepth = Defines.WATER_DEPTH + bottomHeight;
		_shadowShark.x = _shark.x;
		_shadowShark.y = _bottom.y - _shadowShark.height * 0.3f + bottomHeight;
		_shadowShark.rotation = _bottom.getBottomAngleOnPos(sharkBottomLocalX);
		dist = Mathf.Abs(_shark.y - _shadowShark.y);
		_shadowShark.alpha = Mathf.Lerp(1, 0, Mathf.Clamp01(dist/(_fry.height * 5)));
		
		_waves.x = _water.x;
		_waves.y = _water.y;
		
		if(_water.x > oldOffsetX)
		{
			_waves.Shift(_water.element.sourceSize.x);
		}
		
		checkVisibility();
		
		// Fry position in wave-local coordinates, a quarter width ahead of its centre, where wave
		// pushes are applied.
		float slx = _fry.x - _water.x + _fry.width * 0.25f;
		
		// Crossing the water line downward pushes the surface down and splashes by speed × angle.
		// Crossing upward pushes it up with a 0.75-scaled splash.
		if(oldFGFishY > _waterLineY && _fry.fieldY < _waterLineY)
		{
			_waves.Push(slx, -0.75f * _fry.speedFrac);
			AddSplashWater(_fry.fieldX + _fry.width * 0.5f, _fry.speedFrac * _fry.angleFrac);
			
			SoundPlayer.instance.PlaySound("Splash_In");
		}
		
		if(oldFGFishY < _waterLineY && _fry.fieldY > _waterLineY)
		{
			_waves.Push(slx, 0.75f * _fry.speedFrac);
			AddSplashWater(_fry.fieldX + _fry.width * 0.5f, _fry.speedFrac * _fry.angleFrac * 0.75f);
			
			SoundPlayer.instance.PlaySound("Splash_Out");
		}
		
		_waves.Update();
		
		// Shark shake overrides the hit timer. Floor contact and the UFO keep a small 0.1 s shake
		// alive every frame with amplitude 1 instead of 3.
		if(_shark.shakeTime > 0)
		{
			_shakeTime = _shark.shakeTime;
		}
		
		if(_fry.bottomTime > 0)
		{
			_shakeTime = 0.1f;
		}
		
		if(_fry.state == FishStates.In_Ufo)
		{
			_shakeTime = 0.1f;
		}
		
		if(_shakeTime > 0)
		{
			float shakeVal = _fry.bottomTime > 0 || _fry.state == FishStates.In_Ufo ? 1 : 3;
			
			_shakeTime -= time;
			x = _originX + NMRandom.Range(-shakeVal,shakeVal);
			y = _originY + NMRandom.Range(-shakeVal,shakeVal);
		}
		else
		{
			x = _originX;
			y = _originY;
		}
		
		// Copies this field's scale and shake offset to every stage, assigning only when changed.
		if(FishMain.stageBackgroundSolid.scale != this.scale) FishMain.stageBackgroundSolid.scale = this.scale;
		if(FishMain.stageBackgroundSolid.x != this.x) FishMain.stageBackgroundSolid.x = this.x;
		if(FishMain.stageBackgroundSolid.y != this.y) FishMain.stageBackgroundSolid.y = this.y;
		
		if(FishMain.stageBackground.scale != this.scale) FishMain.stageBackground.scale = this.scale;
		if(FishMain.stageBackground.x != this.x) FishMain.stageBackground.x = this.x;
		if(FishMain.stageBackground.y != this.y) FishMain.stageBackground.y = this.y;

		if(FishMain.stageParticles.scale != this.scale) FishMain.stageParticles.scale = this.scale;
		if(FishMain.stageParticles.x != this.x) FishMain.stageParticles.x = this.x;
		if(FishMain.stageParticles.y != this.y) FishMain.stageParticles.y = this.y;

		if(FishMain.stageGame.scale != this.scale) FishMain.stageGame.scale = this.scale;
		if(FishMain.stageGame.x != this.x) FishMain.stageGame.x = this.x;
		if(FishMain.stageGame.y != this.y) FishMain.stageGame.y = this.y;

		if(FishMain.stageForeground.scale != this.scale) FishMain.stageForeground.scale = this.scale;
		if(FishMain.stageForeground.x != this.x) FishMain.stageForeground.x = this.x;
		if(FishMain.stageForeground.y != this.y) FishMain.stageForeground.y = this.y;
	}
	
	// Handle touchInput
	
	public bool HandleSingleTouchBegan(FTouch touch)
	{
		// Starts both a press and a possible swipe. Touch stats count only during play: fly
		// touches while flying but not floating, float touches while floating.
		_isBeingTouched = true;
		_touchStart = touch.position;
		_touchTime = Time.timeSinceLevelLoad;
		
		if(_state == FieldStates.Playing)
		{
			Stats.instance.touchesGame++;
			Stats.instance.touchesTotal++;
			
			if(Stats.instance.distanceFlyStreak > 0 && Stats.instance.distanceFloatStreak <= 0)
			{
				Stats.instance.touchesFlyGame++;
				Stats.instance.touchesFlyStreak++;
				Stats.instance.touchesFlyTotal++;
			}
			
			if(Stats.instance.distanceFloatStreak > 0)
			{
				Stats.instance.touchesFloatGame++;
				Stats.instance.touchesFloatStreak++;
				Stats.instance.touchesFloatTotal++;
			}
		}
		
		// Claims the touch so other targets do not receive it.
		return true; // Grab input
	}
	
	public void HandleSingleTouchMoved(FTouch touch)
	{
		// A finger held nearly still (under 2 units from the start) for more than 0.1 s restarts
		// the swipe clock, so a late flick can still count; the start position is kept.
		float diff = touch.position.y - _touchStart.y;
		double timeDiff = Time.timeSinceLevelLoad - _touchTime;
		
		if(timeDiff > 0.1f && Mathf.Abs(diff) < 2)
		{
			// Moved finger, but swipe not detected, move new swipestart
			_touchTime = Time.timeSinceLevelLoad;
		}
	}
	
	public void HandleSingleTouchEnded(FTouch touch)
	{
		// Ends the press, then checks for a swipe: under 0.2 s since the swipe clock started and
		// more than 20 units vertically. Negative movement is a swipe down.
		_isBeingTouched = false;
		double timeDiff = Time.timeSinceLevelLoad - _touchTime;
		
		if(timeDiff < 0.2f)
		{
			float diff = touch.position.y - _touchStart.y;
			
			if(diff < -20)
			{
				_fry.SwipeDown();
			}
			else if(diff > 20)
			{
				_fry.SwipeUp();
			}
		}
		
	}
	
	public void HandleSingleTouchCanceled(FTouch touch)
	{
		// A cancelled touch is treated like a release, so a pending swipe can still fire.
		HandleSingleTouchEnded(touch);
	}
	
	//End TouchInput
	
	// Properties
	
	public virtual bool selectingBoosts
	{
		get
		{
			return _selectingBoosts;
		}
		set
		{
			// Setting this directly skips the Update(0) of StartBoostSelect and the run setup of
			// EndBoostSelect.
			_selectingBoosts = value;
		}
	}
	
	
	public virtual Fry fry
	{
		get
		{
			return _fry;
		}
	}
	
	public virtual Shark shark
	{
		get
		{
			return _shark;
		}
	}
	
	public Bottle bottle
	{
		get
		{
			return _bottle;
		}
	}
	
	public virtual float offsetX
	{
		get
		{
			return _offsetX;
		}
		set
		{
			// Moves the camera directly; the next Update applies its scroll rules from this value.
			_offsetX = value;
		}
	}
	
	public virtual float offsetY
	{
		get
		{
			return _offsetY;
		}
		set
		{
			_offsetY = value;
		}
	}
	
	public virtual float scrollTopY
	{
		get
		{
			return _scrollTopY;
		}
	}
	
	public virtual float scrollBottomY
	{
		get
		{
			return _scrollBottomY;
		}
	}
	
	public virtual float visibleWidth
	{
		get
		{
			return _visibleWidth;
		}
	}
	
	public virtual float visibleLeft
	{
		get
		{
			return _visibleLeft;
		}
	}
	
	public virtual int section
	{
		get
		{
			return _section;
		}
	}
	
	public virtual FieldStates state
	{
		get
		{
			return _state;
		}
	}
	
	public virtual float fishShadowAlpha
	{
		get
		{
			// 1 when the fry touches the floor, fading to 0 at five fry heights above it.
			return _shadowFish.alpha;
		}
	}
}
